// One short test a job of ../shared/JOBS.md, through the example's scene and the stand-in's frame step,
// then the rules the jobs rest on. One class, so that the tests share the engine's frames one at a time.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds the game scene and steps it one engine frame at a time, then checks the car, its sounds,
/// its collisions and the mission flow by what they leave behind. xUnit makes a new instance for
/// each test, so the constructor rebuilds the scene before every test. Tests act through the scene
/// helpers (Drive, Enter, Press, Sit, Hit). They then read wheel colliders, audio sources,
/// PlayerPrefs, the one-shot list and GUI.drawn. Any test that needs missions first runs 55 frames,
/// because the loading test shows they are not ready after 49.
/// </summary>
public class job_tests{
	game_scene s;
	WheelCollider front, back;
	
	/// <summary>
	/// The saved mission is set to 0 before Build, so every scene starts at mission 0. After one
	/// frame, engine_work is forced on so that driving tests skip the start-up sound sequence.
	/// Wheel 0 is a steering front wheel and wheel 2 a driven rear wheel, as wheel_setup asserts.
	/// </summary>
	public job_tests(){
		PlayerPrefs.SetInt("mission", 0);
		s = game_scene.Build();
		Engine.Frame();
		s.vehicle.engine_work = true;
		front = s.car.wheel[0].collider;
		back = s.car.wheel[2].collider;
	}
	
	/// <summary>
	/// Waits out mission loading (55 frames) and then enters the given mission's trigger with the
	/// player car's body collider, which starts that mission's event.
	/// </summary>
	void Running(int mission){
		game_scene.Run(55);
		s.Enter(mission, game_scene.Body(s.car).transform);
	}
	
	[Fact]
	public void wheel_setup(){
		ClassWheel[] w = s.car.wheel;
		Assert.Equal(4, w.Length);
		Assert.Equal(0.35f, front.radius, 3);
		Assert.Equal((0.3f, 20000f, 200f, 2f), (front.suspensionDistance, front.suspensionSpring.spring, front.suspensionSpring.damper, front.mass));
		// Each string is "front motor" for one wheel, so the first two wheels steer and the last
		// two drive.
		Assert.Equal(new[]{ "True False", "True False", "False True", "False True" }, w.Select(x => x.front + " " + x.motor));
		// The rear pair has more sideways grip than the front pair, 1.5 against 1.2.
		Assert.Equal(new[]{ 1.2f, 1.2f, 1.5f, 1.5f }, w.Select(x => x.collider.sidewaysFriction.extremumValue));
		Assert.Equal(1, back.forwardFriction.extremumValue);
		Assert.Same(s.game.sound_skid, s.car.audio_skid.clip);
		Assert.Equal(new float[]{ 0, 20, 50, 90, 130, 180, 600 }, s.car.gear_speed_max);
	}
	
	[Fact]
	public void driving_forward(){
		// Forward input for one frame puts 39.6 torque on the rear wheel only and sets the state
		// to Move.
		s.Drive(1, 0, 0, 1);
		Assert.Equal(39.6f, back.motorTorque, 1);
		Assert.Equal(0, front.motorTorque);
		Assert.Equal("Move", s.car.doing);
	}
	
	[Fact]
	public void driving_rules(){
		// With 40 as the second argument, the rear wheel gets no torque and a 60 brake instead.
		s.Drive(1, 40, 0, 1);
		Assert.Equal((0f, 60f), (back.motorTorque, back.brakeTorque));
		// Reverse input together with a third argument of 100 brakes the front wheel at 100 and
		// zeroes throttle. The car does not yet switch to reversing.
		s.Drive(-1, 5, 100, 1);
		Assert.Equal((100f, 0f, false), (front.brakeTorque, s.vehicle.throttle, s.vehicle.back_speed));
		// Once that brake argument is 0, reverse input drives the rear wheel at -39.6 and sets
		// back_speed.
		s.Drive(-1, 5, 0, 1);
		Assert.Equal(-39.6f, back.motorTorque, 1);
		Assert.True(s.vehicle.back_speed);
		s.Drive(0, 0, 0, 1);
		Assert.Equal((60f, "Idle"), (back.brakeTorque, s.car.doing));
		// With the engine off, throttle gives no torque and only a 10 brake.
		s.vehicle.engine_work = false;
		s.Drive(1, 0, 0, 1);
		Assert.Equal((0f, 10f), (back.motorTorque, back.brakeTorque));
	}
	
