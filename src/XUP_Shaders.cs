/*
 * Holds scene-wide shading and fog settings and prepares materials whose shader has a _XUP_Shader_
 * property. On its first Update, Params copies the fog settings from RenderSettings. From then on,
 * every Update writes them back and pushes the terrain, detail and light probe values as shader
 * globals, so Params becomes the source of fog. RefreshMaterials walks every loaded renderer and
 * runs MaterialChanged on matching materials. MaterialChanged derives premultiplied fog, emission,
 * colour variation, falloff, specular and rim values from each material's own properties, then
 * sets render queue and blend state. Screen-map setup binds frames published by XUP_PostFX.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XUP_Shaders : MonoBehaviour {


    /// <summary>
    /// Each value indexes render_order_value, so this enum and that array must stay in the same
    /// order. Unchanged is 0 and leaves the queue to the blend setup in MaterialChanged.
    /// </summary>
    public enum RenderOrder
    {
        Unchanged = 0,
        Background = 1,
        Geometry = 2,
        AfterGeometry = 3,
        AlphaTest = 4,
        Transparent = 5,
        Overlay = 6
    }

    /// <summary>
    /// Cast from the material's _Mode float in MaterialChanged, so these numbers are what the
    /// material stores.
    /// </summary>
    public enum BlendMode
    {
        Opaque = 0,
        AlphaBlending = 1,
        Additive = 2,
        Modulative = 3,
    }

    /// <summary>
    /// Picks which texture SetupMaterialWithScreenMap binds to _ScreenRT.
    /// </summary>
    public enum ScreenMaps
    {
        Disabled = 0,
        Explicit = 1,
        FirstDownSampled = 2,        
        LastDownSampled = 3
    }


    [System.Serializable]
    public class Params
    {
        
        public float FogNear = 0f;
        public float FogFar = 0f;
        public float FogDensity = 0f;
        /// <summary>
        /// True until the first Update captures the RenderSettings fog. It is serialized, so a
        /// saved false skips the capture and the stored fog values win.
        /// </summary>
        public bool to_initialize = true;
        public float LightProbesAttenuation = 1f;
        public Color TerrainContrast = Color.white;
        public Color TerrainBrightness = Color.black;
        public Color DetailsContrast = Color.white;
        public Color DetailsBrightness = Color.black;
        public Color FogColor = Color.magenta;

        public void Update()
        {
            if (to_initialize)
            {
                FogColor = RenderSettings.fogColor;
                FogNear = RenderSettings.fogStartDistance;
                FogFar = RenderSettings.fogEndDistance;
                FogDensity = RenderSettings.fogDensity;

                to_initialize = false;
            }

            Shader.SetGlobalColor("_TerrainContrast", TerrainContrast);
            Shader.SetGlobalColor("_TerrainBrightness", TerrainBrightness);
            Shader.SetGlobalColor("_DetailsContrast", DetailsContrast);
            Shader.SetGlobalColor("_DetailsBrightness", DetailsBrightness);
            Shader.SetGlobalFloat("_XUP_LightProbesAttenuation", LightProbesAttenuation);

            // Fog is written back on every call, so fog changed in RenderSettings from elsewhere
            // is overwritten on the next frame while this component runs.
            RenderSettings.fogColor = FogColor;
            RenderSettings.fogStartDistance = FogNear;
            RenderSettings.fogEndDistance = FogFar;
            RenderSettings.fogDensity = FogDensity;
        }

        
    }

    public static XUP_Shaders current = null;

    public Params _params = new Params();

    static Color global_fog_color = Color.magenta;

    /// <summary>
    /// Render queue numbers indexed by RenderOrder: Background 1000, Geometry 2000, Transparent
    /// 3000, Overlay 4000, with AfterGeometry 2100 and AlphaTest 2450 between.
    /// </summary>
    public static int[] render_order_value = { 0, 1000, 2000, 2100, 2450, 3000, 4000 };



    // Use this for initialization
    void Start () {

        current = this;
		
	}
	
	// Update is called once per frame
	void Update () {
        // Set in both Start and Update, so it names the instance updated last.
        current = this;     

        _params.Update();

    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive and asset renderers, so their materials
    /// are updated too. A material shared by several renderers is processed once for each use.
    /// </summary>
    public static void RefreshMaterials()
    {
       
        Renderer[] allRenderers = (Renderer[])Resources.FindObjectsOfTypeAll(typeof(Renderer));
        
        for (int r = 0; r < allRenderers.Length; r++)
        {
            Material[] materials = allRenderers[r].sharedMaterials;
            for (int i = 0; i < materials.Length; i++)
            {
                Material m = materials[i];
                if (m != null && m.HasProperty("_XUP_Shader_"))
                    MaterialChanged(m);
            }
        }
    }

    /// <summary>
    /// Opaque writes depth and uses One/Zero blending. The other three modes turn depth writes off
    /// and enable TRANSPARENCY_MODE. With skip_rq the queue chosen by the caller is kept; otherwise
    /// Opaque goes to 2000 and the rest to 3000.
    /// </summary>
    public static void SetupMaterialWithBlendMode(Material material, BlendMode blendMode, bool skip_rq)
    {
        
        switch (blendMode)
        {
            case BlendMode.Opaque:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("TRANSPARENCY_MODE");
                if ( !skip_rq )
                    material.renderQueue = render_order_value[(int)RenderOrder.Geometry];
                break;
                
            case BlendMode.AlphaBlending:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.EnableKeyword("TRANSPARENCY_MODE");
                if (!skip_rq)
                    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
                break;
            case BlendMode.Additive:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_ZWrite", 0);
                material.EnableKeyword("TRANSPARENCY_MODE");
                if (!skip_rq)
                    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
                break;
            case BlendMode.Modulative:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.DstColor);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 0);
                material.EnableKeyword("TRANSPARENCY_MODE");
                if (!skip_rq)
                    material.renderQueue = render_order_value[(int)RenderOrder.Transparent];
                break;
                
        }
    }

    /// <summary>
    /// Disabled clears the texture, and Explicit only enables the keyword, keeping any _ScreenRT
    /// set by hand. The downsampled modes move the material to queue 104 and bind the XUP_PostFX
    /// static as it is at call time; DOF_Frame is null outside the post effect's render pass.
    /// </summary>
    public static void SetupMaterialWithScreenMap(Material material, ScreenMaps map)
    {
        switch ( map )
        {
            case ScreenMaps.Disabled:
                material.DisableKeyword("SCREENMAP_ENABLED");
                material.SetTexture("_ScreenRT",null);
                break;
            case ScreenMaps.Explicit:
                material.EnableKeyword("SCREENMAP_ENABLED");
                break;
            case ScreenMaps.FirstDownSampled:
                material.EnableKeyword("SCREENMAP_ENABLED");
                material.renderQueue = 104;
                material.SetTexture("_ScreenRT", XUP_PostFX.First_Sampling_Frame);
                break;
                
            case ScreenMaps.LastDownSampled:
                material.EnableKeyword("SCREENMAP_ENABLED");
                material.renderQueue = 104; 
                material.SetTexture("_ScreenRT", XUP_PostFX.DOF_Frame);
                break;
        }
    }
   
    public static void SetMaterialKeywords(Material m)
    {
    }

    /// <summary>
    /// Reads _FogColor and the emissive, variation and albedo properties unconditionally, and
    /// guards the optional groups with HasProperty.
    /// </summary>
    public static void MaterialChanged(Material m)
    {

        Color _fog_color = RenderSettings.fogColor;

        Color mat_fog = m.GetColor("_FogColor");

        // Tints the scene fog colour by the material's own _FogColor. This bakes in the fog colour
        // current at call time, so the material needs refreshing when fog changes.
        _fog_color *= mat_fog;

        m.SetColor("_XUP_FogColor", _fog_color);

        Color _emitted_color = m.GetColor("_EmissiveColor");
        Color _emitted_spike_color = m.GetColor("_EmissiveSpike");

        float _e_intensity = m.GetFloat("_EmissiveIntensity");
        float _e_distrib = m.GetFloat("_EmissiveDistribution");

        m.SetColor("_EmissiveA", _emitted_color * _e_intensity);
        m.SetColor("_EmissiveBA", (_emitted_spike_color - _emitted_color) * _e_intensity);

        // With distribution d and intensity i this is (-d, i/(1-d), -d/(1-d), i): d 0.5 and i 2
        // give (-0.5, 4, -1, 2). d must stay below 1 for finite values.
        Vector4 _emitted_params = new Vector4(-_e_distrib,
            _e_intensity / (1f - _e_distrib), -_e_distrib / (1f - _e_distrib), _e_intensity);
        m.SetVector("_EmissiveParams", _emitted_params);

        Color _VarMul = m.GetColor("_VarMult");
        Color _VarAdd = m.GetColor("_VarAdd");
        float _AlphaPremultiplier = m.GetFloat("_AlphaPremultiplier");
        float _AlphaOffset = m.GetFloat("_AlphaOffset");
        
        //premult using REVERSE transparency

        _VarMul.a = _AlphaPremultiplier;
        _VarAdd.a = _AlphaOffset;

        Color albedo = m.GetColor("_AlbedoColor");

        // Albedo alpha a scales the rgb multiplier by 1-a and adds a times the albedo rgb. At a 0
        // the multiplier and adder stay as authored; at a 1 the multiplier is zeroed and the full
        // albedo is added.
        float Inv_alpha = 1.0f - albedo.a;

        _VarMul.r *= Inv_alpha;
        _VarMul.g *= Inv_alpha;
        _VarMul.b *= Inv_alpha;


        _VarAdd.r += albedo.r * albedo.a;
        _VarAdd.g += albedo.g * albedo.a;
        _VarAdd.b += albedo.b * albedo.a;

        m.SetColor("_VarMultiplier", _VarMul);
        m.SetColor("_VarAdditioner", _VarAdd);

        if (m.HasProperty("_AlphaFallOffIntensity"))
        {
            float aFallIntensity = m.GetFloat("_AlphaFallOffIntensity");
            float aFallPower = m.GetFloat("_AlphaFallOffPower");
            float aFallLevel = m.GetFloat("_AlphaFallOffLevel");
            // Packs power, level times intensity, and 1 minus intensity: intensity 0.25 and level
            // 2 give (power, 0.5, 0.75, 0).
            Vector4 falloff = new Vector4(aFallPower, aFallLevel * aFallIntensity, 1f - aFallIntensity, 0.0f);
            m.SetVector("_AlphaFallOffParams", falloff);
        }

        // Specular premultiplication runs only for materials with an _NTex property, folding level
        // and intensity into the colour.
        if (m.HasProperty("_NTex"))
        {
            Color _specularLevel = m.GetColor("_SpecularColor");
            float _specPower = m.GetFloat("_SpecularLevel") * m.GetFloat("_SpecularIntensity");
            m.SetVector("_SpecularColorPremult", _specularLevel * _specPower);
        }

        if (m.HasProperty("_UVAnimatorAlbedo"))
        {
            Vector4 _uvAniAlbedo = m.GetVector("_UVAnimatorAlbedo");
            // Copies the animator vector unchanged into _MainTex_animUV.
            m.SetVector("_MainTex_animUV", new Vector4(_uvAniAlbedo.x, _uvAniAlbedo.y, _uvAniAlbedo.z, _uvAniAlbedo.w));
        }

        if (m.HasProperty("_RimColor"))
        {
            Vector4 _MrimPower = m.GetColor("_RimColor");
            // All four components are scaled by intensity times level, then w is replaced with the
            // rim power.
            _MrimPower *= m.GetFloat("_RimIntensity") * m.GetFloat("_RimLevel");
            _MrimPower.w = m.GetFloat("_RimPower");
            m.SetVector("_RimColorPremult", _MrimPower);
        }


        float mode = m.GetFloat("_RenderOrder");



        // The float is truncated to an index into render_order_value. Values 1 to 6 set the queue
        // directly and stop the blend setup from overriding it; 0 lets the blend mode pick 2000 or
        // 3000.
        int order = (int)mode;

        if (order > 0)
        {
            m.renderQueue = render_order_value[order];
        }

        bool skip_rq = (order > 0 ? true : false);

        SetupMaterialWithBlendMode(m, (BlendMode)((int)m.GetFloat("_Mode")), skip_rq);

        SetMaterialKeywords(m);
    }

    /// <summary>
    /// Maps a bool to enabling or disabling one keyword.
    /// </summary>
    public static void SetKeyword(Material m, string keyword, bool state)
    {
        if (state)
            m.EnableKeyword(keyword);
        else
            m.DisableKeyword(keyword);
    }
}
