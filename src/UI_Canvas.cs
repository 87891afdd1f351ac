/*
 * Runs the canvas for the menu, options, pause, countdown, tutorial and ad panel. It fires trigger
 * names on its own Animator and forwards each step to mk_derby_main. Start loads SaveGame and
 * finds scr_main, audio_controller, the towers, the option switches and the ad texts by fixed
 * scene paths, so most other methods need Start to have run first. Clicks share one debounce flag,
 * scr_main.button_clicked: changeState and startTutorial set it, while startCountDown, exitOptions
 * and exitSpot clear it. Sound and language picked in the options stay in fields until exitOptions
 * copies any change into the save. The class also sends analytics hits, schedules local
 * notifications when focus is lost and handles the back key.
 */
using System;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

///////////////////////////////////////////////////////////////////////////////////////
//
// v1.1 -- 3 aprile 2016
//
//////////////////////////////////////////////////////////////////////////////////////
public class UI_Canvas : MonoBehaviour {

    /// <summary>
    /// Canvas Animator; every screen change in this class is a SetTrigger on it.
    /// </summary>
    private Animator anim_canvas;
    /// <summary>
    /// While true, changeState drops its trigger; only XX_startAnimationPlaying and
    /// XX_endAnimationPlaying change it.
    /// </summary>
    private bool animation_playing;

    /////// zona Controller
    public GameObject pfx_sbuff;
    /// <summary>
    /// Ad panel, shown by openSpot and hidden by exitSpot.
    /// </summary>
    public GameObject ui_spot;

    public Text ui_text_select;
    /// <summary>
    /// checkSpot walks seq_spots and repeats its last entry, so that entry must be above zero or
    /// the walk never ends.
    /// </summary>
    [Header("SPOT")]
    public int[] seq_spots;
    /// <summary>
    /// scr_main and scr_params both come from the "_script" object in Start.
    /// </summary>
    private mk_derby_main scr_main;
    private mk_parameter scr_params;
    /// <summary>
    /// Tutorial page, hidden in Start and toggled by showTutorial.
    /// </summary>
    private GameObject ui_page_tutorial;

    /// <summary>
    /// Loaded once in Start and shared by every method here; save_game holds the language, the
    /// sound flag, the tutorial-done flag and the ad counter.
    /// </summary>
    SaveGame sg;
    AudioController audio_controller;

	/// <summary>
	/// Found in Awake; checkSpot shows the ad only when its SERVICE_STATUS is
	/// MKStatus.isStandalone.
	/// </summary>
	private MKServices2015 mk_services;


    [Header("Debug")]
    public Text text_debug;

    /// <summary>
    /// True when the tutorial was opened from the pregame page or forced by startCountDown;
    /// exitTutorial then goes on to the countdown instead of the menu.
    /// </summary>
    private bool start_game;

    // Option
    private GameObject opt_switch_on;
    /// <summary>
    /// switchMusic keeps exactly one of the on and off switches active.
    /// </summary>
    private GameObject opt_switch_off;
    private GameObject opt_lang_container;
    private Animator opt_lang_move;
    /// <summary>
    /// Filled by initPreGame with up to four towers; the analytics counts and deactivateTowers read
    /// it.
    /// </summary>
    private List<Tower> towers_3d = new List<Tower>();
    /// <summary>
    /// Language chosen in the options. It can differ from save_game.language_selected until
    /// exitOptions copies it over, and setFont picks the font from it.
    /// </summary>
    private string actual_language;
    private bool wait_page;

    /////// zona variabili
    public bool sound_on;
    /// <summary>
    /// Lets OnApplicationFocus ignore its first call.
    /// </summary>
    private bool first_time = true;

    // SPOT
    private List<Text> texts_spot;
    private Text text_spot_button;

    [Header("Localization")]
    public MultiImageButton but_language;
    /// <summary>
    /// Set by changeLanguage and cleared by OnChangeLanguage, so further language clicks are
    /// ignored until the language manager reports the change.
    /// </summary>
    private bool changing_language;

