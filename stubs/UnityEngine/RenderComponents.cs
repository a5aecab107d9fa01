// Stand-in for the Unity engine (cameras, renderers, lens flares, projectors, culling groups, gizmos), written from the game's callers:
// no renderer; the components keep the values set on them.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        // The first enabled camera tagged "MainCamera" in the active objects.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float aspect { get { return (float)Screen.width / Screen.height; } }
        float tanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Viewport x and y in 0..1 across the view, z the depth along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformDirection(position - transform.position);
            if (orthographic) return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
            return new Vector3(p.x / (p.z * tanHalfFov * aspect) * 0.5f + 0.5f, p.y / (p.z * tanHalfFov) * 0.5f + 0.5f, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            if (orthographic)
                return new Ray(transform.position + transform.right * (x * orthographicSize * aspect) + transform.up * (y * orthographicSize), transform.forward);
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x * tanHalfFov * aspect, y * tanHalfFov, 1f)));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;

        // Unity gives each renderer its own copy of the material (or a default one) on first use of .material.
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = false; }
        }

        // Headless: every enabled renderer in an active object counts as seen by a camera.
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    public class Projector : Behaviour { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }

    public struct CullingGroupEvent
    {
        public int index { get; }
        public bool isVisible { get; }
        public bool hasBecomeVisible { get; }
        public bool hasBecomeInvisible { get; }
        public int currentDistance { get; }
        public int previousDistance { get; }
    }

    // With no renderer it never raises onStateChanged (plant visuals are not part of any job).
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);
        public StateChanged onStateChanged;
        public bool enabled = true;
        public Camera targetCamera;

        public void SetBoundingSpheres(BoundingSphere[] array) { }
        public void SetBoundingSphereCount(int count) { }
        public void SetBoundingDistances(float[] distances) { }
        public void SetDistanceReferencePoint(Transform point) { }
        public void Dispose() { onStateChanged = null; }
    }
}
