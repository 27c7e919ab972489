using UnityEngine;

// collision is what is inside the trigger now.
public class sc_trigger : MonoBehaviour{
	public Transform collision;
	
	public void OnTriggerEnter (Collider other){
		collision = other.transform;
	}
	
	public void OnTriggerExit (Collider other){
		collision = null;
	}
}