    [Header("OptionText")]
    public Text opt_title;
    public Text opt_terms;
    public Text opt_done;

    [Header("Font")]
    public Font font_base;
    /// <summary>
    /// Used by setFont for "pl" and "ru"; font_base covers every other language code.
    /// </summary>
    public Font font_pl;

    void Awake()
    {
        animation_playing = false;
        // Looked up in Awake rather than Start; only checkSpot reads it.
        mk_services = (MKServices2015 ) FindObjectOfType(typeof(MKServices2015));

    }
	// Use this for initialization
	void Start ()
    {
        // The save is loaded first because the language, the sound flag and later the tutorial
        // flag are all read from it.
        sg = new SaveGame();
        sg.Load();
        actual_language = sg.save_game.language_selected;
        sound_on = sg.save_game.active_sound;

        // acquisizione script derby
        GameObject go_script = GameObject.Find("_script");
		// Start needs an object named "_script" in the scene; without it GameObject.Find returns
		// null and this line throws.
		scr_main = go_script.GetComponent<mk_derby_main>();
		scr_params = go_script.GetComponent<mk_parameter>();

        // get animator canvas
        anim_canvas = transform.GetComponent<Animator>();
		if (anim_canvas == null)
			Debug.Log("--> noFound Animtor's Canvas");

		// inizializzazione pregame -- debug
		initPreGame();
		// initOptions fills the music switch fields that switchMusic and setAudio later toggle.
		initOptions();

        ui_page_tutorial = transform.Find("tutorial_page").gameObject;
        ui_page_tutorial.SetActive(false);
        // The canvas opens on the menu.
        anim_canvas.SetTrigger("go_menu");

        audio_controller =GameObject.Find("Audio").transform.GetComponent<AudioController>();
		// Applies the saved sound setting to the audio controller.
		audio_controller.setAudio(sound_on);


        // SPOT -- setta il testo
        texts_spot = new List<Text>();
        // Collects up to four ad texts, trying the animated panel path and then the flat one, and
        // keeps only objects that have a Text. openSpot assigns keys by list position, so if
        // text_2 is missing, text_3 gets the spot_2 string.
        for (int i = 1; i <= 4; i++)
        {
            GameObject go_text = GameObject.Find("Canvas/SPOT/anim_container/Panel_big/text_" + i);
            if (!go_text)
            {
                go_text = GameObject.Find("Canvas/SPOT/text_" + i);
            }
            if (go_text)
            {
                Text txt = go_text.transform.GetComponent<Text>();
                if (txt)
                {
                    texts_spot.Add(txt);
                }
            }
        }
        // The button text is looked up before the ad panel is deactivated, because GameObject.Find
        // does not return inactive objects.
        text_spot_button = GameObject.Find("Canvas/SPOT/anim_container/Panel_big/b_download/_text").transform.GetComponent<Text>();
        GameObject.Find("Canvas/SPOT").SetActive(false);
       


        // Runs last because it reads sg.save_game and the language button.
        this.initLanguageButton();
	}

    public void changeState(string name_trigger)
    {
		// exit_options always passes: the flag is cleared, the check passes and the flag stays
		// false. Any other trigger passes only when the flag is clear and then sets it, so a
		// second click is ignored until startCountDown, exitOptions, exitSpot or an exit_options
		// trigger clears it.
		bool b_close = (name_trigger == "exit_options");
		// ritardo nel click del bottone
		if (b_close)
			scr_main.button_clicked = false;
		if (scr_main.button_clicked)
			return;
		scr_main.button_clicked = !b_close;
		Debug.Log("state name "+anim_canvas.GetCurrentAnimatorClipInfo(0) );
		// A trigger dropped here still leaves button_clicked as it was set above.
		if (animation_playing == true)
			return; 
        if(anim_canvas)
            anim_canvas.SetTrigger(name_trigger);
    }

