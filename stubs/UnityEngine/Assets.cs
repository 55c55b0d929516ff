// Stand-in for Unity's asset types: TextAsset, Texture/Texture2D, Sprite, Font, Material, AudioClip, ScriptableObject (blank placeholders, no pixels or sound).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width { get; internal set; } = 2;
        public int height { get; internal set; } = 2;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
    }

    public sealed class Font : Object { }

    public sealed class AudioClip : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        /// <summary>
        /// Unity has no shaderless Material constructor; here a material only stores the ints set
        /// on it.
        /// </summary>
        public Material() { }
        public void SetInt(string name, int value) => m_ints[name] = value;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs; Unity also calls Awake and OnEnable on the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
