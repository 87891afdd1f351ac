/*
 * Runs the round-winner cutscene on the camera through four Update timers, each idle while
 * negative and counting once set to 0. setWinnerTower starts a 1.2 second wait, after which the
 * camera animation is picked from the winner's name. Once activeSorprise has run, it repeats every
 * 0.8 seconds to reveal each collected surprise, then lights the tower and starts a 0.8 second
 * wait that puts the tower in its win state. endCutScene clears the round and starts a 2.5 second
 * wait that restarts play and reports the result to the canvas.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class cutscene_result : MonoBehaviour
{
	private Tower winner_tower;
	private mk_parameter scr_params;
	private Animator cam_anim;
	/// <summary>
	/// Values written to the camera Animator's anim_camera integer, chosen by selectAnimCamera from
	/// the winning tower's name.
	/// </summary>
	[NonSerialized] public static int TOWER_ORANGE = 1;
	[NonSerialized] public static int TOWER_GREEN = 2;
	[NonSerialized] public static int TOWER_VIOLET = 3;
	[NonSerialized] public static int TOWER_BLUE = 4;
	private bool start_move_camera;
	private float wait_action;
	private int view_surprise;
	private float time_surprise;
	private float time_end;
	private int end_one_time;
	public float tmp_reset;

	public void Start()
	{
		var _controller = GameObject.Find("_script");
		scr_params = (mk_parameter)_controller.GetComponent("mk_parameter");
		winner_tower = null;
		start_move_camera = false;
		cam_anim = (Animator)GetComponent("Animator");
		wait_action = -1;
		time_surprise = -1;
		time_end = -1;
		tmp_reset = -1;
	}

	public virtual void Update()
	{
		if (!(wait_action < 0))
		{
			wait_action += Time.deltaTime;
			if (!(wait_action <= 1.2f))
			{
				startCutscene();
				wait_action = -1;
				// Reset here so the first reveal shows ar_collected[0]; each later 0.8 second tick
				// increments it before revealing the next one.
				view_surprise = 0;
			}
		}
		if (!(time_surprise < 0))
		{
			time_surprise += Time.deltaTime;
			if (!(time_surprise <= 0.8f))
			{
				view_surprise++;
				activeSorprise();
			}
		}
		if (!(time_end < 0))
		{
			time_end += Time.deltaTime;
			if (!(time_end <= 0.8f))
			{
				winner_tower.setState(mk_parameter.STATE_WIN);
				time_end = -1;
				// Arms endCutScene, which returns at once while end_one_time is negative, so its
				// body runs once per cutscene.
				end_one_time = 0;
			}
		}
		if (!(tmp_reset < 0))
		{
			tmp_reset += Time.deltaTime;
			if (!(tmp_reset <= 2.5f))
			{
				tmp_reset = -1;
				var _script = GameObject.Find("_script");
				var _derby = (mk_derby_main)_script.GetComponent("mk_derby_main");
				// restartGame leaves state_game unchanged after a match end, so the check below
				// still sees STATE_END_MATCH and reports the match rather than the round.
				_derby.restartGame();
				var _playerName = winner_tower._name;
				if (winner_tower.ai_player) _playerName = "IA";
				if (_derby.getState() == mk_derby_main.STATE_END_MATCH) GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("GA_endMatch", _playerName);
				else GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("GA_endRoundWin", winner_tower._name);
			}
		}
	}

	public virtual void endCutScene()
	{
		if (end_one_time < 0) return;
		end_one_time = -1;
		cam_anim.SetInteger("anim_camera", -1);
		var _script = GameObject.Find("_script");
		var _derby = (mk_derby_main)_script.GetComponent("mk_derby_main");
		_derby.resetSurprises();
		winner_tower.deactivateTower();
		_derby.startText();
		time_end = -1;
		tmp_reset = 0;
	}

	public virtual void activeSorprise()
	{
		// Example with three collected surprises: reveals happen at view_surprise 0, 1 and 2; the
		// call with 3 lights the tower, plays every win animation and stops the reveal timer.
		if (view_surprise >= winner_tower.ar_collected.length)
		{
			winner_tower.refreshLight();
			time_end = 0;
			time_surprise = -1;
			GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxLight");
			for (var _i = 0; _i < winner_tower.ar_collected.length; _i++)
			{
				GameObject _collected = winner_tower.ar_collected[_i] as GameObject;
				var _surprise = (define_surprise)_collected.transform.GetComponent("define_surprise");
				_surprise.playAnimWin();
			}
		}
		else
		{
			// The sound id grows with each reveal: the first surprise plays OBJECT_CHACED_1, the
			// second OBJECT_CHACED_2, and so on.
			GameObject.Find("Audio").GetComponent("AudioController").SendMessage("PlaySound_id", (int)SoundsNames.OBJECT_CHACED+view_surprise+1);
			var _collected = winner_tower.ar_collected[view_surprise] as GameObject;
			_collected.SetActive(true);
			var _obj = winner_tower.ar_loc_surpise[view_surprise];
			var _parentLoc = _obj is Transform ? (Transform)_obj : (Transform)Boo.Lang.Runtime.RuntimeServices.Coerce(_obj, typeof(Transform));
			Transform _starParent = null;
			// The stars are expected as the first child of each location; a location with no
			// children leaves _starParent null and plays no stars.
			if (_parentLoc.childCount > 0) _starParent = _parentLoc.GetChild(0);
			var _psystem = _starParent ? (ParticleSystem)_starParent.gameObject.GetComponent(typeof(ParticleSystem)) : null;
			if (_psystem) _psystem.Play();
			time_surprise = 0;
		}
	}

	public virtual void startCutscene()
	{
		cam_anim.SetInteger("anim_camera", Boo.Lang.Runtime.RuntimeServices.UnboxInt32(selectAnimCamera(winner_tower.name)));
	}

	public virtual void setWinnerTower(Tower p_tower)
	{
		wait_action = 0;
		winner_tower = p_tower;
	}

	/// <summary>
	/// Returns a boxed 1 to 4 for the four tower names and null for any other name; startCutscene
	/// unboxes the result.
	/// </summary>
	public virtual object selectAnimCamera(string p_name)
	{
		object _val = null;
		if (p_name == "tower_orange")
			_val = TOWER_ORANGE;
		else if (p_name == "tower_violet")
			_val = TOWER_VIOLET;
		else if (p_name == "tower_green")
			_val = TOWER_GREEN;
		else if (p_name == "tower_blue") _val = TOWER_BLUE;
		return _val;
	}

	public void Main()
	{
	}
}
