// Stand-in for the Unity host: cameras with real projection math; a render only clears the target.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        private float? Aspect;

        // The enabled camera tagged MainCamera, or null.
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None)
            .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        private bool Orthographic;
        public bool orthographic { get => Orthographic; set => Orthographic = value; }

        private float OrthographicSize = 5f;
        public float orthographicSize { get => OrthographicSize; set => OrthographicSize = value; }

        private float FieldOfView = 60f;
        public float fieldOfView { get => FieldOfView; set => FieldOfView = value; }

        private float NearClipPlane = 0.3f;
        public float nearClipPlane { get => NearClipPlane; set => NearClipPlane = value; }

        private float FarClipPlane = 1000f;
        public float farClipPlane { get => FarClipPlane; set => FarClipPlane = value; }

        private float Depth;
        public float depth { get => Depth; set => Depth = value; }

        private Color BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Color backgroundColor { get => BackgroundColor; set => BackgroundColor = value; }

        private CameraClearFlags ClearFlags = CameraClearFlags.Skybox;
        public CameraClearFlags clearFlags { get => ClearFlags; set => ClearFlags = value; }

        private int CullingMask = -1;
        public int cullingMask { get => CullingMask; set => CullingMask = value; }

        private RenderTexture TargetTexture;
        public RenderTexture targetTexture { get => TargetTexture; set => TargetTexture = value; }

        private DepthTextureMode DepthTextureMode;
        public DepthTextureMode depthTextureMode { get => DepthTextureMode; set => DepthTextureMode = value; }

        private bool AllowHDR = true;
        public bool allowHDR { get => AllowHDR; set => AllowHDR = value; }

        private bool AllowMSAA = true;
        public bool allowMSAA { get => AllowMSAA; set => AllowMSAA = value; }

        // Without a target texture the stand-in's screen is 1920x1080.
        public int pixelWidth => targetTexture != null ? targetTexture.width : 1920;
        public int pixelHeight => targetTexture != null ? targetTexture.height : 1080;
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);

        public float aspect { get => Aspect ?? (float)pixelWidth / Math.Max(1, pixelHeight); set => Aspect = value; }

        // World to view space: right-handed, the camera looking down negative z.
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.Rotate(Quaternion.Inverse(transform.rotation)) * Matrix4x4.Translate(-transform.position);

        // The target is cleared to the background colour; scene objects are not drawn.
        public void Render()
        {
            if (targetTexture == null) return;
            targetTexture.Fill(backgroundColor);
        }

        // Point in camera space with z forward (distance in front of the camera).
        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        private void HalfSize(float distance, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            halfWidth = halfHeight * aspect;
        }

        // Perspective points behind the camera come out mirrored, as a projective divide gives them.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToLocal(position);
            HalfSize(local.z, out float halfWidth, out float halfHeight);
            if (!orthographic && local.z == 0f) return new Vector3(0.5f, 0.5f, 0f);
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfSize(position.z, out float halfWidth, out float halfHeight);
            return ToWorld(new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        // The ray starts on the near plane; perspective rays leave the camera position.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }
}
