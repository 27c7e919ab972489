// The engine's part: builds the scene that a Unity scene would hold, runs it frame by frame through the
// stand-in's Engine.Frame, sends the touches the physics engine would send, and prints what each job did,
// each line headed by its number in ../shared/JOBS.md.
using System;
using System.Linq;
using UnityEngine;

// Saves mission number 0 and builds the scene with game_scene.Build, then runs a fixed script
// against it. Each step either sets inputs or calls a component directly, then runs one or more
// frames with Engine.Frame or game_scene.Run and prints the fields that result. All steps share
// one scene and one clock, so their order matters: later steps read state left by earlier ones,
// such as the car body collider, the marker count or the saved mission number. PlayerPrefs lives
// outside the scene and survives Engine.Reset, which is why it is written before Build.
PlayerPrefs.SetInt("mission", 0);
game_scene s = game_scene.Build();
sc_car car = s.car;
sc_vehicle v = s.vehicle;
Rigidbody body = car.rigidbody;
// The first frame runs every component's Start before any Update. The marker count taken right
// after it is compared in step 8 with the count one second later.
Engine.Frame();
int markers_at_start = s.game.minimap_objects.Count;
// Index 0 is read as a front wheel and index 2 as a rear one, matching wheel_info in
// game_scene.Car, where entries 0 and 1 steer and entries 2 and 3 drive.
WheelCollider front = car.wheel[0].collider, back = car.wheel[2].collider;
Console.WriteLine($"1 wheels: {car.wheel.Length} colliders, radius {front.radius}, suspension {front.suspensionDistance} spring {front.suspensionSpring.spring} damper {front.suspensionSpring.damper}, sideways friction front {front.sidewaysFriction.extremumValue} back {back.sidewaysFriction.extremumValue}, gears {string.Join(" ", car.gear_speed_max)}");

car.EngineStart();
Console.Write($"4 engine: EngineStart plays {car.sound_engine.clip.name}");
// Stops as soon as engine_work turns true, or after 1000 frames (20 s at 0.02 s a frame) if it
// never does. The result is how many frames ran.
int frames = game_scene.Run(1000, () => v.engine_work);
Console.WriteLine($", {frames} frames later {car.sound_engine.clip.name} loops {car.sound_engine.loop}, engine_work {v.engine_work}");
car.EngineStop();
Console.Write($"4 EngineStop: engine_work {v.engine_work}, plays {car.sound_engine.clip.name}");
car.EngineWork();
Console.WriteLine($"; EngineWork: engine_work {v.engine_work}, velocity {body.velocity}");

// Sets throttle, body speed and wheel rpm, runs exactly one frame, then prints the two sample
// wheels and the vehicle state.
void Drive(string what, float throttle, float speed, float rpm){
	s.Drive(throttle, speed, rpm, 1);
	Console.WriteLine($"2 {what}: torque front {front.motorTorque} back {back.motorTorque:0.0}, brake front {front.brakeTorque} back {back.brakeTorque}, throttle {v.throttle}, doing {car.doing}, back_speed {v.back_speed}");
}
Drive("throttle forward", 1, 0, 0);
Drive("past limit_speed", 1, 40, 0);
// Both reverse cases use throttle -1 and differ only in speed and wheel rpm, so the printed brake
// and back_speed compare rolling with standing still.
Drive("throttle back, wheels turning", -1, 5, 100);
Drive("throttle back, wheels stopped", -1, 0, 0);
Drive("no throttle", 0, 0, 0);
// engine_work is written directly instead of through EngineStop, and it is restored right after
// the print.
v.engine_work = false;
Drive("engine off", 0, 0, 0);
v.engine_work = true;
v.steer = 1;
// The same steer of 1 is read here at rest and below at 20 m/s, so any difference between the two
// angles comes from speed alone.
s.Drive(0, 0, 0, 30);
Console.Write($"3 steering: at rest angle {front.steerAngle:0.0}, visual front wheel turned to {car.wheel[0]._transform.localEulerAngles.y:0}");
// Six frames of 0.02 s at 1000 rpm last 0.12 s, which is exactly two full turns of 360 degrees.
s.Drive(0, 20, 1000, 6);
Console.WriteLine($"; at 20 m/s angle {front.steerAngle:0.0}, centre of mass y {body.centerOfMass.y:0.00}, engine pitch {car.sound_engine.pitch}, spin angle {car.wheel[0]._rotation.x:0} after 6 frames at 1000 rpm");
Console.Write($"3 wheel on the ground at y {car.wheel[0]._transform.position.y}");
// Moving the root car object moves every child with it, because child positions are derived from
// their parents. The frame that follows lets the car react before the wheel's local y is read.
car.transform.position = new Vector3(0, 3, 0);
Engine.Frame();
Console.WriteLine($", lifted it hangs at local y {car.wheel[0]._transform.localPosition.y}");

