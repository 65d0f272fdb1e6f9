// A stand-in for the Unity engine, written for these scripts: no drawing, sounds printed.
// Art, renderers, sounds, bodies, colliders, the UI image and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    // A renderer's material is its own, so a copy gets its own Material.
    public class MeshRenderer : Behaviour
    {
        public Material material = new Material();

        internal override Component Copy()
        {
            var copy = (MeshRenderer)base.Copy();
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // Playing a clip writes one line naming it.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    // Mass 1, no drag: the next physics step adds the forces times its time to velocity, then moves
    // the object by velocity.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        internal Vector2 force;
        public void AddForce(Vector2 force) => this.force = this.force + force;
    }

    // Every collider is a circle: of radius 0.5 unless a CircleCollider2D, times the larger x/y scale.
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual float size => 0.5f;
        internal float reach => size * Math.Max(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float size => radius;
    }

    public class PolygonCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Dictionary<int, Action> builders = new Dictionary<int, Action>();

        // The host registers the code that builds scene index.
        public static void Register(int index, Action build) => builders[index] = build;

        // Clears every object, builds the scene, then wakes its active objects in the order made.
        public static void LoadScene(int index)
        {
            GameObject.all.ToList().ForEach(g => g.Remove());
            Engine.Clear();
            Engine.loading = true;
            try { builders[index](); }
            finally { Engine.loading = false; }
            foreach (GameObject g in GameObject.all.ToList()) Engine.Wake(g, false);
        }
    }
}
