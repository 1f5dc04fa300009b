// Stand-in for the Unity engine (UnityEngine): Camera with a plain perspective/orthographic projection
// through its transform and the Screen size; it keeps its settings and draws nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2 }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Aspect = -1f;            // < 0: follows the pixel rect
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float m_Depth;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private float m_Near = 0.3f, m_Far = 1000f;

        // The first enabled camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }

        // Normalized viewport rect (0..1 of the target).
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        // Pixel size of what the camera renders to: its RenderTexture, else the screen.
        private float TargetWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        private float TargetHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight);
            set => m_Rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }
        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set => m_Aspect = value;
        }

        // Renders nothing: there is no picture to make.
        public void Render() { }

        // Camera space: x right, y up, z forward (distance in front of the camera).
        private Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

        // Half height / half width of the view at distance z in front of the camera.
        private float HalfHeight(float z) => m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float hh = HalfHeight(c.z), hw = hh * aspect;
            return new Vector3(0.5f + c.x / hw * 0.5f, 0.5f + c.y / hh * 0.5f, c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        private Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        private Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect p = pixelRect;
            return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        // A ray from the near plane through the screen point (perspective: away from the camera's position;
        // orthographic: along the camera's forward axis).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            v.z = m_Near;
            Vector3 origin = ViewportToWorldPoint(v);
            Vector3 dir = m_Orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
    }
}
