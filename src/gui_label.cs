/*
 * Each OnGUI call draws text inside rect, using gui_style.
 */
using UnityEngine;

public class gui_label : MonoBehaviour{
	public Rect rect;
	public string text;
	public GUIStyle gui_style;
	
	public void OnGUI (){
		GUI.Label(rect, text, gui_style);
	}
}
