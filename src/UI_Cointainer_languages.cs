/*
 * Passes the end of the language container's animation on to the canvas, finding UI_Canvas again
 * if Awake found none, so endAnimLang clears its wait flag.
 */
using UnityEngine;

public class UI_Cointainer_languages : MonoBehaviour {

    private UI_Canvas ui_canvas;

    void Awake()
    {
        ui_canvas = FindObjectOfType<UI_Canvas>();
    }

    public void endAnim(int n)
    {
        if (ui_canvas == null)
            ui_canvas = FindObjectOfType<UI_Canvas>();
        ui_canvas.endAnimLang();
    }

    void Update()
    {

    }
}
