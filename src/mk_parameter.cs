/*
 * Holds the inspector-tuned gameplay and AI values on the _script object. It also holds static
 * state codes, counts and a global list of surprises in play, which other scripts read and update.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class mk_parameter : MonoBehaviour
{
	[HeaderAttribute("Gameplay Settings")] public float HAND_SPEED_ROTATION;
	public float HAND_MOVE_RANGE;
	public float TIME_MATCH;
	public float HAND_SPEED_MOVE;
	public float HAND_SPEED_RETURN;
	public float HAND_SPEED_ENTER;
	public float MAX_TIME_INACTIVE;
	[HeaderAttribute("IA Settings")] public float TIME_DECISION;
	public float DISTANCE_TARGET;
	public float ANGLE_TO_TARGET;
	public float[] HANDICAP_ROUND_WIN;
	/// <summary>
	/// Shared by every instance; mk_derby_main clears it at the start of each demo and each match.
	/// </summary>
	[NonSerialized] public static UnityScript.Lang.Array ar_surprises_in_game = new UnityScript.Lang.Array();
	[NonSerialized] public static int STATE_ROTATE = 1;
	/// <summary>
	/// STATE_START and ARM_WAIT have no initializer and are 0.
	/// </summary>
	[NonSerialized] public static int STATE_START;
	[NonSerialized] public static int STATE_GO = 2;
	[NonSerialized] public static int STATE_RETURN = 3;
	[NonSerialized] public static int STATE_REWIND = 4;
	[NonSerialized] public static int STATE_COLLECT = 5;
	[NonSerialized] public static int STATE_WIN = 6;
	[NonSerialized] public static int STATE_WAIT_TO_SELECT = 7;
	[NonSerialized] public static int STATE_SELECTED = 8;
	[NonSerialized] public static int STATE_END_TUTORIAL = 9;
	[NonSerialized] public static int STATE_DEACTIVATE = 100;
	[NonSerialized] public static float WAIT_COLLECT = 1f;
	[NonSerialized] public static float WAIT_START = 2f;
	[NonSerialized] public static int NUM_PLAYER = 4;
	[NonSerialized] public static int NUM_MAX_WIN = 3;
	[NonSerialized] public static int ARM_START = 1;
	[NonSerialized] public static int ARM_WAIT;
	[NonSerialized] public static int ARM_INDICATE = 2;
	[NonSerialized] public static int ARM_TAKE = 3;

	public static void RemoveSurprise(GameObject go)
	{
		var _i = 0;
		// Linear search: only the first matching entry is removed, and an object not in the list
		// leaves the list unchanged.
		for (; _i < ar_surprises_in_game.length; _i++) if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(go, ar_surprises_in_game[_i])) break;
		if (_i < ar_surprises_in_game.length) ar_surprises_in_game.RemoveAt(_i);
	}

	public void Main()
	{
	}

	public mk_parameter()
	{
		// Default set at construction; a value saved in the scene or prefab replaces it when Unity
		// deserializes the component.
		MAX_TIME_INACTIVE = 5f;
	}
}
