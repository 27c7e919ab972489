/*
 * Runs a chain of missions kept as children of this object: the saved mission index picks one
 * child, and the player touching that child's trigger collider, on foot or while driving, starts
 * it. Start reads the index and finds the game and player components, then one second later
 * ActivateMissions switches on only the current mission and marks its collider on the minimap.
 * Update watches that trigger, toggles the skip and restart buttons and times the help and result
 * labels. MissionComplate moves the index on or keeps it, removes everything made through
 * CreateObject and calls ActivateMissions again, so each mission's end sets up the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class sc_missions : MonoBehaviour
{
	private Transform game_ob;
	private sc_game game_sc;
	private sc_player player_sc;

	public Transform player;
	public Transform _camera;

	public AudioClip sound_mc;
	public AudioClip sound_mf;
	public AudioClip sound_timer;

	public Button button_skip;
	public Button button_restart;

	/// <summary>
	/// Filled by CreateObject; MissionComplate removes each entry and then empties the list.
	/// </summary>
	public List<Transform> objects = new List<Transform>();

	/// <summary>
	/// Index of the current mission child, read from PlayerPrefs key "mission" in Start unless test
	/// is set, in which case the Inspector value is kept.
	/// </summary>
	public int mission_num;

	public bool test;

	public gui_label label_timer;
	public gui_label label_0;
	public gui_label label_1;

	/// <summary>
	/// Indexed by game_sc.language; in each entry, item 0 is the success message and item 1 the
	/// failure message that Update shows after MissionEnd.
	/// </summary>
	public ClassLanguage[] text_mc;

	public sc_object_death[] drugs;
	public Transform[] drug_points;
	[HideInInspector]
	public int[] weapon_type;

	private sc_mission mission_script;

	private Transform mission_transform;
	private Transform mission_collider;
	private Transform mission_points;
	private Transform point;

	private int condition_0;

	private float help_timer;
	private float misend_timer;
	private float timer;

	/// <summary>
	/// True from the player touching the trigger until MissionComplate; while true the trigger is
	/// ignored and the skip and restart buttons are enabled.
	/// </summary>
	private bool activate;
	private bool help;
	private bool mission_end;
	private bool complete;

	/// <summary>
	/// Help lines set by DrawHelp, one per language index.
	/// </summary>
	private string[] text;

	public void Start ()
	{
		if (test == false) {
			mission_num = PlayerPrefs.GetInt ("mission");
		}
		
		game_ob = GameObject.Find ("Game").transform;
		game_sc = game_ob.GetComponent<sc_game> ();
		player_sc = game_ob.GetComponent<sc_player> ();

		weapon_type = new int[16];
		weapon_type [0] = 40;
		weapon_type [1] = 40;
		weapon_type [2] = 41;
		weapon_type [3] = 11;
		weapon_type [4] = 6;
		weapon_type [5] = 12;
		weapon_type [6] = 7;
		weapon_type [7] = 15;
		weapon_type [8] = 14;
		weapon_type [9] = 13;
		weapon_type [10] = 10;
		weapon_type [11] = 16;
		weapon_type [12] = 30;
		weapon_type [13] = 17;
		weapon_type [14] = 18;
		weapon_type [15] = 19;

		// The first ActivateMissions runs one second after Start, once game_sc has been found.
		Invoke ("AfterStart", 1);
	}

	public void AfterStart ()
	{
		ActivateMissions ();
	}

	public void Update ()
	{
		if (mission_collider && activate == false) {
			if (mission_collider.GetComponent<sc_trigger> ().collision) {
				// A vehicle driven by the player counts as the player, so collision becomes the
				// driver; a hit on a man's child collider becomes the man's root, so the test
				// below finds the sc_man holding the player flag.
				Transform collision = mission_collider.GetComponent<sc_trigger> ().collision;
				if (collision.root.GetComponent<sc_vehicle> () != null && 
					collision.root.GetComponent<sc_vehicle> ().driver != null && 
					collision.root.GetComponent<sc_vehicle> ().driver.GetComponent<sc_man> ().player == true) {
					collision = collision.root.GetComponent<sc_vehicle> ().driver;
				} else if (collision.root.GetComponent<sc_man> () != null) {
					collision = collision.root;
				}

				if (collision.GetComponent<sc_man> () != null && collision.GetComponent<sc_man> ().player)
					ActivateMission ();
			}
		}

		if (activate) {
			if (button_skip.enabled == false) {
				button_skip.enabled = true;
			}
            if (button_restart.enabled == false)
            {
                button_restart.enabled = true;
            }
            if (button_skip.IsDownPressed ()) {
				MissionComplate(false, 0, true, false);
			}
            if (button_restart.IsDownPressed())
            {
                MissionComplate(false, 0, false, true);
            }
		}
		else
        {
            if (button_restart.enabled == true)
            {
                button_restart.enabled = false;
            }
            if (button_skip.enabled == true) {
				button_skip.enabled = false;
			}
		}

		if (help) {
			label_0.text = text [game_sc.language];
			help_timer += Time.deltaTime;
			// The help label stays up for five seconds after the last DrawHelp call, because
			// DrawHelp resets help_timer.
			if (help_timer > 5) {
				label_0.gameObject.SetActive (false);
				help_timer = 0;
				help = false;
			}
		}

		if (mission_end) {
			if (complete) {
				label_1.text = text_mc [game_sc.language].language [0];
				label_1.gui_style.normal.textColor = Color.green;
			}
			else {
				label_1.text = text_mc [game_sc.language].language [1];
				label_1.gui_style.normal.textColor = Color.red;
			}
			misend_timer += Time.deltaTime;
			if (misend_timer > 5) {
				label_1.gameObject.SetActive (false);
				misend_timer = 0;
				mission_end = false;
			}
		}

		// M fails the current mission and N completes it with 5000 money, whether or not the
		// mission was activated.
		if (Input.GetKeyUp (KeyCode.M)) {
			MissionComplate (false, 0, false, false);
		}

		if (Input.GetKeyUp (KeyCode.N)) {
			MissionComplate (true, 5000, false, false);
		}
	}

	public virtual void ActivateMission ()
	{
        objects.Clear();
		// Removes the start marker from the minimap and fires event 0 of the chosen mission.
		game_sc.DeleteMinimapObject (mission_collider, null);
		mission_script.SetEvent (0);
		activate = true;
	}


	public virtual void ActivateMissions ()
	{
		// Child i is found by the name Mission_i but shown or hidden by its index, so child i must
		// be named Mission_i. A mission with no events gets no marker and is not switched on. If
		// mission_num is past the last child, every child is hidden.
		for (int i = 0; i < transform.childCount; i++) { 
			if (i == mission_num) {
				mission_transform = transform.FindChild ("Mission_" + i);
				mission_script = mission_transform.GetComponent<sc_mission> ();
				mission_collider = mission_transform.FindChild ("collider");
				mission_points = mission_transform.FindChild ("points");

				if (mission_script.@event.Count > 0) {
					game_sc.CreateMinimapObject (0, mission_collider, mission_collider.position);
					transform.GetChild (i).gameObject.SetActive (true);
				}
			} else {
				transform.GetChild (i).gameObject.SetActive (false);
			}
		}
	}

	public virtual Transform CreateObject (Transform _object, Vector3 _pos, Vector3 _rot, int _minimap)
	{
		// The copy is added to objects so MissionComplate can remove it; a _minimap of 0 or less
		// gives it no minimap marker.
		Transform ob = (Transform)Instantiate (_object, _pos, Quaternion.Euler (_rot));
		if (_minimap > 0) {
			game_sc.CreateMinimapObject (_minimap, ob, ob.position);
		}
		objects.Add (ob);
		return ob;
	}

	/// <summary>
	/// _skip advances the saved mission with no money, sound or message.
	/// _restart keeps mission_num, so the same mission is set up again.
	/// </summary>
	public virtual void MissionComplate (bool _success, int _money, bool _skip, bool _restart)
	{
		// Example: on mission 3, a success or a skip saves 4 and ActivateMissions then sets up
		// Mission_4; a failure or a restart leaves 3, so Mission_3 is set up again.
		if (_skip) {
			mission_num++;
			PlayerPrefs.SetInt ("mission", mission_num);
		} else {
			if (_success) {
				mission_num++;
				if (_money > 0) {
					player_sc.MoneyAdd (_money);
				}
				PlayerPrefs.SetInt ("mission", mission_num);
				if (sound_mc)
					AudioSource.PlayClipAtPoint (sound_mc, transform.position, 1);
			} else {
                if (!_restart)
                {
                    if (!_success && sound_mf)
                        AudioSource.PlayClipAtPoint(sound_mf, transform.position, 1);
                }
			}
		}

		game_sc.DeleteAllMinimapObject ();
		// The finished mission's events are cleared before ActivateMissions moves mission_script to
		// the next mission; before the first ActivateMissions there is no mission to clear.
		if (mission_script)
			mission_script.ClearEvents ();
		ActivateMissions ();

		// Skip and restart show no result message.
		if (!_skip && !_restart)
			MissionEnd (_success);

		timer = 0;
		condition_0 = 0;
		point = null;
		activate = false;

		// Men and vehicles are only flagged with dellete, after men leave any vehicle and drop
		// their band boss; other objects are destroyed at once. Entries already destroyed fail the
		// null test and are skipped.
		for (int i = 0; i < objects.Count; i++) {
			if (objects [i] != null) {
				if (objects [i].GetComponent<sc_man> () != null) {
					if (!objects [i].GetComponent<sc_man> ().death && objects [i].GetComponent<sc_man> ().doing == "sit_vehicle")
						objects [i].GetComponent<sc_man> ().GoOutVehicle ();
					if (objects [i].GetComponent<sc_band> () != null)
						objects [i].GetComponent<sc_band> ().boss = null;
					objects [i].GetComponent<sc_man> ().dellete = true;
				} else if (objects [i].GetComponent<sc_vehicle> () != null) {
					objects [i].GetComponent<sc_vehicle> ().health_bar = false;
					objects [i].GetComponent<sc_vehicle> ().dellete = true;
				} else
					Destroy (objects [i].gameObject);
			}
		}

		objects.Clear ();
		// The player's team goes back to 0 after every end, skip or restart.
		player.GetComponent<sc_man> ().team = 0;
		label_timer.enabled = false;
	}

	public virtual void MissionEnd (bool _success)
	{
		// Update colours this label green or red from complete and hides it after five seconds.
		label_1.gameObject.SetActive (true);
		complete = _success;
        misend_timer = 0;
		mission_end = true;
	}

	public virtual void DrawText (Vector2 _position, string _text, GUIStyle _style)
	{
		// The text is drawn twice, black and then white offset by 4 pixels, for a shadowed look;
		// Unity GUI calls like these only work when called from OnGUI.
		GUI.color = Color.black;
		GUI.Label (new Rect (_position.x, _position.y, 100, 100), _text, _style);
		GUI.color = Color.white;
		GUI.Label (new Rect (_position.x + 4, _position.y + 4, 100, 100), _text, _style);
	}

	public virtual void DrawHelp (string[] _text)
	{
		// Calling this again while help is showing replaces the text and restarts the five
		// seconds.
		text = _text;
		label_0.gameObject.SetActive (true);
		help_timer = 0;
		help = true;
	}

	public virtual void Main ()
	{}
}
