using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class sc_game : MonoBehaviour{
	public AudioClip sound_skid;
	public AudioClip[] sound_car_crush;
	public int language;
	public List<ClassMinimapObject> minimap_objects;
	
	public void CreateMinimapObject (int _type, Transform _object, Vector3 _position){
		ClassMinimapObject ob = new ClassMinimapObject();
		ob.type = _type;
		ob._object = _object;
		ob.position = _position;
		minimap_objects.Add(ob);
	}
	
	// Removes the icons of _object; _icon is not needed, as no icon is kept apart from its object.
	public void DeleteMinimapObject (Transform _object, Transform _icon){
		minimap_objects.RemoveAll(ob => ob._object == _object);
	}
	
	public void DeleteAllMinimapObject (){
		minimap_objects.Clear();
	}
}
