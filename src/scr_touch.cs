/*
 * Caches its own Animator, the main camera's Animator and the mk_derby_main component on
 * "_script", and moves the game into STATE_GAME when StartGame is called, which needs Start to
 * have run.
 */
using UnityEngine;

[System.Serializable]
public class scr_touch : MonoBehaviour {
	Animator animText;
	mk_derby_main scr_main;
	Animator cam_anim;
	
	public virtual void Start () {
		animText = GetComponent("Animator") as Animator;
		GameObject camC = GameObject.Find("global/Main Camera");
		cam_anim = camC.GetComponent("Animator") as Animator;
		
		GameObject __script = GameObject.Find("_script");
		scr_main = __script.GetComponent("mk_derby_main") as mk_derby_main;
	}
	
	public virtual void Update () {
		if((Input.GetMouseButtonDown(0) || (Input.touchCount > 0))){
			if(scr_main.getState() == mk_derby_main.STATE_WAIT_GAME){
			}
		}
	}
	
	public virtual void StartGame () {
		scr_main.setState(mk_derby_main.STATE_GAME);
	}
	
	public virtual void Main () {
	}
}