	[Fact]
	public void steering_and_wheels(){
		// Full steer held for 30 frames turns the front wheel to 39.4 and leaves the rear at 0.
		// The wheel mesh yaw is accepted anywhere in a 10-degree band.
		s.vehicle.steer = 1;
		s.Drive(0, 0, 0, 30);
		Assert.Equal(39.4f, front.steerAngle, 1);
		Assert.Equal(0, back.steerAngle);
		Assert.InRange(s.car.wheel[0]._transform.localEulerAngles.y, 73.8f, 83.8f);
		Assert.Equal(0.35f, s.car.wheel[0]._transform.position.y, 3);
		// A 1000 value with 18 as the second argument cuts steering to 20.7 over 6 frames. The
		// center of mass sits at -0.9.
		s.Drive(0, 18, 1000, 6);
		Assert.Equal(20.7f, front.steerAngle, 1);
		Assert.Equal(-0.9f, s.car.rigidbody.centerOfMass.y, 3);
		Assert.Equal(72, s.car.wheel[0]._rotation.x, 1);
		// Lifting the car off the ground for one frame drops the wheel mesh to -0.3 local. This
		// matches the 0.3 suspension distance checked in wheel_setup.
		s.car.transform.position = new Vector3(0, 3, 0);
		Engine.Frame();
		Assert.Equal(-0.3f, s.car.wheel[0]._transform.localPosition.y, 3);
	}
	
	[Fact]
	public void engine_sound(){
		s.vehicle.engine_work = false;
		// After 45 frames the start clip still plays and the engine is still off. Ten more frames
		// switch to the looping gear clip and turn the engine on.
		s.car.EngineStart();
		game_scene.Run(45);
		Assert.Equal(("engine_start", false), (s.car.sound_engine.clip.name, s.vehicle.engine_work));
		game_scene.Run(10);
		Assert.Equal(("gear", true, true), (s.car.sound_engine.clip.name, s.car.sound_engine.loop, s.vehicle.engine_work));
		s.Drive(0, 0, 1000, 2);
		Assert.Equal(1.5f, s.car.sound_engine.pitch);
		// Stopping resets pitch to 1 from the 1.5 reached while driving. EngineWork turns the
		// engine straight on, and the car moves at 30 along z.
		s.car.EngineStop();
		Assert.Equal(("engine_stop", false, 1f), (s.car.sound_engine.clip.name, s.vehicle.engine_work, s.car.sound_engine.pitch));
		s.car.EngineWork();
		Assert.Equal((true, 30f), (s.vehicle.engine_work, s.car.rigidbody.velocity.z));
	}
	
	[Fact]
	public void skid_sound(){
		// Slips of 5 and 7 make no skid, but a forward slip of -8 does, at volume 0.5. So the sign
		// of the slip alone does not prevent skidding.
		front.ground_hit = new WheelHit{ sidewaysSlip = 5, forwardSlip = 7 };
		Engine.Frame();
		Assert.False(s.car.audio_skid.isPlaying);
		front.ground_hit = new WheelHit{ sidewaysSlip = 2, forwardSlip = -8 };
		Engine.Frame();
		Assert.True(s.car.audio_skid.isPlaying);
		Assert.Equal(0.5f, s.car.audio_skid.volume, 3);
		// With no slip, the skid keeps playing and fades to 0.3 after 10 frames, then stops within
		// 15 more.
		front.ground_hit = new WheelHit();
		game_scene.Run(10);
		Assert.True(s.car.audio_skid.isPlaying);
		Assert.Equal(0.3f, s.car.audio_skid.volume, 3);
		game_scene.Run(15);
		Assert.False(s.car.audio_skid.isPlaying);
	}
	
	[Fact]
	public void crash_sound(){
		Collider body = game_scene.Body(s.car);
		// An impact of 20 on the body plays exactly one crash clip, at volume 0.4, where the body
		// is.
		s.car.OnCollisionEnter(game_scene.Hit(new GameObject("wall").transform, body, 20));
		AudioSource shot = game_scene.Shots().Single();
		Assert.Contains(shot.clip, s.game.sound_car_crush);
		Assert.Equal(0.4f, shot.volume, 3);
		Assert.Equal(body.transform.position, shot.transform.position);
	}
	
