/*
 * Starts Play Games and the ball loading on Awake, and uses isIdle so the UI moves out only once
 * per ball down and back in once per drop.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class ApplicationManager : MonoBehaviour
{
    [SerializeField]
    private UIManager uiManager;

    [SerializeField]
    private BallManager ballManager;

    private bool isIdle = true;

    private void Awake()
    {
        GooglePlayGames.PlayGamesPlatform.Activate();
        // LoadBall reads the parsed country list, so this must run first.
        ballManager.LoadCountryData();
        ballManager.LoadBall();
    }

    public void HandleBallDown()
    {
        if (isIdle)
        {
            isIdle = false;
            uiManager.MoveUIOut();

        }
    }

    public void HandleBallDrop()
    {
        if (isIdle == false)
        {
            isIdle = true;
            uiManager.MoveUIIn();
        }
    }
}
