/*
 * Places the camera, slides the towers and side scenery so the arena meets the left screen edge,
 * and turns presses into tower commands. repositionArena fills arr_TouchThing with one corner
 * rectangle per tower, and Update retries it until its raycast hits. Each frame, touch, mouse or
 * space input goes through checkAction to actionTower, which drives the Tower state according to
 * the mk_derby_main state. Awake must run first so pos_x_ref and scr_main are set.
 */
using System;
using UnityScript.Lang;
using UnityEngine;

[System.Serializable]
public struct TouchThing {
    public Rect _rect;
    public Tower _tower;
}

[Serializable]
public class setCamera : MonoBehaviour {
	public Transform _camera_loc;
	public Transform _camera_taget;
	public Transform[] _obj_move_ovest;
	public Transform[] _obj_move_est;
	mk_derby_main scr_main;
	mk_parameter scr_params;
	
	/// <summary>
	/// repositionArena fills slots 0 to 3 as green, blue, violet, orange; an unfilled slot keeps a
	/// zero-sized Rect, which contains no point.
	/// </summary>
	public TouchThing[] arr_TouchThing;
	[NonSerialized]
	public static int atakState = Animator.StringToHash("Base.Atak1");
	float pos_x_ref;
	public float step;
	/// <summary>
	/// Set on the first raycast hit, which stops Update from retrying, even if tower_green then
	/// turns out to be missing.
	/// </summary>
	public bool validRepositioning;
	
	public setCamera () {
		arr_TouchThing = new TouchThing[mk_parameter.NUM_PLAYER];
	}
	
	public virtual void Awake () {
		transform.position = _camera_loc.position;
		Camera cam = GetComponent<Camera>();
		cam.fieldOfView = 23.5F;
		
		GameObject _script = GameObject.Find("_script");
		scr_main = _script.GetComponent("mk_derby_main") as mk_derby_main;
		
		scr_params = _script.GetComponent("mk_parameter") as mk_parameter;
		
		GameObject go = GameObject.Find("global/cube_reference");
		pos_x_ref = go.transform.position.x;
	}
	
	public virtual void Start () {
		this.repositionArena();
		
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		 
	}
	
	public virtual void Update () {
		if(!(validRepositioning)){
			this.repositionArena();
		}
		
		// Each touch is handled on its own, so fingers in two corners drive two towers at once.
		if(((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))){
			int touch_index = 0;
			Touch []touches = Input.touches;
			for (; touch_index < touches.Length; touch_index++){
				Touch tmp_touch = touches[touch_index];
				if((tmp_touch.phase == TouchPhase.Began)){
					Debug.Log("touch position Began  ::"+ tmp_touch.position);
					checkAction(true, tmp_touch.position);
				}
				if((tmp_touch.phase == TouchPhase.Ended)){
					checkAction(false,tmp_touch.position);
				}
				
			}
		}else {
			if ( Input.GetMouseButtonDown ( 0 ) )   {
				checkAction(true, Input.mousePosition);	
				
			} 
			if( Input.GetMouseButtonUp( 0 ) )   {
				// left mouse button was released this frame
				checkAction(false,Input.mousePosition);
				
			}
		}
		// test :::
		if(Input.GetKeyDown(KeyCode.Space)){
			// Simulates a press and release at a fixed screen point on every platform.
			checkAction(true, new Vector2(44,480));
			Debug.Log("Premuto Space");
		}
		if(Input.GetKeyUp(KeyCode.Space)){
			checkAction(false, new Vector2(44,480));
			Debug.Log("Rilasciato Space");
		}
	}
	
	/// <summary>
	/// Each rectangle spans under half the screen in both axes, so the corners never overlap and at
	/// most one tower gets the input.
	/// </summary>
	public virtual void checkAction ( bool p_down, Vector2 p_position ) {
		for(int i=0; i < mk_parameter.NUM_PLAYER; i++) {
			if((arr_TouchThing[i]._rect).Contains(p_position)){
				
				actionTower(arr_TouchThing[i]._tower, p_down);
			}
		}
	}
	
