using UnityEngine;

// A label that a touch inside its rect presses.
public class Button : gui_label{
	public bool IsDownPressed (){
		return enabled && Input.GetMouseButtonDown(0) && rect.Contains(Input.mousePosition);
	}
}
