/*
 * Keeps a money count; MoneyAdd changes it by any amount, including negative ones.
 */
using UnityEngine;

[System.Serializable]
public class sc_player : MonoBehaviour{
	public int money;
	
	public void MoneyAdd (int _money){
		money += _money;
	}
}