// WheelHit is a struct, so GetGroundHit hands out a copy of this value. The slip is set on the
// front wheel only.
front.ground_hit = new WheelHit{ sidewaysSlip = 10 };
Engine.Frame();
Console.Write($"5 skid: slip 10 plays {car.audio_skid.isPlaying} at volume {car.audio_skid.volume}");
// A fresh WheelHit has zero slip. Run then counts frames until the skid source stops, up to 1000.
front.ground_hit = new WheelHit();
Console.WriteLine($", slip 0 stops after {game_scene.Run(1000, () => !car.audio_skid.isPlaying)} frames");

// The car's collider sits on its body child, and Hit names it as the contact's thisCollider.
Collider car_body = game_scene.Body(car);
// The wall object has only a Transform and its tag is Untagged, unlike the walker below, which is
// tagged man.
car.OnCollisionEnter(game_scene.Hit(new GameObject("wall").transform, car_body, 20));
// Crash sounds are found as objects named "One shot audio", which PlayClipAtPoint creates. Last
// gives the newest one, because objects are listed in creation order.
AudioSource shot = game_scene.Shots().Last();
Console.Write($"6 crash with a wall: {shot.clip.name} at volume {shot.volume:0.##}");
// Subtracting 1 takes away the wall crash's sound, assuming it left exactly one, so the count
// shows only what the person hit added.
car.OnCollisionEnter(game_scene.Hit(s.walker.transform, car_body, 20));
Console.Write($"; with a person: {game_scene.Shots().Length - 1} more sounds");
// Roles are swapped here: the cop car receives the collision, its own body is the contact, and the
// player's body is the other object, at speed 15.
s.cop_car.OnCollisionEnter(game_scene.Hit(car_body.transform, game_scene.Body(s.cop_car), 15));
Console.WriteLine($"; police car rams the player's car: player in danger {s.player.danger}");

// No frame runs before the print, so the printed values are whatever StopVehicle itself set.
car.StopVehicle(500);
Console.WriteLine($"7 StopVehicle(500): brake {front.brakeTorque} {back.brakeTorque}, throttle {v.throttle}, doing {car.doing}");

