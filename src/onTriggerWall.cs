/*
 * Sends a going tower back when its arm trigger touches something: while the parent Tower is in
 * STATE_GO, touching any object whose name contains "wall_" returns it, and touching another
 * tower's "collision_arm" returns it if that tower is rotating or has moved farther.
 */
using UnityEngine;

[System.Serializable]
public class onTriggerWall : MonoBehaviour {
	Tower scr_tower;
	mk_parameter scr_params;
	public virtual void Start () {
	scr_tower = this.GetComponentInParent(typeof(Tower)) as Tower;
		GameObject _scr_p = GameObject.Find("_script");
		scr_params = _scr_p.GetComponent("mk_parameter") as mk_parameter;
	}
	
	public virtual void OnTriggerEnter (Collider col) {
		if((scr_tower == null) ){
			return;
		}

		if(object.Equals(scr_tower.getState(), mk_parameter.STATE_GO) && col.gameObject.name.Contains("wall_")){
			scr_tower.setState(mk_parameter.STATE_RETURN);
		}else if(object.Equals(scr_tower.getState(), mk_parameter.STATE_GO) && col.gameObject.name == "collision_arm"){
			Tower scr_tw_v = col.gameObject.GetComponentInParent(typeof(Tower)) as Tower;
			if(object.Equals(scr_tw_v.getState(), mk_parameter.STATE_ROTATE)){
				scr_tower.setState(mk_parameter.STATE_RETURN);
			}else if(scr_tw_v && (scr_tower.getMoveDistance() < scr_tw_v.getMoveDistance())){
				scr_tower.setState(mk_parameter.STATE_RETURN);
			}
		}
		
	}
	
	public virtual void Main () {
	}
}
