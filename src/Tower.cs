/*
 * Runs one arm-and-tower station: Awake finds child transforms and the scene controllers, then
 * Update looks at state_arm each frame and calls that state's per-frame routine. Apart from
 * Awake's first value, state_arm changes only through setState. Because setState returns early
 * when given the current state, its entry actions (materials, door and button animations,
 * colliders, counters) run once per change. The usual loop is START, then ROTATE (the arm swings,
 * and UpdateIA may steer it), then GO (the arm reaches out and tookObject can attach a surprise),
 * then RETURN and back to ROTATE. REWIND pulls the arm home, which leads to COLLECT, where the
 * held surprise is scored. g_delay is one timer shared by several states; entering SELECTED, START
 * or WIN resets it.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Serializable, together with the public fields, lets the Inspector assign the particle prefab,
/// the light textures and the three material arrays that MAT_ACTIVE and MAT_DEACTIVE index.
/// </summary>
[Serializable]
public class Tower : MonoBehaviour
{
    /// <summary>
    /// MAT_ACTIVE keeps the int default of 0 and MAT_DEACTIVE is 1, so mat_tower, mat_button and
    /// mat_light each need at least two entries.
    /// </summary>
    [NonSerialized]
    public static int MAT_ACTIVE;
    [NonSerialized]
    public static int MAT_DEACTIVE = 1;
    /// <summary>
    /// Awake appends _name to "Canvas/pregame_page/arrow_select_" to find this tower's selection
    /// arrow.
    /// </summary>
    public string _name;
    public GameObject _obj_particle;
    /// <summary>
    /// refreshLight uses entry 0 for an unlit win light and entry 1 for a lit one, so the array
    /// needs two textures.
    /// </summary>
    public Texture[] _light_texture;
    public Material[] mat_tower;
    public Material[] mat_button;
    public Material[] mat_light;
    public Animator ui_anim;
    /// <summary>
    /// Optional; updateRotate fires its "countdown" trigger once the human player has 3 seconds of
    /// inactivity left.
    /// </summary>
    public Animator ui_anim_count;
    private Transform go_hand;
    private Transform go_arm;
    private Transform go_arm_child;
    private Transform go_door;
    private Transform go_arm_collider;
    private Transform target;
    private Transform target_reset;
    private Transform target_home;
    /// <summary>
    /// Awake fills this with the button object and the tower mesh object, whose materials are
    /// swapped between the active and deactive sets.
    /// </summary>
    private List<GameObject> switch_materials = new List<GameObject>();
    private GameObject particles_pos;
    private mk_derby_main scr_main;
    private mk_parameter scr_params;
    /// <summary>
    /// Holds a boxed int state code, so every comparison goes through
    /// RuntimeServices.EqualityOperator rather than ==.
    /// </summary>
    private object state_arm;
    /// <summary>
    /// Seconds gathered from Time.deltaTime and shared by the collect, start, win and end-tutorial
    /// timelines.
    /// </summary>
    private float g_delay;
    /// <summary>
    /// True while the arm turns toward positive yaw; updateRotate flips it at each edge of the
    /// swing range.
    /// </summary>
    private bool rot_dx;
    /// <summary>
    /// Local yaw recorded in Awake; it is the centre of the swing, and the arm returns to it on
    /// DEACTIVATE and WAIT_TO_SELECT.
    /// </summary>
    private float start_rot;
    private Animator anim_door;
    private Transform loc_surprise;
    private GameObject surprise;
    /// <summary>
    /// Goes up by one each time COLLECT is entered; updateCollect uses it 1-based for the pedana_
    /// names and minus one as an index into ar_loc_surpise.
    /// </summary>
    private int count_surprise;
    /// <summary>
    /// Rounds won in the current match; it sets how many win lights are lit and which
    /// HANDICAP_ROUND_WIN entry applies.
    /// </summary>
    private int round_win;
    /// <summary>
    /// Surprises pushed on entering REWIND; surpriseIdleOff walks this list, and resetRound and
    /// resetMatch empty it.
    /// </summary>
    public Array ar_collected = new Array();
    /// <summary>
    /// Only locators that existed and got a particle instance in Awake are pushed, so there can be
    /// fewer than five entries.
    /// </summary>
    public Array ar_loc_surpise;
    private Animator anim_button;
    public GameObject ui_arrow;
    /// <summary>
    /// Seconds a human has spent in ROTATE during STATE_GAME; once it passes MAX_TIME_INACTIVE, the
    /// AI takes the tower.
    /// </summary>
    private float time_deactivateTower;
    /// <summary>
    /// When true, updateRotate uses a delta of zero, which freezes both the swing and the
    /// inactivity timer.
    /// </summary>
    private bool b_stop_deltaTime;
    /// <summary>
    /// Keeps the countdown trigger from firing more than once per inactivity period;
    /// setState(SELECTED) and setPlayer clear it.
    /// </summary>
    private bool b_countdown_ai;
    /// <summary>
    /// Holds the signed rotation speed from the last updateRotate.
    /// </summary>
    public float g_multiply;
    /// <summary>
    /// World rotation taken in Awake before the arm is hidden; resetRotation restores it.
    /// </summary>
    private Quaternion start_rotation;
    /// <summary>
    /// Win animation index; setState(WIN) chooses it and updateWin uses it both for the animator
    /// and for how long the win pose is held.
    /// </summary>
    public int num_anim_winn_all;
    /// <summary>
    /// Negative means the AI may look for a target; a value of zero or more is a cooldown that
    /// UpdateIA counts down. Starting at -1 lets the AI act straight away.
    /// </summary>
    public float timer_wait = -1f;
    public GameObject ia_target;
    public bool ai_player;
    /// <summary>
    /// Set from HANDICAP_ROUND_WIN by round_win; it scales both the AI's angle tolerance and its
    /// wait after a decision.
    /// </summary>
    public float handicap_ai;
    /// <summary>
    /// True until a selection makes checkTower() return 1; setState(WAIT_TO_SELECT) fires
    /// "no_ready_pregame" only after that.
    /// </summary>
    public bool first_select;

    /// <summary>
    /// Fixed child paths are assumed: "Fx_CreaturePos", "interface/parent_button/_button" and
    /// "tower/torre" are read through .gameObject, and "arm" through .rotation, so the prefab must
    /// contain them.
    /// </summary>
    public virtual void Awake()
    {
        go_hand = transform.Find("interface/hand");
        if (go_hand)
            go_hand.gameObject.SetActive(false);
        go_arm = transform.Find("arm");
        // Taken while the arm is still active and before any swing, so resetRotation goes back to
        // the authored pose.
        start_rotation = go_arm.rotation;
        go_arm_child = transform.Find("arm/derby_braccio");
        go_arm_collider = transform.Find("arm/derby_braccio/Braccio");
        go_door = transform.Find("tower/door_base/door");
        particles_pos = transform.Find("Fx_CreaturePos").gameObject;
        particles_pos.SetActive(false);
        g_delay = 0;
        target = transform.Find("arm/move_to");
        target_reset = transform.Find("arm/move_reset");
        target_home = transform.Find("arm/move_home");
        loc_surprise = transform.Find("arm/derby_braccio/LocatorSorpresa");
        g_multiply = 0;
        if (go_door)
            anim_door = (Animator) go_door.GetComponent("Animator");
        if (go_arm_child)
        {
            Animator animator = (Animator) go_arm_child.GetComponent("Animator");
            // The arm animator starts in the ARM_WAIT pose.
            animator.SetInteger("set_anim", mk_parameter.ARM_WAIT);
        }

        // The arm stays hidden until activateTower(true) or entry into START shows it; its
        // transform can still be read, so start_rot is valid.
        if (go_arm)
            go_arm.gameObject.SetActive(false);
        if (go_arm)
            start_rot = go_arm.transform.localRotation.eulerAngles.y;
        Transform canvas = GameObject.Find("Canvas").transform;
        ui_anim = (Animator) canvas.GetComponent("Animator");
        GameObject controller = GameObject.Find("_script");
        scr_main = (mk_derby_main) controller.GetComponent("mk_derby_main");
        scr_params = (mk_parameter) controller.GetComponent("mk_parameter");
        rot_dx = true;
        ar_loc_surpise = new Array();
        // Locators tower/locator_1 to tower/locator_5 each get a particle instance parented under
        // them; updateCollect later plays that instance as child 0.
        for (int index = 1; index <= 5; ++index)
        {
            Transform locator = transform.Find(RuntimeServices.op_Addition("tower/locator_", index));
            if (locator && _obj_particle)
            {
                GameObject particle = Instantiate(_obj_particle, locator.position, locator.rotation) as GameObject;
                particle.transform.parent = locator;
                ar_loc_surpise.Push(locator);
            }
        }

        count_surprise = 0;
        // Set first so the first setState below sees a state that differs from 0 before running
        // DEACTIVATE's entry actions.
        state_arm = 0;
        setState(mk_parameter.STATE_DEACTIVATE);
        // resetMatch reads scr_params through refreshMultiply_AI, so it must follow the controller
        // lookup above.
        resetMatch();
        ar_collected.Clear();
        GameObject switch_object = transform.Find("interface/parent_button/_button").gameObject;
        if (switch_object != null)
        {
            switch_materials.Add(switch_object);
            anim_button = (Animator) switch_object.transform.GetComponent("Animator");
        }
        switch_object = transform.Find("tower/torre").gameObject;
        if (switch_object != null)
            switch_materials.Add(switch_object);
        // May stay null if no arrow exists for this _name; activateTower checks for that before
        // hiding it.
        ui_arrow = GameObject.Find(RuntimeServices.op_Addition("Canvas/pregame_page/arrow_select_", _name));
        first_select = true;
        // Clears any freeze, so the arm can rotate and the inactivity timer can run.
        setDeltaTimeArm(false);
    }

    /// <summary>
    /// Called each frame in END_TUTORIAL; after more than 2 seconds it fades in the tutorial page
    /// and deactivates the tower. At 60 frames per second that is about 121 frames.
    /// </summary>
    public virtual void updateEndTutorial()
    {
        g_delay = g_delay + Time.deltaTime;
        if (g_delay <= 2.0)
            return;
        Transform tutorial_page = GameObject.Find("Canvas/tutorialPlay_page").transform;
        Animator animator = (Animator) tutorial_page.GetComponent("Animator");
        animator.SetTrigger("fade_in");
        g_delay = 0;
        setState(mk_parameter.STATE_DEACTIVATE);
    }

    /// <summary>
    /// Keeps a held surprise 0.2 units above loc_surprise. It waits WAIT_COLLECT seconds, counting
    /// only while the main state is GAME, TUTORIAL or MENU; any other main state restarts the wait.
    /// </summary>
    public virtual void updateCollect()
    {
        if (surprise != null)
        {
            surprise.transform.position = loc_surprise.position;
            Vector3 position = surprise.transform.position;
            position.y += 0.2f;
            surprise.transform.position = position;
        }

        if (scr_main.getState() != mk_derby_main.STATE_GAME && scr_main.getState() != mk_derby_main.STATE_TUTORIAL && scr_main.getState() != mk_derby_main.STATE_MENU)
        {
            g_delay = 0;
        }
        else if (g_delay > mk_parameter.WAIT_COLLECT)
        {
            if (surprise == null)
            {
                // COLLECT reached with nothing held simply starts a new grab.
                setState(mk_parameter.STATE_START);
            }
            else
            {
                // count_surprise was incremented on entering COLLECT, so the first prize goes to
                // index 0 and the second to index 1.
                object obj = ar_loc_surpise[count_surprise - 1];
                if (!(obj is Transform))
                    obj = RuntimeServices.Coerce(obj, typeof (Transform));
                Transform locator = (Transform) obj;
                surprise.transform.position = locator.position;
                surprise.transform.rotation = locator.rotation;
                // Freezing all rigidbody axes keeps the placed prize from falling off its locator.
                surprise.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                define_surprise _define_surprise = (define_surprise) surprise.GetComponent("define_surprise");
                if (_define_surprise)
                    _define_surprise.collectSurprise();
                GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxButtonHand_2");
                GameObject.Find("Audio").GetComponent("AudioController").SendMessage("PlaySound_id", (int) SoundsNames.OBJECT_CHACED);
                // Uses the same 1-based count, so the first prize lights pedana_1 at full white,
                // where resetRound had dimmed it to half alpha.
                Transform platform = transform.Find(RuntimeServices.op_Addition("tower/pedana_", count_surprise));
                if (platform)
                {
                    setMaterialColor setMaterialColor = (setMaterialColor) platform.GetComponent("setMaterialColor");
                    setMaterialColor.SetColor(Color.white);
                }
                Transform effect = null;
                // The particle created in Awake is expected as the locator's first child.
                if (locator.childCount > 0)
                    effect = locator.GetChild(0);
                ParticleSystem particleSystem = effect ? (ParticleSystem) effect.gameObject.GetComponent(typeof(ParticleSystem)) : null;
                if (particleSystem)
                    particleSystem.Play();
                // In the tutorial the round ends straight away; in play, checkWinner can move the
                // main state out of GAME or MENU, and then the tower stays in COLLECT instead of
                // restarting.
                if (scr_main.getState() == mk_derby_main.STATE_TUTORIAL)
                {
                    setState(mk_parameter.STATE_END_TUTORIAL);
                }
                else
                {
                    scr_main.checkWinner();
                    if (scr_main.getState() == mk_derby_main.STATE_GAME || scr_main.getState() == mk_derby_main.STATE_MENU)
                        setState(mk_parameter.STATE_START);
                }

                g_delay = 0;
            }
        }
        else
            g_delay = g_delay + Time.deltaTime;
    }

    /// <summary>
    /// Dims the five platforms to white at alpha 0.5 and clears this round's prizes; passing true
    /// also clears match wins through resetMatch.
    /// </summary>
    public virtual void resetRound(bool p_bMatch)
    {
        for (int index = 1; index <= 5; ++index)
        {
            Transform platform = transform.Find(RuntimeServices.op_Addition("tower/pedana_", index));
            if (platform)
            {
                setMaterialColor setMaterialColor = (setMaterialColor) platform.GetComponent("setMaterialColor");
                Color color = Color.white;
                color.a = 0.5f;
                setMaterialColor.SetColor(color);
            }
        }
        ar_collected.Clear();
        count_surprise = 0;
        if (!p_bMatch)
            return;
        resetMatch();
    }

    public virtual void deactivateTower()
    {
        setState(mk_parameter.STATE_DEACTIVATE);
    }

    /// <summary>
    /// round_win must be zeroed first, because refreshLight and refreshMultiply_AI both read it.
    /// </summary>
    public virtual void resetMatch()
    {
        round_win = 0;
        refreshLight();
        refreshMultiply_AI();
        ar_collected.Clear();
    }

    /// <summary>
    /// Returns the new count; lights and handicap change only when refreshLight and
    /// refreshMultiply_AI are called afterwards.
    /// </summary>
    public virtual int setWin()
    {
        round_win = round_win + 1;
        return round_win;
    }

    /// <summary>
    /// Win light i turns on when round_win is at least i. With round_win 2 and NUM_MAX_WIN 3,
    /// lights 1 and 2 use texture 1 and light 3 uses texture 0.
    /// </summary>
    public virtual void refreshLight()
    {
        for (int index = 1; index <= mk_parameter.NUM_MAX_WIN; ++index)
        {
            GameObject light = transform.Find(RuntimeServices.op_Addition("interface/light_", index)).gameObject;
            GameObject base_light = transform.Find(RuntimeServices.op_Addition("interface/base_light_", index)).gameObject;
            Renderer renderer = base_light.transform.GetComponent<Renderer>();
            if (round_win >= index)
            {
                light.SetActive(true);
                renderer.material.mainTexture = _light_texture[1];
            }
            else
            {
                light.SetActive(false);
                renderer.material.mainTexture = _light_texture[0];
            }
        }
    }

    /// <summary>
    /// Shared by WAIT_TO_SELECT and REWIND: the arm moves home at HAND_SPEED_MOVE units per second,
    /// and only REWIND goes on to COLLECT on arrival.
    /// </summary>
    public virtual void updateRewind()
    {
        float step = scr_params.HAND_SPEED_MOVE * Time.deltaTime;
        go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, target_home.position, step);
        if (surprise != null)
        {
            surprise.transform.position = loc_surprise.position;
            Vector3 position = surprise.transform.position;
            position.y += 0.2f;
            surprise.transform.position = position;
        }
        if (RuntimeServices.EqualityOperator(getState(), mk_parameter.STATE_WAIT_TO_SELECT))
            return;
        // MoveTowards lands exactly on the target once it is within one step, so this equality
        // test becomes true.
        if (go_arm_child.position == target_home.position)
            setState(mk_parameter.STATE_COLLECT);
    }

    /// <summary>
    /// With nothing held, the arm moves out to target at HAND_SPEED_MOVE. After tookObject attaches
    /// a surprise, it moves at a fixed 1 unit per second toward the offset between the surprise and
    /// loc_surprise, whose y is zero.
    /// </summary>
    public virtual void updateMove()
    {
        float step = scr_params.HAND_SPEED_MOVE * Time.deltaTime;
        if (surprise != null)
        {
            step = 1 * Time.deltaTime;
            go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, new Vector3(surprise.transform.position.x, go_arm_child.position.y, surprise.transform.position.z) - new Vector3(loc_surprise.position.x, go_arm_child.position.y, loc_surprise.position.z), step);
        }
        else
        {
            go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, target.position, step);
        }
        // RETURN begins only when the arm sits exactly on target.
        if (go_arm_child.position != target.position)
            return;
        setState(mk_parameter.STATE_RETURN);
    }

    /// <summary>
    /// Pulls the arm back to target_reset at HAND_SPEED_RETURN and then resumes the swing.
    /// </summary>
    public virtual void updateReturn()
    {
        if (!go_arm_child)
            return;
        float step = scr_params.HAND_SPEED_RETURN * Time.deltaTime;
        go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, target_reset.position, step);
        if (go_arm_child.position != target_reset.position)
            return;
        if (scr_main.getState() == mk_derby_main.STATE_TUTORIAL)
        {
            Transform tutorial_page = GameObject.Find("Canvas/tutorialPlay_page").transform;
            Animator animator = (Animator) tutorial_page.GetComponent("Animator");
            animator.SetTrigger("loop_hand");
            // In the tutorial the swing is frozen after the first return, so the arm holds still
            // while the hand loop plays, until setDeltaTimeArm(false) is called.
            setDeltaTimeArm(true);
        }
        setState(mk_parameter.STATE_ROTATE);
    }

    /// <summary>
    /// Passing true freezes rotation and the inactivity timer; passing false resumes them.
    /// </summary>
    public virtual void setDeltaTimeArm(bool active)
    {
        b_stop_deltaTime = active;
    }

    /// <summary>
    /// Gives the tower back to a human; refreshSelectableTower then applies the active materials
    /// and zeroes the inactivity timer.
    /// </summary>
    public virtual void setPlayer()
    {
        ai_player = false;
        b_countdown_ai = false;
        refreshSelectableTower();
    }

    /// <summary>
    /// Swings the arm back and forth at HAND_SPEED_ROTATION about start_rot, and counts human
    /// inactivity so the AI can take over.
    /// </summary>
    public virtual void updateRotate()
    {
        float speed = scr_params.HAND_SPEED_ROTATION;
        if (!rot_dx)
            speed = -speed;
        float deltaTime = Time.deltaTime;
        if (b_stop_deltaTime)
            deltaTime = 0;
        if (!ai_player && scr_main.getState() == mk_derby_main.STATE_GAME)
            time_deactivateTower += deltaTime;
        // For example, with MAX_TIME_INACTIVE 10 the countdown fires once the timer reaches 7
        // seconds.
        if (!ai_player && scr_params.MAX_TIME_INACTIVE - time_deactivateTower <= 3 && !b_countdown_ai)
        {
            if (ui_anim_count)
                ui_anim_count.SetTrigger("countdown");
            b_countdown_ai = true;
        }
        // After the limit, the AI owns the tower and the main controller's activation counter goes
        // up by one.
        if (!ai_player && time_deactivateTower > scr_params.MAX_TIME_INACTIVE)
        {
            scr_main.ga_n_ia_activate = scr_main.ga_n_ia_activate + 1;
            ai_player = true;
            refreshSelectableTower();
        }
        if (go_arm)
            go_arm.Rotate(0, speed * deltaTime, 0);
        // Clamps the yaw to start_rot plus or minus HAND_MOVE_RANGE and reverses direction. With
        // start_rot 90 and range 30, a yaw of 121 is set back to 120 and the arm turns the other
        // way.
        Vector3 localEulerAngles = go_arm.transform.localRotation.eulerAngles;
        if (rot_dx && localEulerAngles.y > start_rot + scr_params.HAND_MOVE_RANGE)
        {
            localEulerAngles.y = start_rot + scr_params.HAND_MOVE_RANGE;
            rot_dx = false;
        }
        else if (!rot_dx && localEulerAngles.y < start_rot - scr_params.HAND_MOVE_RANGE)
        {
            localEulerAngles.y = start_rot - scr_params.HAND_MOVE_RANGE;
            rot_dx = true;
        }
        Quaternion localRotation = go_arm.transform.localRotation;
        localRotation.eulerAngles = localEulerAngles;
        go_arm.transform.localRotation = localRotation;
        g_multiply = speed;
    }

    /// <summary>
    /// Restores the world rotation taken in Awake; updateRotate's swing uses local rotation
    /// instead.
    /// </summary>
    public virtual void resetRotation()
    {
        go_arm.transform.rotation = start_rotation;
    }

    /// <summary>
    /// Win timeline: the door is open from the first frame until 2.5 seconds, and the win animation
    /// starts after 0.2 seconds. The arm moves out until hold_time, then heads home, and one second
    /// after hold_time the cutscene ends and the tower deactivates.
    /// </summary>
    public virtual void updateWin()
    {
        float wait_win = 0.3f;
        if (go_arm_child == null)
            return;
        g_delay = g_delay + Time.deltaTime;
        // wait_win - 0.9 is -0.6, so the door opens on the first frame after entering WIN.
        if (g_delay > wait_win - 0.9f && g_delay < 2.5f && anim_door && !anim_door.GetBool("open"))
        {
            anim_door.SetBool("open", true);
            GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
        }
        else if (g_delay > 2.5f && anim_door && anim_door.GetBool("open"))
        {
            anim_door.SetBool("open", false);
            GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
        }
        Animator animator = (Animator) go_arm_child.GetComponent("Animator");
        if (g_delay > wait_win - 0.1f && animator.GetInteger("set_anim") != num_anim_winn_all)
        {
            animator.SetInteger("set_anim", num_anim_winn_all);
            GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxWin");
        }
        // With num_anim_winn_all 4 the default hold is 3 seconds, so the cutscene ends once
        // g_delay passes 4.
        float hold_time = 3f;
        if (num_anim_winn_all == 20)
            hold_time = 4.7f;
        else if (num_anim_winn_all == 21)
            hold_time = 5.7f;
        else if (num_anim_winn_all == 22)
            hold_time = 4.2f;
        if (g_delay < hold_time)
            updateMoveEnter(true);
        else
            updateMoveReset();
        if (!(g_delay > hold_time + 1))
            return;
        animator.SetInteger("set_anim", mk_parameter.ARM_WAIT);
        GameObject main_camera = GameObject.Find("global/Main Camera");
        cutscene_result cutsceneResult = (cutscene_result) main_camera.GetComponent("cutscene_result");
        cutsceneResult.endCutScene();
        setState(mk_parameter.STATE_DEACTIVATE);
    }

    /// <summary>
    /// Moves the arm home at HAND_SPEED_ENTER with no state change, so updateWin can keep calling
    /// it.
    /// </summary>
    public virtual void updateMoveReset()
    {
        float step = scr_params.HAND_SPEED_ENTER * Time.deltaTime;
        go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, target_home.position, step);
    }

    /// <summary>
    /// Moves the arm to target_reset. On arrival it begins ROTATE, except when called for a win or
    /// while SELECTED, so a selected tower stays parked until START.
    /// </summary>
    public virtual void updateMoveEnter(bool win_final)
    {
        if (!go_arm_child)
            return;
        float step = scr_params.HAND_SPEED_ENTER * Time.deltaTime;
        go_arm_child.position = Vector3.MoveTowards(go_arm_child.position, target_reset.position, step);
        if (go_arm_child.position != target_reset.position || win_final || RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_SELECTED))
            return;
        setState(mk_parameter.STATE_ROTATE);
    }

    /// <summary>
    /// Shared by SELECTED and START. With WAIT_START 2, the door opens after 1.1 seconds, the arm
    /// plays ARM_START after 1.9 and starts moving in at 2.0.
    /// </summary>
    public virtual void updateStart()
    {
        if (go_arm_child == null)
            return;
        g_delay = g_delay + Time.deltaTime;
        if (g_delay > mk_parameter.WAIT_START - 0.9f && anim_door && !anim_door.GetBool("open"))
        {
            anim_door.SetBool("open", true);
            GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
        }
        Animator animator = (Animator) go_arm_child.GetComponent("Animator");
        if (g_delay > mk_parameter.WAIT_START - 0.1f && animator.GetInteger("set_anim") != mk_parameter.ARM_START)
            animator.SetInteger("set_anim", mk_parameter.ARM_START);
        if (!(g_delay >= mk_parameter.WAIT_START))
            return;
        updateMoveEnter(false);
    }

    /// <summary>
    /// Dispatches on state_arm in a fixed order; any other state, DEACTIVATE among them, does
    /// nothing each frame.
    /// </summary>
    public virtual void Update()
    {
        if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_WAIT_TO_SELECT))
        {
            updateRewind();
        }
        else
        {
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_SELECTED))
            {
                updateStart();
            }
            else
            {
                if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_START))
                {
                    updateStart();
                }
                else
                {
                    if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_ROTATE))
                    {
                        // The AI runs before the rotation step, so a GO set here still gets one
                        // more updateRotate in the same frame.
                        if (ai_player)
                            UpdateIA();
                        updateRotate();
                        Camera camera = (Camera) GameObject.Find("global/Main Camera").transform.GetComponent("Camera");
                        GameObject button = transform.Find("interface/parent_button/_button").gameObject;
                        Vector3 vector3 = camera.WorldToScreenPoint(button.transform.position);
                    }
                    else
                    {
                        if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_GO))
                        {
                            updateMove();
                        }
                        else
                        {
                            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_RETURN))
                            {
                                updateReturn();
                            }
                            else
                            {
                                if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_REWIND))
                                {
                                    updateRewind();
                                }
                                else
                                {
                                    if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_COLLECT))
                                    {
                                        updateCollect();
                                    }
                                    else
                                    {
                                        if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_WIN))
                                        {
                                            updateWin();
                                        }
                                        else
                                        {
                                            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_END_TUTORIAL))
                                                updateEndTutorial();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// While timer_wait is zero or more it only counts down. Otherwise the AI either picks the
    /// nearest surprise within DISTANCE_TARGET or, if it already has one, waits until the arm's
    /// left side points at it and then fires GO.
    /// </summary>
    public virtual void UpdateIA()
    {
        if (!(timer_wait >= 0)) {
            if (ia_target)
            {
                float distance = (ia_target.transform.position - go_arm.transform.position).magnitude;
                if (distance > scr_params.DISTANCE_TARGET)
                {
                    ia_target = null;
                }
                else
                {
                    Vector3 dir = ia_target.transform.position - go_arm.transform.position;
                    // A rotation built from the local yaw alone, so pitch and roll of the arm play
                    // no part in the aim.
                    var rotation = Quaternion.Euler(new Vector3(0, go_arm.transform.localRotation.eulerAngles.y,0));
                    Vector3 localleft = rotation * Vector3.left ;
                    float angle = Vector3.Angle(dir, localleft);
                    // With ANGLE_TO_TARGET 10 and handicap_ai 0.5, the AI fires once the target
                    // lies within 5 degrees of the arm's left.
                    if (Mathf.Abs(angle) < scr_params.ANGLE_TO_TARGET * handicap_ai)
                    {
                        ia_target = null;
                        setState(mk_parameter.STATE_GO);
                        // After a decision, the AI waits TIME_DECISION times handicap_ai seconds
                        // before it looks again.
                        timer_wait = scr_params.TIME_DECISION * handicap_ai;
                    }
                }
            }
            else
            {
                // Starting at float.MaxValue lets the first surprise found win; if the list is
                // empty the distance stays at MaxValue and the target is cleared.
                float distance = float.MaxValue;
                var enumerator = UnityRuntimeServices.GetEnumerator(mk_parameter.ar_surprises_in_game);
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    var surprise_object = current as GameObject;
                    UnityRuntimeServices.Update(enumerator, current);
                    if (surprise_object)
                    {
                        var surprise_distance = (surprise_object.transform.position - go_arm.transform.position).magnitude;
                        if (surprise_distance < distance)
                        {
                            distance = surprise_distance;
                            ia_target = surprise_object;
                        }
                    }
                }
                if (distance > scr_params.DISTANCE_TARGET)
                    ia_target = null;
            }
        }
        else
        {
            timer_wait -= Time.deltaTime;
        }
    }

    /// <summary>
    /// AI-owned towers show the deactive materials and the particles; human-owned ones show the
    /// active set and restart the inactivity timer.
    /// </summary>
    public virtual void refreshSelectableTower()
    {
        if (ai_player)
        {
            for (int index = 0; index < switch_materials.Count; ++index)
            {
                GameObject switch_object = switch_materials[index];
                switch_object.GetComponent<Renderer>().material = mat_tower[MAT_DEACTIVE];
            }
            particles_pos.SetActive(true);
            transform.Find("interface/parent_button/_button").gameObject.GetComponent<Renderer>().material = mat_button[MAT_DEACTIVE];
            transform.Find("interface/PortaLuci").gameObject.GetComponent<Renderer>().material = mat_light[MAT_DEACTIVE];
        }
        else
        {
            for (int index = 0; index < switch_materials.Count; ++index)
            {
                GameObject switch_object = switch_materials[index];
                switch_object.GetComponent<Renderer>().material = mat_tower[MAT_ACTIVE];
            }
            particles_pos.SetActive(false);
            transform.Find("interface/parent_button/_button").gameObject.GetComponent<Renderer>().material = mat_button[MAT_ACTIVE];
            transform.Find("interface/PortaLuci").gameObject.GetComponent<Renderer>().material = mat_light[MAT_ACTIVE];
            resetTimerInctive();
        }
    }

    public virtual void resetTimerInctive()
    {
        time_deactivateTower = 0;
    }

    /// <summary>
    /// HANDICAP_ROUND_WIN needs an entry for each round_win value reached; for example, round_win 2
    /// reads the third entry.
    /// </summary>
    public virtual void refreshMultiply_AI()
    {
        handicap_ai = scr_params.HANDICAP_ROUND_WIN[round_win];
    }

    /// <summary>
    /// Applies the active look and hides the selection arrow; only a selected tower also shows the
    /// arm.
    /// </summary>
    public virtual void activateTower(bool selected)
    {
        for (int index = 0; index < switch_materials.Count; ++index)
        {
            GameObject switch_object = switch_materials[index];
            switch_object.GetComponent<Renderer>().material = mat_tower[MAT_ACTIVE];
        }
        particles_pos.SetActive(false);
        transform.Find("interface/parent_button/_button").gameObject.GetComponent<Renderer>().material = mat_button[MAT_ACTIVE];
        transform.Find("interface/PortaLuci").gameObject.GetComponent<Renderer>().material = mat_light[MAT_ACTIVE];
        if (ui_arrow)
            ui_arrow.SetActive(false);
        if (!selected)
            return;
        if (go_arm && !(go_arm.gameObject.activeSelf))
            go_arm.gameObject.SetActive(true);
    }

    public virtual void resetButton()
    {
        if (anim_button)
            anim_button.SetTrigger("button_up");
    }

    /// <summary>
    /// Entry actions for each state code; repeating the current state does nothing.
    /// </summary>
    public virtual void setState(int p_new_state)
    {
        if (RuntimeServices.EqualityOperator(state_arm, p_new_state))
            return;
        state_arm = p_new_state;
        if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_SELECTED))
        {
            ai_player = false;
            b_countdown_ai = false;
            activateTower(true);
            // When checkTower() returns 1, the pregame page becomes ready and first_select is
            // cleared.
            if (scr_main.checkTower() == 1)
            {
                first_select = false;
                Transform canvas = GameObject.Find("Canvas").transform;
                Animator animator = (Animator) canvas.GetComponent("Animator");
                animator.SetTrigger("ready_pregame");
            }
            g_delay = 0;
        }
        else
        {
            // Hands the tower to the AI, centres the yaw and applies the deactive look. This
            // branch uses ui_arrow, anim_door and go_arm_child directly, so all three must exist.
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_WAIT_TO_SELECT))
            {
                ai_player = true;
                if (go_arm)
                {
                    Quaternion localRotation = go_arm.transform.localRotation;
                    Vector3 eulerAngles = localRotation.eulerAngles;
                    eulerAngles.y = start_rot;
                    localRotation.eulerAngles = eulerAngles;
                    go_arm.transform.localRotation = localRotation;
                }
                for (int index = 0; index < switch_materials.Count; ++index)
                {
                    GameObject switch_object = switch_materials[index];
                    switch_object.GetComponent<Renderer>().material = mat_tower[MAT_DEACTIVE];
                }
                particles_pos.SetActive(true);
                ui_arrow.SetActive(true);
                transform.Find("interface/parent_button/_button").gameObject.GetComponent<Renderer>().material = mat_button[MAT_DEACTIVE];
                transform.Find("interface/PortaLuci").gameObject.GetComponent<Renderer>().material = mat_light[MAT_DEACTIVE];
                anim_door.SetBool("open", false);
                GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
                if (scr_main.checkTower() == 0 && !first_select)
                {
                    Animator animator = GameObject.Find("Canvas").GetComponent<Animator>();
                    animator.SetTrigger("no_ready_pregame");
                }
                Animator arm_animator = (Animator) go_arm_child.GetComponent("Animator");
                // The arm animator gets the value 100 here instead of one of the named ARM_
                // constants.
                arm_animator.SetInteger("set_anim", 100);
                return;
            }
            // Shows the arm only when the main state is GAME, TUTORIAL or MENU, enables tower
            // input and forgets any previously held surprise.
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_START))
            {
                first_select = true;
                if (go_arm && !(go_arm.gameObject.activeSelf))
                {
                    if (scr_main.getState() == mk_derby_main.STATE_GAME || scr_main.getState() == mk_derby_main.STATE_TUTORIAL || scr_main.getState() == mk_derby_main.STATE_MENU)
                        go_arm.gameObject.SetActive(true);
                }
                Transform cubeButton = transform.Find("interface/cube_button");
                if (cubeButton)
                {
                    tower_input _tower_input = (tower_input) cubeButton.GetComponent("tower_input");
                    _tower_input.enabled = true;
                }
                g_delay = 0;
                surprise = null;
                return;
            }
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_WIN))
            {
                Animator animator = (Animator) go_arm_child.GetComponent("Animator");
                // Default win animation for a round; the end-of-match branch below replaces it.
                num_anim_winn_all = 4;
                if (scr_main.getState() == mk_derby_main.STATE_END_MATCH)
                {
                    float rand_num = UnityEngine.Random.Range(0f, 20f);
                    num_anim_winn_all = 20;
                    if (rand_num > 10)
                        num_anim_winn_all = 21;
                    num_anim_winn_all = 22;
                }
                animator.SetInteger("set_anim", mk_parameter.ARM_WAIT);
                g_delay = 0;
                return;
            }
            // While swinging, the arm's mesh collider is solid and its box collider is off; GO
            // turns the mesh into a trigger and enables the box for the grab.
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_ROTATE))
            {
                if (go_arm_collider)
                {
                    go_arm_collider.GetComponent<MeshCollider>().isTrigger = false;
                    go_arm_collider.GetComponent<BoxCollider>().enabled = false;
                    return;
                }
                return;
            }
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_GO))
            {
                if (go_arm_collider)
                {
                    go_arm_collider.GetComponent<MeshCollider>().isTrigger = true;
                    go_arm_collider.GetComponent<BoxCollider>().enabled = true;
                    if (anim_button)
                        anim_button.SetTrigger("button_down");
                    return;
                }
                return;
            }
            if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_RETURN))
            {
                if (anim_button)
                    anim_button.SetTrigger("button_up");
                return;
            }
            else if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_COLLECT))
            {
                if (Portal.s_spawned > 0)
                    --Portal.s_spawned;
                ++count_surprise;
                anim_door.SetBool("open", false);
                GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
                GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxTakeSurprise");
                return;
            }
            else if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_DEACTIVATE))
            {
                if (go_arm_child)
                {
                    go_arm_child.position = target_home.position;
                    Quaternion localRotation = go_arm.transform.localRotation;
                    Vector3 eulerAngles = localRotation.eulerAngles;
                    eulerAngles.y = start_rot;
                    localRotation.eulerAngles = eulerAngles;
                    go_arm.transform.localRotation = localRotation;
                }
                if (anim_door)
                {
                    anim_door.SetBool("open", false);
                    GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxOpenDoor");
                }
                Transform cubeButton = transform.Find("interface/cube_button");
                if (cubeButton)
                {
                    tower_input _tower_input = (tower_input) cubeButton.GetComponent("tower_input");
                    _tower_input.enabled = false;
                    return;
                }
                return;
            }
            else if (RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_REWIND))
            {
                if (surprise != null)
                {
                    define_surprise _define_surprise = (define_surprise) surprise.GetComponent(typeof (define_surprise));
                    if (surprise.activeSelf && _define_surprise != null)
                    {
                        if (anim_button)
                            anim_button.SetTrigger("button_up");
                        _define_surprise.startRewind();
                        ((Collider) surprise.GetComponentInChildren(typeof (Collider))).enabled = false;
                        ((BoxCollider) surprise.GetComponentInChildren(typeof (BoxCollider))).isTrigger = false;
                        surprise.transform.position = loc_surprise.position;
                        ar_collected.push(surprise);
                        if (scr_main.getState() == mk_derby_main.STATE_TUTORIAL)
                            GameObject.Find("tutorial").GetComponent("cutscene_tutorial")
                                .SendMessage("setLastText");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the boxed state, so callers should compare it with RuntimeServices.EqualityOperator.
    /// </summary>
    public virtual object getState()
    {
        return state_arm;
    }

    public virtual GameObject getSurprise()
    {
        return surprise;
    }

    /// <summary>
    /// A surprise is accepted only during GO, only while nothing is held, and only if
    /// define_surprise reports it free; it stays held until entering START clears it.
    /// </summary>
    public virtual void tookObject(GameObject p_spr)
    {
        if (surprise == null && p_spr && RuntimeServices.EqualityOperator(state_arm, mk_parameter.STATE_GO))
        {
            define_surprise _define_surprise = (define_surprise) p_spr.GetComponent(typeof (define_surprise));
            if (_define_surprise && _define_surprise.isFree())
            {
                Animator animator = (Animator) go_arm_child.GetComponent("Animator");
                animator.SetInteger("set_anim", mk_parameter.ARM_TAKE);
                // The take animation plays the grab, and the prize is told where it will be held.
                _define_surprise.setWaitToCollect(loc_surprise.transform.position);
                surprise = p_spr;
            }
        }
    }

    /// <summary>
    /// Calls setEndGame on every collected surprise; each entry must carry define_surprise.
    /// </summary>
    public virtual void surpriseIdleOff()
    {
        for (int index = 0; index < ar_collected.Count; ++index)
        {
            object o = ar_collected[index];
            if (!(o is GameObject))
                o = RuntimeServices.Coerce(o, typeof(GameObject));
            GameObject collected = (GameObject) o;
            define_surprise _define_surprise = (define_surprise) collected.GetComponent("define_surprise");
            _define_surprise.setEndGame();
        }
    }

    /// <summary>
    /// Measures along x only; with target_reset.x 2 and the arm at x -1.5 it returns 3.5.
    /// </summary>
    public virtual float getMoveDistance()
    {
        float distance = target_reset.position.x - go_arm_child.position.x;
        return Mathf.Abs(distance);
    }

    /// <summary>
    /// Counts entries into COLLECT since the last resetRound, including ones where nothing was
    /// held.
    /// </summary>
    public virtual int getSurpriseWin()
    {
        return count_surprise;
    }

    /// <summary>
    /// Logs the path of each leaf transform below p_tras; inner nodes are not logged. For example,
    /// base "tower" and a leaf child "door" log "tower/door".
    /// </summary>
    public virtual void debugGameobject(Transform p_tras, string base_string)
    {
        if (p_tras.childCount > 0)
        {
            var enumerator = UnityRuntimeServices.GetEnumerator(p_tras);
            while (enumerator.MoveNext())
            {
                object o = enumerator.Current;
                if (!(o is Transform))
                    o = RuntimeServices.Coerce(o, typeof(Transform));
                Transform child = (Transform)o;
                debugGameobject(child, RuntimeServices.op_Addition(RuntimeServices.op_Addition(base_string, "/"), child.name));
                UnityRuntimeServices.Update(enumerator, child);
            }
        }
        else
        {
            Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(base_string, "/"), p_tras.name));
        }
    }

    /// <summary>
    /// Empty; nothing in this component calls it.
    /// </summary>
    public virtual void Main()
    {
    }
}
