// Stand-in for UnityEngine.Camera (Unity engine): a viewpoint with real projection math; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float DegToRad = (float)(System.Math.PI / 180.0);

        private static readonly List<Camera> s_cameras = new List<Camera>();

        public Camera()
        {
            s_cameras.Add(this);
        }

        // Unity answers the camera tagged "MainCamera"; the stand-in's GameObject has no tags, so this is the first
        // camera made that is enabled on an active GameObject of a loaded scene.
        public static Camera main
        {
            get
            {
                for (int i = 0; i < s_cameras.Count; i++)
                {
                    Camera camera = s_cameras[i];
                    if (camera == null)
                    {
                        s_cameras.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (camera.isActiveAndEnabled && camera.gameObject.scene.IsValid())
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Engine.Reset: the cameras of earlier runs are no longer met.
        internal static void ForgetAll()
        {
            s_cameras.Clear();
        }

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        // Half the view height at one unit in front of the camera (or the ortho half height).
        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * DegToRad) * depth;
        }

        // Pixels from the bottom-left corner; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = ShapeMath.InverseRotate(transform.rotation, position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            if (System.Math.Abs(halfHeight) < ShapeMath.Epsilon)
            {
                return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, local.z);
            }
            float viewportX = 0.5f + local.x / (2f * halfHeight * aspect);
            float viewportY = 0.5f + local.y / (2f * halfHeight);
            return new Vector3(viewportX * pixelWidth, viewportY * pixelHeight, local.z);
        }

        // The ray from the near plane through the viewport point (0..1 from the bottom-left).
        public Ray ViewportPointToRay(Vector3 position)
        {
            float halfHeight = HalfHeightAt(1f);
            float x = (position.x - 0.5f) * 2f * halfHeight * aspect;
            float y = (position.y - 0.5f) * 2f * halfHeight;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                Vector3 origin = transform.position + ShapeMath.Rotate(rotation, new Vector3(x, y, nearClipPlane));
                return new Ray(origin, ShapeMath.Rotate(rotation, new Vector3(0f, 0f, 1f)));
            }
            Vector3 direction = ShapeMath.Rotate(rotation, new Vector3(x, y, 1f));
            return new Ray(transform.position + direction * nearClipPlane, ShapeMath.Normalize(direction));
        }
    }
}
