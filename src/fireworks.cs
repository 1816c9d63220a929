/*
 * Plays a firework sound about once per second while a particle system is alive and playing, and
 * stops the timing cycle otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fireworks : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_system = null;
    [SerializeField] private AudioSource fireworkss;
    private Coroutine playAudioCR;

    private bool playOnce;

    public void Update()
    {
        if (this.m_system.IsAlive() == false || this.m_system.isPlaying == false)
        {
            if (this.playAudioCR != null)
            {
                this.StopCoroutine(this.playAudioCR);
                this.playAudioCR = null;
            }
        }
        else
        {
            if (this.playAudioCR == null)
            {
                this.playAudioCR = this.StartCoroutine(this.PlayAudioCoroutine());
            }
        }
    }

    private IEnumerator PlayAudioCoroutine()
    {
        float progress = 0f;
        while (progress < 1f)
        {
            progress += Time.deltaTime;

            yield return null;
        }
        // The first completion ever only sets playOnce, so that first second is silent. Since
        // playOnce is never cleared, later restarts play on their first cycle.
        if (playOnce == false)
        {
            playOnce = true;
        }
        else
        {
            fireworkss.PlayOneShot(fireworkss.clip);
        }

        // Storing the new handle lets Update stop whichever cycle is currently running.
        this.playAudioCR = this.StartCoroutine(this.PlayAudioCoroutine());
    }
}
