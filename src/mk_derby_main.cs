/*
 * Holds the game state machine and the shared actions on every tower in ar_player. setState
 * changes state_game, returning early when the value is unchanged, and runs the entry work for the
 * new state. Update spawns surprises through the spawn animator in the game and menu states; the
 * menu state runs an AI-only demo. checkWinner ends a round when a tower reaches five surprises,
 * hands the winner to the camera cutscene and moves to end of round or end of match according to
 * the win count. The canvas and the cutscene call back into restartGame, gotoMenu, viewLogo and
 * the other public methods.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class mk_derby_main : MonoBehaviour
{
	public Animator animSpawn;
	public AnimationCurve delta_spawn;
	public Text txt_result;
	/// <summary>
	/// Left at its default of 0.
	/// </summary>
	[NonSerialized] public static int STATE_MENU;
	public Transform[] ar_player;
	public Tower[] _towers;
	private GameObject canvas_home_page;
	private Animator anim_canvas;
	private mk_parameter scr_params;
	private Portal scr_portal;
	private float timer_game;
	public int num_round;
	private float timer_spawn;
	private float next_spawn;
	private int state_game;
	[NonSerialized] public static int STATE_RESET = -1;
	[NonSerialized] public static int STATE_WAIT_GAME = 1;
	[NonSerialized] public static int STATE_GAME = 2;
	[NonSerialized] public static int STATE_END_ROUND = 3;
	[NonSerialized] public static int STATE_END_MATCH = 4;
	[NonSerialized] public static int STATE_EXTRA_ROUND = 5;
	[NonSerialized] public static int STATE_SELECT = 6;
	[NonSerialized] public static int STATE_TUTORIAL = 7;
	private GameObject logo_plane;
	public bool selectable;
	[NonSerialized] private static float TIME_TO_WAIT = 3;
	[NonSerialized] private static float TIME_TO_SPAWN = 5;
	private GameObject tutorial;
	public bool demo_game;
	public float ga_time_round;
	public bool pause_mode;
	public bool button_clicked;
	public int ga_n_ia_activate;
	public int ga_num_round;

	public void Start()
	{
		timer_game = 0;
		num_round = 0;
		ga_n_ia_activate = 0;
		demo_game = false;
		var _controller = GameObject.Find("_script");
		scr_params = (mk_parameter)_controller.GetComponent("mk_parameter");
		var _portal = GameObject.Find("enviroment/spawn");
		scr_portal = (Portal)_portal.GetComponent("Portal");
		canvas_home_page = GameObject.Find("Canvas/home_page");
		anim_canvas = (Animator)GameObject.Find("Canvas").transform.GetComponent("Animator");
		logo_plane = GameObject.Find("global/logo_plane");
		logo_plane.SetActive(false);
		tutorial = GameObject.Find("Canvas/tutorialPlay_page");
		selectable = false;
		// state_game starts at 0, which equals STATE_MENU, so it is moved to STATE_RESET first;
		// otherwise setState would return without entering the menu.
		state_game = STATE_RESET;
		setState(STATE_MENU);
	}

	public virtual void Update()
	{
		if (state_game == STATE_GAME || state_game == STATE_MENU)
		{
			timer_spawn += Time.deltaTime;
			timer_game += Time.deltaTime;
			if (tutorial.activeSelf) tutorial.SetActive(false);
			// next_spawn comes from the delta_spawn curve sampled at the elapsed fraction of
			// TIME_MATCH. The timer keeps growing while the portal is busy, so a spawn can fire
			// late but is not dropped.
			if (!(timer_spawn <= next_spawn) && scr_portal.isFreeToSpawn())
			{
				animSpawn.SetTrigger("play_anim");
				timer_spawn = 0;
				setNextSpawn();
			}
		}
		if (state_game == STATE_GAME) ga_time_round += Time.deltaTime;
		if (state_game == STATE_SELECT)
		{
			// During selection, a tower that grabs something is returned to waiting-to-select
			// instead of collecting; this assumes exactly NUM_PLAYER towers.
			for (var _i = 0; _i < mk_parameter.NUM_PLAYER; _i++) if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_towers[_i].getState(), mk_parameter.STATE_COLLECT)) _towers[_i].setState(mk_parameter.STATE_WAIT_TO_SELECT);
		}
		// Escape quits the application only from the menu.
		if (state_game == STATE_MENU && Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
	}

	/// <summary>
	/// Counts the towers whose state is STATE_SELECTED.
	/// </summary>
	public virtual int checkTower()
	{
		var _value = 0;
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_obj.getState(), mk_parameter.STATE_SELECTED)) _value++;
		}
		return _value;
	}

	public virtual void restartGame()
	{
		// After a match end, only the canvas reset animation plays and state_game stays
		// STATE_END_MATCH; otherwise the next round starts.
		if (state_game == STATE_END_MATCH) anim_canvas.SetTrigger("reset");
		else
		{
			setState(STATE_GAME);
			anim_canvas.SetTrigger("start_game");
		}
	}

	public virtual void startDemoGame()
	{
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.resetRound(true);
			_obj.ai_player = true;
			_obj.setState(mk_parameter.STATE_START);
		}
		demo_game = true;
		mk_parameter.ar_surprises_in_game.Clear();
	}

	public virtual void startGame()
	{
		mk_parameter.ar_surprises_in_game.Clear();
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.refreshSelectableTower();
		}
		setState(STATE_GAME);
		GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("GA_startMatch");
	}

	public virtual void startTutorial()
	{
		resetSurprises();
		setState(STATE_TUTORIAL);
	}

	public virtual void initCountDown()
	{
		logo_plane.SetActive(true);
		selectable = false;
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_obj.getState(), mk_parameter.STATE_WAIT_TO_SELECT)) _obj.activateTower(true);
		}
	}

	public virtual void exitPause()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		pause_mode = false;
		resetAllButton();
	}

	public virtual void startPause()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		pause_mode = true;
		resetAllButton();
	}

	public virtual void resetAllButton()
	{
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.resetButton();
		}
	}

	public virtual void setState(object p_state)
	{
		// The values are compared boxed, so passing the current state returns before any entry
		// work.
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state_game, p_state)) return;
		var _oldState = state_game;
		state_game = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(p_state);
		// The screen is kept awake in STATE_GAME. The menu branch below then calls exitPause,
		// which sets NeverSleep after this line.
		if (state_game == STATE_GAME) Screen.sleepTimeout = SleepTimeout.NeverSleep;
		else Screen.sleepTimeout = SleepTimeout.SystemSetting;
		if (state_game == STATE_TUTORIAL) resetAllButton();
		else if (state_game == STATE_MENU)
		{
			exitPause();
			ga_n_ia_activate = 0;
			canvas_home_page.SetActive(true);
			startDemoGame();
			selectable = false;
		}
		else if (state_game == STATE_GAME)
		{
			pause_mode = false;
			ga_n_ia_activate = 0;
			ga_time_round = 0;
			for (var _i = 0; _i < ar_player.Length; _i++)
			{
				var _obj = (Tower)ar_player[_i].GetComponent("Tower");
				// resetRound gets true only when the previous state was STATE_END_MATCH, that is,
				// when a new match starts.
				_obj.resetRound(_oldState == STATE_END_MATCH);
				_obj.setState(mk_parameter.STATE_START);
			}
		}
		else if (state_game == STATE_END_ROUND)
		{
			num_round++;
			var _rounds = num_round;
			// Example with TIME_MATCH 60: after round two, timer_game becomes 60 * 0.2 * 2 = 24,
			// so the next round starts 40 percent in. Entering STATE_GAME doesn't reset it, and
			// from round four on it stays at 48.
			if (_rounds > 4) _rounds = 4;
			timer_game = scr_params.TIME_MATCH * 0.2f * _rounds;
			endMatch();
		}
		else if (state_game == STATE_END_MATCH)
		{
			// The round count is copied to ga_num_round before both counters are cleared.
			ga_num_round = num_round;
			timer_game = 0;
			num_round = 0;
			endMatch();
		}
	}

	public virtual void checkWinner()
	{
		var _winner = getWinnerRound();
		// No tower has five surprise wins yet.
		if (_winner < 0) return;
		// In the menu demo, a winner only clears and restarts the demo, with no cutscene.
		if (getState() == STATE_MENU)
		{
			resetSurprises();
			resetTowersPoints();
			endMatch();
			startDemoGame();
		}
		else
		{
			var _tower_obj = (Tower)ar_player[_winner].GetComponent("Tower");
			var _camera = GameObject.Find("global/Main Camera");
			cutscene_result _cutscene = (cutscene_result)_camera.GetComponent("cutscene_result");
			_cutscene.setWinnerTower(_tower_obj);
			var _time_round = (int)ga_time_round;
			GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("GA_endRound", _time_round);
			anim_canvas.SetTrigger("end_game");
			// The value setWin returns is compared with NUM_MAX_WIN, which is 3, to choose between
			// match end and round end.
			var _value = _tower_obj.setWin();
			if (_value >= mk_parameter.NUM_MAX_WIN)
			{
				setState(STATE_END_MATCH);
			}
			else setState(STATE_END_ROUND);
		}
	}

	public virtual void startText()
	{
	}

	/// <summary>
	/// Returns the ar_player index of the first tower with at least five surprise wins, or -1 if
	/// there is none; ties go to the lowest index.
	/// </summary>
	public virtual int getWinnerRound()
	{
		var _id = -1;
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			if (_obj.getSurpriseWin() >= 5)
			{
				_id = _i;
				break;
			}
		}
		return _id;
	}

	public virtual void setNextSpawn()
	{
		next_spawn = delta_spawn.Evaluate(timer_game / scr_params.TIME_MATCH);
	}

	public virtual int getState()
	{
		return state_game;
	}

	/// <summary>
	/// Used by round end, match end and the return to menu. Surprises are deactivated at the
	/// portal, every tower is deactivated with idle jumps off, and the spawn timer restarts.
	/// </summary>
	public virtual void endMatch()
	{
		scr_portal.DeactvateSurprise();
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.deactivateTower();
			_obj.surpriseIdleOff();
		}
		timer_spawn = 0;
	}

	public virtual void resetTowersPoints()
	{
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.resetMatch();
			_obj.activateTower(false);
			_obj.first_select = true;
		}
	}

	public virtual void viewLogo()
	{
		logo_plane.SetActive(true);
		resetSurprises();
		timer_spawn = 0;
		timer_game = 0;
		num_round = 0;
		setState(STATE_SELECT);
	}

	public virtual void gotoMenu()
	{
		button_clicked = false;
		logo_plane.SetActive(false);
		setState(STATE_MENU);
		resetSurprises();
		resetTowersPoints();
		endMatch();
		// setState(STATE_MENU) already runs startDemoGame on a state change; this call runs again
		// after surprises and points are reset.
		startDemoGame();
	}

	public virtual void resetSurprises()
	{
		scr_portal.resetSurprises();
		for (var _i = 0; _i < ar_player.Length; _i++)
		{
			var _obj = (Tower)ar_player[_i].GetComponent("Tower");
			_obj.resetRound(false);
		}
	}

	public virtual float getPercTime()
	{
		// Returns the elapsed fraction in STATE_GAME, 1 in STATE_WAIT_GAME and 0 otherwise. The
		// fraction is not clamped, so it exceeds 1 if a round runs past TIME_MATCH.
		return state_game == STATE_GAME ? timer_game / scr_params.TIME_MATCH : state_game == STATE_WAIT_GAME ? 1f : 0;
	}

	public void Main()
	{
	}
}