sc_missions m = s.missions;
// activeInHierarchy is false if either the mission object or its Missions parent is inactive.
Console.WriteLine($"8 missions: saved number {m.mission_num}, marker in the first frame: {markers_at_start}, one second later: {s.game.minimap_objects.Count}, Mission_0 active {s.Mission(0).gameObject.activeInHierarchy}, Mission_1 active {s.Mission(1).gameObject.activeInHierarchy}");
// The walker's Collider is passed to mission 0's trigger, which stores its transform. The walker
// is not the transform held in missions.player.
s.Enter(0, s.walker.transform);
Console.Write($"9 someone else enters: event 0 running {s.Event(0)}, Skip shown {m.button_skip.enabled}");
// The car body's collider is the one passed here, not the player's own object; the player is
// seated in the car by Sit in game_scene.Car.
s.Enter(0, car_body.transform);
Console.WriteLine($"; the player drives in: event 0 running {s.Event(0)}, Skip {m.button_skip.enabled} Restart {m.button_restart.enabled}, marker {s.game.minimap_objects.Count}");
// The templates are scene objects made in Build. The bandit gets 1 as the last argument, while the
// van and box get 0; the icon count printed next shows the difference.
sc_man bandit = m.CreateObject(s.bandit, new Vector3(5, 0, 5), new Vector3(0, 90, 0), 1).GetComponent<sc_man>();
sc_vehicle van = m.CreateObject(s.van, new Vector3(5, 0, 8), new Vector3(), 0).GetComponent<sc_vehicle>();
Transform box = m.CreateObject(s.box, new Vector3(8, 0, 8), new Vector3(), 0);
game_scene.Sit(bandit, van);
Console.WriteLine($"13 CreateObject: bandit at {bandit.transform.position} with an icon, van and box without: icons {s.game.minimap_objects.Count}, tracked {m.objects.Count}");
// One text per language index, as in ClassLanguage. sc_game.language is never set here, so it
// stays 0.
m.DrawHelp(new string[]{ "Find the van", "Найди фургон" });
// GUI.drawn is cleared and refilled during each frame's OnGUI pass, so a frame must run before
// Drawn can find the label.
Engine.Frame();
Console.Write($"14 DrawHelp: {game_scene.Drawn(m.label_0.text)}");
// 260 frames of 0.02 s last 5.2 s, just past 5 s.
game_scene.Run(260);
Console.WriteLine($", after 5 s shown {m.label_0.gameObject.activeInHierarchy}");
// Restart's rect starts at (0, 200), so the touch lands at (1, 201), inside it.
s.Press(m.button_restart);
// (bool)box uses Object's implicit bool, which turns false once the box's GameObject has been
// destroyed.
Console.WriteLine($"10 Restart: mission {m.mission_num}, marker {s.game.minimap_objects.Count}; bandit doing {bandit.doing} dellete {bandit.dellete}, van dellete {van.dellete}, box exists {(bool)box}");
// Frame clears keys_up at the end, so N is queued only after this frame; it is then seen only by
// the first of the next two frames.
Engine.Frame();
Input.keys_up.Add(KeyCode.N);
game_scene.Run(2);
// activeSelf reads the event object's own flag, whatever its parents' state.
Console.WriteLine($"12 N: money {s.player_sc.money}, saved {PlayerPrefs.GetInt("mission")}, {game_scene.Shots().Last().clip.name}, {game_scene.Drawn(m.label_1.text)}, Mission_1 active {s.Mission(1).gameObject.activeInHierarchy}, Mission_0's event_0 active {s.Mission(0).FindChild("event_0").gameObject.activeSelf}");
game_scene.Run(260);
Console.Write($"11 after 5 s shown {m.label_1.gameObject.activeInHierarchy}");
s.Enter(1, car_body.transform);
Input.keys_up.Add(KeyCode.M);
game_scene.Run(2);
Console.WriteLine($"; M: mission {m.mission_num}, {game_scene.Shots().Last().clip.name}, {game_scene.Drawn(m.label_1.text)}");
Engine.Frame();
s.Press(m.button_skip);
Console.WriteLine($"10 Skip: mission {m.mission_num}, saved {PlayerPrefs.GetInt("mission")}, money {s.player_sc.money}");
// Called outside a frame, so whatever DrawText adds stays in GUI.drawn until the next Frame clears
// it. TakeLast reads the last two entries.
m.DrawText(new Vector2(10, 10), "Money", new GUIStyle());
Console.WriteLine($"14 DrawText: {string.Join(", ", GUI.drawn.TakeLast(2))}");

// What a Unity scene of the game would hold, built in code.
public class game_scene{
	public sc_game game;
	public sc_player player_sc;
	public sc_man player, walker, cop;
	public sc_car car, cop_car;
	public sc_vehicle vehicle;
	public sc_missions missions;
	/// <summary>
	/// Templates given to sc_missions.CreateObject; Build leaves them active at the origin.
	/// </summary>
	public Transform bandit, van, box;
	
