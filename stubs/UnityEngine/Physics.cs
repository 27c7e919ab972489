// Stand-in for the Unity engine, not the engine: bodies, colliders and contacts with no physics solver.
// What the solver would produce (a body's velocity, a wheel's rpm and slip, a collision) is set by the host.
namespace UnityEngine;

public class Rigidbody : Component {
	public Vector3 velocity, centerOfMass;
	public float mass = 1;
}

public class Collider : Component {}

public class WheelCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f, suspensionDistance = 0.1f, mass = 1, motorTorque, brakeTorque, steerAngle, rpm;
	public JointSpring suspensionSpring;
	public WheelFrictionCurve forwardFriction, sidewaysFriction;
	public WheelHit ground_hit;
	public void GetGroundHit(out WheelHit hit) => hit = ground_hit;
}

public struct JointSpring { public float spring, damper; }
public struct WheelFrictionCurve { public float extremumValue, asymptoteValue; }
public struct WheelHit { public float forwardSlip, sidewaysSlip; }
public struct RaycastHit { public Vector3 point; }

public static class Physics {
	// The only thing to hit is a flat ground at height 0; direction is of length 1.
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) {
		float t = direction.y < 0 ? origin.y / -direction.y : -1;
		hit = new RaycastHit { point = origin + direction * t };
		return t >= 0 && t <= distance;
	}
}

public class Collision {
	public Vector3 relativeVelocity;
	public Transform transform;
	public ContactPoint[] contacts;
}

public struct ContactPoint { public Vector3 point; public Collider thisCollider; }
public class Renderer : Component { public Bounds bounds; }
public struct Bounds { public Vector3 size; }
