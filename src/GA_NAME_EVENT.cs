/*
 * Enum of four event-name values, numbered from zero in declaration order.
 */
using UnityEngine;
public enum GA_NAME_EVENT
{
	MAIN,
	GAME,
	ROUND,
	PARENTAL_CONTROL
}
