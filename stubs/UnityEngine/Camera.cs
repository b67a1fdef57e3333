// Stand-in for the Unity engine: Camera (a perspective camera placed by its transform) and Screen.
// Nothing is drawn; screen and viewport points are turned into world points and rays.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;      // vertical, in degrees
        public float nearClipPlane = 0.3f;

        // The first enabled camera on an active GameObject tagged "MainCamera", as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        // Viewport (0..1, 0..1, distance in front of the camera) to world, by the perspective
        // frustum of fieldOfView and the screen's aspect ratio.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            Transform t = transform;
            return t.position + t.forward * position.z
                + t.right * ((position.x * 2f - 1f) * halfWidth)
                + t.up * ((position.y * 2f - 1f) * halfHeight);
        }

        // A ray from the near plane through the given pixel (z of the position is ignored).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 onNear = ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, nearClipPlane));
            return new Ray(onNear, (onNear - transform.position).normalized);
        }
    }

    public static class Screen
    {
        // The device's screen in pixels (a landscape phone).
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
