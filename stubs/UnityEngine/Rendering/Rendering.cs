// Stand-in for Unity's cameras, renderers, materials, particles, animator and GUIText: state only, nothing is drawn.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // the first enabled camera on an active object tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (Camera c in g.GetComponents<Camera>())
                        if (c.enabled) return c;
                return null;
            }
        }

        public float orthographicSize = 5f;
        public RenderTexture targetTexture { get; set; }

        // nothing is drawn: the target holds a blank black frame
        public void Render()
        {
            RenderTexture rt = targetTexture;
            if (rt != null) for (int i = 0; i < rt.px.Length; i++) rt.px[i] = Color.black;
        }
    }

    public class Material : Object
    {
        public Material() { } // stand-in only: blank placeholder made by Resources.Load
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        Material m_Material;
        // as Unity, reading material gives this renderer its own copy
        bool instanced;
        public Material material
        {
            get
            {
                // The copy keeps the shared material's name and colour. Unity appends "
                // (Instance)" to the name of a material copied this way.
                if (!instanced) { m_Material = m_Material == null ? new Material() : new Material(m_Material); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get { return points.Length; }
            set { Vector3[] p = new Vector3[Mathf.Max(value, 0)]; System.Array.Copy(points, p, Mathf.Min(p.Length, points.Length)); points = p; }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
        }

        float m_Duration = 5f;
        bool playing; // systems loop until stopped

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren)) p.playing = true;
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren)) p.playing = false;
        }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public void Play(string stateName) { } // no animation clips: states have no effect
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }
}
