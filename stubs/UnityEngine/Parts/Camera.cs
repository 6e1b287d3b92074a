// Stand-in for the engine's Camera (engine not available here): nothing is drawn, but the screen-to-world
// maths follow the camera's transform, projection and the screen size as the engine's do.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;

        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera pCamera in FindObjectsOfType<Camera>())
                {
                    if (pCamera.isActiveAndEnabled && pCamera.gameObject.CompareTag("MainCamera")) return pCamera;
                }
                return null;
            }
        }

        // Half the view's height at a distance in front of the camera.
        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        // x and y in pixels from the bottom left, z the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float fHalfHeight = HalfHeight(position.z);
            float fX = (position.x / Screen.width * 2f - 1f) * fHalfHeight * aspect;
            float fY = (position.y / Screen.height * 2f - 1f) * fHalfHeight;
            return transform.position + transform.rotation * new Vector3(fX, fY, position.z);
        }

        // From the near plane through the screen point, into the scene.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 vOrigin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 vDirection = orthographic ? transform.rotation * Vector3.forward : vOrigin - transform.position;
            return new Ray(vOrigin, vDirection);
        }
    }
}
