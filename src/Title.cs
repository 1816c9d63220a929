/*
 * Lets a title piece take hits, fading its text to red and back to white on each hit. At zero
 * health, or on KillTitle, it is freed from its spring and falls under gravity. Update then
 * removes it once it has fallen far enough.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class Title : MonoBehaviour
{
    public float health;
    [SerializeField] private TextMeshPro text;
    [SerializeField] private float blinkDuration;
    public GameObject title1;
    public GameObject title2;
    void Update()
    {
        if (transform.localPosition.y < -15f)
        {
            // The parent goes too only when neither title1 nor title2 still exists; Unity reports
            // destroyed objects as null.
            if (title1 == null && title2 == null)
            {
                Destroy(transform.parent.gameObject);
            }
            Destroy(gameObject);
        }
    }
    public void KillTitle()
    {
        Destroy(GetComponent<SpringJoint2D>());
        // Recentres the collider as a 10.24 by 1.5 box and lifts all constraints, so the loose
        // piece can tumble.
        GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0f);
        GetComponent<BoxCollider2D>().size = new Vector2(10.24f, 1.5f);
        GetComponent<Rigidbody2D>().gravityScale = 3f;
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        gameObject.layer = 9;
    }
    public void TakeDamage()
    {
        health -= 1;
        // The blink starts even on the fatal hit.
        StartCoroutine(DamagedBlink());
        if (health <= 0)
        {
            Destroy(GetComponent<SpringJoint2D>());
            GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0f);
            GetComponent<BoxCollider2D>().size = new Vector2(10.24f, 1.5f);
            GetComponent<Rigidbody2D>().gravityScale = 3f;
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            gameObject.layer = 9;
        }
    }
    IEnumerator DamagedBlink()
    {
        yield return StartCoroutine(BlinkColor(Color.red));
        yield return StartCoroutine(BlinkColor(Color.white));
    }
    IEnumerator BlinkColor(Color color)
    {
        float progress = 0f;
        Color startColor = text.color;
        while (progress < 1)
        {
            text.color = Color.Lerp(startColor, color, progress);
            // With blinkDuration 0.5 at 60 fps, each fade takes about 30 frames.
            progress += Time.deltaTime / blinkDuration;
            yield return new WaitForEndOfFrame();
        }
        // The loop can stop short of progress 1, so the exact target colour is set here.
        text.color = color;
    }
}
