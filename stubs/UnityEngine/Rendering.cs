// Stand-in for the Unity engine's renderer, which is not rebuilt: materials, shader globals, fog
// and render textures keep what is set on them, and blits draw nothing. Also the camera's
// projection (ray and screen point), particle systems, animators, legacy animation and audio,
// whose plays and parameter changes are printed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf }

    public class Shader : Object
    {
        internal static Dictionary<string, object> globals = new Dictionary<string, object>();
        static List<string> ids = new List<string>();
        /// <summary>
        /// Any name yields a new Shader with that name, where Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            int i = ids.IndexOf(name);
            if (i < 0) { ids.Add(name); i = ids.Count - 1; }
            return i;
        }
        internal static string NameOf(int id) { return ids[id]; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = (Vector4)value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(name, out v) ? (float)v : 0; }
        public static Vector4 GetGlobalVector(string name) { object v; return globals.TryGetValue(name, out v) ? (Vector4)v : default(Vector4); }
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public byte[] data;
    }

    public class RenderTexture : Texture
    {
        // The temporaries taken and not yet released.
        public static List<RenderTexture> temporaries = new List<RenderTexture>();
        public int depth;
        public RenderTextureFormat format;
        public FilterMode filterMode;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture(width, height, depth) { format = format };
            temporaries.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture rt) { temporaries.Remove(rt); }
        public void DiscardContents() { }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Shader shader;
        public int renderQueue = 2000;
        /// <summary>
        /// A new material starts with no properties here, so HasProperty is false and the getters
        /// give zero or null until a value is set; in Unity the material takes its shader's
        /// properties and their defaults.
        /// </summary>
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }
        T Get<T>(string name) { object v; return properties.TryGetValue(name, out v) ? (T)v : default(T); }
        public bool HasProperty(string name) { return properties.ContainsKey(name); }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
        public void SetInt(string name, int value) { properties[name] = (float)value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetColor(string name, Color value) { properties[name] = (Vector4)value; }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
        public Color GetColor(string name) { return Get<Vector4>(name); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public void SetVector(int id, Vector4 value) { SetVector(Shader.NameOf(id), value); }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public Vector4 GetVector(int id) { return GetVector(Shader.NameOf(id)); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; offsets.TryGetValue(name, out v); return v; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool instanced;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        // The renderer's own copy, made on first use.
        public Material material
        {
            get
            {
                // The copy keeps the source's name here, while Unity adds " (Instance)" to it.
                if (!instanced) { sharedMaterial = sharedMaterial == null ? new Material(Shader.Find("Standard")) : new Material(sharedMaterial); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } }
        /// <summary>
        /// Centred on the position and sized by lossyScale, as for an unrotated unit cube; Unity
        /// takes the box from the renderer's mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        internal override void Cloned() { instanced = false; }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class LightProbeGroup : Component { }

    public class Sprite : Object { }
    public class Font : Object { }
    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
    }

    public static class RenderSettings
    {
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
        public static float fogStartDistance = 0, fogEndDistance = 300, fogDensity = 0.01f;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both blits draw nothing and leave dest as it was; Unity renders source into dest through
        /// the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        /// <summary>
        /// Always the screen's width over height and read-only here; Unity's aspect can be set.
        /// </summary>
        public float aspect { get { return Screen.width / (float)Screen.height; } }
        public static Camera main
        {
            get
            {
                // The Camera component's own enabled flag is not checked here; Unity gives the
                // first enabled camera tagged MainCamera.
                foreach (GameObject g in EngineHost.Objects())
                    if (g.tag == "MainCamera" && g.activeInHierarchy) { Camera c = g.GetComponent<Camera>(); if (c) return c; }
                return null;
            }
        }
        float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * aspect, (2 * p.y / Screen.height - 1) * TanHalf, 1);
            return new Ray(transform.position + transform.rotation * (local * nearClipPlane), transform.rotation * local);
        }
        // Pixels from the bottom left, z the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * aspect) + 1) * 0.5f * Screen.width, (l.y / (l.z * TanHalf) + 1) * 0.5f * Screen.height, l.z);
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool playOnAwake = true;
        float playedAt = float.MinValue;
        bool emission = true;
        /// <summary>
        /// A system plays only for duration seconds after Play and never loops, unlike Unity, whose
        /// systems loop by default until stopped.
        /// </summary>
        public bool isPlaying { get { return gameObject.activeInHierarchy && Time.time - playedAt < duration; } }
        public bool enableEmission { get { return emission; } set { emission = value; } }
        public void Play() { if (gameObject.activeInHierarchy) playedAt = Time.time; }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.Play();
        }
        public void Stop() { playedAt = float.MinValue; }
        public bool IsAlive(bool withChildren)
        {
            return withChildren ? Array.Exists(GetComponentsInChildren<ParticleSystem>(), p => p.isPlaying) : isPlaying;
        }
    }

    // One row of the stand-in's controller table: a trigger (or an int/bool parameter's value)
    // leads to a state and, after a delay, to what the clip does: a message its event sends to
    // the animator's object, objects it shows or hides, and the state it ends in.
    public class AnimatorTransition
    {
        public string parameter, state, message, next;
        public int value;
        public float delay;
        public GameObject[] show = new GameObject[0], hide = new GameObject[0];
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string stateName) { return name == stateName; }
    }
    public struct AnimatorClipInfo { }

    public class Animator : Behaviour
    {
        internal static List<Animator> all = new List<Animator>();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        List<(float, AnimatorTransition)> pending = new List<(float, AnimatorTransition)>();
        public List<AnimatorTransition> controller = new List<AnimatorTransition>();
        public string state = "";

        public Animator() { all.Add(this); }
        internal override void Cloned()
        {
            parameters = new Dictionary<string, object>(parameters);
            pending = new List<(float, AnimatorTransition)>();
            all.Add(this);
        }

        /// <summary>
        /// string.GetHashCode on .NET Core differs between processes, so these hashes are not
        /// stable across runs as Unity's are.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        void Changed(string parameter, int value, string shown)
        {
            EngineHost.Print("Animator " + name + ": " + shown);
            foreach (AnimatorTransition t in controller)
                if (t.parameter == parameter && t.value == value)
                {
                    if (t.state != null) state = t.state;
                    pending.Add((t.delay, t));
                }
        }
        public void SetTrigger(string name) { Changed(name, 0, name); }
        public void SetInteger(string name, int value)
        {
            if (parameters.ContainsKey(name) && (int)parameters[name] == value) return;
            parameters[name] = value;
            Changed(name, value, name + " = " + value);
        }
        public void SetBool(string name, bool value)
        {
            if (parameters.ContainsKey(name) && (bool)parameters[name] == value) return;
            parameters[name] = value;
            Changed(name, value ? 1 : 0, name + " = " + value);
        }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { name = state }; }
        /// <summary>
        /// Always empty here, whatever the layer; Unity lists the clips playing on that layer.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) { return new AnimatorClipInfo[0]; }

        internal static void Tick(float dt)
        {
            foreach (Animator a in all.ToArray())
            {
                if (a.destroyed || !a.enabled || (object)a.gameObject == null || !a.gameObject.activeInHierarchy || a.pending.Count == 0) continue;
                List<(float, AnimatorTransition)> left = new List<(float, AnimatorTransition)>();
                List<AnimatorTransition> due = new List<AnimatorTransition>();
                foreach (var (time, t) in a.pending)
                    if (time - dt <= 1e-5f) due.Add(t); else left.Add((time - dt, t));
                a.pending = left;
                foreach (AnimatorTransition t in due)
                {
                    if (t.next != null) a.state = t.next;
                    foreach (GameObject g in t.hide) g.SetActive(false);
                    foreach (GameObject g in t.show) g.SetActive(true);
                    if (t.message != null) a.gameObject.SendMessage(t.message);
                }
            }
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always false here, even right after Play; Unity reports true while a clip plays.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public bool Play(string animation) { EngineHost.Print("Animation " + name + ": Play " + animation); return true; }
    }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public int priority = 128;
        public float volume = 1;
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { EngineHost.Print("Audio " + name + ": PlayOneShot " + clip.name + " volume " + volumeScale); }
        public void Play() { EngineHost.Print("Audio " + name + ": Play " + (clip ? clip.name : "") + " volume " + volume); }
        public void Stop() { EngineHost.Print("Audio " + name + ": Stop"); }
    }

    public class Canvas : Behaviour { }
}
