using UnityEngine;

// Marks a police car.
public class sc_car_cop : MonoBehaviour{
}
