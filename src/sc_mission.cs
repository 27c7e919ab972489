using System.Collections.Generic;
using UnityEngine;

// The mission's events, each an object that is active while it runs.
public class sc_mission : MonoBehaviour{
	public List<GameObject> @event;
	
	public void SetEvent (int _num){
		for(int i=0;i<@event.Count;i++){
			@event[i].SetActive(i == _num);
		}
	}
	
	public void ClearEvents (){
		SetEvent(-1);
	}
}