	[Fact]
	public void collision_rules(){
		Collider body = game_scene.Body(s.car), cop_body = game_scene.Body(s.cop_car);
		// A hit from the walker, a hit on a wheel collider and a weak hit of 5 each play no crash
		// sound.
		s.car.OnCollisionEnter(game_scene.Hit(s.walker.transform, body, 20));
		s.car.OnCollisionEnter(game_scene.Hit(new GameObject("wall").transform, front, 20));
		s.car.OnCollisionEnter(game_scene.Hit(new GameObject("wall").transform, body, 5));
		Assert.Empty(game_scene.Shots());
		s.cop_car.OnCollisionEnter(game_scene.Hit(body.transform, cop_body, 10));
		s.car.OnCollisionEnter(game_scene.Hit(cop_body.transform, body, 15));
		// The cop car ramming the player sets danger only when a cop sits in it, not when the
		// walker does.
		game_scene.Sit(s.walker, s.cop_car.GetComponent<sc_vehicle>());
		s.cop_car.OnCollisionEnter(game_scene.Hit(body.transform, cop_body, 15));
		Assert.False(s.player.danger);
		game_scene.Sit(s.cop, s.cop_car.GetComponent<sc_vehicle>());
		s.cop_car.OnCollisionEnter(game_scene.Hit(body.transform, cop_body, 15));
		Assert.True(s.player.danger);
	}
	
	[Fact]
	public void stop_vehicle(){
		// StopVehicle overrides the torque left by the previous Drive on all four wheels. It also
		// zeroes throttle and sets the state to Stop.
		s.Drive(1, 0, 0, 1);
		s.car.StopVehicle(500);
		Engine.Frame();
		Assert.All(s.car.wheel, w => Assert.Equal((500f, 0f), (w.collider.brakeTorque, w.collider.motorTorque)));
		Assert.Equal((0f, "Stop"), (s.vehicle.throttle, s.car.doing));
	}
	
	[Fact]
	public void loading(){
		// With mission 1 saved, mission 0 is hidden, mission 1 shown, and mission 1's collider is
		// the only minimap entry.
		PlayerPrefs.SetInt("mission", 1);
		s = game_scene.Build();
		game_scene.Run(49);
		Assert.Empty(s.game.minimap_objects);
		game_scene.Run(5);
		Assert.Equal(1, s.missions.mission_num);
		Assert.Equal((false, true), (s.Mission(0).gameObject.activeInHierarchy, s.Mission(1).gameObject.activeInHierarchy));
		Assert.Same(s.Mission(1).FindChild("collider"), s.game.minimap_objects.Single()._object);
	}
	
	[Fact]
	public void loading_rules(){
		// With test set and mission 1's event list emptied, mission_num stays 1 and no minimap
		// entry is added.
		s = game_scene.Build();
		s.missions.test = true;
		s.missions.mission_num = 1;
		s.Mission(1).GetComponent<sc_mission>().@event.Clear();
		game_scene.Run(55);
		Assert.Equal(1, s.missions.mission_num);
		Assert.Empty(s.game.minimap_objects);
	}
	
	[Fact]
	public void starting_a_mission(){
		game_scene.Run(55);
		// A walker entering does not start the event. The player car does, which also enables skip
		// and clears the minimap.
		s.Enter(0, s.walker.transform);
		Assert.Equal((false, false, 1), (s.Event(0), s.missions.button_skip.enabled, s.game.minimap_objects.Count));
		s.Enter(0, game_scene.Body(s.car).transform);
		Assert.Equal((true, true, 0), (s.Event(0), s.missions.button_skip.enabled, s.game.minimap_objects.Count));
	}
	
	[Fact]
	public void starting_rules(){
		game_scene.Run(55);
		// The cop car's body does not start the mission, but the player's own transform does.
		s.Enter(0, game_scene.Body(s.cop_car).transform);
		Assert.False(s.Event(0));
		s.Enter(0, s.player.transform);
		Assert.True(s.Event(0));
	}
	
	[Fact]
	public void skip_and_restart(){
		// Restart is off until a mission runs. Pressing it keeps mission 0, ends the event and
		// restores the minimap marker.
		Assert.False(s.missions.button_restart.enabled);
		Running(0);
		Assert.True(s.missions.button_restart.enabled);
		s.Press(s.missions.button_restart);
		Assert.Equal((0, false, 1), (s.missions.mission_num, s.Event(0), s.game.minimap_objects.Count));
		Engine.Frame();
		// Skip advances to mission 1 and saves it, but pays no money and plays no sound.
		s.Press(s.missions.button_skip);
		Assert.Equal((1, 1, 0), (s.missions.mission_num, PlayerPrefs.GetInt("mission"), s.player_sc.money));
		Assert.False(s.missions.label_1.gameObject.activeInHierarchy);
		Assert.Empty(game_scene.Shots());
	}
	
