/*
 * Drives the effect and helper scripts through the stub renderer, where nothing is drawn, so each
 * check reads what a script stored: material keywords and properties, shader globals, render
 * settings, taken temporaries, transforms, pooled objects and printed lines. Each test calls
 * Run.Start, changes fields or scene objects, then advances time with Run.Do waits or single
 * EngineHost.Frame calls before asserting. Some state is static and shared, such as XUP_PostFX's
 * materials and frames, which the post FX test clears first.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class EffectTests
{
    /// <summary>
    /// Equal to three decimal places, enough for the float maths below.
    /// </summary>
    static void Near(float expected, float actual) { Assert.Equal(expected, actual, 3); }

    [Fact]
    public void PostFXSetsItsKeywordsAndBloomEachFrameAndReleasesItsTemporaries()
    {
        // First_Sampling_Frame is static; clearing it makes the width check below read this run's
        // frame, not one left by an earlier test.
        XUP_PostFX.First_Sampling_Frame = null;
        Run.Start();
        Assert.True(XUP_PostFX.Mat.IsKeywordEnabled("LENS_DIRT_OFF"));
        Assert.True(XUP_PostFX.Mat.IsKeywordEnabled("BLOOM_ENABLED"));
        Assert.True(XUP_PostFX.Mat.IsKeywordEnabled("DOF_ENABLED"));
        Assert.True(XUP_PostFX.BloomMat.IsKeywordEnabled("BLOOM_SAMPLES_3"));
        Near(0.8f, XUP_PostFX.BloomMat.GetFloat("_BloomThreshold"));
        Near(Mathf.Exp(1.5f) - 1, XUP_PostFX.BloomMat.GetFloat("_BloomIntensity"));
        // Worked values: soft = e^0.5 − 1 ≈ 0.6487, middle ≈ 0.8244, sum ≈ 2.4731, so the three
        // weights are about 0.4043, 0.3333 and 0.2623, summing to 1.
        float soft = Mathf.Exp(0.5f) - 1, middle = (1 + soft) / 2, sum = 1 + middle + soft;
        Vector4 weights = XUP_PostFX.BloomMat.GetVector("_BloomTexFactors1");
        Near(1 / sum, weights.x);
        Near(middle / sum, weights.y);
        Near(soft / sum, weights.z);
        Assert.Equal(512, XUP_PostFX.First_Sampling_Frame.width);
        Assert.Equal(360, XUP_PostFX.First_Sampling_Frame.height);
        // After a frame only the first sampling frame is still taken, so every other temporary was
        // released.
        Assert.Equal(new[] { XUP_PostFX.First_Sampling_Frame }, RenderTexture.temporaries);

        XUP_PostFX fx = Run.Find<XUP_PostFX>("global/Main Camera");
        fx._params.Quality = XUP_PostFX.EffectsQuality.High;
        fx._params.LensDirtTexture = new Texture2D();
        GameObject light = new GameObject("dirt light");
        light.transform.rotation = Quaternion.Euler(0, 0, 0);
        fx._params.LensDirtLight = light;
        // OnValidate is called after the params change, and the wait lets frames render with them.
        fx.OnValidate();
        Run.Do("wait 0.02");
        Assert.True(XUP_PostFX.Mat.IsKeywordEnabled("LENS_DIRT_ON"));
        Assert.True(XUP_PostFX.BloomMat.IsKeywordEnabled("BLUR_RADIUS_10"));
        Vector4 first = XUP_PostFX.BloomMat.GetVector("_BloomTexFactors1"), fifth = XUP_PostFX.BloomMat.GetVector("_BloomTexFactors2");
        // At High quality the blur weights spread over five slots in two vectors and still sum to
        // 1.
        Near(1, first.x + first.y + first.z + first.w + fifth.x);
        // e^(90/160) − 1 = e^0.5625 − 1 ≈ 0.7551 with the light left at rotation zero.
        Near(Mathf.Exp(90f / 160) - 1, XUP_PostFX.Mat.GetFloat("_DirtIntensity"));

        fx._params.Quality = XUP_PostFX.EffectsQuality.Fastest;
        fx.OnValidate();
        Run.Do("wait 0.02");
        // Fastest quality still leaves only the first sampling frame taken.
        Assert.Equal(new[] { XUP_PostFX.First_Sampling_Frame }, RenderTexture.temporaries);

        // With bloom off there is no DOF frame: the released one of the last bloom frame is gone.
        fx._params.BloomEnabled = false;
        fx.OnValidate();
        Run.Do("wait 0.02");
        Assert.Null(XUP_PostFX.DOF_Frame);
        Assert.Null(XUP_PostFX.Mat.GetTexture("_DOFTex"));

        // A second camera's dirt follows that camera, looking along the light; disabling it leaves
        // the shared materials and their keywords to the main camera.
        GameObject second = new GameObject("second camera", typeof(Camera));
        XUP_PostFX other = second.AddComponent<XUP_PostFX>();
        other._params.LensDirtLight = light;
        // Called directly with 1024 by 720 textures, outside the frame loop, so the values read
        // next are this camera's.
        other.OnRenderImage(new RenderTexture(1024, 720, 0), new RenderTexture(1024, 720, 0));
        Near(0, XUP_PostFX.Mat.GetFloat("_DirtIntensity"));
        other.enabled = false;
        Run.Do("wait 0.02");
        Assert.True(XUP_PostFX.Mat.IsKeywordEnabled("DOF_ENABLED"));
        Assert.True(XUP_PostFX.BloomMat.IsKeywordEnabled("BLOOM_SAMPLES_3"));
    }

    [Fact]
    public void ShadersCopyTheFogOnceThenDriveItAndRefreshTheMarkedMaterials()
    {
        // Set before Run.Start so XUP_Shaders copies them while initialising, which to_initialize
        // going false then shows.
        RenderSettings.fogColor = new Color(0.2f, 0.4f, 0.6f, 1);
        RenderSettings.fogEndDistance = 120;
        Run.Start();
        XUP_Shaders shaders = Run.Find<XUP_Shaders>("global/shaders");
        Assert.False(shaders._params.to_initialize);
        Near(120, shaders._params.FogFar);
        shaders._params.FogFar = 80;
        shaders._params.LightProbesAttenuation = 0.5f;
        Run.Do("wait 0.02");
        // The next frames push FogFar into fogEndDistance and the light probe attenuation into a
        // shader global.
        Near(80, RenderSettings.fogEndDistance);
        Near(0.5f, Shader.GetGlobalFloat("_XUP_LightProbesAttenuation"));

        Material m = GameObject.Find("tower_green/tower/torre").GetComponent<Renderer>().sharedMaterial;
        // Setting _XUP_Shader_ to 1 marks the material for RefreshMaterials; the values below feed
        // its derived properties.
        m.SetFloat("_XUP_Shader_", 1);
        m.SetColor("_FogColor", new Color(0.5f, 0.5f, 0.5f, 1));
        m.SetColor("_EmissiveColor", new Color(1, 0, 0, 1));
        m.SetColor("_EmissiveSpike", new Color(1, 1, 0, 1));
        m.SetFloat("_EmissiveIntensity", 2);
        m.SetFloat("_EmissiveDistribution", 0.25f);
        m.SetColor("_VarMult", new Color(1, 1, 1, 0));
        m.SetFloat("_AlphaPremultiplier", 0.7f);
        m.SetColor("_AlbedoColor", new Color(1, 0, 0, 0.25f));
        m.SetFloat("_AlphaFallOffIntensity", 0.5f);
        m.SetFloat("_AlphaFallOffPower", 2);
        m.SetFloat("_AlphaFallOffLevel", 3);
        m.SetColor("_RimColor", new Color(1, 1, 1, 1));
        m.SetFloat("_RimIntensity", 2);
        m.SetFloat("_RimLevel", 0.5f);
        m.SetFloat("_RimPower", 4);
        m.SetFloat("_Mode", 1);
        XUP_Shaders.RefreshMaterials();
        // Fog colour (0.2, 0.4, 0.6) times the material's grey _FogColor of 0.5 gives (0.1, 0.2,
        // 0.3), alpha 1.
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1).ToString(), m.GetColor("_XUP_FogColor").ToString());
        Assert.Equal(new Color(0, 2, 0, 0).ToString(), m.GetColor("_EmissiveBA").ToString());
        // For distribution d = 0.25 and intensity 2, the expected values equal −d, 2/(1−d),
        // −d/(1−d) and 2.
        Assert.Equal("(-0.250, 2.667, -0.333, 2.000)", m.GetVector("_EmissiveParams").ToString());
        // 0.75 is 1 minus the albedo alpha 0.25 and 0.7 the alpha premultiplier; the additioner's
        // 0.25 is red 1 times that alpha.
        Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 0.7f).ToString(), m.GetColor("_VarMultiplier").ToString());
        Assert.Equal(new Color(0.25f, 0, 0, 0).ToString(), m.GetColor("_VarAdditioner").ToString());
        // 2 is the power, 1.5 the level 3 times intensity 0.5, and 0.5 the intensity.
        Assert.Equal("(2.000, 1.500, 0.500, 0.000)", m.GetVector("_AlphaFallOffParams").ToString());
        // Rim colour 1 times intensity 2 times level 0.5 gives 1 per channel, with the power 4 in
        // w.
        Assert.Equal("(1.000, 1.000, 1.000, 4.000)", m.GetVector("_RimColorPremult").ToString());
        Assert.Equal(3000, m.renderQueue);
        Assert.True(m.IsKeywordEnabled("TRANSPARENCY_MODE"));
        // _Mode 1 gives queue 3000, the TRANSPARENCY_MODE keyword and a destination blend of 10,
        // OneMinusSrcAlpha in BlendMode.
        Near(10, m.GetFloat("_DstBlend"));

        // _RenderOrder 3 moves the queue to 2100; with order and mode back at 0 it returns to 2000
        // and the keyword goes.
        m.SetFloat("_RenderOrder", 3);
        XUP_Shaders.RefreshMaterials();
        Assert.Equal(2100, m.renderQueue);
        m.SetFloat("_RenderOrder", 0);
        m.SetFloat("_Mode", 0);
        XUP_Shaders.RefreshMaterials();
        Assert.Equal(2000, m.renderQueue);
        Assert.False(m.IsKeywordEnabled("TRANSPARENCY_MODE"));
    }

    [Fact]
    public void CameraDOFFocusesOnTheTargetOrWhatItsRayHits()
    {
        Run.Start();
        XUP_CameraDOF dof = Run.Find<XUP_CameraDOF>("global/Main Camera");
        dof.target = GameObject.Find("tower_green").transform;
        Run.Do("wait 0.02");
        // Expected focus is the camera-to-target distance plus 50; the params vector carries it
        // over the fog end in y and its inverse in w.
        float distance = Vector3.Distance(dof.transform.position, dof.target.position) + 50;
        Near(distance, Shader.GetGlobalFloat("XUP_DOF_Distance"));
        Vector4 p = Shader.GetGlobalVector("_XUP_DOF_Params");
        Near(distance / RenderSettings.fogEndDistance, p.y);
        Near(1 / distance, p.w);

        dof.target = null;
        dof.AutoFocus = true;
        // Layer mask 1 << 9 is layer 9 alone; with no target the focus comes from the ray's hit,
        // 30.05 away here.
        dof.hitLayer = 1 << 9;
        Run.Do("wait 0.02");
        Near(30.05f + 50, Shader.GetGlobalFloat("XUP_DOF_Distance"));
        // Raising the floor by 10 moves the hit to 19.925, 10.125 nearer; the focus still shows
        // the old distance after 0.2 s and the new one only after 0.6 s in all.
        GameObject.Find("enviroment/floor").transform.position = new Vector3(0, 10, 0);
        Run.Do("wait 0.2");
        Near(30.05f + 50, Shader.GetGlobalFloat("XUP_DOF_Distance"));
        Run.Do("wait 0.4");
        Near(19.925f + 50, Shader.GetGlobalFloat("XUP_DOF_Distance"));

        // With interpolation on, lowering the floor back moves the focus gradually: after 0.5 s it
        // lies between the near and far hits.
        dof.interpolateFocus = true;
        GameObject.Find("enviroment/floor").transform.position = Vector3.zero;
        Run.Do("wait 0.5");
        float focus = Shader.GetGlobalFloat("XUP_DOF_Distance") - 50;
        Assert.True(focus > 19.925f && focus < 29.9f);
    }

    [Fact]
    public void TransformModifierRotatesBobsAndFollows()
    {
        Run.Start();
        GameObject g = new GameObject("modified");
        g.transform.position = new Vector3(1, 2, 3);
        XUP_TransformModifier m = g.AddComponent<XUP_TransformModifier>();
        m.constant_rotation_speed_by_time = new Vector3(0, 90, 0);
        m.sinusoidal_times_per_second = 0.25f;
        // 90 degrees a second for 0.5 s turns the object 45 degrees about y, and the height bobs
        // by sin(2π·t·0.25) around 2.
        Run.Do("wait 0.5");
        Near(45, g.transform.localEulerAngles.y);
        Near(2 + Mathf.Sin(6.2831855f * Time.time * 0.25f), g.transform.localPosition.y);

        GameObject follow = new GameObject("followed");
        follow.transform.position = new Vector3(4, 6, 8);
        follow.transform.rotation = Quaternion.Euler(0, 135, 0);
        m.target_to_follow = follow.transform;
        m.following_rotation_weight = 0.5f;
        m.constant_rotation_speed_by_time = Vector3.zero;
        EngineHost.Frame();
        // Weight 0.5 blends the current yaw 45 halfway to the followed 135, giving 90, while the
        // position matches the target after one frame.
        Near(90, g.transform.eulerAngles.y);
        Near(0, Vector3.Distance(follow.transform.position, g.transform.position));
        m.target_to_follow = null;
        GameObject look = new GameObject("looked at");
        look.transform.position = g.transform.position + new Vector3(0, 0, 5);
        m.target_to_lookat = look.transform;
        EngineHost.Frame();
        // Looking at a point 5 units along +z leaves a yaw of 0.
        Near(0, g.transform.eulerAngles.y);
    }

    [Fact]
    public void AnEffectEndsWithItsLastChildSystemAndACollectPlaysTheLocatorEffect()
    {
        Run.Start();
        Tower collector = null;
        // The collecting tower is the one whose first platform turns white; platforms start at
        // alpha 0.5, as the platform test shows.
        Run.Until(() => (collector = System.Array.Find(System.Array.ConvertAll(Scene.TowerNames, Run.Tower),
            t => t.transform.Find("tower/pedana_1").GetComponent<Renderer>().material.color == Color.white)) != null, 30);
        ParticleSystem star = collector.transform.Find("tower/locator_1").GetChild(0).GetComponent<ParticleSystem>();
        Assert.True(star.gameObject.activeInHierarchy);
        Assert.True(star.isPlaying);

        // Both modes run: the child lasts 2 s against the root's 1, so the effect is still there
        // at 1.6 s and gone by 2.6 s, destroyed when OnlyDeactivate is false and only deactivated
        // when true.
        foreach (bool onlyDeactivate in new[] { false, true })
        {
            GameObject effect = new GameObject("effect");
            effect.SetActive(false);
            effect.AddComponent<ParticleSystem>();
            effect.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
            GameObject child = new GameObject("child");
            child.AddComponent<ParticleSystem>().duration = 2;
            child.transform.parent = effect.transform;
            effect.SetActive(true);
            Run.Do("wait 1.6");
            Assert.True(effect && effect.activeSelf);
            Run.Do("wait 1");
            Assert.False(onlyDeactivate ? effect.activeSelf : effect);
        }
    }

    [Fact]
    public void TheEffectHelpersEndTheirObjectsAndMoveTheirTransforms()
    {
        Run.Start();
        GameObject empty = new GameObject("empty");
        empty.AddComponent<CFX_AutodestructWhenNoChildren>();
        GameObject parent = new GameObject("parent");
        parent.AddComponent<CFX_AutodestructWhenNoChildren>();
        new GameObject("child").transform.parent = parent.transform;
        // After one frame the childless object is destroyed, while the one holding a child stays.
        EngineHost.Frame();
        Assert.False(empty);
        Assert.True(parent);

        GameObject fix = new GameObject("fix");
        ParticleSystem system = new GameObject("system").AddComponent<ParticleSystem>();
        system.transform.parent = fix.transform;
        fix.AddComponent<CFX_ShurikenThreadFix>();
        // The fix turns emission off when added and back on, playing, at the next frame.
        Assert.False(system.enableEmission);
        EngineHost.Frame();
        Assert.True(system.enableEmission);
        Assert.True(system.isPlaying);

        GameObject orbit = new GameObject("orbit");
        orbit.transform.position = new Vector3(10, 0, 0);
        orbit.AddComponent<CFX_Demo_RotateCamera>().rotationCenter = new GameObject("centre").transform;
        Run.Do("wait 1");
        // A 30-degree turn on a radius-10 circle about the centre gives z = −10·sin 30° = −5 after
        // one second.
        Near(-5, orbit.transform.position.z);

        GameObject mover = new GameObject("mover");
        CFX3_Demo_Translate translate = mover.AddComponent<CFX3_Demo_Translate>();
        translate.rotation = Vector3.zero;
        translate.speed = 2;
        Run.Do("wait 1");
        // Speed 2 for one second along z with no rotation moves it to z = 2.
        Near(2, mover.transform.position.z);
    }

    [Fact]
    public void ThePanelScrollsInTwoHalvesWithWaits()
    {
        Run.Start();
        uv_panel_scroll scroll = Run.Find<uv_panel_scroll>("enviroment/panel");
        Assert.InRange(scroll.wait_time, 3, 10);
        // wait_time starts between 3 and 10; zeroing it skips each pause. The offset rises 0.3 in
        // 0.2 s, stops at the half 0.5, then after the second half reads 0 again.
        scroll.wait_time = 0;
        Run.Do("wait 0.2");
        Material m = scroll.GetComponent<Renderer>().material;
        Near(0.3f, m.GetTextureOffset("_MainTex").y);
        Run.Do("wait 0.2");
        Near(0.5f, m.GetTextureOffset("_MainTex").y);
        Assert.InRange(scroll.wait_time, 2.9f, 10);
        scroll.wait_time = 0;
        Run.Do("wait 0.36");
        Near(0, m.GetTextureOffset("_MainTex").y);
    }

    [Fact]
    public void PlatformsStartHalfTransparentAndAClonedMaterialKeepsTheTexture()
    {
        Run.Start();
        Renderer platform = GameObject.Find("tower_green/tower/pedana_1").GetComponent<Renderer>();
        Assert.Equal(new Color(1, 1, 1, 0.5f), platform.material.color);

        GameObject g = new GameObject("cloned");
        Texture texture = new Texture();
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { mainTexture = texture };
        setMaterialColor colour = g.AddComponent<setMaterialColor>();
        // With _clone and _shader set, the first frame gives the renderer its own Unlit copy that
        // still holds the original texture.
        colour._clone = true;
        colour._shader = Shader.Find("Unlit");
        EngineHost.Frame();
        Material own = g.GetComponent<Renderer>().material;
        Assert.Equal("Unlit", own.shader.name);
        Assert.Same(texture, own.mainTexture);
        colour.SetColor(Color.white);
        Assert.Equal(Color.white, own.color);
    }

    [Fact]
    public void UnderlineAddsACopyOfUnderscoresBesideTheText()
    {
        Run.Start();
        GameObject label = new GameObject("label", typeof(RectTransform));
        label.transform.SetParent(GameObject.Find("Canvas").transform);
        ((RectTransform)label.transform).sizeDelta = new Vector2(120, 30);
        label.AddComponent<Text>().text = "Terms\nlink";
        label.AddComponent<Underline>();
        Run.Do("wait 0.04");
        Text copy = GameObject.Find("Canvas/label(Clone)").GetComponent<Text>();
        // Every character but the line break becomes an underscore, 5 for "Terms" and 4 for
        // "link"; the copy carries no Underline and keeps the label's width.
        Assert.Equal("_____\n____", copy.text);
        Assert.Null(copy.GetComponent<Underline>());
        Assert.Equal(120, copy.rectTransform.sizeDelta.x);
        Assert.Equal("Terms\nlink", label.GetComponent<Text>().text);
    }

    [Fact]
    public void PoolsHandOutTheirInstancesInTurn()
    {
        Run.Start();
        XUP_Pool pool = new XUP_Pool();
        GameObject prefab = new GameObject("bee");
        pool.Intialize(prefab, 3, false);
        GameObject[] all = pool.GetPool();
        // GetGameObject hands out the instances in order and wraps to the first after the third;
        // RemoveAll then deactivates them.
        Assert.Same(all[0], pool.GetGameObject());
        Assert.Same(all[1], pool.GetGameObject());
        Assert.Same(all[2], pool.GetGameObject());
        Assert.Same(all[0], pool.GetGameObject());
        all[1].SetActive(true);
        pool.RemoveAll();
        Assert.False(all[1].activeSelf);

        UnityScript.Lang.Array what = new UnityScript.Lang.Array();
        for (int n = 1; n <= 3; n++) what.Push(Resources.Load("prf_surprise/surprise_" + n));
        GameObjectPool surprises = new GameObjectPool();
        // Three prefabs with a star prefab; the fourth call returns the first again, and each
        // instance gets a star clone as its last child.
        surprises.Intialize(what, new GameObject("star"), 16, true);
        GameObject first = surprises.GetGameObject(), second = surprises.GetGameObject(), third = surprises.GetGameObject();
        Assert.Same(first, surprises.GetGameObject());
        Assert.Equal("star(Clone)", first.transform.GetChild(first.transform.childCount - 1).name);
        EngineHost.Frame();
        // A collected surprise stays active through Deactivate while an uncollected one is turned
        // off; resetPool then turns the first off and moves the third to the locator.
        first.GetComponent<define_surprise>().collectSurprise();
        surprises.Deactivate();
        Assert.True(first.activeSelf);
        Assert.False(second.activeSelf);
        GameObject locator = new GameObject("locator");
        locator.transform.position = new Vector3(4, 0, 4);
        surprises.resetPool(locator);
        Assert.False(first.activeSelf);
        Assert.Equal(locator.transform.position, third.transform.position);
        surprises.RemoveAll();
        // RemoveAll destroys the instances, which the next frame makes visible as first comparing
        // false.
        EngineHost.Frame();
        Assert.False(first);
    }

    [Fact]
    public void FindTheCheeseTurnsToThePointUnderTheMouseAndTowerButtonsLogClicks()
    {
        Run.Start();
        GameObject cheese = new GameObject("cheese");
        cheese.transform.position = new Vector3(0, 5, 0);
        test_js look = cheese.AddComponent<test_js>();
        // With the mouse at (512, 360), the object is turned to face straight down.
        Input.mousePosition = new Vector3(512, 360, 0);
        look.FindTheCheese();
        Assert.Equal(Vector3.up * -1, cheese.transform.forward);

        GameObject button = new GameObject("button");
        button.transform.position = new Vector3(2, 1, 2);
        button.AddComponent<BoxCollider>();
        button.AddComponent<towerbutton>();
        // A press at the button's screen point must reach towerbutton, which prints the arrow
        // line.
        Vector3 screen = Camera.main.WorldToScreenPoint(button.transform.position);
        Run.Do("down " + screen.x + " " + screen.y);
        Assert.True(Run.Printed("----------->>>"));
    }
}
