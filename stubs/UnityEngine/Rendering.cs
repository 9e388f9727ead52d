// Stand-in for the Unity engine's renderer, physics, animation and audio, which are not rebuilt:
// these components keep the values set on them and print what they are asked to do.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>The first enabled camera of the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects) { Camera c = go.GetComponent<Camera>(); if (c != null && c.isActiveAndEnabled) return c; }
                return null;
            }
        }
        /// <summary>
        /// Takes the screen point itself as the origin and always points along +z, where Unity
        /// casts the ray through this camera's projection.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray { origin = position, direction = Vector3.forward }; }
    }

    public struct Ray { public Vector3 origin, direction; }
    public struct RaycastHit { public Vector3 point; }

    /// <summary>Nothing is rendered, so nothing is hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Returns the point unchanged, where Unity projects it through the camera into screen
        /// pixels.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }
    }

    public static class RenderSettings { public static Color ambientSkyColor; }

    public class Canvas : Behaviour { }

    public class Renderer : Component
    {
        Material[] materials;
        public Material material { get { return sharedMaterials[0]; } set { sharedMaterials[0] = value; } }
        public Material[] sharedMaterials { get { return materials ?? (materials = new[] { new Material { name = name } }); } set { materials = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        internal override void OnAttached() { if (gameObject.GetComponent<ParticleSystemRenderer>() == null) gameObject.Attach(new ParticleSystemRenderer()); }
        public void Emit(int count) { }
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public void Play(string stateName, int layer = -1) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public float pitch = 1, volume = 1;
        public void Play() { if (clip != null) Console.WriteLine("Audio: " + clip.name); }
        public void Stop() { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("Audio: " + clip.name); }
    }
}
