/*
 * Launches fireworks from up to three spawn points on staggered timers and sends each one to a
 * random spot where it bursts. Update counts down a timer per point and spawns a copy of the
 * prefab when it expires. DestroyFirework then moves that copy for one second, moves the shared
 * explosion particle system to where it stopped, destroys the copy, plays the audio clip and emits
 * 15 particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireworkManager : MonoBehaviour
{
    [SerializeField] private GameObject fireworkPrefab;
    [SerializeField] private AudioSource fireworkAudio;
    [SerializeField] private ParticleSystem explosion;
    [SerializeField] private Transform left;
    [SerializeField] private Transform center;
    [SerializeField] private Transform right;
    [SerializeField] private AnimationCurve curve;

    public bool isLeftActive = false;
    public bool isCenterActive = true;
    public bool isRightActive = false;

    float centerTimer = 1f;
    float leftTimer = 0.75f;
    float rightTimer = 0.5f;

    void Update()
    {
        // CENTER
        if (isCenterActive) 
        {
            // The center point launches once per second while active, and its timer also gates
            // when the side points may count down.
            centerTimer -= Time.deltaTime;

            if (centerTimer <= 0)
            {
                var firework = Instantiate(fireworkPrefab, center.transform.position, fireworkPrefab.transform.rotation);

                StartCoroutine(DestroyFirework(firework));
                centerTimer = 1f;
            }
        }

        // LEFT
        if (isLeftActive && centerTimer < 0.75f)
        {
            // Left only counts down while centerTimer is below 0.75, which is the last 0.75 s of
            // each center cycle. If center is inactive, centerTimer stays where it is, so from its
            // starting value of 1 the left point never fires.
            leftTimer -= Time.deltaTime;

            if (leftTimer <= 0)
            {
                var firework = Instantiate(fireworkPrefab, left.transform.position, fireworkPrefab.transform.rotation);

                StartCoroutine(DestroyFirework(firework));
                leftTimer = 0.75f;
            }
        }

        // RIGHT
        if (isRightActive && centerTimer < 0.5f)
        {
            // Right likewise counts down only while centerTimer is below 0.5, the last half second
            // of each center cycle.
            rightTimer -= Time.deltaTime;

            if (rightTimer <= 0)
            {
                var firework = Instantiate(fireworkPrefab, right.transform.position, fireworkPrefab.transform.rotation);

                StartCoroutine(DestroyFirework(firework));
                rightTimer = 0.5f;
            }
        }
    }

    IEnumerator DestroyFirework(GameObject firework)
    {
        // The target has x in [-2.85, 2.85] and y in [-4, 5); z is dropped because the parameter
        // is a Vector2.
        yield return StartCoroutine(LerpUtils.LerpPosition(0f, firework.transform, new Vector3(Random.Range(-2.85f, 2.85f), Random.Range(-4f, 5f), 0), 1f, curve));
        explosion.transform.position = firework.transform.position;
        Destroy(firework);

        fireworkAudio.PlayOneShot(fireworkAudio.clip);
        explosion.Emit(15);
    }
}
