/*
 * Runs the tutorial in two passes tracked by b_enter. Start caches the tutorial page Animator, the
 * spawn point, the four towers and mk_derby_main. startTutorial, called from UI_Canvas, fades the
 * page in, calls mk_derby_main.startTutorial and locks the towers; tut_anim_link's endFadeIn and
 * endFadeOut then call setupTutorial and actionTutorial. On the first pass setupTutorial spawns a
 * surprise, Update fires fade_out after TIME_WAIT, and actionTutorial starts a timer after which
 * Update waits for the blue arm to aim at the surprise. The second pass removes the surprise and
 * returns through UI_Canvas.exitTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class cutscene_tutorial : MonoBehaviour {


    private Animator anim_gui;
    private GameObject surprise_tut;

    private mk_derby_main main;
    /// <summary>
    /// Seconds after setupTutorial before Update fires fade_out.
    /// </summary>
    private float TIME_WAIT = 0.8f;
    /// <summary>
    /// Seconds actionTutorial waits before Update starts checking the arm's aim.
    /// </summary>
    private float TIME_GO = 3.2f;
    /// <summary>
    /// Degrees within which the arm counts as aimed at the surprise.
    /// </summary>
    private float ANGLE_TO_TARGET = 7;
    /// <summary>
    /// -1 means idle; 0 or more is the elapsed time in seconds. time_target_go works the same way.
    /// </summary>
    private float wait_fadeout;
    private float time_target_go;
    private List<Tower> towers = new List<Tower>();
    
    private Transform loc_surprise;
    private Transform loc_wait_tutorial;
    private Transform go_arm;
    private Tower tower_blue;
    /// <summary>
    /// True on the first pass of the tutorial and false on the second; actionTutorial flips it.
    /// </summary>
    private bool b_enter;

    private GameObject tut_page;
    /// <summary>
    /// Localization keys indexed by (int)TextTutorial.
    /// </summary>
    public string[] texts_tutorial;
    public GameObject logo_obj;
    public GameObject tutorial_page_req;

    public GameObject tut_image;

    private GameObject button_blue;
    private GameObject go_text_tutorial;
    

    void Start()
	{
		Transform go_canvas = GameObject.Find("Canvas/tutorialPlay_page").transform;
		
        anim_gui = go_canvas.GetComponent<Animator>();

        // Called while the page is still active so setTutorialText can find and cache the text
        // object before the page is deactivated below; GameObject.Find skips inactive objects.
        this.setTutorialText(TextTutorial.no_text);
        loc_surprise = GameObject.Find("enviroment/obj_move_est/spawn_tutorial").transform;
        loc_wait_tutorial = GameObject.Find("enviroment/obj_move_est/wait_tutorial").transform;
		
		go_canvas.gameObject.SetActive(false);
        tut_page = go_canvas.gameObject;
        string[] approve = {
			"tower_green",
			"tower_violet",
			"tower_blue",
			"tower_orange"
		};
		// Same name lookup as in UI_Canvas, also keeping the blue tower, whose arm the tutorial
		// aims.
		for(int i = 0; i < approve.Length; ++i){
			GameObject t = GameObject.Find(approve[i]);
			if(t){
				Tower ctemp_t = t.GetComponent<Tower>();
				if(ctemp_t){
					towers.Add(ctemp_t);
					if(approve[i] == "tower_blue")
					{
						tower_blue = ctemp_t;
					}
				}
			}
		}

		// Both timers start idle.
		wait_fadeout = -1;
		time_target_go = -1;
		main = GameObject.Find("_script").transform.GetComponent<mk_derby_main>();
		b_enter = true;
        button_blue = GameObject.Find("tower_blue/interface/parent_button/_button");
    }
    public void setTutorialText(TextTutorial p_txt)
    {
        if (this.go_text_tutorial == null)
            this.go_text_tutorial = GameObject.Find("Canvas/tutorialPlay_page/text_tutorial");

        if (p_txt == TextTutorial.no_text)
        {
            this.go_text_tutorial.SetActive(false);
            return;
        }
        else if (this.go_text_tutorial == null)
        {
            Debug.Log("TExt Tutorial no found");
        }
        if (this.go_text_tutorial != null)
        {
            this.go_text_tutorial.SetActive(true);
            Text txt = this.go_text_tutorial.transform.GetComponentInChildren<Text>();
            UI_Canvas ui_canvas = GameObject.Find("Canvas").GetComponent<UI_Canvas>();
            ui_canvas.setFont(txt);
            // The key comes from texts_tutorial, and "@@" marks a line break, so "A@@B" shows on
            // two lines.
            txt.text = Localization.getText(texts_tutorial[(int) p_txt]);
            txt.text = txt.text.Replace("@@", "\n");
        }
    }

    public void setLastText()
    {
        this.setTutorialText(TextTutorial.text_3);
    }

	private void setGoArm(){
		GameObject go_arm_blue = GameObject.Find("tower_blue/arm");
		if(go_arm_blue){
			go_arm = go_arm_blue.transform;
		}
	}

    // Update is called once per frame
    void Update()
	{
		// After TIME_WAIT seconds, fade_out is fired once and the timer returns to idle.
		if(wait_fadeout >= 0)
        {
            wait_fadeout += Time.deltaTime;
			if(wait_fadeout >= TIME_WAIT)
			{
                anim_gui.SetTrigger("fade_out");
				wait_fadeout = -1;
			}
		}
		if(time_target_go >= 0)
        {
            GameObject target =  surprise_tut;
            // The arm is looked up the first time aiming runs.
            if (!go_arm) setGoArm();
            time_target_go += Time.deltaTime;
			if(time_target_go > TIME_GO)
            {
                // The arm's facing is Vector3.left turned by its local yaw; a yaw of 90 gives
                // (0,0,1). Vector3.Angle compares it with the direction to the surprise, vertical
                // offset included.
                Vector3 dir_target  = target.transform.position - go_arm.transform.position ;
                Vector3 euler_clean = go_arm.transform.localRotation.eulerAngles;
				// ruota -90 gradi
				Quaternion rr = Quaternion.Euler(0, euler_clean.y, 0);
                // direzione euller
                Vector3 dir_base =  rr * Vector3.left;
                // angolo tra le 2 direzioni
                float angle      = Vector3.Angle(dir_target, dir_base);
                
                if (Mathf.Abs(angle) < ANGLE_TO_TARGET)
                {
                    // Once the arm is within ANGLE_TO_TARGET, the timer stops, the hand loop
                    // starts and the blue tower's arm is frozen.
                    time_target_go = -1;
	                    anim_gui.SetTrigger("loop_hand");
					// ferma il braccio
					tower_blue.setDeltaTimeArm(true);
					// trasformo la direzione del cannone
                    Quaternion rot = Quaternion.LookRotation(dir_target);
                    // LookRotation aims +Z at the target, and the 90-degree turn about Y maps the
                    // arm's left axis onto it, matching the direction measured above.
                    go_arm.transform.localRotation = rot * Quaternion.AngleAxis(90, Vector3.up);
                }
			}
		}
	}
	
	public void startTutorial(){
        this.setTutorialText(TextTutorial.no_text);
        anim_gui.SetTrigger("fade_in");
		main.startTutorial();
        // blocca le torri
        foreach(Tower t in towers)
        {
            // Locks all towers; the blue one is reopened only on the first pass.
            t.setState(mk_parameter.STATE_DEACTIVATE);
        }
        if (this.b_enter)
		    tower_blue.setState(mk_parameter.STATE_START);
    }
    
    public void setupTutorial()
    {
        // Starts the fade-out timer that Update checks.
        wait_fadeout = 0;
		time_target_go = -1;
        this.setTutorialText(TextTutorial.no_text);
        
        if (this.b_enter)
        {
            // First pass: a surprise prefab loaded from Resources is placed at the spawn point as
            // the arm's target.
            this.surprise_tut = (GameObject)Instantiate(Resources.Load("prf_surprise/surprise_14"));
            this.surprise_tut.SetActive(true);
            this.surprise_tut.transform.position = loc_surprise.position;
            this.surprise_tut.transform.rotation = loc_surprise.rotation;

            this.logo_obj.SetActive(true);
            this.tutorial_page_req.SetActive(false);
        }
        else
        {
            // Second pass: the surprise is removed and the logo hidden.
            Destroy(this.surprise_tut);
            logo_obj.SetActive(false);

        }
    }
    public void actionTutorial()
    {
        if (b_enter)
        {
            // The first pass ends by starting the aiming timer and showing the first text.
            b_enter = false;
            time_target_go = 0;
            Debug.Log("actionTutorial a");
            this.setTutorialText(TextTutorial.text_1);
        }
        else
        {
            Debug.Log("actionTutorial b");
            // Resetting b_enter lets a later run start from the first pass again;
            // UI_Canvas.exitTutorial then chooses between the countdown and the menu.
            b_enter = true;
            Transform go_canvas = GameObject.Find("Canvas").transform;
            Animator anim_canvas = go_canvas.GetComponent<Animator>();
            UI_Canvas ui_canvas = GameObject.Find("Canvas").transform.GetComponent<UI_Canvas>();
            ui_canvas.exitTutorial();
            this.setTutorialText(TextTutorial.no_text);
        }
    }

}
