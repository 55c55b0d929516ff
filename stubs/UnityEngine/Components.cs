// Stand-in for Unity's built-in components (Camera, renderers, particles, audio, animation, colliders, TextMesh): they hold what code sets; nothing draws or plays; a collider's Raycast tests its bounds.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                    if (o is Camera c && c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Uses the whole screen and ignores rect; Unity's aspect follows the camera's viewport
        /// rect.
        /// </summary>
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        float HalfHeight(float z) => orthographic ? orthographicSize : Math.Abs(z) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * new Vector3(0, 0, 1) : near - transform.position;
            return new Ray(near, dir);
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
            public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
            public float startLifetimeMultiplier { get => m_system.m_startLifetime; set => m_system.m_startLifetime = value; }
        }

        public float m_duration = 1f, m_startLifetime = 1f;
        public bool m_loop;
        bool m_playing;
        float m_playedAt;

        public MainModule main => new MainModule(this);
        /// <summary>
        /// Alive is only a timer here: playing and looping, or within duration plus start lifetime
        /// since Play; Unity counts live particles.
        /// </summary>
        public bool IsAlive() => m_playing && (m_loop || Time.time - m_playedAt < m_duration + m_startLifetime);
        public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) { p.m_playing = true; p.m_playedAt = Time.time; } }
        public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_playing = false; }
        /// <summary>
        /// Does nothing in this stub; Unity's Clear removes all live particles.
        /// </summary>
        public void Clear() { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, as no clip ever ends here; Unity's turns false when a
        /// non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c) { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        /// <summary>
        /// Always enumerates nothing; Unity's yields the component's animation states.
        /// </summary>
        public IEnumerator GetEnumerator() => new object[0].GetEnumerator();
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The ray against the collider's bounds (slab test); the hit is the nearest point in front of the ray's origin.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Bounds b = bounds;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
            float near = 0f, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            hitInfo.distance = near;
            return near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Rotation is ignored: the box is moved and scaled but not turned, while Unity's bounds
        /// enclose the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
