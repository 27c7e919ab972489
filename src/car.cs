using UnityEngine;

[System.Serializable]
public class sc_car : MonoBehaviour{
	/// <summary>
	/// Sibling component whose throttle, steer, engine_work and limit_speed fields Update reads and
	/// overwrites every frame, so it acts as the shared control channel between input and this
	/// physics code.
	/// </summary>
	private sc_vehicle vehicle_sc;
	private sc_game game_sc;
	
	public Transform[] detal;
	public Transform[] glass;
	
	/// <summary>
	/// LoadWheel appends one entry per child of "wheels" to whatever this array already holds, and
	/// Update and StopVehicle then act on every entry.
	/// </summary>
	public ClassWheel[] wheel;
	/// <summary>
	/// Read by the same child index as the wheels in LoadWheel, so it needs at least as many
	/// entries as there are wheel children.
	/// </summary>
	public ClassWheelInfo[] wheel_info;
	
	public AudioSource sound_engine;
	public AudioSource audio_skid;
	
	public AudioClip sound_engine_start;
	public AudioClip sound_engine_stop;
	public AudioClip sound_gear;
	
	
	/// <summary>
	/// Start appends seven limits to the existing array (0, 20, 50, 90, 130, the vehicle's
	/// max_speed and 600), so any values set beforehand stay in front of them.
	/// </summary>
	public float[] gear_speed_max;
	
	public ClassWheelFriction friction;
	
	public bool engine_start;
	
	
	public float speed;
	public float km_h;
	
	/// <summary>
	/// Takes "Idle", "Move" or "Stop"; while it is "Stop", Update's idle branch is skipped, so the
	/// brake torque set by StopVehicle stays until throttle input sets "Move".
	/// </summary>
	public string doing="Idle";
	
	
	private Transform body;
	private Transform controller;
	
	public float suspensionRange = 0.3f;
	public float suspensionDamper = 200;
	public float suspensionSpring = 20000;
	public float wheel_mass = 2;
	public float impact_threeshold = 0.6f;
	public float impact_min_speed = 2;
	public float centr_mass;
	public float power = 40;
	public float max_steer = 40;
	public float max_back_speed = 70;
	private float wheel_angle;
	private float max_wheel_angle = 50;
	private int gear;
	private int max_gear = 5;
	public float rpm;
	
	/// <summary>
	/// body must be found before LoadWheel, which searches it for "wheels", and controller must
	/// exist before the skid source is added to it.
	/// </summary>
	public void Start (){
		game_sc = GameObject.Find("Game").GetComponent<sc_game>();
		vehicle_sc = GetComponent<sc_vehicle>();
		body = transform.FindChild("body");
		controller = transform.FindChild("controller");
		LoadWheel();
		sound_engine = gameObject.AddComponent<AudioSource>();
		
		audio_skid = controller.gameObject.AddComponent<AudioSource>();
		audio_skid.clip = game_sc.sound_skid;
		audio_skid.loop = true;
		
		
		gear_speed_max = AddToArray(gear_speed_max, 0);
		gear_speed_max = AddToArray(gear_speed_max, 20);
		gear_speed_max = AddToArray(gear_speed_max, 50);
		gear_speed_max = AddToArray(gear_speed_max, 90);
		gear_speed_max = AddToArray(gear_speed_max, 130);
		gear_speed_max = AddToArray(gear_speed_max, vehicle_sc.max_speed);
		gear_speed_max = AddToArray(gear_speed_max, 600);
	}
	