	public static game_scene Build(){
		// Reset clears every GameObject, pending Invoke and the clock. PlayerPrefs, Input and
		// GUI.drawn are left untouched.
		Engine.Reset();
		game_scene s = new game_scene();
		GameObject game = new GameObject("Game");
		s.game = game.AddComponent<sc_game>();
		s.game.sound_skid = Clip("skid", 1);
		s.game.sound_car_crush = new AudioClip[]{ Clip("crush_0", 1), Clip("crush_1", 1) };
		s.player_sc = game.AddComponent<sc_player>();
		s.player = Man("player");
		s.player.player = true;
		s.walker = Man("walker");
		s.cop = Man("cop");
		s.cop.cop = true;
		s.car = Car("car", s.player);
		s.vehicle = s.car.GetComponent<sc_vehicle>();
		s.cop_car = Car("cop_car", s.cop);
		s.cop_car.gameObject.AddComponent<sc_car_cop>();
		s.cop_car.transform.position = new Vector3(10, 0.5f, 0);
		
		GameObject missions = new GameObject("Missions");
		s.missions = missions.AddComponent<sc_missions>();
		// Mission, Event and Enter look up event_0, collider and points by these exact names
		// through FindChild.
		for(int i=0;i<2;i++){
			Transform mission = Child("Mission_"+i, missions.transform);
			GameObject ev = Child("event_0", mission).gameObject;
			ev.SetActive(false);
			// AddComponent has already set @event to an empty List, because List<T> is marked
			// Serializable, so Add works here.
			mission.gameObject.AddComponent<sc_mission>().@event.Add(ev);
			Child("collider", mission).gameObject.AddComponent<sc_trigger>();
			Child("points", mission);
		}
		s.missions.player = s.player.transform;
		s.missions.sound_mc = Clip("mission_complete", 2);
		s.missions.sound_mf = Clip("mission_failed", 2);
		s.missions.label_0 = Gui<gui_label>("label_0", 0);
		s.missions.label_1 = Gui<gui_label>("label_1", 50);
		s.missions.label_timer = Gui<gui_label>("label_timer", 100);
		s.missions.label_0.gameObject.SetActive(false);
		s.missions.label_1.gameObject.SetActive(false);
		s.missions.button_skip = Gui<Button>("Skip", 150);
		s.missions.button_restart = Gui<Button>("Restart", 200);
		s.missions.text_mc = new ClassLanguage[]{
			new ClassLanguage{ language = new string[]{ "Mission complete", "Mission failed" } },
			new ClassLanguage{ language = new string[]{ "Миссия выполнена", "Миссия провалена" } } };
		
		s.bandit = Man("bandit").transform;
		s.van = new GameObject("van").AddComponent<sc_vehicle>().transform;
		s.box = new GameObject("box").transform;
		return s;
	}
	
	static Transform Child(string name, Transform parent){
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}
	
	static AudioClip Clip(string name, float length){
		return new AudioClip{ name = name, length = length };
	}
	
	/// <summary>
	/// A plain Collider lets the person be passed to a trigger through Enter, and the man tag sets
	/// it apart from untagged objects.
	/// </summary>
	static sc_man Man(string name){
		GameObject g = new GameObject(name);
		g.tag = "man";
		g.AddComponent<Collider>();
		return g.AddComponent<sc_man>();
	}
	
	/// <summary>
	/// gui_style is already a GUIStyle, filled in by AddComponent, so OnGUI can read style.normal
	/// without a null check.
	/// </summary>
	static T Gui<T>(string name, float y) where T : gui_label, new(){
		T label = new GameObject(name).AddComponent<T>();
		label.rect = new Rect(0, y, 200, 40);
		label.text = name;
		return label;
	}
	
