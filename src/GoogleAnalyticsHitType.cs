/*
 * Enum of eight hit kinds, from page views through to timing hits.
 */
using UnityEngine;

public enum GoogleAnalyticsHitType
{
	PAGEVIEW,
	APPVIEW,
	EVENT,
	TRANSACTION,
	ITEM,
	SOCIAL,
	EXCEPTION,
	TIMING
}
