// Stand-in for Unity's rendering, 2D physics and animation types (not rebuilt): cameras, lines, materials,
// textures, sprites, canvases, colliders and animators hold their settings; nothing is drawn or simulated.
using System;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer: no position " + index + " of " + m_Positions.Length);
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer: no position " + index + " of " + m_Positions.Length + " to set");
                return;
            }
            m_Positions[index] = position;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        /// <summary>
        /// Unity's Material has no parameterless constructor; it is built from a shader or another
        /// material.
        /// </summary>
        public Material()
        {
        }
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        protected Texture()
        {
        }

        public int width => m_width;
        public int height => m_height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_width = width;
            m_height = height;
        }

        // There is no frame buffer to read from, so the texture stays blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (destX < 0 || destY < 0 || destX + source.width > m_width || destY + source.height > m_height)
                Debug.LogError("Texture2D: the read area does not fit in the texture");
        }

        // Nothing is uploaded: there is no graphics device.
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class AnimationClip : Object
    {
        [SerializeField] float m_Length;

        public AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_Clips;

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            m_Clips = clips ?? new AnimationClip[0];
        }

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public struct AnimatorStateInfo
    {
        internal float m_Length;

        public float length => m_Length;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [SerializeField] string m_CurrentState;

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                hash ^= b;
                hash *= 16777619;
            }
            return unchecked((int)hash);
        }

        AnimationClip FindClip(string stateName)
        {
            if (runtimeAnimatorController == null || stateName == null)
                return null;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == stateName)
                    return clip;
            }
            return null;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        /// <summary>
        /// An unknown state, or a layer above 0, leaves the current state unchanged and logs
        /// nothing here; Unity warns that the state could not be found. normalizedTime is ignored.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer > 0 || FindClip(stateName) == null)
                return;
            m_CurrentState = stateName;
        }

        /// <summary>
        /// A state exists here only on layer 0, as a controller clip hashed under the Base Layer
        /// prefix; Unity checks the controller's own states on every layer.
        /// </summary>
        public bool HasState(int layer, int stateHash)
        {
            if (layer != 0 || runtimeAnimatorController == null)
                return false;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip != null && StringToHash("Base Layer." + clip.name) == stateHash)
                    return true;
            }
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = layerIndex == 0 ? FindClip(m_CurrentState) : null;
            return new AnimatorStateInfo { m_Length = clip != null ? clip.length : 0f };
        }
    }
}
