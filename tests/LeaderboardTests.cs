/*
 * Drives the game scene through a test host to check the leaderboard. Clicking its button signs in
 * through the Play Games platform, freezes the ball, slides the button out and fades in a panel
 * whose rows come from the platform's loaded scores. Each test seeds saved preferences through
 * Play.Start, adds or breaks platform players, then reads rows through Row.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
    [Fact]
    public void TheLeaderboardSignsInReportsTheBestScoreAndListsThePlayers()
    {
        var host = Play.Start(("hs", 42), ("hsb", 5));
        // The rival's stored value 50007 must show as Australia with score 50 and rank 1, ahead of
        // the local 42.
        PlayGamesPlatform.Instance.AddPlayer("rival", "Rival", UIManager.LeaderboardId, 50007);
        host.Run("click leaderboard");
        Assert.True(Social.localUser.authenticated);
        Assert.False(host.Get<Ball>("Ball").Interactable);
        host.Run("wait 1");
        // One second after the click the button has slid from x 810 to 1620; after back and 0.7
        // seconds it returns to 810.
        Assert.Equal(1620, host.Find("leaderboardButton").transform.position.x);
        Assert.Equal(1, host.Get<CanvasGroup>("Leaderboard").alpha);
        Assert.Equal(1, host.Get<CanvasGroup>("LeaderboardBackground").alpha);
        // PlayerRow names the signed-in user ME, while the same entry appears as Player in the
        // ranked list.
        Assert.Equal(new[] { "Armenia", "ME", "2", "42" }, Row(host, "PlayerRow"));
        Assert.Equal(new[] { "Australia", "Rival", "1", "50" }, Row(host, "Row0"));
        Assert.Equal(new[] { "Armenia", "Player", "2", "42" }, Row(host, "Row1"));
        // Rows beyond the loaded scores fall back to the DefaultBall sprite with dashes.
        Assert.Equal(new[] { "DefaultBall", "-", "-", "-" }, Row(host, "Row2"));

        host.Run("back");
        host.Run("wait 0.7");
        Assert.False(host.Find("Leaderboard").activeSelf);
        Assert.False(host.Find("LeaderboardBackground").activeSelf);
        Assert.True(host.Get<Ball>("Ball").Interactable);
        Assert.Equal(810, host.Find("leaderboardButton").transform.position.x);
    }

    [Fact]
    public void APlayerWithoutAProfileOrAFailedLoadStillOpensThePanel()
    {
        var host = Play.Start(("hs", 42), ("hsb", 5));
        // A null name must show as a dash rather than break the row.
        PlayGamesPlatform.Instance.AddPlayer("gone", null, UIManager.LeaderboardId, 50007);
        host.Run("click leaderboard");
        host.Run("wait 1");
        Assert.Equal(new[] { "Australia", "-", "1", "50" }, Row(host, "Row0"));
        Assert.Equal(new[] { "Armenia", "Player", "2", "42" }, Row(host, "Row1"));
        host.Run("back");
        host.Run("wait 1");

        // With loading failing, the panel still fades in fully but Row0 stays blank.
        PlayGamesPlatform.Instance.scoresFailToLoad = true;
        host.Run("click leaderboard");
        host.Run("wait 1");
        Assert.Equal(1, host.Get<CanvasGroup>("Leaderboard").alpha);
        Assert.Equal(new[] { "DefaultBall", "-", "-", "-" }, Row(host, "Row0"));
        host.Run("back");
        host.Run("wait 0.7");
        Assert.True(host.Get<Ball>("Ball").Interactable);
    }

    [Fact]
    public void ARefusedSignInBringsTheMenuBackAndOpensNothing()
    {
        var host = Play.Start();
        // A refused sign-in must restore the ball and button and leave the panel inactive.
        PlayGamesPlatform.Instance.refusesSignIn = true;
        host.Run("click leaderboard");
        host.Run("wait 1");
        Assert.True(host.Get<Ball>("Ball").Interactable);
        Assert.False(host.Find("Leaderboard").activeSelf);
        Assert.Equal(810, host.Find("leaderboardButton").transform.position.x);
    }

    [Fact]
    public void ANewBestOnLandingReachesTheBoardThatThePanelReads()
    {
        var host = Play.Start();
        Social.localUser.Authenticate(success => { });
        host.Tap(3);
        host.Run("land");
        long reported = 0;
        // The assertion expects the callback to have run by the time LoadScores returns; three
        // taps and a landing give 3210.
        PlayGamesPlatform.Instance.LoadScores(UIManager.LeaderboardId, LeaderboardStart.TopScores, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data => reported = data.PlayerScore.value);
        Assert.Equal(3210, reported);
    }

    [Fact]
    public void OnlyPositiveStatusesAreSuccesses()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.SuccessWithStale));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.InternalError));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.NotAuthorized));
    }

    /// <summary>
    /// Reads one row's four widgets, named by the suffixes Ball, Name, Rank and Score, in the order
    /// the expected arrays use.
    /// </summary>
    static string[] Row(Host host, string row)
    {
        return new[] { host.Get<Image>(row + "Ball").sprite.name, host.Get<Text>(row + "Name").text, host.Get<Text>(row + "Rank").text, host.Get<Text>(row + "Score").text };
    }
}
