// Stand-in for the engine's camera: its settings as plain state and the perspective maths between world, viewport and screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        // The part of the screen it draws to, in 0..1 of the screen.
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).CompareTag("MainCamera"));

        float Aspect => rect.width * Screen.width / (rect.height * Screen.height);
        float HalfHeight => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Viewport: (0,0) bottom left to (1,1) top right of the camera's rect, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight * v.z;
            if (Math.Abs(h) < 1e-12f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(0.5f + v.x / (2f * h * Aspect), 0.5f + v.y / (2f * h), v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight * s.z;
            float vx = (s.x / Screen.width - rect.x) / rect.width, vy = (s.y / Screen.height - rect.y) / rect.height;
            var v = new Vector3((vx - 0.5f) * 2f * h * Aspect, (vy - 0.5f) * 2f * h, s.z);
            return transform.position + transform.rotation * v;
        }
    }
}
