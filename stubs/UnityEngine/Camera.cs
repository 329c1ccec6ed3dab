// Stand-in for UnityEngine.Camera (Unity engine): renders nothing, keeps its settings; conversions use plain math.
using System;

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
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Always the whole screen or target texture; Unity narrows this to the camera's normalized
        /// viewport rect, which this stub does not have.
        /// </summary>
        public Rect pixelRect => targetTexture != null
            ? new Rect(0f, 0f, targetTexture.width, targetTexture.height)
            : new Rect(0f, 0f, Screen.width, Screen.height);

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        /// <summary>
        /// Draws nothing, where Unity renders the camera's view into its target at once.
        /// </summary>
        public void Render()
        {
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect rect = pixelRect;
            return new Vector3((position.x - rect.x) / rect.width, (position.y - rect.y) / rect.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            float halfHeight = orthographic
                ? orthographicSize
                : position.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = pixelRect.width / pixelRect.height;
            Vector3 local = new Vector3((viewport.x * 2f - 1f) * halfHeight * aspect, (viewport.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }
}
