/*
 * Plain serializable data holders for wheels, friction settings, per-language text, seats and
 * minimap entries. AddComponent fills fields of these types on a new component with empty
 * instances, so they start out not null.
 */
using UnityEngine;

[System.Serializable]
public class ClassWheel{
	public WheelCollider collider;
	public Transform _transform;
	public Transform transform_child;
	public float radius;
	public bool front;
	public bool motor;
	public float wheel_pos_start;
	public Vector3 _rotation;
}

[System.Serializable]
public class ClassWheelInfo{
	public bool front;
	public bool motor;
}

[System.Serializable]
public class ClassWheelFriction{
	public float forward_friction_extrem;
	public float forward_friction_asymp;
	public float front_sideways_friction_extrem;
	public float front_sideways_friction_asymp;
	public float back_sideways_friction_extrem;
	public float back_sideways_friction_asymp;
}

// The same text in each language, by the language's index.
[System.Serializable]
public class ClassLanguage{
	public string[] language;
}

[System.Serializable]
public class ClassPlace{
	public Transform man;
}

[System.Serializable]
public class ClassMinimapObject{
	public int type;
	public Transform _object;
	public Vector3 position;
}
