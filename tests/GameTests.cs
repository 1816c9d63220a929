/*
 * xUnit tests drive the whole game through a host. Play.Start builds a fresh game, optionally with
 * preference values such as ("hs", 3). Run commands (tap, wait, land, hit, click, back) and Tap
 * then advance the game, and the asserts read objects found by name. The scene, PlayerPrefs and
 * Application.quitting are static and outlive a test, so each test starts its own game and the
 * quit test removes its handler.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    [Fact]
    public void StartCentresCountryZeroOrTheSavedBall()
    {
        var host = Play.Start();
        // The middle of the five picker balls is the centred country, with two neighbours on each
        // side wrapping round the list, so country 0, Afghanistan, comes after Zambia and
        // Zimbabwe.
        Assert.Equal(new[] { "Zambia", "Zimbabwe", "Afghanistan", "Albania", "Algeria" }, Enumerable.Range(0, 5).Select(i => host.Get<Image>("PickerBall" + i).sprite.name));
        Assert.Equal("AFG", host.Get<TMP_Text>("CountryCode").text);
        Assert.Equal("Afghanistan", host.Get<SpriteRenderer>("Ball").sprite.name);
        Assert.Equal("0x", host.Get<TMP_Text>("Keys").text);
        Assert.Equal("Unlock", host.Get<Image>("Buy").sprite.name);
        Assert.False(host.Find("Price").activeSelf);
        // 2.8125 is the half width seen by an orthographicSize 5 camera on the 1080 by 1920
        // screen: 5 * 1080 / 1920.
        Assert.Equal(-2.8125f, host.Find("LeftWall").transform.position.x, 4);
        Assert.Equal(2.8125f, host.Find("RightWall").transform.position.x, 4);

        // A saved b of 5 centres Armenia instead.
        host = Play.Start(("b", 5));
        Assert.Equal("ARM", host.Get<TMP_Text>("CountryCode").text);
        Assert.Equal("Armenia", host.Get<SpriteRenderer>("Ball").sprite.name);
    }

    [Fact]
    public void TappingTheBallKicksItAwayScoresAndSlidesTheMenuOut()
    {
        var host = Play.Start();
        var body = host.Get<Rigidbody2D>("Ball");
        // A tap at x 500 hits the ball: it scores 1 and sends the ball up and to the right with
        // negative (clockwise) spin, and after 0.6 s the menu has slid to x -540.
        host.Run("tap 500 300");
        Assert.Equal("1", host.Get<TMP_Text>("Score").text);
        Assert.Equal(1, host.Get<AudioSource>("BallSound").playCount);
        Assert.True(body.velocity.x > 0 && body.velocity.y > 0);
        Assert.True(body.angularVelocity < 0);
        host.Run("wait 0.6");
        Assert.Equal(-540, host.Find("achievementsButton").transform.position.x);

        // A tap at x 900 misses the ball, so the kick sound stays at one play.
        host.Run("tap 900 300");
        Assert.Equal(1, host.Get<AudioSource>("BallSound").playCount);

        host.Run("land");
        host.Run("wait 0.6");
        // With the store open, the ball ignores taps.
        host.Run("click store");
        host.Run("tap 540 300");
        Assert.Equal(1, host.Get<AudioSource>("BallSound").playCount);
    }

    [Fact]
    public void ScoreMilestonesLaunchFireworksPlayVuvuzelasAndResizeTheBall()
    {
        var host = Play.Start();
        var fireworks = host.Get<FireworkManager>("Managers");
        // The running totals are 9, 10, 15, 19, 20, 25, 30, 35, 50 and 150. At 10 the centre
        // firework starts, at 15, 25 and 35 a vuvuzela plays, and at 20 and 30 the side fireworks
        // start.
        host.Tap(9);
        Assert.False(fireworks.isCenterActive);
        host.Tap(1);
        Assert.True(fireworks.isCenterActive);
        host.Run("wait 1.5");
        var firework = Engine.Scene.Single(go => go.name == "Firework(Clone)");
        Assert.True(firework.transform.position.y > -5);
        host.Run("wait 0.6");
        // Object's == counts a destroyed object as null, which Assert.Null would not, so this
        // shows the firework has been destroyed.
        Assert.True(firework == null);
        Assert.Equal(15, host.Get<ParticleSystem>("Explosion").emitted);
        Assert.Equal(1, host.Get<AudioSource>("FireworkSound").playCount);

        var vuvuzelas = host.Get<AudioSource>("VuvuzelaSound");
        host.Tap(5);
        Assert.Equal(1, vuvuzelas.playCount);
        host.Tap(4);
        Assert.False(fireworks.isLeftActive);
        host.Tap(1);
        Assert.True(fireworks.isLeftActive);
        host.Tap(5);
        Assert.Equal(2, vuvuzelas.playCount);
        host.Run("wait 3.1");
        Assert.Equal(1.0625f, host.Get<AudioSource>("Music").pitch, 4);
        host.Tap(5);
        Assert.True(fireworks.isRightActive);
        host.Tap(5);
        Assert.Equal(3, vuvuzelas.playCount);
        // At 50 the ball has grown to scale 1.5 within 0.3 s; at 150 its collider still matches
        // the ball's scale.
        host.Tap(15);
        host.Run("wait 0.3");
        Assert.Equal(1.5f, host.Find("Ball").transform.localScale.x);
        host.Tap(100);
        host.Run("wait 0.3");
        Assert.Equal(host.Find("Ball").transform.localScale, host.Find("BallCollider").transform.localScale);
    }

    [Fact]
    public void LandingSavesOnlyABetterScoreStopsTheShowAndBringsTheMenuBack()
    {
        var host = Play.Start(("hs", 3));
        var fireworks = host.Get<FireworkManager>("Managers");
        // A score of 12 beats the saved 3, so landing stores it.
        host.Tap(12);
        host.Run("wait 0.6");
        host.Run("land");
        Assert.Equal(12, PlayerPrefs.GetInt("hs"));
        Assert.Equal(210, PlayerPrefs.GetInt("hsb"));
        Assert.False(fireworks.isCenterActive);
        host.Run("wait 0.6");
        Assert.Equal(270, host.Find("achievementsButton").transform.position.x);
        Assert.Equal(2, host.Find("Ball").transform.localScale.x);

        // A run of 2 with another saved ball leaves both saved values at 12 and 210.
        PlayerPrefs.SetInt("b", 0);
        host.Tap(2);
        host.Run("land");
        Assert.Equal(12, PlayerPrefs.GetInt("hs"));
        Assert.Equal(210, PlayerPrefs.GetInt("hsb"));
    }

    [Fact]
    public void HitsKnockDownTheTitleAndANewOneDropsIn()
    {
        var host = Play.Start();
        var first = Engine.Scene.Single(go => go.name == "TitleGroup(Clone)");
        var banner = first.GetComponentsInChildren<Title>()[0];
        var label = banner.GetComponent<TextMeshPro>();
        // Each hit costs the banner one health and flashes its label red, and the label is white
        // again by 0.45 s.
        host.Run("hit 1");
        Assert.Equal(2, banner.health);
        host.Run("wait 0.2");
        Assert.Equal(Color.red, label.color);
        host.Run("wait 0.25");
        Assert.Equal(Color.white, label.color);
        // The third hit drops the banner: it goes to layer 9, loses its spring joint, gets gravity
        // 3, a new collider size and a velocity, while its group stays the only one.
        host.Run("hit 1");
        host.Run("hit 1");
        Assert.Equal(9, banner.gameObject.layer);
        Assert.True(banner.GetComponent<SpringJoint2D>() == null);
        Assert.Equal(3, banner.GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(new Vector2(10.24f, 1.5f), banner.GetComponent<BoxCollider2D>().size);
        Assert.NotEqual(Vector2.zero, banner.GetComponent<Rigidbody2D>().velocity);
        Assert.Single(Engine.Scene, go => go.name == "TitleGroup(Clone)");

        // Once the second banner is down too, a new group spawns at y 5 and settles at 0.65 within
        // 0.7 s.
        for (int i = 0; i < 3; i++)
        {
            host.Run("hit 2");
        }
        var second = Engine.Scene.Last(go => go.name == "TitleGroup(Clone)");
        Assert.NotSame(first, second);
        Assert.Equal(5, second.transform.position.y);
        Assert.Equal(new[] { 1, 2 }, second.GetComponentsInChildren<MeshRenderer>().Select(r => r.sortingOrder));
        host.Run("wait 0.7");
        Assert.Equal(0.65f, second.transform.position.y);

        var fallen = first.GetComponentsInChildren<Title>();
        // A banner moved to y -16 is destroyed within 0.1 s, and its group is destroyed only once
        // both banners are gone.
        fallen[0].transform.localPosition = new Vector3(0, -16, 0);
        host.Run("wait 0.1");
        Assert.True(fallen[0] == null);
        Assert.True(first != null);
        fallen[1].transform.localPosition = new Vector3(0, -16, 0);
        host.Run("wait 0.1");
        Assert.True(first == null);
    }

    [Fact]
    public void TheStorePanelOpensBehindTheSlidingMenuAndClosesBack()
    {
        var host = Play.Start();
        // Opening the store slides the achievements button left first while the leaderboard button
        // still waits at 810, then moves the leaderboard button on to 1620.
        host.Run("click store");
        host.Run("wait 0.1");
        Assert.True(host.Find("achievementsButton").transform.position.x < 270);
        Assert.Equal(810, host.Find("leaderboardButton").transform.position.x);
        // The audio button ignores clicks while the store is shown.
        host.Run("click audio");
        Assert.False(host.Get<AudioSource>("Music").mute);
        host.Run("wait 0.6");
        Assert.Equal(1620, host.Find("leaderboardButton").transform.position.x);
        Assert.Equal(1, host.Get<CanvasGroup>("Store").alpha);
        Assert.False(host.Get<Ball>("Ball").Interactable);

        // Closing the store reverses the slide, hides the store and lets the ball take taps again.
        host.Run("click close");
        host.Run("wait 0.7");
        Assert.False(host.Find("Store").activeSelf);
        Assert.True(host.Get<Ball>("Ball").Interactable);
        Assert.Equal(810, host.Find("leaderboardButton").transform.position.x);

        // The stub's Application.Quit only raises quitting, so the test listens there, and it
        // removes its handler because the static event outlives the test.
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        host.Run("back");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TheAudioButtonMutesAndUnmutesTheFourSounds()
    {
        var host = Play.Start();
        var sounds = new[] { "Music", "BallSound", "VuvuzelaSound", "FireworkSound" }.Select(host.Get<AudioSource>).ToArray();
        host.Run("click audio");
        Assert.All(sounds, sound => Assert.True(sound.mute));
        Assert.Equal(Color.red, host.Get<Image>("audioButton").color);
        host.Run("click audio");
        Assert.All(sounds, sound => Assert.False(sound.mute));
        Assert.Equal(Color.white, host.Get<Image>("audioButton").color);
    }

    [Fact]
    public void TheFireworksLoopPlaysOnceASecondAfterASilentFirstSecond()
    {
        var host = Play.Start();
        var sound = host.Get<AudioSource>("FireworksLoopSound");
        // The loop is silent through 1.9 s, has played once by 2.1 s and a second time by 3.1 s;
        // stopping the particle system stops further plays.
        host.Run("wait 1.9");
        Assert.Equal(0, sound.playCount);
        host.Run("wait 0.2");
        Assert.Equal(1, sound.playCount);
        host.Run("wait 1");
        Assert.Equal(2, sound.playCount);
        host.Get<ParticleSystem>("FireworksLoop").Stop();
        host.Run("wait 2");
        Assert.Equal(2, sound.playCount);
    }

    [Fact]
    public void OnlyTheFirstTouchOfTheFloorAfterATapEndsTheRun()
    {
        var host = Play.Start();
        var first = Engine.Scene.Single(go => go.name == "TitleGroup(Clone)");
        // Three hits knock a banner down. The first landing sets the old group's second banner to
        // layer 9, a landing with no tap before it leaves the new group's second banner at 0, and
        // after a tap the next landing sets it to 9.
        for (int i = 0; i < 3; i++)
        {
            host.Run("hit 1");
        }
        host.Run("land");
        Assert.Equal(9, first.GetComponentsInChildren<Title>()[1].gameObject.layer);
        var group = Engine.Scene.Last(go => go.name == "TitleGroup(Clone)");
        for (int i = 0; i < 3; i++)
        {
            host.Run("hit 1");
        }
        host.Run("land");
        Assert.Equal(0, group.GetComponentsInChildren<Title>()[1].gameObject.layer);
        host.Tap(1);
        host.Run("land");
        Assert.Equal(9, group.GetComponentsInChildren<Title>()[1].gameObject.layer);
    }
}