	/// <summary>
	/// Branches run in order: a paused game ignores input, the tutorial serves only BLUE, a release
	/// toggles selection, play hands an AI tower to the player, and otherwise a press starts the
	/// arm and a release pulls it back.
	/// </summary>
	public virtual void actionTower ( Tower p_tower, bool p_down ) {
		if(scr_main.pause_mode){
			return;
		}
		
		// Read once so every branch tests the state from before this input.
		int actuStage = (int)p_tower.getState();
		if(scr_main.getState() == mk_derby_main.STATE_TUTORIAL){
			if(p_tower._name == "BLUE"){
				if(p_down){
					GameObject pl_page= GameObject.Find("Canvas/tutorialPlay_page");
					Transform trans_pl_page = pl_page.transform;
					Animator anim_tut = trans_pl_page.GetComponent("Animator") as Animator;
					// A press launches the tower only while the tutorial page waits, and it
					// restores normal time; any other press is swallowed by the return.
					if(anim_tut.GetCurrentAnimatorStateInfo(0).IsName("tutorial_wait_action")){
						GameObject __canvas = GameObject.Find("Canvas");
						__canvas.GetComponent("UI_Canvas").SendMessage("playSfxButton");
						Time.timeScale = 1.0f;
						p_tower.setDeltaTimeArm( false );
						p_tower.setState( mk_parameter.STATE_GO );
						anim_tut.SetTrigger("idle");
					}
					return;
				}else{
					if( actuStage == mk_parameter.STATE_GO){
						if(!p_tower.getSurprise()){
							p_tower.setState( mk_parameter.STATE_RETURN );
						}
					}
				}
			}
			return;
		}else if(actuStage == mk_parameter.STATE_WAIT_TO_SELECT && !p_down && scr_main.selectable){
			p_tower.setState(mk_parameter.STATE_SELECTED);
			GameObject __canvas = GameObject.Find("Canvas");
			__canvas.GetComponent("UI_Canvas").SendMessage("playSfxButton");
		}else if(actuStage == mk_parameter.STATE_SELECTED && !p_down && scr_main.selectable){
			p_tower.setState(mk_parameter.STATE_WAIT_TO_SELECT);
			
			// After a deselection, a zero from checkTower plays "no_ready_pregame" on the canvas.
			if((scr_main.checkTower() == 0)){
				// non è selezionabile
				GameObject canvas = GameObject.Find("Canvas");
				Transform ui_canvas_tr = canvas.transform;
				Animator anim_UI = ui_canvas_tr.GetComponent("Animator") as Animator;
				anim_UI.SetTrigger("no_ready_pregame");

			}
			GameObject __canvas = GameObject.Find("Canvas");
			__canvas.GetComponent("UI_Canvas").SendMessage("playSfxButton");
		}else if(p_tower.ai_player){
			if((p_tower && (scr_main.getState() == mk_derby_main.STATE_GAME))){

				GameObject __listnerComponentCanvas = GameObject.Find("Canvas");
				__listnerComponentCanvas.GetComponent("UI_Canvas").SendMessage("GA_enterGame", p_tower._name);
				p_tower.setPlayer();
			}
			
		
		}else if(p_down){
			if((p_tower && (scr_main.getState() == mk_derby_main.STATE_GAME))){
				// A press is ignored while the tower is starting, rewinding, returning or
				// collecting, or while getSurprise is set.
				if((actuStage != mk_parameter.STATE_START) && (actuStage != mk_parameter.STATE_REWIND) && (actuStage != mk_parameter.STATE_RETURN) && (actuStage != mk_parameter.STATE_COLLECT)){

					if(!p_tower.getSurprise()){

						GameObject __canvas = GameObject.Find("Canvas");
						__canvas.GetComponent("UI_Canvas").SendMessage("playSfxButton");

						p_tower.resetTimerInctive();
						p_tower.setState( mk_parameter.STATE_GO );
					}
				}
			}
		}else{
			if((p_tower && (scr_main.getState() == mk_derby_main.STATE_GAME))){
				// Only a tower still going is returned, so releasing after onTriggerWall already
				// sent it back changes nothing.
				if((actuStage == mk_parameter.STATE_GO)){
					if(!p_tower.getSurprise()){
						p_tower.setState( mk_parameter.STATE_RETURN );
					}
				}
			}
		}
	}
	
	public virtual float getOffset () {
		Camera cmr = GetComponent<Camera>();
		float ratio = cmr.aspect;
		float offset = (ratio * 3.630000f) - 5.330000f;
		
		Debug.Log("OFFSET :: "+offset);
		
		return 1.1f;
		
	}
	
