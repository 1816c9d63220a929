/*
 * Drives the main menu of a Unity scene. Four menu buttons slide on or off screen through
 * staggered, cancellable coroutines, and the menu buttons unlock only after the last slide
 * finishes. Opening the leaderboard signs the user in if needed and reports the stored high score.
 * It then loads up to 100 top scores, resolves player names in one batch and fills the rows before
 * fading in the panel with its close button. Escape closes the open panel and slides the menu
 * back, or quits the app when no panel is shown. Muting flips four audio sources together and
 * tints the mute button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// The same ID is used both to report the score and to load the leaderboard.
    /// </summary>
    public const string LeaderboardId = "LEADERBOARD_ID_PLACEHOLDER";

    [SerializeField] private Transform achievementsButton;
    /// <summary>
    /// Each button keeps the handle of its running slide so that UpdateUI can stop it before
    /// starting a new one, instead of leaving two coroutines moving the same transform.
    /// </summary>
    private Coroutine achievementsMoveRoutine;
    [SerializeField] private Transform audioButton;
    private Coroutine audioMoveRoutine;
    [SerializeField] private Transform storeButton;
    private Coroutine storeMoveRoutine;
    [SerializeField] private Transform leaderboardButton;
    private Coroutine leaderboardMoveRoutine;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Button[] buttons;
    [SerializeField] private Button close;
    [SerializeField] private AnimationCurve ballCurve;
    [SerializeField] private Ball ball;
    /// <summary>
    /// Set by SetCanvasGroupActive; Escape and CloseCurrentCanvasGroup fade out whichever panel was
    /// opened last.
    /// </summary>
    private CanvasGroup currentCanvasGroup;
    [SerializeField] private CanvasGroup closeButtonCanvasGroup;

    [System.Serializable]
    public class CanvasGroupEvent : UnityEvent<CanvasGroup> { }
    [SerializeField] private CanvasGroup leaderboardGroup;
    [SerializeField] private CanvasGroup leaderboardBackground;
    /// <summary>
    /// One entry per visible leaderboard row, filled in the order the scores arrive. Rows without a
    /// score are reset to "-".
    /// </summary>
    [SerializeField] private LeaderboardSlotData[] leaderboardText;
    [System.Serializable]
    public struct LeaderboardTextGroup
    {
        public Image ball;
        public Text username;
        public Text score;
        public Text rank;
    }
    [SerializeField] private LeaderboardTextGroup playerText;
    /// <summary>
    /// These caches are keyed by user ID and overwritten on each load, but never cleared, so
    /// entries from earlier loads stay.
    /// </summary>
    Dictionary<string, IScore> userScores = new Dictionary<string, IScore>();
    Dictionary<string, string> userNames = new Dictionary<string, string>();
    [SerializeField] private BallManager ballManager;
    [SerializeField] private Sprite defaultBall;
    /// <summary>
    /// True while the menu is moved out for a panel, which decides whether Escape closes the panel
    /// or quits.
    /// </summary>
    bool isShown = false;

    [SerializeField] private Button buyButton;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private AudioSource backgroundAudio;
    [SerializeField] private AudioSource balldownAudio;
    [SerializeField] private AudioSource vuvuzelaAudio;
    [SerializeField] private AudioSource fireworkAudio;
    [SerializeField] private Image muteAudioButton;

    /// <summary>
    /// The background source's mute state alone decides the direction, and all four sources are
    /// then set to match it, so any mixed state is resolved by the background one.
    /// </summary>
    public void MuteAudio()
    {
        if (!backgroundAudio.mute)
        {
            backgroundAudio.mute = true;
            balldownAudio.mute = true;
            vuvuzelaAudio.mute = true;
            fireworkAudio.mute = true;

            muteAudioButton.color = Color.red;
        }
        else
        {
            backgroundAudio.mute = false;
            balldownAudio.mute = false;
            vuvuzelaAudio.mute = false;
            fireworkAudio.mute = false;
            muteAudioButton.color = Color.white;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isShown)
            {
                CloseCurrentCanvasGroup();
                MoveUIIn();
            }
            else
            {
                Application.Quit();
            }

        }
    }
    /// <summary>
    /// These are computed once, in Awake, from the screen size at that moment (the engine doesn't
    /// let it be read while the instance is created). On a 1080-wide screen the left button sits
    /// at 270 (off-screen at -540) and the right at 810 (off-screen at 1620).
    /// </summary>
    float leftOnScreenX;
    float leftOffScreenX;
    float rightOnScreenX;
    float rightOffScreenX;
    float topY;
    float botY;
    float delay = 0.1f;
    float duration = 0.25f;

    /// <summary>
    /// Vertical rows follow the same pattern: on a 1920-high screen the top row sits at 1104 and
    /// the bottom row at 816.
    /// </summary>
    void Awake()
    {
        leftOnScreenX = Screen.width / 4f;
        leftOffScreenX = -Screen.width / 2f;
        rightOnScreenX = Screen.width * 3 / 4f;
        rightOffScreenX = Screen.width * 1.5f;
        topY = Screen.height * 0.575f;
        botY = Screen.height * 0.425f;
    }

    /// <summary>
    /// Both branches run the same show sequence. The ball is disabled and the menu moved out before
    /// the sign-in prompt, so a failed sign-in must restore both.
    /// </summary>
    public void HandleLeaderboardClick()
    {
        if (!Social.localUser.authenticated)
        {
            ball.Interactable = false;
            MoveUIOut();
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    leaderboardBackground.gameObject.SetActive(true);
                    leaderboardBackground.alpha = 0;
                    StartCoroutine(LerpUtils.LerpAlpha(leaderboardBackground, 1, 0.65f, curve));
                    StartCoroutine(HandleLeaderboardCoroutine());
                }
                else
                {
                    MoveUIIn();
                    ball.Interactable = true;
                }
            });
        }
        else
        {
            ball.Interactable = false;
            MoveUIOut();

            leaderboardBackground.gameObject.SetActive(true);
            leaderboardBackground.alpha = 0;
            StartCoroutine(LerpUtils.LerpAlpha(leaderboardBackground, 1, 0.65f, curve));
            StartCoroutine(HandleLeaderboardCoroutine());
        }
    }

    IEnumerator HandleLeaderboardCoroutine()
    {

        // The score packs the two values as "hs" * 1000 plus the ball index from "hsb" (falling
        // back to "b", then 210). For example, hs 42 with ball 7 reports 42007.
        Social.ReportScore(PlayerPrefs.GetInt("hs", 0) * 1000L + PlayerPrefs.GetInt("hsb", PlayerPrefs.GetInt("b", 210)), LeaderboardId, delegate (bool success) { });
        // The report's callback is ignored, and the load starts after the end of the frame whether
        // or not the report has finished.
        yield return new WaitForEndOfFrame();
        // Requests up to 100 public all-time top scores. The row-clearing loop below uses the same
        // 100 as its bound.
        PlayGamesPlatform.Instance.LoadScores(
            LeaderboardId,
            LeaderboardStart.TopScores,
            100,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            (LeaderboardScoreData data) =>
            {
                // Collects every score's user ID so all names can be fetched in one LoadUsers
                // call.
                List<string> userIds = new List<string>();
                foreach (var score in data.Scores)
                {
                    userIds.Add(score.userID);
                    userScores[score.userID] = score;
                }
                // A failed load has no player score; the player's row then stays as it was.
                if (data.PlayerScore != null)
                {
                    // The lower three digits hold the ball index; for example, 42007 % 1000 gives
                    // sprite 7.
                    playerText.ball.sprite = ballManager.GetSprite((int)(data.PlayerScore.value % 1000));
                    playerText.username.text = "ME";
                    // A rank of 0 is shown as a blank cell rather than "0".
                    if (data.PlayerScore.rank != 0)
                    {
                        playerText.rank.text = data.PlayerScore.rank.ToString();
                    }
                    else
                    {
                        playerText.rank.text = string.Empty;
                    }
                
                    // Stripping the lower three digits before dividing leaves the score itself:
                    // (42007 - 7) / 1000 = 42.
                    playerText.score.text = ((data.PlayerScore.value - data.PlayerScore.value % 1000) / 1000).ToString();
                }

                // Names arrive asynchronously, and the panel is shown only inside this callback.
                // The background has been fading in since the click.
                Social.LoadUsers(userIds.ToArray(), (users) =>
                {
                    for (int i = 0; i < users.Length; i++)
                    {
                        userNames[users[i].id] = users[i].userName;
                    }
                    int index = 0;
                    foreach (var score in data.Scores)
                    {
                        // Scores beyond the available rows are skipped, but index still counts
                        // them. That keeps the clearing loop from touching any row filled here.
                        if (index < leaderboardText.Length)
                        {
                            leaderboardText[index].ball.sprite = ballManager.GetSprite((int)(score.value % 1000));
                            // A player whose profile the lookup didn't return shows "-" for a name.
                            leaderboardText[index].username.text = userNames.TryGetValue(score.userID, out string userName) ? userName : "-";
                            leaderboardText[index].rank.text = score.rank.ToString();
                            leaderboardText[index].score.text = ((score.value - score.value % 1000) / 1000).ToString();
                        }
                            

                        index++;
                    }
                    // Resets rows left over from a longer earlier result. For example, 30 scores
                    // with 50 rows resets rows 30 to 49 to "-".
                    for (int i = index; i < 100 && i < leaderboardText.Length; i++)
                    {
                        leaderboardText[i].ball.sprite = defaultBall;
                        leaderboardText[i].username.text = "-";
                        leaderboardText[i].rank.text = "-";
                        leaderboardText[i].score.text = "-";
                    }
                        
                    SetCanvasGroupActive(leaderboardGroup);

                });
            });
    }

    /// <summary>
    /// Records the panel as current and disables the ball. It then fades the panel and the close
    /// button in from 0 to 1 over 0.65 seconds.
    /// </summary>
    public void SetCanvasGroupActive(CanvasGroup canvasGroup)
    {
        ball.Interactable = false;
        currentCanvasGroup = canvasGroup;
        canvasGroup.gameObject.SetActive(true);
        canvasGroup.alpha = 0;
        StartCoroutine(LerpUtils.LerpAlpha(canvasGroup, 1, 0.65f, curve));

        closeButtonCanvasGroup.gameObject.SetActive(true);
        closeButtonCanvasGroup.alpha = 0;
        StartCoroutine(LerpUtils.LerpAlpha(closeButtonCanvasGroup, 1, 0.65f, curve));
    }

    public void SetCanvasGroupDeactive(CanvasGroup canvasGroup)
    {
        StartCoroutine(SetCanvasGroupDeactiveCoroutine(canvasGroup));
    }

    public void CloseCurrentCanvasGroup()
    {
        if (currentCanvasGroup != null)
        {
            SetCanvasGroupDeactive(currentCanvasGroup);
        }
    }

    /// <summary>
    /// The background, close button and panel fade out together, but only the panel's fade is
    /// awaited before all three are deactivated and the ball is re-enabled.
    /// </summary>
    IEnumerator SetCanvasGroupDeactiveCoroutine(CanvasGroup canvasGroup)
    {
        if (leaderboardBackground.gameObject.activeSelf)
        {
            StartCoroutine(LerpUtils.LerpAlpha(leaderboardBackground, 0, 0.65f, curve));
        }
        StartCoroutine(LerpUtils.LerpAlpha(closeButtonCanvasGroup, 0, 0.65f, curve));
        yield return StartCoroutine(LerpUtils.LerpAlpha(canvasGroup, 0, 0.65f, curve));
        closeButtonCanvasGroup.gameObject.SetActive(false);
        leaderboardBackground.gameObject.SetActive(false);
        canvasGroup.gameObject.SetActive(false);
        ball.Interactable = true;
    }

    /// <summary>
    /// The buy, accept and cancel buttons are disabled at once; FinalButtonCoroutine re-enables
    /// them only after the slide completes.
    /// </summary>
    public void MoveUIOut()
    {
        buyButton.enabled = false;
        acceptButton.enabled = false;
        cancelButton.enabled = false;
        isShown = true;
        UpdateUI(leftOffScreenX, rightOffScreenX, false);
    }

    /// <summary>
    /// The buy, accept and cancel buttons are disabled here too; FinalButtonCoroutine then leaves
    /// them disabled because the menu is coming back.
    /// </summary>
    public void MoveUIIn()
    {
        buyButton.enabled = false;
        acceptButton.enabled = false;
        cancelButton.enabled = false;
        isShown = false;
        UpdateUI(leftOnScreenX, rightOnScreenX, true);
    }

    /// <summary>
    /// Locks every menu button during the move. It then slides the achievements button to the
    /// top-left, audio to the top-right, store to the bottom-left and leaderboard to the
    /// bottom-right, with delays of 0, 0.1, 0.2 and 0.3 seconds.
    /// </summary>
    void UpdateUI(float leftX, float rightX, bool buttonEnabled)
    {
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttons[i].enabled = false;
        }

        if (achievementsMoveRoutine != null)
        {
            StopCoroutine(achievementsMoveRoutine);
        }
        achievementsMoveRoutine = StartCoroutine(LerpUtils.LerpPosition(delay * 0, achievementsButton, new Vector2(leftX, topY), duration, curve));
        if (audioMoveRoutine != null)
        {
            StopCoroutine(audioMoveRoutine);
        }
        audioMoveRoutine = StartCoroutine(LerpUtils.LerpPosition(delay * 1, audioButton, new Vector2(rightX, topY), duration, curve));
        if (storeMoveRoutine != null)
        {
            StopCoroutine(storeMoveRoutine);
        }
        storeMoveRoutine = StartCoroutine(LerpUtils.LerpPosition(delay * 2, storeButton, new Vector2(leftX, botY), duration, curve));
        if (leaderboardMoveRoutine != null)
        {
            StopCoroutine(leaderboardMoveRoutine);
        }
        // The leaderboard slide has the largest delay, so it is wrapped in a coroutine that
        // unlocks the buttons only after that slide.
        leaderboardMoveRoutine = StartCoroutine(FinalButtonCoroutine(rightX, buttonEnabled));
    }

    IEnumerator FinalButtonCoroutine(float rightX, bool buttonEnabled)
    {
        // Yielding the enumerator runs the slide inside this coroutine, so the lines below wait
        // until it ends.
        yield return LerpUtils.LerpPosition(delay * 3, leaderboardButton, new Vector2(rightX, botY), duration, curve);
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttons[i].enabled = buttonEnabled;
        }
        // The close button is always in the opposite state to the menu buttons: usable only while
        // the menu is out.
        if (!buttonEnabled)
        {
            close.enabled = true;
        }
        else
        {
            close.enabled = false;
        }

        // The buy, accept and cancel buttons are likewise usable only while the menu is moved out.
        buyButton.enabled = !buttonEnabled;
        acceptButton.enabled = !buttonEnabled;
        cancelButton.enabled = !buttonEnabled;
    }
}