	public void Update (){
		speed = rigidbody.velocity.magnitude;
		// Converts metres per second to km/h, e.g. 10 m/s * 3600 / 1000 = 36 km/h.
		km_h = speed*60*60/1000;
			Vector3 centerOfMass = rigidbody.centerOfMass;
			// Lowers the centre of mass more when steering and at speed, e.g. centr_mass 0.5,
			// steer 1 and speed 18 give y = -(0.5 + 0.2 + 0.2) = -0.9.
			centerOfMass.y = -(centr_mass+Mathf.Abs(vehicle_sc.steer/5)+speed/90);//Опускание центра масс
			centerOfMass.x = 0;
			rigidbody.centerOfMass = centerOfMass;
			
			
			// After EngineStart, waits for the one-shot start clip to end, then switches to the
			// looping running sound and marks the engine as working.
			if(engine_start && !sound_engine.isPlaying){
				sound_engine.clip = sound_gear;
				sound_engine.loop = true;
				sound_engine.Play();
				vehicle_sc.engine_work = true;
				engine_start = false;
			}
			
			if(vehicle_sc.engine_work){
				// rpm is set later in this method, so the pitch uses the previous frame's value,
				// e.g. rpm 1000 gives pitch 1.5.
				sound_engine.pitch = 1+Mathf.Abs(rpm/2000);
				sound_engine.volume = 1+Mathf.Abs(rpm/10);
			}
			
			
			
		// Skid sound is driven only by the first wheel's ground contact.
		SkidAudio(wheel[0].collider);



		for (int i=0;i<wheel.Length;i++){
			if(wheel[i].motor){
				// With several motor wheels, rpm ends up holding the last one in array order.
				rpm = wheel[i].collider.rpm;
			}
			
			
			RaycastHit hit;
			Vector3 positionWorld = wheel[i].collider.transform.TransformPoint(wheel[i].collider.center);
			// Casts down from the collider centre over suspension travel plus radius; on a hit the
			// visible wheel sits one radius above the contact, otherwise it hangs at full
			// suspension extension.
			if(Physics.Raycast(positionWorld, -wheel[i].collider.transform.up, out hit, wheel[i].collider.suspensionDistance + wheel[i].collider.radius)){
				wheel[i]._transform.position = hit.point+wheel[i].collider.transform.up*wheel[i].collider.radius;
			}else{
				Vector3 localPosition = wheel[i]._transform.localPosition;
				localPosition.y = -wheel[i].collider.suspensionDistance;
				wheel[i]._transform.localPosition = localPosition;
			}
			
			// Advances the spin angle by rpm * 3.6 degrees per second, e.g. 100 rpm gives 360
			// degrees per second, wrapped into 0 to 360.
			wheel[i]._rotation.x = Mathf.Repeat(wheel[i]._rotation.x + Time.deltaTime * wheel[i].collider.rpm*360/100, 360);
			wheel[i].transform_child.localRotation = Quaternion.Euler(wheel[i]._rotation);

				
				
			
			if(vehicle_sc.engine_work){
			
				vehicle_sc.throttle = Mathf.Clamp(vehicle_sc.throttle, -1f, 1f);
				vehicle_sc.steer = Mathf.Clamp(vehicle_sc.steer, -1f, 1f);
				
				if(vehicle_sc.throttle > 0 && km_h < vehicle_sc.limit_speed){
					doing = "Move";
					vehicle_sc.back_speed = false;
			    	wheel[i].collider.brakeTorque = 0;
			    		// Torque is scaled down slightly by mass, e.g. power 40, throttle 1 and
			    		// mass 1500 give 40 / 1.015 ≈ 39.4.
			    		if(wheel[i].motor){wheel[i].collider.motorTorque = power*vehicle_sc.throttle/(1+(rigidbody.mass*0.00001f));} //масса автомобиля
				}else if(vehicle_sc.throttle < 0 && km_h < max_back_speed){
					doing = "Move";
					
					// While the wheel still turns forward, reversing brakes instead; setting
					// throttle to 0 here sends the remaining wheels this frame into the idle
					// branch.
					if(wheel[i].collider.rpm > 10){
						vehicle_sc.back_speed = false;
						wheel[i].collider.brakeTorque = 100;
						vehicle_sc.throttle = 0;
					}else{
						wheel[i].collider.brakeTorque = 0;
						vehicle_sc.back_speed = true;
						if(wheel[i].motor){wheel[i].collider.motorTorque = power*vehicle_sc.throttle/(1+(rigidbody.mass*0.00001f));
						}//вычисление мощности авто исходя из его массы
					}
				}else if(doing != "Stop"){
					wheel[i].collider.motorTorque = 0;
					wheel[i].collider.brakeTorque = 60;
					doing = "Idle";
				}
				
				
				if(wheel[i].front){
			    	wheel[i].transform_child.Rotate(Vector3.right * (speed /wheel[i].radius) * Time.deltaTime * Mathf.Rad2Deg);
					// Steering narrows with speed, e.g. max_steer 40, steer 1 at 20 m/s gives 40 /
					// 1.015 / 2 ≈ 19.7 degrees.
					wheel[i].collider.steerAngle = (max_steer*vehicle_sc.steer)/1.015f/(1+rigidbody.velocity.magnitude/20);
			    	
			    	
			    	wheel_angle = wheel[i]._transform.localEulerAngles.y;
			    	// Maps the 0 to 360 Euler angle into -180 to 180 so it can be compared with
			    	// the signed steer angle.
			    	if(wheel_angle > 180){wheel_angle-=360;}
			    	// Turns the visible wheel toward twice the collider angle at 200 degrees per
			    	// second, with a 5 degree dead band that stops jitter.
			    	if(wheel_angle > wheel[i].collider.steerAngle*2+5){
			    		Vector3 euler = wheel[i]._transform.localEulerAngles;
			    		euler.y -= 200*Time.deltaTime;
			    		wheel[i]._transform.localEulerAngles = euler;
			    	}else if(wheel_angle < wheel[i].collider.steerAngle*2-5){
			    		Vector3 euler = wheel[i]._transform.localEulerAngles;
			    		euler.y += 200*Time.deltaTime;
			    		wheel[i]._transform.localEulerAngles = euler;
			    	}
					
				}
				
			}else{
				// With the engine off, every wheel gets a light brake and no drive.
				wheel[i].collider.brakeTorque = 10;
				wheel[i].collider.motorTorque = 0;
			}
		}
		
	}
	
