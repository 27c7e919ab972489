// Stand-in for the Unity engine, not the engine: sound, time, input, saved settings and the GUI, with no
// sound card, keyboard or screen. The host sets the input; GUI.drawn keeps what was drawn this frame.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class AudioClip : Object {
	public float length;
}

public class AudioSource : Behaviour {
	float _volume = 1, started;
	bool playing;
	public AudioClip clip;
	public bool loop;
	public float pitch = 1;
	public float volume { get => _volume; set => _volume = Math.Clamp(value, 0, 1); }
	// A clip that does not loop stops once it has played its length.
	public bool isPlaying => playing && clip && (loop || Time.time - started < clip.length);
	public void Play() { playing = true; started = Time.time; }
	public void Stop() => playing = false;

	// Plays the clip once on a new object "One shot audio" at the point.
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
		AudioSource s = new GameObject("One shot audio").AddComponent<AudioSource>();
		s.transform.position = position;
		s.clip = clip;
		s.volume = volume;
		s.Play();
	}
}

public static class Time {
	public static float deltaTime { get; internal set; }
	public static float time { get; internal set; }
}

public enum KeyCode { M = 109, N = 110 }

public static class Input {
	public static List<KeyCode> keys_up = new();
	public static bool mouse_down;
	public static Vector3 mousePosition;
	public static bool GetKeyUp(KeyCode key) => keys_up.Contains(key);
	public static bool GetMouseButtonDown(int button) => button == 0 && mouse_down;
}

public static class PlayerPrefs {
	static Dictionary<string, int> prefs = new();
	public static int GetInt(string key) => prefs.GetValueOrDefault(key);
	public static void SetInt(string key, int value) => prefs[key] = value;
}

public static class GUI {
	public static Color color = Color.white;
	public static List<(string text, Color color)> drawn = new();
	public static void Label(Rect position, string text, GUIStyle style) => drawn.Add((text, color * style.normal.textColor));
}

[Serializable]
public class GUIStyle { public GUIStyleState normal = new(); }
public class GUIStyleState { public Color textColor = Color.white; }
public class HideInInspector : Attribute {}