    public void openTermCondition()
    {
        // The terms page opens only through the parental gesture check.
        FindObjectOfType<ParentalControlCheck>().StartGesture(PARENTAL_CONTROL_ACTION.TERMS_CONDITIONS);
    }

    /// <summary>
    /// With a null sprite, each child Image keeps its sprite but turns fully transparent white;
    /// otherwise the sprite is applied to every child Image at full opacity.
    /// </summary>
    private void changeImage(GameObject p_go, Sprite p_sprite)
    {
        Image[] imgs =  p_go.GetComponentsInChildren<Image>();
        foreach (Image img in imgs)
        {
            Color c = Color.white;
            c.a = 0.0f;
            if (p_sprite != null)
            {
                img.sprite = p_sprite;
                c.a = 1.0f;
            }
            img.color = c;
        }
    }


    // RESTART
    public void restartGame()
    {
        // Points are reset before the countdown, which may still turn to the tutorial instead.
        scr_main.resetTowersPoints();
        startCountDown();
    }

    public void goToMenu()
    {
		// Nothing happens while the Animator is already in the "can_go_menu" state.
		if (anim_canvas.GetCurrentAnimatorStateInfo(0).IsName("can_go_menu"))
			return;

        // Pausing sets the time scale to 0, so it is restored before returning to the menu.
        Time.timeScale = 1;
		scr_main.gotoMenu();
		anim_canvas.SetTrigger("go_menu");
		pfx_sbuff.SetActive(false);
    }
		
	public void exitPause(){
		scr_main.exitPause ();
		anim_canvas.SetTrigger("exit_pause");
		Time.timeScale = 1;
	}
    
    public void startPause(){
		scr_main.startPause ();
		anim_canvas.SetTrigger("enter_pause");
		// Pausing stops scaled time; exitPause and goToMenu set it back to 1.
		Time.timeScale = 0;
    }

	public void startCountDown(){
		// Clears the click flag so the next button, including startTutorial's own guard, is
		// accepted.
		scr_main.button_clicked = false;
	
        // If the tutorial has not been done, it plays first. start_game is forced true after
        // startTutorial, overriding the value startTutorial took from the pregame page, so
        // exitTutorial comes back here.
        if (sg.save_game == null || !sg.save_game.do_tutorial)
        {
            startTutorial();
            start_game = true;
            return;
        }
		// TUTORIAL OVER 
		anim_canvas.SetTrigger("count_down");
		scr_main.initCountDown();

	}


    public void endCountDown(){
        anim_canvas.SetTrigger("start_game");
        scr_main.startGame();
    }

	public void setButtonGooglePlay(string p_event)
	{
        GoogleAnalytics.Client.SendEventHit("button", p_event, string.Empty);

	}

    public void view3DLogo()
    {
        this.audio_controller.PlaySound(SoundsNames.LOGO, 0); // suono LOGO
        scr_main.viewLogo();
        this.pfx_sbuff.SetActive(true);
		scr_main.selectable = true;
		
    }
    void initPreGame()
    {
        
		// Towers are found by object name; missing objects, or objects without a Tower, are
		// skipped, so towers_3d can hold fewer than four.
		string[] approve = {
			"tower_green",
			"tower_violet",
			"tower_blue",
			"tower_orange"
		};
		for(int i = 0; i < approve.Length; ++i){
			GameObject t = GameObject.Find(approve[i]);
			if(t){
				Tower ctemp_t = t.GetComponent<Tower>();
				if(ctemp_t){
					towers_3d.Add(ctemp_t);
				}
			}
			
		}
    }

    /// <summary>
    /// Counts towers with ai_player set; GA_countPlayer counts the rest, so the two add up to
    /// towers_3d.Count.
    /// </summary>
    public int GA_countIA()
    {
        int num = 0;
        for (int i = 0; i < towers_3d.Count; ++i)
        {
            Tower ct = towers_3d[i];
            if (ct.ai_player)
                ++num;
        }
        return num;
    }

