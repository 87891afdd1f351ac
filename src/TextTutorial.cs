/*
 * Enum of three tutorial text steps plus no_text, numbered 0 to 3.
 */
using UnityEngine;

public enum TextTutorial
{
    text_1,
    text_2,
    text_3,
    no_text
}
