/*
 * An empty component, with no fields or methods.
 */
using UnityEngine;

public class sc_object_death : MonoBehaviour{
}
