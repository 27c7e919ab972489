using UnityEngine;

[System.Serializable]
public class sc_man : MonoBehaviour{
	public bool player;
	public bool cop;
	public bool danger;
	public bool death;
	public bool dellete;
	public int team;
	public string doing = "Idle";
	public sc_vehicle vehicle;
	
	// A police car rammed the player's car: the player is now wanted.
	public void Danger (){
		danger = true;
	}
	
	public void GoOutVehicle (){
		foreach(ClassPlace pl in vehicle.place){
			if(pl.man == transform){
				pl.man = null;
			}
		}
		vehicle = null;
		doing = "Idle";
	}
	
	public void Update (){
		// A person flagged for deletion removes itself.
		if(dellete){
			Destroy(gameObject);
		}
	}
}
