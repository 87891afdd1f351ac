// The start program's scene: the objects the scripts find by name or path, the project's own
// components attached with their inspector values, the prefabs registered for Resources.Load and
// the controller tables of the animators whose events the scripts wait for. Only the host's part:
// nothing of the game itself is here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public static readonly string[] TowerNames = { "tower_green", "tower_blue", "tower_violet", "tower_orange" };

    static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Ui(string name, GameObject parent)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }

    static Text Label(string name, GameObject parent) { return Ui(name, parent).AddComponent<Text>(); }

    static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    static MeshRenderer Look(GameObject g, string material)
    {
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        r.sharedMaterial = Mat(material);
        return r;
    }

    static BoxCollider Box(GameObject g, float sx, float sy, float sz)
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.size = new Vector3(sx, sy, sz);
        return b;
    }

    static AnimatorTransition On(string parameter, string state, float delay = 0, string message = null, int value = 0)
    {
        return new AnimatorTransition { parameter = parameter, state = state, delay = delay, message = message, value = value };
    }

    static Animator Anim(GameObject g, string state, params AnimatorTransition[] table)
    {
        Animator a = g.AddComponent<Animator>();
        a.state = state;
        a.controller.AddRange(table);
        return a;
    }

    // A system the scripts play themselves.
    static void Particle(GameObject g) { g.AddComponent<ParticleSystem>().playOnAwake = false; }

    // Builds the scene, then ends its loading (Awake and OnEnable run).
    public static void Build()
    {
        // _script first: mk_derby_main.Start finds Canvas/tutorialPlay_page before the tutorial hides it.
        GameObject script = Obj("_script", null);
        mk_parameter param = script.AddComponent<mk_parameter>();
        param.HAND_SPEED_ROTATION = 40;
        param.HAND_MOVE_RANGE = 30;
        param.TIME_MATCH = 90;
        param.HAND_SPEED_MOVE = 8;
        param.HAND_SPEED_RETURN = 8;
        param.HAND_SPEED_ENTER = 4;
        param.MAX_TIME_INACTIVE = 8;
        param.TIME_DECISION = 1;
        param.DISTANCE_TARGET = 11;
        param.ANGLE_TO_TARGET = 4;
        param.HANDICAP_ROUND_WIN = new float[] { 1, 1.2f, 1.5f, 2 };
        mk_derby_main main = script.AddComponent<mk_derby_main>();
        main.delta_spawn = new AnimationCurve(new Keyframe(0, 1.5f), new Keyframe(1, 0.5f));

        // Canvas and its pages.
        GameObject canvas = Ui("Canvas", null);
        Animator canvasAnim = canvas.AddComponent<Animator>();
        GameObject home = Ui("home_page", canvas);
        GameObject pregame = Ui("pregame_page", canvas);
        foreach (string n in new[] { "GREEN", "BLUE", "VIOLET", "ORANGE" }) Ui("arrow_select_" + n, pregame);
        Ui("tutorial_page", canvas);
        GameObject tutorialPlay = Ui("tutorialPlay_page", canvas);
        Label("text_tutorial", tutorialPlay);
        GameObject tutorialLogo = Ui("tutorial_logo", tutorialPlay);
        GameObject tutorialRequest = Ui("tutorial_request", tutorialPlay);
        Anim(tutorialPlay, "idle",
            On("fade_in", "fade_in", 1, "endFadeIn"), On("fade_out", "fade_out", 1, "endFadeOut"),
            On("loop_hand", "tutorial_wait_action"), On("idle", "idle"));
        tutorialPlay.AddComponent<tut_anim_link>();
        GameObject options = Ui("options_page", canvas);
        GameObject panel = Ui("panel_bkg", options);
        Ui("b_music_on", panel);
        Ui("b_music_off", panel);
        Ui("container", Ui("mask_panel", panel));
        GameObject language = Ui("b_language", panel);
        language.AddComponent<Image>();
        language.AddComponent<Button>();
        MultiImageButton languageButton = language.AddComponent<MultiImageButton>();
        languageButton.images = new List<Sprite>();
        options.SetActive(false);
        GameObject spot = Ui("SPOT", canvas);
        GameObject big = Ui("Panel_big", Ui("anim_container", spot));
        for (int i = 1; i <= 4; i++) Label("text_" + i, big);
        Label("_text", Ui("b_download", big));
        GameObject bar = Ui("time_bar", canvas);
        bar.AddComponent<Image>();
        bar.AddComponent<healthBar_script>();
        GameObject sbuff = Ui("pfx_sbuff", canvas);
        sbuff.SetActive(false);
        UI_Canvas ui = canvas.AddComponent<UI_Canvas>();
        ui.pfx_sbuff = sbuff;
        ui.ui_spot = spot;
        ui.seq_spots = new[] { 3, 5 };
        ui.but_language = languageButton;
        ui.opt_title = Label("title", panel);
        ui.opt_terms = Label("terms", panel);
        ui.opt_done = Label("done", panel);
        ui.ui_text_select = Label("text_select", pregame);
        ui.font_base = new Font { name = "font_base" };
        ui.font_pl = new Font { name = "font_pl" };
        canvasAnim.state = "start";
        canvasAnim.controller.AddRange(new[] {
            new AnimatorTransition { parameter = "go_menu", state = "can_go_menu", show = new[] { home }, hide = new[] { pregame } },
            new AnimatorTransition { parameter = "go_pregame", state = "pregame", show = new[] { pregame }, hide = new[] { home } },
            new AnimatorTransition { parameter = "tutorial_play", state = "tutorial_play", show = new[] { tutorialPlay } },
            new AnimatorTransition { parameter = "start_game", state = "game", hide = new[] { pregame } },
            On("count_down", "count_down", 3, "endCountDown"), On("end_game", "end_game"), On("reset", "reset"),
            On("enter_pause", "pause"), On("exit_pause", "game") });

        // Audio: effects, then music; one placeholder clip a sound name.
        GameObject audio = Obj("Audio", null);
        AudioController sounds = audio.AddComponent<AudioController>();
        sounds.sounds = System.Array.ConvertAll(System.Enum.GetNames(typeof(SoundsNames)), n => new AudioClip { name = n });
        sounds.musics = System.Array.ConvertAll(System.Enum.GetNames(typeof(MusicsNames)), n => new AudioClip { name = n });
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioSource>();

        // The camera looks straight down at the arena: screen right is +x, screen up is +z.
        GameObject global = Obj("global", null);
        GameObject cameraLoc = Obj("camera_loc", global, 0, 30, 0);
        Obj("camera_locator_move", global, 0, 30, 0);
        Obj("cube_reference", global, -8, 0, 0);
        Obj("logo_plane", global, 0, 1, 0);
        GameObject cam = Obj("Main Camera", global);
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<Camera>();
        Anim(cam, "normal",
            On("anim_camera", "tower_orange", 1, "activeSorprise", cutscene_result.TOWER_ORANGE),
            On("anim_camera", "tower_green", 1, "activeSorprise", cutscene_result.TOWER_GREEN),
            On("anim_camera", "tower_violet", 1, "activeSorprise", cutscene_result.TOWER_VIOLET),
            On("anim_camera", "tower_blue", 1, "activeSorprise", cutscene_result.TOWER_BLUE),
            On("anim_camera", "normal", 0, null, -1));
        cam.AddComponent<cutscene_result>();
        setCamera placer = cam.AddComponent<setCamera>();
        placer._camera_loc = cameraLoc.transform;
        cam.AddComponent<XUP_PostFX>();
        cam.AddComponent<XUP_CameraDOF>();
        Obj("shaders", global).AddComponent<XUP_Shaders>();

        // The arena: the floor (layer 9) the left screen edge looks at, walls, cannons, the portal.
        GameObject env = Obj("enviroment", null);
        GameObject floor = Obj("floor", env, 0, -0.125f, 0);
        floor.layer = 9;
        Box(floor, 40, 0.15f, 40);
        Box(Obj("wall_north", env, 0, 0.5f, 6), 10, 1, 0.5f);
        Box(Obj("wall_south", env, 0, 0.5f, -6), 10, 1, 0.5f);
        GameObject portal = Obj("spawn", env);
        animSpawn(main, portal);
        Portal spawner = portal.AddComponent<Portal>();
        spawner._spawnLocation = new GameObject[4];
        spawner._particle_spawn = new GameObject[4];
        float[,] spots = { { -1.5f, -1.5f }, { 1.5f, 1.5f }, { -1.5f, 1.5f }, { 1.5f, -1.5f } };
        for (int i = 0; i < 4; i++)
        {
            spawner._spawnLocation[i] = Obj("spawn_location_" + (i + 1), portal, spots[i, 0], 0.5f, spots[i, 1]);
            spawner._particle_spawn[i] = Obj("particle_spawn_" + (i + 1), portal, spots[i, 0], 0.5f, spots[i, 1]);
            Particle(spawner._particle_spawn[i]);
        }
        GameObject star = new GameObject("fx_star");
        star.AddComponent<ParticleSystem>();
        star.AddComponent<CFX_AutoDestructShuriken>();
        EngineHost.Prefab(star);
        spawner._fx_star = star;
        float[,] cannons = { { 0, 3 }, { 0, -3 }, { 3, 0 }, { -3, 0 } };
        for (int i = 0; i < 4; i++)
        {
            GameObject cannon = Obj("cannon_" + (i + 1), env, cannons[i, 0], 0.5f, cannons[i, 1]);
            Box(cannon, 1, 1, 1);
            collision_cannon push = cannon.AddComponent<collision_cannon>();
            push._force = 10;
            push.anim_spawn = main.animSpawn;
        }
        GameObject est = Obj("obj_move_est", env);
        Obj("spawn_tutorial", est, 1.9f, 0.5f, -0.64f);
        Obj("wait_tutorial", est, 4, 0.5f, -2);
        placer._obj_move_est = new[] { est.transform };
        placer._obj_move_ovest = new Transform[0];
        Look(Obj("panel", env, 0, 0, 8), "panel").gameObject.AddComponent<uv_panel_scroll>();

        // The towers in the four corners; each arm points at the centre and sweeps 30 degrees.
        GameObject particle = new GameObject("fx_locator");
        Particle(particle);
        EngineHost.Prefab(particle);
        float[,] corners = { { -6.5f, -4.5f, 135 }, { 6.5f, -4.5f, 45 }, { -6.5f, 4.5f, 225 }, { 6.5f, 4.5f, 315 } };
        string[] names = { "GREEN", "BLUE", "VIOLET", "ORANGE" };
        main.ar_player = new Transform[4];
        main._towers = new Tower[4];
        for (int i = 0; i < 4; i++)
        {
            Tower t = BuildTower(TowerNames[i], names[i], corners[i, 0], corners[i, 1], corners[i, 2], particle);
            main.ar_player[i] = t.transform;
            main._towers[i] = t;
        }

        GameObject tutorial = Obj("tutorial", null);
        cutscene_tutorial cutscene = tutorial.AddComponent<cutscene_tutorial>();
        cutscene.texts_tutorial = new[] { "MKChallenge.tutorial_1", "MKChallenge.tutorial_2", "MKChallenge.tutorial_3" };
        cutscene.logo_obj = tutorialLogo;
        cutscene.tutorial_page_req = tutorialRequest;

        Obj("FxStar", null);

        GameObject gate = Obj("ParentalControl", null);
        gate.AddComponent<Canvas>().enabled = false;
        gate.AddComponent<Animation>();
        Label("text", gate);
        gate.AddComponent<ParentalControlCheck>();

        Obj("MKServices", null).AddComponent<MKServices2015>();
        GameObject ws = Obj("webService", null);
        ws.AddComponent<webService>().text_log = Label("text_log", ws);

        // The surprise prefabs, 14 among them (the tutorial loads it); a round collects up to 17 and
        // the pool hands them out in turn, so there are more than that.
        GameObject sphere = Obj("sphere", null);
        EngineHost.Prefab(sphere);
        for (int n = 1; n <= 24; n++)
        {
            GameObject s = Obj("surprise_" + n, null);
            define_surprise d = s.AddComponent<define_surprise>();
            d.type = n % 2 == 0 ? "creature" : "car";
            d.sphere = sphere;
            s.AddComponent<Rigidbody>();
            Box(s, 1, 1, 1);
            Anim(Obj("CTRL_Dad", s), "idle");
            Resources.Register("prf_surprise/surprise_" + n, s);
        }

        EngineHost.Awaken();
    }

    static void animSpawn(mk_derby_main main, GameObject portal)
    {
        main.animSpawn = Anim(portal, "egg_idle",
            new AnimatorTransition { parameter = "play_anim", state = "egg_spawn", delay = 0.5f, message = "Spawn", next = "egg_idle" });
    }

    static Tower BuildTower(string objectName, string towerName, float x, float z, float yaw, GameObject particle)
    {
        GameObject root = Obj(objectName, null, x, 0, z);
        GameObject arm = Obj("arm", root, 0, 0.5f, 0);
        arm.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        GameObject hand = Obj("derby_braccio", arm, -0.5f, 0, 0);
        Anim(hand, "idle", On("set_anim", "grab", 0.3f, "startRewind", 3));
        hand.AddComponent<scr_start_rewind>();
        GameObject grip = Obj("Braccio", hand);
        grip.AddComponent<MeshCollider>();
        Box(grip, 1, 1, 1).enabled = false;
        grip.AddComponent<collision_hand>();
        grip.AddComponent<onTriggerWall>();
        Box(Obj("collision_arm", hand), 1, 1, 1);
        Obj("LocatorSorpresa", hand, -0.6f, 0, 0);
        Obj("move_to", arm, -11, 0, 0);
        Obj("move_reset", arm, -1.5f, 0, 0);
        Obj("move_home", arm, -0.5f, 0, 0);

        GameObject body = Obj("tower", root);
        Anim(Obj("door", Obj("door_base", body)), "closed");
        for (int i = 1; i <= 5; i++)
        {
            Obj("locator_" + i, body, 0.4f * i - 1.2f, 1, x < 0 ? -1 : 1);
            Look(Obj("pedana_" + i, body, 0.4f * i - 1.2f, 0.9f, x < 0 ? -1 : 1), "pedana").gameObject.AddComponent<setMaterialColor>();
        }
        Look(Obj("torre", body), "torre");

        GameObject face = Obj("interface", root);
        Obj("hand", face);
        GameObject button = Obj("_button", Obj("parent_button", face));
        Look(button, "button");
        Anim(button, "up");
        for (int i = 1; i <= 3; i++)
        {
            Obj("light_" + i, face);
            Look(Obj("base_light_" + i, face), "base_light");
        }
        Look(Obj("PortaLuci", face), "light");
        Obj("Fx_CreaturePos", root);

        Tower tower = root.AddComponent<Tower>();
        tower._name = towerName;
        tower._obj_particle = particle;
        tower._light_texture = new Texture[] { new Texture { name = "light_off" }, new Texture { name = "light_on" } };
        tower.mat_tower = new[] { Mat("tower_on"), Mat("tower_off") };
        tower.mat_button = new[] { Mat("button_on"), Mat("button_off") };
        tower.mat_light = new[] { Mat("light_on"), Mat("light_off") };
        Obj("cube_button", face).AddComponent<tower_input>().player = root.transform;
        return tower;
    }
}
