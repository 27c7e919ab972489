using UnityEngine;

[System.Serializable]
public class sc_vehicle : MonoBehaviour{
	public float max_speed;
	public int limit_speed;
	public float throttle;
	public float steer;
	public bool engine_work;
	public bool back_speed;
	public ClassPlace[] place;
	public bool health_bar;
	public bool dellete;
	
	// Place 0 is the driver's seat, so the driver is whoever sits there.
	public Transform driver{
		get{ return place.Length > 0 ? place[0].man : null; }
	}
	
	public void Update (){
		// A car flagged for deletion removes itself.
		if(dellete){
			Destroy(gameObject);
		}
	}
}
