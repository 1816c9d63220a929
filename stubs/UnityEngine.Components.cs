// Stand-in for Unity's built-in components (UnityEngine): 2D physics as data only (the host reports
// collisions; nothing is simulated), renderers, canvas groups, sound and particles. Sources and
// particle systems count what they played and emitted, so that a run can see it.
namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;

        public Vector2 position => transform.position;

        public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }

        /// <summary>
        /// The position is ignored, so the force only changes velocity, whereas Unity also adds the
        /// torque an off-centre force causes.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForce(force); }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public bool OverlapPoint(Vector2 point)
        {
            return (point - ((Vector2)transform.position + offset)).magnitude <= radius * transform.localScale.x;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class SpringJoint2D : Behaviour { }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float pitch = 1;

        public bool isPlaying { get; private set; }

        public int playCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            playCount++;
        }

        public void PlayOneShot(AudioClip clip) { playCount++; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public int emitted { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        /// <summary>
        /// Alive exactly while playing here; Unity's IsAlive also stays true after Stop while
        /// emitted particles live.
        /// </summary>
        public bool IsAlive() { return isPlaying; }

        public void Emit(int count) { emitted += count; }
    }
}
