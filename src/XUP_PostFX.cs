/*
 * Camera image effect that builds a bloom and depth-of-field composite. OnRenderImage refreshes
 * per-frame shader values, then RenderEffects halves the source (halving it again at Fastest),
 * hands it to Params.RenderBloomTexture, and blits the source through the composite material with
 * the bloom and DOF textures. Params owns the settings and pushes them as shader keywords and
 * values into materials that are static, shared by every instance and created lazily on first
 * access. Temporary render textures come from Unity's pool through TakeRT and go back through
 * DropRT. First_Sampling_Frame is kept between frames so other materials can sample it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("XUP/PostFX")]
[ExecuteInEditMode]
public class XUP_PostFX : MonoBehaviour
{


    /// <summary>
    /// Chooses the bloom sample count and blur radius in InitBloom, and Fastest also adds a second
    /// downsample in RenderEffects. High gives 5 samples and radius 10, Normal gives 5 and 5, and
    /// Fast and Fastest give 3 and 5.
    /// </summary>
    public enum EffectsQuality
    {
        High,
        Normal,
        Fast,
        Fastest,
    }


    /// <summary>
    /// Set in Start and on every OnRenderImage, so it names the instance that rendered last.
    /// </summary>
    public static XUP_PostFX current = null;

    [System.Serializable]
    public class Params
    {
        [Header("DIRTY LENS PARAMETERS")]
        public GameObject LensDirtLight;
        public Texture2D LensDirtTexture;

        [Header("BLOOM PARAMETERS")]
        public bool BloomEnabled = true;
        public EffectsQuality Quality = EffectsQuality.Fast;       
        [Range(0.0f, 0.99f)]
        public float BloomThreshold = 0.8f;
        [Range(0.0f, 5.0f)]
        public float BloomIntensity = 1.5f;
        [Range(0.01f, 3.0f)]
        public float BloomSoftness = 0.5f;                   
        public Color BloomColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [Header("BRIGHTNESS&CONTRAST ON BLOOM EXTRACTION")]
        [Tooltip("Additioner & Multipliers su rgb estratto,( B.a=1 & C.a=0 => ignora alfa, bloom al max, convive con il dof) altrimenti altera l'alfa dell'estrazione")]       
        public Color ExContrast = new Color(1f, 1f, 1f, 0f);       
        public Color ExBrightness = new Color(0f, 0f, 0f, 1f);
        [Tooltip("Modulatore di lumFromChannels, era hardcodato a 0.7")]
        public float BloomAdjustment = 0.7f;


        [Header("DOF PARAMETERS")]
        public bool DOFEnabled = true;
        [Range(0f, 2f)]
        public float LensDirtIntensity = 1.0f;
        [Tooltip("Additioner & Multipliers su rgb prima dell'applicazione Bloom e DOF")]
        [Header("BRIGHTNESS&CONTRAST ON DESTINATION")]
        public Color Contrast = new Color(1f, 1f, 1f, 0f);        
        public Color Brightness = new Color(0f, 0f, 0f, 1f);

        /// <summary>
        /// Both are rewritten by InitBloom from Quality. bloomSamples also sets the length of the
        /// factor array, which UpdateParams accepts only at 3 or 5.
        /// </summary>
        int bloomSamples = 5;
        float bloomBlurRadius = 5f;

        /// <summary>
        /// Selects each shader variant by enabling one keyword of a pair and disabling the other,
        /// because enabling a keyword does not turn its partner off.
        /// </summary>
        public void Init(bool searchForNonDepthmapAlphaObjects)
        {
            // Exp(x)-1 maps intensity 0 to 0 and grows faster than linearly: 1 gives about 1.72,
            // and 2 gives about 6.39.
            XUP_PostFX.Mat.SetFloat("_DirtIntensity", Mathf.Exp(LensDirtIntensity) - 1.0f);

            // Dirt is off when no texture is assigned, or when intensity is zero or below even
            // though a texture is set.
            if (null == LensDirtTexture || LensDirtIntensity <= 0.0f)
            {
                XUP_PostFX.Mat.DisableKeyword("LENS_DIRT_ON");
                XUP_PostFX.Mat.EnableKeyword("LENS_DIRT_OFF");
            }
            else
            {
                XUP_PostFX.Mat.SetTexture("_LensDirtTex", LensDirtTexture);
                XUP_PostFX.Mat.EnableKeyword("LENS_DIRT_ON");
                XUP_PostFX.Mat.DisableKeyword("LENS_DIRT_OFF");
            }

            XUP_PostFX.Mat.EnableKeyword("CHROMATIC_ABERRATION_OFF");
            XUP_PostFX.Mat.DisableKeyword("CHROMATIC_ABERRATION_ON");

            if (BloomEnabled)
            {
                // InitBloom also pushes the current bloom values through UpdateParams.
                bloomSamples = InitBloom();
                XUP_PostFX.Mat.DisableKeyword("BLOOM_DISABLED");
                XUP_PostFX.Mat.EnableKeyword("BLOOM_ENABLED");
            }
            else
            {
                XUP_PostFX.Mat.EnableKeyword("BLOOM_DISABLED");
                XUP_PostFX.Mat.DisableKeyword("BLOOM_ENABLED");
            }

            if (DOFEnabled)
            {
                XUP_PostFX.Mat.DisableKeyword("DOF_DISABLED");
                XUP_PostFX.Mat.EnableKeyword("DOF_ENABLED");
            }
            else
            {
                XUP_PostFX.Mat.EnableKeyword("DOF_DISABLED");
                XUP_PostFX.Mat.DisableKeyword("DOF_ENABLED");
            }
        }

        /// <summary>
        /// The two Quality checks together cover all four values, so exactly one sample keyword and
        /// one radius keyword end up enabled. The sample count is returned for the caller to store.
        /// </summary>
        public int InitBloom()
        {
            Material bloomMat = XUP_PostFX.BloomMat;

            if (Quality == EffectsQuality.High || Quality == EffectsQuality.Normal)
            {
                bloomSamples = 5;
                bloomMat.EnableKeyword("BLOOM_SAMPLES_5");
                bloomMat.DisableKeyword("BLOOM_SAMPLES_3");
            }

            if (Quality == EffectsQuality.Fast || Quality == EffectsQuality.Fastest)
            {
                bloomSamples = 3;
                bloomMat.EnableKeyword("BLOOM_SAMPLES_3");
                bloomMat.DisableKeyword("BLOOM_SAMPLES_5");
            }

            if (Quality == EffectsQuality.High)
            {
                bloomBlurRadius = 10f;
                bloomMat.EnableKeyword("BLUR_RADIUS_10");
                bloomMat.DisableKeyword("BLUR_RADIUS_5");
            }
            else
            {
                bloomBlurRadius = 5f;
                bloomMat.EnableKeyword("BLUR_RADIUS_5");
                bloomMat.DisableKeyword("BLUR_RADIUS_10");
            }

            // Must run after bloomSamples is set, because the length of the factor array follows
            // it.
            UpdateParams();

            return bloomSamples;
        }

        public void UpdateParams()
        {
            Material bloomMat = XUP_PostFX.BloomMat;

            // Uses the same exp-minus-one curve as dirt intensity: the default 1.5 becomes about
            // 3.48.
            float intensity = Mathf.Exp(BloomIntensity) - 1.0f;

            bloomMat.SetFloat("_BloomThreshold", BloomThreshold);
            bloomMat.SetFloat("_BloomIntensity", intensity);

            // Default softness 0.5 becomes about 0.65. With 3 samples the ramp is 1, 0.82, 0.65,
            // which normalises to about 0.40, 0.33, 0.26.
            float[] bloomTexFactors = CalculateBloomTexFactors(Mathf.Exp(BloomSoftness) - 1.0f);

            // Five factors fill all four slots of the first vector and one slot of the second.
            // Three factors fill only the first vector, and _BloomTexFactors2 is not written.
            if (bloomTexFactors.Length == 5)
            {
                bloomMat.SetVector("_BloomTexFactors1", new Vector4(bloomTexFactors[0], bloomTexFactors[1], bloomTexFactors[2], bloomTexFactors[3]));
                bloomMat.SetVector("_BloomTexFactors2", new Vector4(bloomTexFactors[4], 0f, 0f, 0f));
            }
            else if (bloomTexFactors.Length == 3)
            {
                bloomMat.SetVector("_BloomTexFactors1", new Vector4(bloomTexFactors[0], bloomTexFactors[1], bloomTexFactors[2], 0f));
            }
            else
            {
                Debug.LogError("Unsupported bloomTexFactors.Length: " + bloomTexFactors.Length);
            }
        }

        /// <summary>
        /// Pass 0 extracts bright pixels at full size. The result is downsampled into a new
        /// half-size DOF_Frame and blurred into blur1, then two more halvings give blur2 and blur3,
        /// which pass 1 reads as _DsTex1 to _DsTex3 to write the bloom into dest. DOF_Frame stays
        /// allocated so RenderEffects can composite and release it.
        /// </summary>
        public void RenderBloomTexture(RenderTexture source, RenderTexture dest)
        {
            Material bloomMat = XUP_PostFX.BloomMat;

            XUP_PostFX.DOF_Frame = TakeRT(source.width / 2, source.height / 2, source.format);

            RenderTexture extracted = TakeRT(source.width, source.height, source.format);

            bloomMat.SetColor("_ExBrightness", ExBrightness);
            bloomMat.SetColor("_ExContrast", ExContrast);
            bloomMat.SetFloat("_BloomAdjustment", BloomAdjustment);

            Graphics.Blit(source, extracted, bloomMat, 0);

            TakeFrame(extracted, 2, "Extraction");

            int samples = bloomSamples;

            int step = 1;
            // Spread rises from 1 toward 2 with each step: 5 samples give 1, 1.2, 1.4, and 3
            // samples give 1, 1.33, 1.67. Three levels are built in either case.
            float spread = Mathf.Lerp(1f, 2f, (float)(step - 1) / (float)samples);
            DownsampleTex(extracted, 2f, XUP_PostFX.DOF_Frame);
            // The full-size extraction is not needed once downsampled, so it goes back to the pool
            // before the blurs allocate.
            DropRT(extracted);
            RenderTexture blur1 = BlurTex(XUP_PostFX.DOF_Frame, spread, false);
            bloomMat.SetTexture("_DsTex1", blur1);

            step = 2;
            spread = Mathf.Lerp(1f, 2f, (float)(step - 1) / (float)samples);
            RenderTexture ds2 = DownsampleTex(blur1, 2f);
            // With safe true, ds2 is blurred in place, so ds2 and blur2 are the same texture and
            // only blur2 is released later.
            RenderTexture blur2 = BlurTex(ds2, spread, true);
            bloomMat.SetTexture("_DsTex2", blur2);

            step = 3;
            spread = Mathf.Lerp(1f, 2f, (float)(step - 1) / (float)samples);
            RenderTexture ds3 = DownsampleTex(blur2, 2f);
            RenderTexture blur3 = BlurTex(ds3, spread, true);
            bloomMat.SetTexture("_DsTex3", blur3);

            Graphics.Blit(source, dest, bloomMat, 1);

            // Released only after pass 1 has sampled them. blur1 is a separate texture from
            // DOF_Frame because it was blurred with safe false.
            DropRT(blur3);
            DropRT(blur2);
            DropRT(blur1);
        }

        /// <summary>
        /// Separable blur with material pass 2: a horizontal pass into a temporary, then a vertical
        /// pass back. With safe true the input itself receives the result and is returned, so its
        /// unblurred contents are lost. With false, a new pooled texture is returned and the caller
        /// must release it.
        /// </summary>
        public RenderTexture BlurTex(RenderTexture _input, float _spread, bool safe)
        {
            Material bloomMat = XUP_PostFX.BloomMat;

            // Offsets are scaled by 10 over the radius: radius 5 doubles a spread of 1.2 to 2.4,
            // and radius 10 keeps it at 1.2.
            float spread = _spread * 10f / bloomBlurRadius;

            RenderTexture result = safe ? _input : TakeRT(_input.width, _input.height, _input.format);
            RenderTexture temp = TakeRT(_input.width, _input.height, _input.format);

            bloomMat.SetVector("_SeparableBlurOffsets", new Vector4(1f, 0f, 0f, 0f) * spread);
            Graphics.Blit(_input, temp, bloomMat, 2);

            // Tells Unity the input's old contents need not be preserved before the vertical pass
            // overwrites it.
            if (safe)
                result.DiscardContents();

            bloomMat.SetVector("_SeparableBlurOffsets", new Vector4(0f, 1f, 0f, 0f) * spread);
            Graphics.Blit(temp, result, bloomMat, 2);

            DropRT(temp);

            return result;
        }

        /// <summary>
        /// Builds a linear ramp from 1 at the first sample to softness at the last, then normalises
        /// it so the weights sum to one.
        /// </summary>
        float[] CalculateBloomTexFactors(float softness)
        {
            float[] factors = new float[bloomSamples];

            for (int i = 0; i < factors.Length; i++)
            {
                float t = (float)i / (float)(factors.Length - 1);
                factors[i] = Mathf.Lerp(1f, softness, t);
            }

            factors = MakeSumOne(factors);

            return factors;
        }

        /// <summary>
        /// Divides each value by the total. Within the inspector ranges the total is positive,
        /// since the first factor is 1.
        /// </summary>
        float[] MakeSumOne(IList<float> _in)
        {
            float sum = _in.Sum();
            float[] normalized = new float[_in.Count];

            for (int i = 0; i < _in.Count; i++)
                normalized[i] = _in[i] / sum;

            return normalized;
        }

    }

    public bool ShowDebugSteps = false;
    public Params _params = new Params();
    Camera            _camera;
    /// <summary>
    /// Materials and frames are static, so every instance shares them. enabledCount lets OnDisable
    /// destroy the materials only when the last instance is disabled.
    /// </summary>
    static Material   _mat;
    static Material _tapMat;           
    static Material _bloomMat;
    public static Material _tapMatOverlay;
    /// <summary>
    /// Holds a texture only between RenderBloomTexture and the end of RenderEffects, where it is
    /// released and nulled; readers outside that window see null.
    /// </summary>
    public static RenderTexture DOF_Frame;
    /// <summary>
    /// Allocated by the first downsample and reused as the downsample target on later frames.
    /// </summary>
    public static RenderTexture First_Sampling_Frame;
    static int enabledCount;
    

    /// <summary>
    /// Created on first access from the Hidden/FxPro shader and flagged HideAndDontSave, so it is
    /// neither shown nor saved. The other material properties follow the same pattern.
    /// </summary>
    public static Material    Mat {
        get {
            if (null == _mat) {
                _mat = new Material(Shader.Find("Hidden/FxPro"));
                _mat.hideFlags = HideFlags.HideAndDontSave;
            }
            return _mat;
        }
    }

    static Material TapMat
    {
        get
        {
            if (null == _tapMat)
            {
                _tapMat = new Material(Shader.Find("Hidden/FxProTap"));
                _tapMat.hideFlags = HideFlags.HideAndDontSave;
            }
            return _tapMat;
        }
    }

    public static Material BloomMat
    {
        get
        {
            if (null == _bloomMat)
            {
                _bloomMat = new Material(Shader.Find("Hidden/BloomPro"));
                _bloomMat.hideFlags = HideFlags.HideAndDontSave;
            }
                
            return _bloomMat;
        }
    }

    public static Material TapMatOverlay
    {
        get
        {
            if (null == _tapMatOverlay)
            {
                _tapMatOverlay = new Material(Shader.Find("Hidden/FxTapOverlay"));
                _tapMatOverlay.hideFlags = HideFlags.HideAndDontSave;
            }
                
            return _tapMatOverlay;
        }
    }


    /// <summary>
    /// current is set before the support check, so it is assigned even when the component then
    /// disables itself.
    /// </summary>
    public void Start()
    {
        current = this;

		if(!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures) {
			Debug.LogError("Image effects are not supported on this platform.");
			enabled = false;
			return;
		}

    }

    public void OnEnable()
    {
        enabledCount++;
        // The last OnDisable destroys the materials, and the next access recreates them without
        // keywords. This pushes every keyword again. OnEnable runs before Start.
        _params.Init(true);

    }

    public void OnDisable()
    {
        // The materials are shared, so they stay while another instance is still enabled.
        if (--enabledCount > 0)
            return;

        if (null != Mat)
            DestroyImmediate(Mat);

        if (null != BloomMat)
            DestroyImmediate(BloomMat);

    }

    /// <summary>
    /// Gets a pooled temporary of the given size with a 24-bit depth buffer, always in ARGB32. Each
    /// one must go back through DropRT.
    /// </summary>
    public static RenderTexture TakeRT(int w, int h, RenderTextureFormat format)
    {
        return RenderTexture.GetTemporary(w, h, 24, RenderTextureFormat.ARGB32);
    }

    /// <summary>
    /// Accepts null, so callers can pass textures that were never allocated, such as bloom when
    /// bloom is disabled.
    /// </summary>
    public static void DropRT(RenderTexture rt)
    {
        if (rt != null)
            RenderTexture.ReleaseTemporary(rt);
    }

    /// <summary>
    /// Releases the old texture, stores the new one in the referenced variable and returns it.
    /// </summary>
    public static RenderTexture SwapRT(ref RenderTexture old, RenderTexture nn)
    {
        DropRT(old);
        old = nn;
        return nn;
    }

    /// <summary>
    /// Runs when inspector values change, reapplying keywords and bloom values so edits show
    /// without re-enabling the component.
    /// </summary>
    public void OnValidate()
    {
        _params.Init(false);
    }


    public static RenderTexture DownsampleTex(RenderTexture input, float downsampleBy, RenderTexture dest = null)

    {
        // Without dest, the size is divided and rounded: 1920x1080 by 2 gives 960x540. With dest,
        // its existing size is used and downsampleBy has no effect. The four-tap blit samples
        // diagonal offsets through TapMat.
        RenderTexture ds = dest != null ? dest : TakeRT(Mathf.RoundToInt(input.width / downsampleBy), Mathf.RoundToInt(input.height / downsampleBy),  RenderTextureFormat.ARGB32);
        ds.filterMode = FilterMode.Bilinear;

        // wider taps sampling for filter down
        Graphics.BlitMultiTap(input, ds, TapMat, new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1));
        return ds;
    }

    /// <summary>
    /// Same as the overload above, but with the tap material supplied by the caller.
    /// </summary>
    public static RenderTexture DownsampleTex(RenderTexture input, float downsampleBy,Material _TapMat, RenderTexture dest = null)

    {
        RenderTexture ds = dest != null ? dest : TakeRT(Mathf.RoundToInt(input.width / downsampleBy), Mathf.RoundToInt(input.height / downsampleBy),  RenderTextureFormat.ARGB32);
        ds.filterMode = FilterMode.Bilinear;

        // wider taps sampling for filter down
        Graphics.BlitMultiTap(input, ds, _TapMat, new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1));
        return ds;
    }

    private void RenderEffects(RenderTexture source, RenderTexture destination)
    {

        source.filterMode = FilterMode.Bilinear;

        // First_Sampling_Frame is both the target and the stored result, so after the first frame
        // the same texture is rewritten each frame.
        RenderTexture ds = DownsampleTex(source,2,First_Sampling_Frame);

            First_Sampling_Frame = ds;

        // Fastest halves again into a new pooled texture, which is why ds is released at the end
        // only when it differs from First_Sampling_Frame.
        if (_params.Quality == EffectsQuality.Fastest)
        {

            ds = DownsampleTex(ds, 2);

            
        }

        TakeFrame(ds, 0, "First Down");

        // Stays null when bloom is off, which DropRT below tolerates.
        RenderTexture bloom = null;

        if (_params.BloomEnabled)
        {
            bloom = TakeRT(ds.width, ds.height, ds.format);

            _params.RenderBloomTexture(ds, bloom);

            TakeFrame(bloom, 1, "Bloom Result");

            Mat.SetTexture("_DOFTex", DOF_Frame);
            Mat.SetTexture("_BloomTex", bloom);
        }

        // Pass 0 composites from the full-resolution source; ds only feeds the bloom.
        Graphics.Blit(source, destination, Mat, 0);


        // DOF_Frame and the bloom result exist only for this frame's composite, so neither the
        // static nor the material keeps the released DOF_Frame.
        DropRT(DOF_Frame);
        DOF_Frame = null;
        Mat.SetTexture("_DOFTex", null);
        DropRT(bloom);

        if (ds != First_Sampling_Frame)
            DropRT(ds);

    }

    public static void TakeFrame(RenderTexture s, int n,string nn)
    {
    }

    void OnGUI()
    {
    }

	/// <summary>
	/// ImageEffectOpaque runs this after opaque geometry and before transparent objects, so
	/// transparent objects are not processed by this effect.
	/// </summary>
	[ImageEffectOpaque]
    public	void	OnRenderImage( RenderTexture source, RenderTexture destination ) 
	{
		current = this;

        if (null != _params.LensDirtLight)
        {
			// Divides the angle between the camera and light forward vectors by 160. Facing the
			// same way gives 0, 80 degrees gives 0.5, and anything past 160 is clamped to 1.
			float lightangle = Vector3.Angle(transform.forward, _params.LensDirtLight.transform.forward) / 160.0f;
			
			if ( lightangle < 0.0f ) lightangle = 0.0f;
			if ( lightangle > 1.0f ) lightangle = 1.0f;
			
			// Overrides the value set in Init: intensity 1 at 80 degrees gives exp(0.5)-1, about
			// 0.65.
			float dirtalpha = Mathf.Exp(_params.LensDirtIntensity * lightangle);
            Mat.SetFloat("_DirtIntensity", dirtalpha - 1.0f);
        }

        // Bloom values are pushed every frame, so runtime field changes take effect. Keyword
        // changes such as Quality take effect only through Init.
        _params.UpdateParams();

        Mat.SetColor("_BloomColor", _params.BloomColor);

        Mat.SetColor("_Brightness", _params.Brightness);
        Mat.SetColor("_Contrast", _params.Contrast);

        RenderEffects(source, destination);
    }




}
