/*
 * A component that only holds a reference to a boss Transform.
 */
using UnityEngine;

public class sc_band : MonoBehaviour{
	public Transform boss;
}