	public void OnCollisionEnter(Collision collision){
		// sqrMagnitude above 100 means a relative speed above 10 m/s.
		if(collision.relativeVelocity.sqrMagnitude > 100){
			// A cop-driven car that hits a vehicle whose seat 0 holds the player, not yet in
			// danger, triggers Danger on that player.
			if(GetComponent<sc_car_cop>() && vehicle_sc.place[0].man && vehicle_sc.place[0].man.GetComponent<sc_man>().cop && collision.transform.root.GetComponent<sc_vehicle>() && collision.transform.root.GetComponent<sc_vehicle>().place[0].man && collision.transform.root.GetComponent<sc_vehicle>().place[0].man.GetComponent<sc_man>().player && !collision.transform.root.GetComponent<sc_vehicle>().place[0].man.GetComponent<sc_man>().danger){
				collision.transform.root.GetComponent<sc_vehicle>().place[0].man.GetComponent<sc_man>().Danger();
			}
		}
		
		// Crash sound handling runs for every collision, whatever its speed.
		Hit(collision);
	}
	
	public void OnCollisionStay(Collision collision){
		
	}
	
	/// <summary>
	/// Expects children named wheel_0 to wheel_(n-1), each nesting "wheel" three levels deep, with
	/// the innermost renderer's half height used as the radius.
	/// </summary>
	public void LoadWheel(){
		Transform wheels = body.FindChild("wheels");
		WheelCollider col;
		Transform trans;
		Transform tr;
		for(int i=0;i<wheels.childCount;i++){
			ClassWheel wh = new ClassWheel();
			
			
			tr = wheels.FindChild ("wheel_"+i);
			trans = tr.FindChild("wheel");
			col = tr.gameObject.AddComponent<WheelCollider>();
			col.suspensionDistance = suspensionRange;
			JointSpring spring = col.suspensionSpring;
			spring.damper = suspensionDamper;
			spring.spring = suspensionSpring;
			col.suspensionSpring = spring;
			
			
			wh._transform = trans;
			wh.transform_child = trans.FindChild("wheel");
			wh.collider = col;
			wh.radius = wh.transform_child.FindChild("wheel").renderer.bounds.size.y/2;
			wh.collider.radius = wh.radius;
			wh.collider.mass = wheel_mass;
			wh.front = wheel_info[i].front;
			wh.motor = wheel_info[i].motor;
			wh.wheel_pos_start = trans.localPosition.y;
			
			// Only the extremum and asymptote values are overridden; the rest of each friction
			// curve keeps the collider's defaults.
			WheelFrictionCurve forwardFriction = col.forwardFriction;
			forwardFriction.extremumValue = friction.forward_friction_extrem;
			forwardFriction.asymptoteValue = friction.forward_friction_asymp;
			col.forwardFriction = forwardFriction;
			
			WheelFrictionCurve sidewaysFriction;
			if(wh.front){
				sidewaysFriction = col.sidewaysFriction;
				sidewaysFriction.extremumValue = friction.front_sideways_friction_extrem;
				sidewaysFriction.asymptoteValue = friction.front_sideways_friction_asymp;
				col.sidewaysFriction = sidewaysFriction;
			}else{
				sidewaysFriction = col.sidewaysFriction;
				sidewaysFriction.extremumValue = friction.back_sideways_friction_extrem;
				sidewaysFriction.asymptoteValue = friction.back_sideways_friction_asymp;
				col.sidewaysFriction = sidewaysFriction;
			}

			wheel = AddToArray(wheel, wh);
		}
	}
	
