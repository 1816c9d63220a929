/*
 * Turns each ball hit into score feedback and each drop into a reset. HandleBallDown raises the
 * score, grows the score text and fires effects at fixed scores: a music pitch ramp every 25
 * points, firework flags at 10, 20 and 30, vuvuzela animations, and ball-size changes.
 * HandleBallDrop saves a new high score, reports it when the player is signed in, zeroes the score
 * and returns pitch, fireworks and ball size to their base. The isIdle flag pairs the two methods,
 * so a drop counts only after at least one hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [SerializeField] TMP_Text scoreText;
    int score = 0;
    [SerializeField] AnimationCurve curve;
    /// <summary>
    /// Holds the score-text shrink started by HandleBallDrop so that later milestones can cancel
    /// it.
    /// </summary>
    Coroutine scoreTextCR;

    [SerializeField] Transform leftVuvu, rightVuvu;
    [SerializeField] AnimationCurve vuvuScaleCurve;

    [SerializeField] FireworkManager fireworkManager;

    bool isIdle = true;

    [SerializeField] Transform ball, ballCollider;
    /// <summary>
    /// Kept so that the fixed-milestone resizes and HandleBallDrop can stop a running ball or
    /// collider scale animation before starting another.
    /// </summary>
    Coroutine ballCR;
    Coroutine ballColliderCR;

    [SerializeField] AnimationCurve curve2;

    [SerializeField] AudioSource audioSource, ballEffect, vuvuzelas;

    Coroutine audioCR;

    IEnumerator RampAudioPitch()
    {
        float progress = 0;
        float start = audioSource.pitch;
        // The target pitch comes from the score when the ramp starts: 1.0625 at score 25 and 1.25
        // at score 100. Progress rises by deltaTime / 3, so the ramp takes about three seconds.
        float end = 1 + score/400f;

        while(progress < 1)
        {
            audioSource.pitch = Mathf.Lerp(start, end, progress);
            progress += Time.deltaTime/3f;
            yield return null;
        }
        audioSource.pitch = end;
    }

    IEnumerator DeRampAudioPitch()
    {
        float progress = 0;
        float start = audioSource.pitch;
        float end = 1;

        while(progress < 1)
        {
            audioSource.pitch = Mathf.Lerp(start, end, progress);
            progress += Time.deltaTime/3f;
            yield return null;
        }
        audioSource.pitch = end;
    }

    public void HandleBallDown()
    {
        if(isIdle)
        {
            isIdle = false;
        }

        score++;

        scoreText.text = score.ToString();

        // The text grows by 0.15% of its base 0.45 per point: at score 100 the scale is 0.45 *
        // 1.15 = 0.5175.
        scoreText.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f) + new Vector3(0.45f, 0.45f, 0.45f) * score * 0.0015f;

        ballEffect.Play();

        // Every 25th point restarts the pitch ramp toward the new, higher target and stops any
        // ramp still running.
        if(score%25 == 0)
        {
            if(audioCR != null)
            {
                StopCoroutine(audioCR);
            }

            audioCR = StartCoroutine(RampAudioPitch());
        }

        if(score == 10)
        {
            fireworkManager.isCenterActive = true;
        }

        if(score == 15)
        {
            // Cancels a score-text shrink still running from the last drop, so that coroutine
            // stops changing the text's scale.
            if(scoreTextCR != null)
            {
                StopCoroutine(scoreTextCR);
                scoreTextCR = null;
            }

            StartCoroutine(VuvuzelaCelebration());
        }

        if(score == 20)
        {
            fireworkManager.isLeftActive = true;
        }

        if(score == 25)
        {
            if(scoreTextCR != null)
            {
                StopCoroutine(scoreTextCR);
                scoreTextCR = null;
            }

            StartCoroutine(VuvuzelaCelebration());
        }

        if(score == 30)
        {
            fireworkManager.isRightActive = true;
        }

        if(score == 35)
        {
            if(scoreTextCR != null)
            {
                StopCoroutine(scoreTextCR);
                scoreTextCR = null;
            }

            StartCoroutine(VuvuzelaCelebration());
        }

        // seriously start scaling

        if(score == 50)
        {
            // From 50 to 125 the ball and its collider are resized together at fixed scores: 1.5
            // at 50, 1 at 75, 3.5 at 100 and 2 at 125. Stopping the old coroutines first keeps an
            // earlier resize from running on alongside the new one.
            if(ballCR != null)
            {
                StopCoroutine(ballCR);
            }

            if(ballColliderCR != null)
            {
                StopCoroutine(ballColliderCR);
            }

            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * 1.5f, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * 1.5f, 0.25f, curve2));
        }

        if(score == 65)
        {
            StartCoroutine(VuvuzelaCelebration());
        }

        if(score == 75)
        {
            if(ballCR != null)
            {
                StopCoroutine(ballCR);
            }

            if(ballColliderCR != null)
            {
                StopCoroutine(ballColliderCR);
            }

            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * 1f, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * 1f, 0.25f, curve2));
        }

        if(score == 90)
        {
            StartCoroutine(VuvuzelaCelebration());
        }

        if(score == 100)
        {
            if(ballCR != null)
            {
                StopCoroutine(ballCR);
            }

            if(ballColliderCR != null)
            {
                StopCoroutine(ballColliderCR);
            }

            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * 3.5f, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * 3.5f, 0.25f, curve2));
        }

        if(score == 110)
        {
            StartCoroutine(VuvuzelaCelebration());
        }

        if(score == 125)
        {
            if(ballCR != null)
            {
                StopCoroutine(ballCR);
            }

            if(ballColliderCR != null)
            {
                StopCoroutine(ballColliderCR);
            }

            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * 2f, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * 2f, 0.25f, curve2));
        }

        // Above 125 a vuvuzela animation plays ten points before each random resize. It fires at
        // scores 140, 165 and 190, because score + 10 then equals 150, 175 and 200.
        if((score + 10) > 125 && (score + 10) % 25 == 0)
        {
            StartCoroutine(VuvuzelaCelebration());
        }

        // Beyond 125, every 25th point picks a random size between 1 and 3.5, and the ball and its
        // collider share it.
        if(score > 125 && score % 25 == 0)
        {
            float size = UnityEngine.Random.Range(1f, 3.5f);
            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * size, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * size, 0.25f, curve2));
        }
    }

    public void HandleBallDrop()
    {
        // Acts only after a hit since the last drop, so repeated drops with no hit between them
        // neither save a score nor restart the animations.
        if(!isIdle)
        {
            isIdle = true;

            scoreTextCR = StartCoroutine(LerpUtils.LerpScale(0, scoreText.transform, new Vector3(0.45f, 0.45f, 0.45f), 1.25f, curve));

            // This check runs before score is zeroed below; doing it afterwards would compare 0.
            if(score > PlayerPrefs.GetInt("hs", 0))
            {  
                PlayerPrefs.SetInt("hs", score);
                PlayerPrefs.SetInt("hsb", PlayerPrefs.GetInt("b", 210));

                if(Social.localUser.authenticated)
                {
                    // The reported value places the high score above the hsb value: a high score
                    // of 42 with 7 stored under hsb reports 42007. The callback ignores the
                    // result.
                    Social.ReportScore(PlayerPrefs.GetInt("hs", 0) * 1000L + PlayerPrefs.GetInt("hsb", PlayerPrefs.GetInt("b", 210)), UIManager.LeaderboardId, success => {});
                }
                
            }

            score = 0;

            fireworkManager.isCenterActive = false;
            fireworkManager.isLeftActive = false;
            fireworkManager.isRightActive = false;

            if(ballCR != null)
            {
                StopCoroutine(ballCR);
            }

            if(ballColliderCR != null)
            {
                StopCoroutine(ballColliderCR);
            }

            // Eases the pitch back to 1 and resets the ball and collider to size 2, the same size
            // used at score 125.
            audioCR = StartCoroutine(DeRampAudioPitch());

            ballCR = StartCoroutine(LerpUtils.LerpScale(0, ball, Vector2.one * 2f, 0.25f, curve2));
            ballColliderCR = StartCoroutine(LerpUtils.LerpScale(0, ballCollider, Vector2.one * 2f, 0.25f, curve2));
        }
    }

    IEnumerator VuvuzelaCelebration()
    {
        // Each call first snaps both vuvuzelas to full scale at x = ±2.65, so overlapping
        // celebrations restart from there. They then slide to ±0.5 over 0.65 s, shrink to zero
        // over 1.5 s, get their full scale back and slide out again.
        vuvuzelas.Play();

        leftVuvu.localScale = Vector2.one;
        leftVuvu.localPosition = new Vector2(-2.65f, 0f);

        rightVuvu.localScale = Vector2.one;
        rightVuvu.localPosition = new Vector2(2.65f, 0f);

        StartCoroutine(LerpUtils.LerpLocalPosition(0, leftVuvu, new Vector2(-0.5f, 0f), 0.65f, curve));
        // Only the right-side coroutine is awaited; the left one has the same duration, so both
        // finish together.
        yield return StartCoroutine(LerpUtils.LerpLocalPosition(0, rightVuvu, new Vector2(0.5f, 0f), 0.65f, curve));
        
        StartCoroutine(LerpUtils.LerpScale(0, leftVuvu, Vector2.zero, 1.5f, vuvuScaleCurve));
        yield return StartCoroutine(LerpUtils.LerpScale(0, rightVuvu, Vector2.zero, 1.5f, vuvuScaleCurve));

        leftVuvu.localScale = Vector2.one;
        rightVuvu.localScale = Vector2.one;

        StartCoroutine(LerpUtils.LerpLocalPosition(0, leftVuvu, new Vector2(-2.65f, 0f), 0.65f, curve));
        StartCoroutine(LerpUtils.LerpLocalPosition(0, rightVuvu, new Vector2(2.65f, 0f), 0.65f, curve));
    }
}
