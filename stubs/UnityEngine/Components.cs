// Stand-in for UnityEngine's built-in components and assets (Unity is the host and is not here): Animation
// (a played clip lasts the frame it starts in), Animator (a clip's event fires the frame after its trigger),
// audio (plays nothing), Camera
// (orthographic projection from orthographicSize, position and Screen size), colliders, renderers, particles,
// TextMesh, sprites, textures, materials and fonts as data holders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Clips have no length: a clip that is played is sampled once, so it plays until the end of that frame.
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        string playingName;
        int playingFrame = -1;

        public AnimationClip clip { get; }
        public bool isPlaying { get { return playingFrame == Engine.frame; } }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in states)
                {
                    if (s.name == name)
                    {
                        return s;
                    }
                }
                // Unity's indexer returns null for a name with no state; here an unknown name gets
                // a new state, so Play also returns true for it.
                AnimationState made = new AnimationState(name);
                states.Add(made);
                return made;
            }
        }

        public bool Play()
        {
            return Play(clip == null ? "" : clip.name);
        }

        public bool Play(string animation)
        {
            playingName = this[animation].name;
            playingFrame = Engine.frame;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && playingName == name;
        }

        public void Stop()
        {
            playingFrame = -1;
        }

        public void Stop(string name)
        {
            if (playingName == name)
            {
                Stop();
            }
        }

        public void RemoveClip(string clipName)
        {
            states.RemoveAll(s => s.name == clipName);
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToArray().GetEnumerator();
        }

        internal override void AfterClone()
        {
            List<AnimationState> copies = new List<AnimationState>();
            foreach (AnimationState s in states)
            {
                copies.Add(new AnimationState(s.name) { speed = s.speed });
            }
            states = copies;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
            clip = new AnimationClip { name = name };
        }

        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public AnimationClip clip { get; private set; }
    }

    public sealed class AnimationClip : Object
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>The events the prefab gives its clips: the trigger that plays a clip -> the function its event calls.</summary>
        public Dictionary<string, string> clipEvents = new Dictionary<string, string>();

        /// <summary>
        /// Ignored here; Unity stores the parameter in the animator controller.
        /// </summary>
        public void SetBool(string name, bool value)
        {
        }

        // A clip lasts the frame it starts in (as Animation's); its event then calls its function on this object.
        public void SetTrigger(string name)
        {
            MonoBehaviour runner = GetComponent<MonoBehaviour>();
            if (enabled && runner != null && clipEvents.TryGetValue(name, out string function))
            {
                runner.StartCoroutine(ClipEvent(function));
            }
        }

        IEnumerator ClipEvent(string function)
        {
            yield return null;
            if (enabled)
            {
                gameObject.SendMessage(function, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get { return false; } }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth { get { return (int)(rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(rect.height * Screen.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        public static Camera main
        {
            get
            {
                // Unity's Camera.main picks the first enabled camera tagged MainCamera; here the
                // first enabled camera on an active object is taken, with no tag check.
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rotation is ignored here, while Unity applies it; with size 5, a 200 by
            // 100 screen and a full rect, a point 5 units right of the camera maps to x = (5/10 +
            // 1) × 0.5 × 200 = 150.
            Vector3 d = position - transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3((d.x / w + 1f) * 0.5f * pixelWidth + rect.x * Screen.width,
                (d.y / h + 1f) * 0.5f * pixelHeight + rect.y * Screen.height, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            float dx = ((position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f) * w;
            float dy = ((position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f) * h;
            return transform.position + new Vector3(dx, dy, position.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material material
        {
            get
            {
                if (ownMaterial == null)
                {
                    // Unity's getter returns a copy of the renderer's shared material; with none
                    // assigned, this gives a new material with no shader.
                    ownMaterial = new Material((Shader)null);
                }
                return ownMaterial;
            }
            set { ownMaterial = value; }
        }

        internal override void AfterClone()
        {
            // The clone drops the material the original held and gets a fresh one on next access;
            // in Unity the copy keeps the original's material.
            ownMaterial = null;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Always 0 here; Unity reports the system's configured duration, and Play below draws
        /// nothing.
        /// </summary>
        public float duration { get { return 0f; } }

        public void Play()
        {
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// These are read-only and keep their defaults here; Unity's TextMesh lets each of them be
        /// set.
        /// </summary>
        public float characterSize { get; } = 1f;
        public Font font { get; }
        public FontStyle fontStyle { get; }
        public int fontSize { get; }
        public TextAnchor anchor { get; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// The pivot and pixelsPerUnit are ignored here; Unity uses them for the sprite's pivot and
        /// world size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels = new Color32[0];

        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
            this.format = format;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Color32[] GetPixels32()
        {
            // Returns the stored array itself, empty until SetPixels32; Unity returns a new array
            // of width × height pixels.
            return pixels;
        }

        public void SetPixels32(Color32[] colors)
        {
            pixels = colors;
        }

        public void Apply(bool updateMipmaps)
        {
        }

        // Only the PNG signature and header chunk (size), which is all FromBytes reads back.
        public byte[] EncodeToPNG()
        {
            byte[] png = new byte[33];
            new byte[] { 137, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            for (int i = 0; i < 4; i++)
            {
                png[16 + i] = (byte)(width >> (24 - 8 * i));
                png[20 + i] = (byte)(height >> (24 - 8 * i));
            }
            png[24] = 8;
            png[25] = 6;
            return png;
        }

        // A placeholder with the size a PNG header gives (pixels are not decoded).
        internal static Texture2D FromBytes(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
        }

        static int BigEndian(byte[] d, int i)
        {
            return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
        }
    }

    public class RenderTexture : Texture
    {
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Graphics
    {
        /// <summary>
        /// Draws nothing here; Unity renders the source through the material into the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class Material : Object
    {
        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// The value is dropped here; Unity sets it on the shader property.
        /// </summary>
        public void SetFloat(string propertyName, float value)
        {
        }
    }

    public sealed class Shader : Object
    {
        public bool isSupported { get { return true; } }
    }

    public sealed class Font : Object
    {
    }

    public class GUIContent
    {
        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
    }

    // Text is measured as half the font size per character and one font size high (no glyphs here).
    public class GUIStyle
    {
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }

        public Vector2 CalcSize(GUIContent content)
        {
            // A fontSize of 0 is measured as 13, so "Hello" gives 5 × 13 × 0.5 = 32.5 wide and 13
            // high.
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2((content.text ?? "").Length * size * 0.5f, size);
        }
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }
}