	[Fact]
	public void mission_end(){
		Running(0);
		sc_missions m = s.missions;
		sc_man bandit = m.CreateObject(s.bandit, new Vector3(), new Vector3(), 0).GetComponent<sc_man>();
		sc_vehicle van = m.CreateObject(s.van, new Vector3(), new Vector3(), 0).GetComponent<sc_vehicle>();
		Transform box = m.CreateObject(s.box, new Vector3(), new Vector3(), 0);
		// The bandit sits in the van and the player is moved to team 2, so the completion can be
		// seen to undo both.
		game_scene.Sit(bandit, van);
		s.player.team = 2;
		m.MissionComplate(true, 100, false, false);
		Engine.Frame();
		Assert.Equal((100, 1, "mission_complete"), (s.player_sc.money, PlayerPrefs.GetInt("mission"), game_scene.Shots().Single().clip.name));
		Assert.Contains(("Mission complete", Color.green), GUI.drawn);
		Assert.Equal(("Idle", true, true, false, 0), (bandit.doing, bandit.dellete, van.dellete, (bool)box, s.player.team));
		Assert.DoesNotContain(van.place, p => p.man);
		Assert.Equal((true, false), (s.Mission(1).gameObject.activeInHierarchy, s.Mission(0).FindChild("event_0").gameObject.activeSelf));
		Assert.Empty(m.objects);
		// After 250 frames the label is hidden and the bandit and van are destroyed.
		game_scene.Run(250);
		Assert.False(m.label_1.gameObject.activeInHierarchy);
		Assert.False(bandit || van);
		// Failing in language 1 keeps mission 1 and the money, plays mission_failed and draws the
		// language-1 label in red.
		s.game.language = 1;
		m.MissionComplate(false, 100, false, false);
		Engine.Frame();
		Assert.Equal((1, 100, "mission_failed"), (m.mission_num, s.player_sc.money, game_scene.Shots().Last().clip.name));
		Assert.Contains(("Миссия провалена", Color.red), GUI.drawn);
	}
	
	[Fact]
	public void keys_m_and_n(){
		// Releasing M fails mission 0. Releasing N completes it, paying 5000 and moving to mission
		// 1.
		Input.keys_up.Add(KeyCode.M);
		game_scene.Run(2);
		Assert.Equal((0, "Mission failed"), (s.missions.mission_num, s.missions.label_1.text));
		Input.keys_up.Add(KeyCode.N);
		game_scene.Run(2);
		Assert.Equal((1, 5000, "Mission complete"), (s.missions.mission_num, s.player_sc.money, s.missions.label_1.text));
	}
	
	[Fact]
	public void create_object(){
		Running(0);
		// The clone is placed at the given position and rotation and listed in objects in creation
		// order. Type 0 adds no minimap entry, which is why the box is missing from it.
		Transform bandit = s.missions.CreateObject(s.bandit, new Vector3(5, 0, 5), new Vector3(0, 90, 0), 2);
		Transform box = s.missions.CreateObject(s.box, new Vector3(), new Vector3(), 0);
		Assert.Equal(new Vector3(5, 0, 5), bandit.position);
		Assert.Equal(90, bandit.localEulerAngles.y, 3);
		Assert.NotSame(s.bandit, bandit);
		Assert.Equal((2, bandit), (s.game.minimap_objects.Single().type, s.game.minimap_objects.Single()._object));
		Assert.Equal(new[]{ bandit, box }, s.missions.objects);
	}
	
	[Fact]
	public void help_and_text(){
		s.game.language = 1;
		// The help text is drawn in the current language's entry and is gone after 250 frames.
		s.missions.DrawHelp(new[]{ "Find the van", "Найди фургон" });
		Engine.Frame();
		Assert.Contains(("Найди фургон", Color.white), GUI.drawn);
		game_scene.Run(250);
		Assert.DoesNotContain(GUI.drawn, d => d.text == "Найди фургон");
		GUI.drawn.Clear();
		// DrawText draws the string twice, black first and then white.
		s.missions.DrawText(new Vector2(10, 10), "Money", new GUIStyle());
		Assert.Equal(new[]{ ("Money", Color.black), ("Money", Color.white) }, GUI.drawn);
	}
}
