/*
 * Shows a prompt asking for one randomly chosen swipe direction and checks the user's next mouse
 * or touch drag against it. StartGesture picks the direction, sets the text, shows the canvas with
 * an enter animation and stores which action to run. Update waits for the animation to finish,
 * records the press position and, on release, compares the displacement with the required
 * direction. A matching swipe hides the prompt and opens the login or a terms link. Anything else
 * hides it with an exit animation, and both outcomes are reported to the UI canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentalControlCheck : MonoBehaviour {
    Text text;
    Animation anim;
    Canvas gui;

    PARENTAL_CONTROL_GESTURE required_gesture;
    PARENTAL_CONTROL_ACTION action_to_take;

    /// <summary>
    /// This is the least distance in pixels the swipe must travel along its required axis.
    /// </summary>
    public float minimum_distance=150.0f;
    /// <summary>
    /// The sideways movement must stay below this fraction of the movement along the required axis.
    /// </summary>
    public float direction_factor_tolerance = 0.66f;
    Vector3 initial_touch_pos;

    UI_Canvas ui_canvas;

    void Awake()
    {
        text = GetComponentInChildren<Text>();
        anim = GetComponent<Animation>();
        gui = GetComponent<Canvas>();

        ui_canvas = GameObject.Find("Canvas").GetComponent<UI_Canvas>();
    }

    void Start () {
    }
	
	void Update () {
        // Input is only read while the prompt is visible and its animation has finished, so
        // presses and releases during the enter animation are ignored.
        if (!gui.enabled)
            return;

        if (anim.isPlaying)
            return;

        if (required_gesture == PARENTAL_CONTROL_GESTURE.GESTURE_FAILED)
        {
            gui.enabled = false;
        }



        if (Input.GetMouseButtonDown(0))
        {
            initial_touch_pos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Differences are start minus end, and screen y grows upward, so a swipe up or right
            // gives negative values and a swipe down or left gives positive ones.
            float x_diff = initial_touch_pos.x - Input.mousePosition.x;
            float y_diff = initial_touch_pos.y - Input.mousePosition.y;

            bool gesture_performed = false;

            switch (required_gesture) {
                case PARENTAL_CONTROL_GESTURE.SWIPE_UP:
                    // With the defaults, a drag from (100,100) to (160,400) gives x_diff -60 and
                    // y_diff -300. Since 60 is under 300 × 0.66 = 198 and -300 is below -150, it
                    // counts as up.
                    if (Mathf.Abs(x_diff) < Mathf.Abs(y_diff)*direction_factor_tolerance &&
                        (y_diff < -minimum_distance))
                    {
                        //SWIPE UP
                        gesture_performed = true;
                    }
                    break;
                case PARENTAL_CONTROL_GESTURE.SWIPE_DOWN:
                    if (Mathf.Abs(x_diff) < Mathf.Abs(y_diff) * direction_factor_tolerance &&
                        (y_diff> minimum_distance))
                    {
                        //SWIPE DOWN
                        gesture_performed = true;
                    }
                    break;
                case PARENTAL_CONTROL_GESTURE.SWIPE_LEFT:
                    if (Mathf.Abs(y_diff) < Mathf.Abs(x_diff) * direction_factor_tolerance &&
                        (x_diff > minimum_distance))
                    {
                        //SWIPE LEFT
                        gesture_performed = true;
                    }
                    break;
                case PARENTAL_CONTROL_GESTURE.SWIPE_RIGHT:
                    if (Mathf.Abs(y_diff) < Mathf.Abs(x_diff) * direction_factor_tolerance &&
                        (x_diff < -minimum_distance))
                    {
                        //SWIPE RIGHT
                        gesture_performed = true;
                    }
                    break;
            }

            // Any release that does not match, including a plain tap, counts as a failed attempt.
            if (gesture_performed)
            {
                GesturePerformedCorrectly();
            }
            else
            {
                //PERFORMED THE WRONG GESTURE
                GestureFailed();
            }


        }

    }

    public void StartGesture(PARENTAL_CONTROL_ACTION action)
    {
        // Integer Random.Range excludes the upper bound, so only the four swipes are picked, never
        // GESTURE_FAILED.
        required_gesture = (PARENTAL_CONTROL_GESTURE)Random.Range(0, (int)PARENTAL_CONTROL_GESTURE.GESTURES_NUM);

        ui_canvas.setFont(text);

        switch (required_gesture)
        {
            case PARENTAL_CONTROL_GESTURE.SWIPE_UP:
                text.text = Localization.getText("MKChallenge.Parental_1");
                break;
            case PARENTAL_CONTROL_GESTURE.SWIPE_DOWN:
                text.text = Localization.getText("MKChallenge.Parental_2");
                break;
            case PARENTAL_CONTROL_GESTURE.SWIPE_LEFT:
                text.text = Localization.getText("MKChallenge.Parental_3");
                break;
            case PARENTAL_CONTROL_GESTURE.SWIPE_RIGHT:
                text.text = Localization.getText("MKChallenge.Parental_4");
                break;
        }

        gui.enabled = true;
        anim.Play("ParentalControlEnter");
        action_to_take = action;
    }

    public void GesturePerformedCorrectly()
    {
        gui.enabled = false;

        switch (action_to_take) {
            case PARENTAL_CONTROL_ACTION.OPEN_LOGIN:
                MKServices2015.OpenLogin();
                break;
            case PARENTAL_CONTROL_ACTION.TERMS_CONDITIONS:
                Application.OpenURL(Localization.getText("MKChallenge.Terms_link"));
                break;
        }
        

        ui_canvas.GA_ParentalControl(GA_TYPE_EVENT.SUCCESS.ToString());


    }

    public void GestureFailed()
    {
        gui.enabled = false;
        anim.Play("ParentalControlExit");
        ui_canvas.GA_ParentalControl(GA_TYPE_EVENT.FAIL.ToString());
    }
}
