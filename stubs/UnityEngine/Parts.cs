// Stand-in for the Unity engine: the parts that the game's objects carry, the camera and 2D physics.
using System.Linq;

namespace UnityEngine
{
    // A box centred on its object; its extents scale with the localScales up the chain.
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1f, 1f);

        Vector2 halfExtents()
        {
            float x = size.x / 2f;
            float y = size.y / 2f;
            for (Transform t = transform; t != null; t = t.parent)
            {
                x *= t.localScale.x;
                y *= t.localScale.y;
            }
            return new Vector2(Mathf.Abs(x), Mathf.Abs(y));
        }

        internal bool holds(Vector2 point)
        {
            Vector2 centre = transform.position;
            Vector2 half = halfExtents();
            return Mathf.Abs(point.x - centre.x) < half.x && Mathf.Abs(point.y - centre.y) < half.y;
        }

        internal bool overlaps(Collider2D other)
        {
            Vector2 centre = transform.position;
            Vector2 otherCentre = other.transform.position;
            Vector2 half = halfExtents();
            Vector2 otherHalf = other.halfExtents();
            return Mathf.Abs(centre.x - otherCentre.x) < half.x + otherHalf.x && Mathf.Abs(centre.y - otherCentre.y) < half.y + otherHalf.y;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        // The first live collider, in creation order, whose box holds the point, else null.
        public static Collider2D OverlapPoint(Vector2 point) =>
            Engine.liveObjects().SelectMany(o => o.components.OfType<Collider2D>()).FirstOrDefault(c => c.holds(point));
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Light : Component
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool emitting;

        public EmissionModule emission => new EmissionModule { system = this };

        // Reads and writes the emission of its system.
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        // The stand-in's loudspeaker: it prints what it plays.
        public void Play()
        {
            isPlaying = true;
            System.Console.WriteLine("sound: " + gameObject.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    // Screen units are world units, with the camera at the origin.
    public class Camera
    {
        public static readonly Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
    }
}