	// A car on the ground: body with wheels/wheel_0..3 (front pair steers, rear pair drives) and controller.
	static sc_car Car(string name, sc_man driver){
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(0, 0.5f, 0);
		g.AddComponent<Rigidbody>().mass = 1000;
		sc_vehicle vehicle = g.AddComponent<sc_vehicle>();
		vehicle.max_speed = 180;
		vehicle.limit_speed = 120;
		Sit(driver, vehicle);
		Transform body = Child("body", g.transform);
		body.gameObject.AddComponent<Collider>();
		Transform wheels = Child("wheels", body);
		for(int i=0;i<4;i++){
			Transform wheel = Child("wheel_"+i, wheels);
			// i%2*2-1 gives x -1 for even indices and 1 for odd ones, and i<2 puts wheels 0 and 1
			// at z 1.5: wheel_0 sits at (-1, 0, 1.5) and wheel_3 at (1, 0, -1.5).
			wheel.localPosition = new Vector3(i%2*2-1, 0, i<2 ? 1.5f : -1.5f);
			// Three nested children named wheel; only the innermost one has a Renderer, with
			// bounds 0.3 by 0.7 by 0.7.
			Child("wheel", Child("wheel", Child("wheel", wheel))).gameObject.AddComponent<Renderer>().bounds.size = new Vector3(0.3f, 0.7f, 0.7f);
		}
		Child("controller", g.transform);
		sc_car car = g.AddComponent<sc_car>();
		car.centr_mass = 0.5f;
		ClassWheelInfo steers = new ClassWheelInfo{ front = true }, drives = new ClassWheelInfo{ motor = true };
		// One entry per wheel_i child, in the same order. Both steering entries share one
		// instance, and so do both driving ones.
		car.wheel_info = new ClassWheelInfo[]{ steers, steers, drives, drives };
		car.friction = new ClassWheelFriction{ forward_friction_extrem = 1, forward_friction_asymp = 0.5f, front_sideways_friction_extrem = 1.2f, front_sideways_friction_asymp = 0.8f, back_sideways_friction_extrem = 1.5f, back_sideways_friction_asymp = 1 };
		car.sound_engine_start = Clip("engine_start", 1);
		car.sound_gear = Clip("gear", 2);
		car.sound_engine_stop = Clip("engine_stop", 1);
		return car;
	}
	
	/// <summary>
	/// Replaces any existing seats with a single place 0, which sc_vehicle.driver reads.
	/// </summary>
	public static void Sit(sc_man man, sc_vehicle vehicle){
		vehicle.place = new ClassPlace[]{ new ClassPlace{ man = man.transform } };
		man.vehicle = vehicle;
		man.doing = "sit_vehicle";
	}
	
	public Transform Mission(int i){
		return missions.transform.FindChild("Mission_"+i);
	}
	
	public bool Event(int i){
		return Mission(i).FindChild("event_0").gameObject.activeInHierarchy;
	}
	
	// The physics engine's part: something enters mission i's marker, then the next frame runs.
	public void Enter(int i, Transform who){
		// GetComponent<Collider> returns the first component that is a Collider, which is the
		// plain one added by Man or Car.
		Mission(i).FindChild("collider").GetComponent<sc_trigger>().OnTriggerEnter(who.GetComponent<Collider>());
		Engine.Frame();
	}
	
	// A touch on the button, then the frame in which it is pressed.
	public void Press(Button button){
		Input.mousePosition = new Vector3(button.rect.x + 1, button.rect.y + 1, 0);
		Input.mouse_down = true;
		Engine.Frame();
	}
	
	/// <summary>
	/// relativeVelocity lies along z only, so its magnitude equals speed. The contact point is the
	/// collider's own position.
	/// </summary>
	public static Collision Hit(Transform other, Collider mine, float speed){
		return new Collision{ relativeVelocity = new Vector3(0, 0, speed), transform = other,
			contacts = new ContactPoint[]{ new ContactPoint{ point = mine.transform.position, thisCollider = mine } } };
	}
	
	public static string Drawn(string text){
		// If no entry matches, Find returns a default tuple, whose text is null and whose colour
		// is all zeros.
		return "\"" + text + "\" " + GUI.drawn.Find(d => d.text == text).color;
	}
	
	public static AudioSource[] Shots(){
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.gameObject.name == "One shot audio").ToArray();
	}
	
	// Runs frames until done() holds, at most max; returns how many ran.
	public static int Run(int max, Func<bool> done = null){
		int frames = 0;
		// done is checked before each frame, so Run returns 0 without running any frame if done
		// already holds.
		while(frames < max && (done == null || !done())){
			Engine.Frame();
			frames++;
		}
		return frames;
	}
	
	// The physics engine's part for the player's car: its speed and its wheels' rpm, then frames.
	public void Drive(float throttle, float speed, float rpm, int frames){
		// Velocity is replaced, not added to, and every wheel gets the same rpm.
		vehicle.throttle = throttle;
		car.rigidbody.velocity = new Vector3(0, 0, speed);
		foreach(ClassWheel w in car.wheel){
			w.collider.rpm = rpm;
		}
		Run(frames);
	}
	
	public static Collider Body(sc_car car){
		return car.transform.FindChild("body").GetComponent<Collider>();
	}
}
