/*
 * Looks up the player's Tower and the mk_parameter and mk_derby_main components on the "_script"
 * object once in Start, while Update does nothing each frame.
 */
using System;
using UnityEngine;

[System.Serializable]
public class tower_input : MonoBehaviour {
	public Transform player;
	Tower _scr_tower;
	mk_parameter _scr_param;
	
	mk_derby_main _main;
	
	public virtual void Start () {
		// player has to be assigned before Start runs, because its Tower component is read here.
		_scr_tower = player.GetComponent("Tower") as Tower;
		GameObject __script = GameObject.Find("_script");
		_scr_param = __script.GetComponent("mk_parameter") as mk_parameter;
		
		_main = __script.GetComponent("mk_derby_main") as mk_derby_main;
	}
	
	public virtual void Update () {
	}
	
	public virtual void Main () {}
}
