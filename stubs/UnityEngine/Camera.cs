// Stand-in for UnityEngine's Camera (+CameraClearFlags): the orthographic mapping between screen
// pixels and the world; nothing is rendered. (Perspective projection is not modelled: every camera
// maps orthographically.)
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public float aspect => Screen.width / (float)Screen.height;

        // The first enabled Camera on an object active in the hierarchy.
        public static Camera main
        {
            get
            {
                foreach (Component component in EngineHost.ActiveComponents())
                {
                    if (component is Camera camera && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // The ray through a screen pixel: from the camera plane along the camera's forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            Vector3 origin = t.position
                             + t.right * ((pos.x / Screen.width - 0.5f) * 2f * halfWidth)
                             + t.up * ((pos.y / Screen.height - 0.5f) * 2f * halfHeight);
            return new Ray(origin, t.forward);
        }

        // Screen pixel of a world point; z is its distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 offset = position - t.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            float x = (Vector3.Dot(offset, t.right) / (2f * halfWidth) + 0.5f) * Screen.width;
            float y = (Vector3.Dot(offset, t.up) / (2f * halfHeight) + 0.5f) * Screen.height;
            return new Vector3(x, y, Vector3.Dot(offset, t.forward));
        }
    }
}