    public int GA_countPlayer()
    {
        int num = 0;
        for (int i = 0; i < towers_3d.Count; ++i)
        {
            Tower ct = towers_3d[i];
            if (!ct.ai_player)
                ++num;
        }
        return num;
    }


    public void GA_endRound(int l_time)
    {
        // Rounds the time down to a multiple of ten: 37 gives 30 and 9 gives 0.
        int num = (l_time / 10) * 10;
        int n_ia = this.GA_countIA();
        Debug.Log("GA_endRound:: " + GA_NAME_EVENT.ROUND.ToString() + " ----  " + scr_main.ga_n_ia_activate + " :: " + num);
        // The rounded time goes as the action and scr_main.ga_n_ia_activate as the label.
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.ROUND.ToString(), num.ToString(), scr_main.ga_n_ia_activate.ToString());
    }
    public void GA_startMatch()
    {
        Debug.Log("GA_startMatch:: " + this.GA_countPlayer().ToString());
        // The number of human towers is sent as the label.
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.GAME.ToString(), GA_TYPE_EVENT.START.ToString() , this.GA_countPlayer().ToString());
    }

    public void GA_endMatch(string l_name)
    {
        int num = 1 + scr_main.ga_num_round;
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.GAME.ToString(), GA_TYPE_EVENT.END.ToString() , l_name , scr_main.ga_num_round);
        Debug.Log("GA_endMatch:: " + l_name + " :: " + num);
    }

    public void GA_endRoundWin(string l_name) { }

    public void GA_HitMainMenu() { }

    public void GA_enterGame(string l_name)
    {
        int n_players = this.GA_countPlayer();
    }

    public void GA_exitGame()
    {
        // The label is one above scr_main.num_round, so 2 when num_round is 1.
        int num = scr_main.num_round +1;
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.GAME.ToString(), GA_TYPE_EVENT.EXIT.ToString(), num.ToString());
        Debug.Log("GA_exitGame::  " + num.ToString());
    }

    public void GA_Main(string ga)
    {
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.MAIN.ToString(), ga.ToString() );
        Debug.Log("GA_Main " + GA_NAME_EVENT.MAIN.ToString() + "   " + ga.ToString());
    }

    public void GA_ParentalControl(string ga)
    {
        GoogleAnalytics.Client.SendEventHit(GA_NAME_EVENT.PARENTAL_CONTROL.ToString(), ga.ToString() );
        Debug.Log("GA_ParentalControl:: " + ga.ToString());
    }

    public void deactivateTowers(){
        foreach(Tower t in towers_3d){
            // Every collected tower goes back to waiting for selection.
            t.setState(mk_parameter.STATE_WAIT_TO_SELECT);
        }
    }

    //////////////////SFX
    public void playSfxOpenDoor()
    {
    }

    public void playSfxWin()
    {
        this.audio_controller.PlaySound(SoundsNames.WIN, 0);
    }
    public void playSfxLight()
    {
        this.audio_controller.PlaySound(SoundsNames.LIGHT, 0);
    }

    public void playSfxTakeSurprise()
    {
        this.audio_controller.PlaySfxInGame(SoundsNames.POP);
    }

    /// <summary>
    /// These three go through PlaySfxInGame; the other effects use PlaySound.
    /// </summary>
    public void playSfxButtonHand() { this.audio_controller.PlaySfxInGame(SoundsNames.BUTTON_HAND); }
    public void playSfxButtonHand_2()  {    this.audio_controller.PlaySfxInGame(SoundsNames.BALL_CHACHED); }
    public void playSfxCollCannon() { this.audio_controller.PlaySfxInGame(SoundsNames.BOING_2); }

    public void playSfxButton()
    {
        this.audio_controller.PlaySound(SoundsNames.BUTTON_PRESS, 0);
    }
    
    public void playSound(SoundsNames idx)
    {
        this.audio_controller.PlaySound(idx, 0);
    }
    
    public void showTutorial(bool b_show)
    {
        ui_page_tutorial.SetActive(b_show);
        // Closing the tutorial while the pregame page is active starts the countdown.
        if ((!b_show)  && (transform.Find("pregame_page").gameObject.activeSelf))
            this.startCountDown();
    
    }

    public void startTutorial()
    {
		// Shares the click flag with changeState, so a call while the flag is set is ignored.
		if (scr_main.button_clicked)
			return;
		scr_main.button_clicked = true;
        GoogleAnalytics.Client.SendEventHit("button", "startTutorial");
        // Remembers whether the tutorial was opened from the pregame page.
        if (transform.Find("pregame_page").gameObject.activeSelf)
            start_game = true;
        else
            start_game = false;
        anim_canvas.SetTrigger("tutorial_play");
        Transform t_tutotial = GameObject.Find("tutorial").transform;
        if(t_tutotial)
        {
            // The cutscene on the "tutorial" object runs the tutorial itself.
            cutscene_tutorial ctemp_tutorial = t_tutotial.GetComponent<cutscene_tutorial>();
            ctemp_tutorial.startTutorial();
        }
       
    }
    
    public void playSpawnSfx()
    {
        this.audio_controller.PlaySound(SoundsNames.CANNON_POP, 0);
    }
    public void exitTutorial()
    {
        if (start_game)
        {
            // The tutorial is marked done and saved only once. startCountDown then finds
            // do_tutorial set and goes straight to the countdown.
            if (sg.save_game == null || !sg.save_game.do_tutorial)
            {
                sg.save_game.do_tutorial = true;
                sg.Save();
            }
            this.startCountDown();
        }
        else
        {
			// With no game waiting to start, the tutorial returns to the menu.
			anim_canvas.SetTrigger("go_menu");
            scr_main.gotoMenu();
        }
    }




    // OPTIONS
    void initOptions()
    {
        // Option widgets are found by fixed paths under options_page.
        opt_switch_off    = transform.Find("options_page/panel_bkg/b_music_off").gameObject;
        opt_switch_on = transform.Find("options_page/panel_bkg/b_music_on").gameObject;

        opt_lang_container = transform.Find("options_page/panel_bkg/mask_panel/container").gameObject;
        opt_lang_move = opt_lang_container.transform.GetComponent<Animator>();

        
        wait_page = false;
    }
    public void endAnimLang()
    {
        // Called through UI_Cointainer_languages.endAnim.
        wait_page = false;
    }

    public void exitOptions()
    {
        // exti aggirando il CONTROLLER
		scr_main.button_clicked = false;
        // salva i dati se modificati
        bool change = false;
        
        // A language change sends a settings hit and a MAIN change-language hit before being
        // copied into the save.
        if (sg.save_game.language_selected != this.actual_language)
        {
            GoogleAnalytics.Client.SendEventHit("settings", "setLanguage", this.actual_language);
            sg.save_game.language_selected = this.actual_language;
            change = true;
            GA_Main( GA_TYPE_EVENT.CHANGE_LANGUAGE.ToString() );
        }

        // switchMusic has already applied the sound flag; only the save and the ON or OFF hit
        // happen here.
        if (sg.save_game.active_sound != this.sound_on)
        {
            sg.save_game.active_sound = this.sound_on;
            string s = "ON";
            if (!this.sound_on)
                s = "OFF";
            GoogleAnalytics.Client.SendEventHit("settings", "switchMusic", s);
            change = true;
        }


        // Writes the save only when a setting changed.
        if (change)
        {
            sg.Save();
        }
    }

    public void switchMusic(bool change)
    {
        // With change true the flag flips and the audio follows; with false the switches only
        // mirror the current flag, which is what setAudio does.
        if (change)
        {
            this.sound_on = !this.sound_on;
        }
        this.opt_switch_off.SetActive(!this.sound_on);
        this.opt_switch_on.SetActive(this.sound_on);

        if (change)
        {
            audio_controller.setAudio(this.sound_on);
        }
    }
    /// <summary>
    /// Verifica la spot_ads nel Canvas e controlla se devo fare vedere lo spot dpo tot tentativi di partita
    /// </summary>
    public void checkSpot()
    {
        // seq_spots gives the gaps between spots; the last entry repeats. E.g. {3,5}: spots at
        // matches 3, 8, 13, 18. The counter is incremented and saved before the check, so an empty
        // seq_spots throws here.
        sg.save_game.num_match_spot++;
        sg.Save();
        int num = sg.save_game.num_match_spot;
        int idx = 0;
        // Trace with {3,5}: a counter of 8 gives 8-3=5 and then 5-5=0, so the ad shows; a counter
        // of 9 gives 6, then 1, then -4, so it does not.
        while( num > 0 )
        {
            num -= this.seq_spots[ idx ];
            if( idx+1 < this.seq_spots.Length) idx++;
        }

        if (num == 0)
        {
            UnityEngine.Debug.Log("checkSpot :: mk status " + MKStatus.isStandalone);
            // The ad appears only in the standalone service status, and a BANNER hit is sent
            // first.
            if (mk_services.SERVICE_STATUS == MKStatus.isStandalone)
            {
                this.GA_Main("BANNER");
                // apri la spot_ads
                this.openSpot();
            }
        }
    }


    public void startDownload()
    {
        UnityEngine.Debug.Log ("Start download");
        // The download button opens the parental gesture for the login action.
        FindObjectOfType<ParentalControlCheck> ().StartGesture (PARENTAL_CONTROL_ACTION.OPEN_LOGIN);
    }


    public void exitSpot() {
        // Clears the click flag so buttons respond again once the ad is closed.
        scr_main.button_clicked = false;
        this.ui_spot.SetActive(false);
    }

    public void openSpot()
    {
        // Each text gets its font before its string, so pl and ru strings use font_pl. Texts
        // receive spot_1, spot_2 and so on by list position.
        setFont(text_spot_button);
        text_spot_button.text = Localization.getText("MKChallenge.spot_button");
        for (int i = 0; i < texts_spot.Count; i++)
        {
            int num = i + 1;
            setFont(texts_spot[i]);
            texts_spot[i].text = Localization.getText("MKChallenge.spot_" + num);
        }
        this.ui_spot.SetActive(true);
    }



    /// <summary>
    /// These two mark an animation as running, so changeState drops triggers in the meantime.
    /// </summary>
    public void XX_startAnimationPlaying(){
    	animation_playing = true; 
    }
	
	public void XX_endAnimationPlaying()
    {
    	animation_playing = false; 
    }


    //------------------------------------------//
    void initLanguageButton(){
        // This local shadows the field, which is set from it only after the unset case is
        // resolved.
        string actual_language = sg.save_game.language_selected;
        changing_language = false;

        // Without but_language nothing here runs, and actual_language keeps the value Start read
        // from the save.
        if (but_language)
        {
            Localization.initLanguages(but_language);
            // inizializzazione languages
            if (actual_language == Localization.NO_SET_LANGUAGE)
            {
                // An unset choice becomes the system language and is stored in save_game, but Save
                // is not called here.
                actual_language = Localization.getSystemLanguage();
                this.sg.save_game.language_selected = actual_language;
            }
            this.actual_language = actual_language;
            Localization.setLanguage(this.actual_language);

            but_language.SetImage(actual_language);


        }
        
        // when you change language, occurs the tema of event (Is it duplicating event ?)
        SmartLocalization.LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
        
    }

    /// <summary>
    /// Removes the handler from the language manager, which outlives the canvas.
    /// </summary>
    void OnDestroy()
    {
        if (SmartLocalization.LanguageManager.HasInstance)
        {
            SmartLocalization.LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    void OnChangeLanguage(SmartLocalization.LanguageManager this_language_manger)
    {
        // Clears the guard so changeLanguage accepts the next click, then relabels the options in
        // the new language.
        changing_language = false;
        
        this.localizeStringOption();
    }

    public void localizeStringOption()
    {
        // Each text gets its font before its string; ui_text_select is optional.
        this.setFont(this.opt_title);
        this.opt_title.text = Localization.getText("MKChallenge.Options");
        this.setFont(this.opt_terms);
        this.opt_terms.text = Localization.getText("MKChallenge.Terms");
        this.setFont(this.opt_done);
        this.opt_done.text = Localization.getText("MKChallenge.Options_done");
        if (this.ui_text_select)
        {
            this.setFont(this.ui_text_select);
            this.ui_text_select.text = Localization.getText("MKChallenge.Select");
        }
    }

    public void changeLanguage(bool add)
    {
        if (changing_language)
            return ;
        changing_language = true;
        // The button always steps with -1 and returns the new language code; add is not read.
        string actual_language = this.but_language.SetNextImage( -1 );
        
        Localization.setLanguage(actual_language);
        this.actual_language = actual_language;
        
        localizeStringOption();
    }
    
    public void setAudio()
    {
        this.switchMusic(false);
    }

    public void setFont(Text p_txt)
    {
        if ((actual_language == "pl") || (actual_language == "ru"))
        {
            p_txt.font = this.font_pl;
        }
        else
        {
            p_txt.font = this.font_base;
        }
    }

    // GESTIONE TASTO BACK :: EXIT / PAUSA
    void Update()
    {
        // Outside a match the back key quits the app; during a match it sends the activity to the
        // background.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Escape))  // 27: Android "Back button" is sent as Escape
        {
            if (scr_main.getState() != mk_derby_main.STATE_GAME)
            {
                // EXIT PROCESS
                Application.Quit();
            }
            else
            {
                // UCITA CON HOME
                AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                // Calling moveTaskToBack(true) on the current Unity activity leaves the game
                // running in the background instead of quitting.
                AndroidJavaObject main_activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
                main_activity.Call<bool>("moveTaskToBack", true);
            }

        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // The first focus call, or any call before scr_main exists, only clears first_time.
        if (first_time || (scr_main == null))
        {
            first_time = false;
            return;
        }

        // Losing focus reschedules the notifications and pauses a running match that is not paused
        // yet.
        if (!focusStatus)
        {
            SetLocalNotifications();
            if (scr_main.getState() == mk_derby_main.STATE_GAME && !scr_main.pause_mode)
            {
                this.startPause();
            }
        }
    }

    private string RandomNotificationMessage()
    {
        int num = 3;
        // Random.Range with int bounds excludes the maximum, so this picks 1, 2 or 3.
        num = UnityEngine.Random.Range(1, num + 1);
        return Localization.getTextNormal("MKChallenge.push_notification_" + num);
    }

    public void SetLocalNotifications()
    {
        // Clearing...
        for ( int i = 1; i <= 6; i++ )
        {
            // Notification ids 1 to 6 are deleted first, so scheduling again replaces the previous
            // set.
            MKServices2015.DeleteLocalNotification(i);
        }

        // Notifications
        int day = 1 * 60 * 60 * 24; //One day in seconds

        string title = "Magic Lanrezo Challenge";

        // Schedules six reminders at 1, 7, 15, 30, 60 and 90 days (a day is 86400 seconds),
        // reusing ids 1 to 6, each with its own random message.
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 1, 1);
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 7, 2);
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 15, 3);
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 30, 4);
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 60, 5);
        MKServices2015.AddLocalNotification(title, RandomNotificationMessage(), day * 90, 6);

        first_time = false;
    }

}