	/// <summary>
	/// The ray starts one pixel from the left edge at half height and hits layer 9 only, within 100
	/// units. Example: with pos_x_ref 5 and a hit at x 3, shift is 2, so green, violet and each
	/// _obj_move_ovest go to x - 2, while blue, orange and each _obj_move_est go to x + 2.
	/// </summary>
	public virtual void repositionArena () {
		int layerMask = 1 << 9;
		Ray mRay = Camera.main.ScreenPointToRay( new Vector3(1, Screen.height* 0.5f )  );
		RaycastHit mRayHit = default(RaycastHit);
		
		if(Physics.Raycast(mRay,out mRayHit, 100, layerMask)){
			validRepositioning = true;
			GameObject  go = GameObject.Find("tower_green");
			if(go == null){
				return;
			}
			
			float shift = pos_x_ref - mRayHit.point.x;
			
			go.transform.position = new Vector3(go.transform.position.x - shift, go.transform.position.y, go.transform.position.z);
			// The rectangles depend on the object name alone, not on the new position.
			this.setTowerToPlay(0, go);
			
			GameObject go_blue = GameObject.Find("tower_blue");
			go_blue.transform.position = new Vector3(go_blue.transform.position.x + shift, go_blue.transform.position.y, go_blue.transform.position.z);
			setTowerToPlay(1, go_blue);
			
			GameObject go_violet = GameObject.Find("tower_violet");
			go_violet.transform.position = new Vector3(go_violet.transform.position.x - shift, go_violet.transform.position.y, go_violet.transform.position.z);
			setTowerToPlay(2, go_violet);
			
			GameObject go_orange = GameObject.Find("tower_orange");
			go_orange.transform.position = new Vector3(go_orange.transform.position.x + shift, go_orange.transform.position.y, go_orange.transform.position.z);
			setTowerToPlay(3, go_orange);
			int i;
			for(i = 0; i < _obj_move_ovest.Length; i++) {
					_obj_move_ovest[i].position = new Vector3(_obj_move_ovest[i].position.x - shift, _obj_move_ovest[i].position.y, _obj_move_ovest[i].position.z);
				}
			int j;
		
			for(j = 0; j < _obj_move_est.Length; j++) {
					_obj_move_est[j].position = new Vector3(_obj_move_est[j].position.x + shift, _obj_move_est[j].position.y, _obj_move_est[j].position.z);
				}
		}
	}
	
	/// <summary>
	/// The (Rect) unboxing needs a non-null result, which only the four tower names produce.
	/// </summary>
	public virtual void setTowerToPlay ( int p_n, GameObject p_tower ) {
		Rect area = (Rect)getRectToTouch(p_tower);
		arr_TouchThing[p_n]._rect = area;
		arr_TouchThing[p_n]._tower = p_tower.GetComponent("Tower") as Tower;
	}
	
	public virtual object  getRectToTouch ( GameObject p_parent ) {
		return setRectInput_tmp(p_parent.name);
	}
	
	public virtual object  setRectInput_tmp ( string p_name ) {
		// Integer math truncates: a 1366 by 768 screen gives w_input 298 (1366 * 224 / 1024 =
		// 298.8) and h_input 170.
		int w_input = Screen.width * 224 / 1024;		//  le dimensioni dei bottoni sono 224x160 rispetto 1024 x 720
		int h_input = Screen.height * 160 / 720;
		
		object rect_global = null;
		switch(p_name){
		case "tower_blue":
			// Rects use screen pixels from the bottom-left, as touch and mouse positions do, so
			// blue is bottom-right, orange top-right, violet top-left and green bottom-left.
			rect_global = new Rect(Screen.width - w_input, 0,  w_input, h_input);
			break;
		case "tower_orange":
			rect_global = new Rect(Screen.width - w_input, Screen.height - h_input,  w_input, h_input);
			break;
		case "tower_violet":
			rect_global = new Rect(0, Screen.height - h_input,  w_input, h_input);
			break;
		case "tower_green":
			rect_global = new Rect(0, 0,  w_input, h_input);
			break;
		}
		
		return rect_global;
	}
	
	public virtual Rect BoundsToScreenRect ( Bounds bounds ) {
		// Corners are projected through Camera.main, not this object's Camera.
		Vector3 topLeft = Camera.main.WorldToScreenPoint(   new Vector3(bounds.min.x, bounds.min.y, bounds.min.z));
		
		Vector3 bottomRight = Camera.main.WorldToScreenPoint(  new Vector3(bounds.max.x, bounds.max.y, bounds.max.z));
		// Screen z is depth, so the rect takes x and y.
		return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
		
	}
	
	public virtual void Main () {}
}
