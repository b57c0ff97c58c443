// Stand-in for the Unity engine (UnityEngine): Camera (orthographic).
namespace UnityEngine
{
    /// <summary>An orthographic camera at its transform's position, looking along its forward (+z when not
    /// rotated); the view is 2*orthographicSize high and aspect (Engine.screenWidth/screenHeight) times as wide.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        float aspect => Engine.screenHeight > 0 ? (float)Engine.screenWidth / Engine.screenHeight : 1f;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        /// <summary>A ray from the camera plane through the screen point (pixels), along the view direction.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(position.x / Engine.screenWidth, position.y / Engine.screenHeight, 0f));
            return new Ray(o, transform.rotation * new Vector3(0f, 0f, 1f));
        }
    }
}
