/*
 * Enum of sound effect identifiers, grouped by blank lines. Values follow declaration order, so
 * inserting a member renumbers every member after it.
 */
using UnityEngine;

public enum SoundsNames
{
    //GLOBAL
    CANNON_POP,
    GO,
    SURPRISE_COLLECT,
    LOGO,
    BUTTON_PRESS,

    OBJECT_CHACED,
    OBJECT_CHACED_1,
    OBJECT_CHACED_2,
    OBJECT_CHACED_3,
    OBJECT_CHACED_4,
    OBJECT_CHACED_5,
    END_MATCH,
    BUTTON_HAND,
    LOOP_STRETCHING,

    BALL_CHACHED,

    GUI_MOVEMENT_1,
    GUI_MOVEMENT_2,

    POP,
    BOING,
    BOING_2,

    COUNTDOWN_1,
    COUNTDOWN_2,
    COUNTDOWN_3,
    COUNTDOWN_GO,
    LIGHT,
    WIN,
    OPEN_DOOR
}
