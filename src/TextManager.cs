/*
 * Manages the groups of title text that the ball knocks apart. HandleTextHit damages the title
 * that was hit, throws it off with force once its health reaches zero, and spawns a fresh group
 * when the current one is used up. HandleBallDrop also replaces the group when it has fewer than
 * four children or any title on layer 9. Knocked-off titles collect in a list that each drop
 * pushes sideways and clears of destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    [SerializeField] GameObject currentTitleGroup;
    [SerializeField] GameObject prefab;

    /// <summary>
    /// Grows with every spawned renderer and is never reset, so each new group draws above all
    /// earlier ones.
    /// </summary>
    int sortOrder;

    [SerializeField] List<Rigidbody2D> titles = new List<Rigidbody2D>();

    [SerializeField] AnimationCurve curve;

    [SerializeField] float onFloorScalar;

    public void HandleTextHit(Collision2D coll)
    {
        bool destroyTextBox = false;

        Title collidingTitle = coll.gameObject.GetComponent<Title>();

        // Checked before TakeDamage: the group counts as used up only when title1 and title2 are
        // each either null or on layer 9.
        if(collidingTitle.title1 == null || (collidingTitle.title1 != null && collidingTitle.title1.layer == 9))
        {
            if(collidingTitle.title2 == null || (collidingTitle.title2 != null && collidingTitle.title2.layer == 9))
            {
                destroyTextBox = true;
            }
        }
        
        collidingTitle.TakeDamage();

        // This tests for exactly 0, so a title is listed and thrown only on the hit that brings
        // its health to 0.
        if(collidingTitle.health == 0)
        {
            titles.Add(collidingTitle.GetComponent<Rigidbody2D>());

            Vector2 forceDir = 
                (Vector2)coll.gameObject.transform.position - coll.contacts[0].point;
            coll.gameObject.GetComponent<Rigidbody2D>()
                .AddForceAtPosition(forceDir.normalized * 1500f, coll.contacts[0].point);

            // Spin depends on where the contact lies across the title: a point 0.2 left of centre
            // gives -30, and one 1 unit left gives -150, which is clamped to -100.
            coll.gameObject.GetComponent<Rigidbody2D>().angularVelocity =
                Mathf.Clamp(-(coll.gameObject.transform.position.x - coll.contacts[0].point.x) * 150f, -100, 100);
        }
               
        if(destroyTextBox && collidingTitle.health <= 0)
        {
            // A new group spawns at y = 5 and is lerped down to y = 0.65 over 0.65 s.
            GameObject titleGroup = Instantiate(prefab);
            currentTitleGroup = titleGroup;

            titleGroup.transform.position = new Vector3(0f, 5f, 0f);

            MeshRenderer[] renderers = titleGroup.GetComponentsInChildren<MeshRenderer>();
            for(int i = 0; i < renderers.Length; i++)
            {
                sortOrder++;

                renderers[i].sortingOrder = sortOrder;
            }

            StartCoroutine(LerpUtils.LerpPosition(0, titleGroup.transform, new Vector3(0f, 0.65f, 0f), 0.65f, curve));
        }
    }

    public void HandleBallDrop()
    {
        bool destroyTextBox = false;
        
        if(currentTitleGroup.transform.childCount < 4)
        {
            destroyTextBox = true;
        }

        Title[] currentTitles = currentTitleGroup.GetComponentsInChildren<Title>();

        for(int i = 0; i < currentTitles.Length; i++)
        {
            if(currentTitles[i].gameObject.layer == 9)
            {
                destroyTextBox = true;
            }
        }

        if(destroyTextBox)
        {
            for(int i = 0; i < currentTitleGroup.GetComponentsInChildren<Title>().Length; i++)
            {
                Title currentTitle = currentTitleGroup.GetComponentsInChildren<Title>()[i];
                currentTitle.KillTitle();
                titles.Add(currentTitle.GetComponent<Rigidbody2D>());
            }

            GameObject titleGroup = Instantiate(prefab);
            currentTitleGroup = titleGroup;

            titleGroup.transform.position = new Vector3(0f, 5f, 0f);

            MeshRenderer[] renderers = titleGroup.GetComponentsInChildren<MeshRenderer>();
            for(int i = 0; i < renderers.Length; i++)
            {
                sortOrder++;

                renderers[i].sortingOrder = sortOrder;
            }

            StartCoroutine(LerpUtils.LerpPosition(0, titleGroup.transform, new Vector3(0f, 0.65f, 0f), 0.65f, curve));
        }

        for(int i = 0; i < titles.Count; i++)
        {
            if(titles[i] != null)
            {
                // Titles at x >= 0 are pushed away from (-10, -6), which is rightward and up;
                // titles left of 0 are pushed away from (10, -6).
                if(titles[i].position.x >= 0f)
                {
                    titles[i].AddForce((titles[i].position - new Vector2(-10, -6f))
                    .normalized * onFloorScalar);
                }

                else
                {
                    titles[i].AddForce((titles[i].position - new Vector2(10, -6f))
                    .normalized * onFloorScalar);
                }

                titles[i].angularVelocity = 
                Mathf.Clamp(-(titles[i].position.x - transform.position.x) * 150f, -100, 100);
            }

            else
            {
                // Destroyed objects compare equal to null in Unity. Removing the entry in place
                // and stepping i back keeps the next entry from being skipped.
                titles.RemoveAt(i);
                i--;
            }
            
        }
    }
}
