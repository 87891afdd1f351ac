/*
 * Switches the parent Tower into STATE_REWIND when startRewind is called; Start must run first to
 * find that Tower, and with none found the call does nothing.
 */
using UnityEngine;

[System.Serializable]
public class scr_start_rewind : MonoBehaviour {
	Tower _scr_tower;
	mk_parameter _params;

	
	public virtual void Start () {
		_scr_tower = this.GetComponentInParent(typeof(Tower)) as Tower;
		GameObject _scr_p = GameObject.Find("_script");
		_params = _scr_p.GetComponent("mk_parameter") as mk_parameter;

	}
	
	public virtual void startRewind () {
		if(_scr_tower ){
			_scr_tower.setState(mk_parameter.STATE_REWIND);
		}
	}
	
	public virtual void RotateParent () {
	}
	
	public virtual void Main () {
	}
}