	/// <summary>
	/// Brakes every wheel with the given torque and cuts drive; the "Stop" state then keeps Update
	/// from replacing the brake with the idle value.
	/// </summary>
	public void StopVehicle (float _brake_torque) {
		doing = "Stop";
		vehicle_sc.throttle=0;
		foreach(ClassWheel wl in wheel){
			wl.collider.brakeTorque = _brake_torque;
			wl.collider.motorTorque = 0;
		}
	}
	
	public void EngineStart (){
		engine_start=true;
		sound_engine.clip = sound_engine_start;
		sound_engine.loop = false;
		sound_engine.volume = 1;
		sound_engine.Play();
	}
	
	/// <summary>
	/// Starts the engine at once, sets full throttle and pushes the car forward at limit_speed / 4
	/// m/s, e.g. a limit of 80 gives 20 m/s.
	/// </summary>
	public void EngineWork (){
		sound_engine.clip = sound_gear;
		sound_engine.loop = true;
		sound_engine.Play();
		vehicle_sc.engine_work = true;
		engine_start = false;
		vehicle_sc.throttle = 1;
		rigidbody.velocity = transform.TransformDirection(Vector3.forward*(float)vehicle_sc.limit_speed/4);//заводка
	}
	
	/// <summary>
	/// Clears both engine flags so Update stops driving and applies the engine-off brake, and plays
	/// the stop clip once.
	/// </summary>
	public void EngineStop (){
		engine_start = false;
		vehicle_sc.engine_work = false;
		sound_engine.loop = false;
		sound_engine.pitch = 1;
		sound_engine.clip = sound_engine_stop;
		sound_engine.Play();
	}
	public void SkidAudio(WheelCollider _wheel){
		WheelHit hit;
		
		_wheel.GetGroundHit(out hit);
		// Slip above 5 sideways or 7 forward counts as a skid, e.g. sideways slip 10 with no
		// forward slip gives volume 0.5.
		if(Mathf.Abs(hit.sidewaysSlip) > 5 || Mathf.Abs(hit.forwardSlip) > 7){
			if(!audio_skid.isPlaying){audio_skid.Play();}
			audio_skid.audio.volume = Mathf.Abs(hit.sidewaysSlip)/20+Mathf.Abs(hit.forwardSlip)/20;
		}else{
			// Fades the volume by about 1 per second and stops the sound once it falls below 0.1.
			audio_skid.audio.volume -= Time.deltaTime;
			if(audio_skid.audio.volume < 0.1f){audio_skid.Stop();}
		}
	}
	
	public void Hit(Collision _collision){
		// Collisions with objects tagged "man", directly or through their root, make no crash
		// sound.
		if(_collision.contacts.Length > 0 && _collision.transform.tag != "man" && _collision.transform.root.tag != "man"){
			float impact_speed = _collision.relativeVelocity.magnitude;
			if(impact_speed > 5){
				// Contacts on a wheel collider are skipped, so only body impacts above 5 m/s
				// sound, at volume 0.02 * speed, e.g. 25 m/s gives 0.5.
				if(_collision.contacts[0].thisCollider.GetType() != typeof(WheelCollider)){
					AudioSource.PlayClipAtPoint(game_sc.sound_car_crush[Random.Range(0,game_sc.sound_car_crush.Length)], _collision.contacts[0].point, impact_speed*0.02f);
				}
			}
		}
	}
	
	public void Main () {}
	
	/// <summary>
	/// Allocates a new array one slot longer on each call, so the array passed in must not be null.
	/// </summary>
	private static T[] AddToArray<T>(T[] array, T item){
		T[] result = new T[array.Length + 1];
		System.Array.Copy(array, result, array.Length);
		result[array.Length] = item;
		return result;
	}
}


[System.Serializable]
public class WheelData {
	public Transform transform;
	public GameObject go;
	public WheelCollider col;
	public Vector3 startPos;
	public float rotation;
	public float maxSteer;
	
	public bool motor;
	
	public float curY;//Текущая позиция колеса
	
	public WheelData (){}
		
	
}
