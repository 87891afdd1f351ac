/*
 * Enum of twelve event-type values, numbered from zero in declaration order.
 */
using UnityEngine;
 
public enum GA_TYPE_EVENT
{
	PLAY,
	OPTIONS,
	CHANGE_LANGUAGE,
	BANNER,
	MKAPP,
	START,
	END,
	EXIT,
	TIME,
	FAIL,
	SUCCESS,
	IA
}
