/*
 * Checks the platform services through their public calls: games-service sign-in, leaderboards and
 * achievements, banner and interstitial ads with the no-ads purchase, push messages, and several
 * small helpers. Recorder is installed as Social.Active to count achievement reports. Each test
 * boots first, so the ad and token lines printed at startup are already in the log.
 */
using System;
using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Signs in at once and records every achievement id passed to ReportProgress. Its other calls
    /// do nothing.
    /// </summary>
    class Recorder : ISocialPlatform, ILocalUser
    {
        public List<string> reports = new List<string>();
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return true; } }
        public void Authenticate(Action<bool> callback) { callback(true); }
        public void ReportProgress(string id, double progress, Action<bool> callback) { reports.Add(id); }
        public void ReportScore(long score, string board, Action<bool> callback) { }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }

    [Fact]
    public void PlayGamesSignInUnlocksTheButtonsAndKeepsScoresAndAchievements()
    {
        Play.Boot();
        AndroidGameManager games = AndroidGameManager.Instance;
        Assert.True(games.Authenticated);
        Assert.True(Play.Interactable("Canvas/Menu/Leaderboard") && Play.Interactable("Canvas/Menu/Achievements"));

        // Scores go to two leaderboards. After a short wait, GetScore answers with the second
        // board's 42.
        games.PostToLeaderboard(10);
        games.PostToLeaderboard2(42);
        string score = null;
        games.GetScore(s => score = s);
        Play.Do("wait 0.02");
        Assert.Equal("42", score);
        Assert.Contains("Leaderboards: " + GameIds.LeaderBoard + " 10, " + GameIds.LeaderBoard2 + " 42", Play.Do("press Canvas/Menu/Leaderboard"));

        // While signed out, increments, flushes and scores are not sent. GetScore gives an empty
        // string, and the achievements button prints nothing.
        games.SignOut();
        Assert.False(games.Authenticated);
        games.IncrementAchievement("steps", 2);
        games.IncrementAchievement("steps", 3);
        games.FlushAchievements();
        games.PostToLeaderboard(99);
        games.GetScore(s => score = s);
        Assert.Equal("", score);
        Assert.Equal("", Play.Do("press Canvas/Menu/Achievements"));

        // After signing back in, the queued increments of 2 and 3 are sent as a single +5. The
        // score posted while signed out is not sent.
        games.Authenticate();
        games.FlushAchievements();
        games.FlushAchievements();
        string shown = Play.Do("press Canvas/Menu/Achievements", "press Canvas/Menu/Leaderboard");
        Assert.Contains("steps +5", shown);
        Assert.DoesNotContain("99", shown);
    }

    [Fact]
    public void AnAchievementIsReportedOnce()
    {
        Play.Boot();
        Recorder recorder = new Recorder();
        Social.Active = recorder;
        AndroidGameManager.Instance.UnlockAchievement("first");
        AndroidGameManager.Instance.UnlockAchievement("first");
        // A second unlock of the same id reports nothing.
        Assert.Equal(new[] { "first" }, recorder.reports);
    }

    [Fact]
    public void BannerFollowsShowBannerAndNoAdsSkipsTheInterstitial()
    {
        Play.Boot();
        // Startup loads the banner and then hides it.
        Assert.Contains("Ads: banner YOUR_ADMOB_BANNER_UNIT_ID loaded\nAds: banner hidden", Play.Log.Replace("\r", ""));
        // A true argument hides the banner, so false shows it.
        GameManager.instance.ShowBanner(false);
        Assert.EndsWith("Ads: banner shown", Play.Log.Trim());
        GameManager.instance.ShowBanner(true);
        Assert.EndsWith("Ads: banner hidden", Play.Log.Trim());

        // A fulfilled purchase sets noAds. After that, neither the multiplayer screen nor a won
        // fight shows an ad.
        Play.Get<MainMenu>("Canvas").Fulfill(new Product());
        Assert.DoesNotContain("banner shown", Play.Do("press Canvas/Menu/Multiplayer", "press LoadingCanvas/Back"));
        var (player, enemy) = Play.ArenaFight();
        Play.PushOff(enemy);
        Assert.Equal("You Win", Play.Text("Canvas/Result/Message"));
        Assert.DoesNotContain("interstitial shown", Play.Log);
    }

    [Fact]
    public void APurchaseTurnsAdsOffAndTheStoreIsUnpaid()
    {
        Play.Boot();
        MainMenu menu = Play.Get<MainMenu>("Canvas");
        // test checks the store for a receipt. With no receipt, and then with a null product,
        // noAds stays off.
        menu.test();
        Assert.False(GameManager.instance.noAds);
        menu.Fulfill(null);
        Assert.False(GameManager.instance.noAds);
        menu.Fulfill(new Product());
        Assert.True(GameManager.instance.noAds);

        // A receipt on noAdsPurchase makes test turn noAds back on.
        IAPButton.IAPButtonStoreManager.Instance.StoreController.products.WithID("noAdsPurchase").receipt = "test receipt";
        GameManager.instance.noAds = false;
        menu.test();
        Assert.True(GameManager.instance.noAds);
    }

    [Fact]
    public void PushHandlersReceiveTheTokenAndMessages()
    {
        Play.Boot();
        // Startup logs a 32-character hex token. Delivering a message with data and a notification
        // must not log an error.
        Assert.Matches("Received Registration Token: [0-9a-f]{32}", Play.Log);
        var message = new FirebaseMessage { From = "sender", Data = new Dictionary<string, string> { ["k"] = "v" }, Notification = new FirebaseNotification() };
        FirebaseMessaging.Deliver(message);
        Assert.DoesNotContain("Error", Play.Log);
    }

    [Fact]
    public void SmallPublicCalls()
    {
        Play.Boot();
        AndroidGameManager.Instance.CaptureScreenshot();
        Assert.Contains("Captured screen:", Play.Log);

        CustomStandaloneInputModule module = new GameObject("EventSystem").AddComponent<CustomStandaloneInputModule>();
        // The pointer set for id -2 is the position the input module reports.
        EngineHost.Pointer(-2, new Vector2(10, 20));
        Assert.Equal((10f, 20f), (module.GetPointerData().position.x, module.GetPointerData().position.y));

        Vector2 v = new IntVector2(3, -4).toVector2();
        Assert.Equal((3f, -4f), (v.x, v.y));

        // The call (1, 2) stores 1 under Map3.
        GameManager.instance.SaveMapValue(1, 2);
        Assert.Equal(1, PlayerPrefs.GetInt("Map3"));

        Transform holder = new GameObject("Holder").transform;
        Blade b = new Blade { body = 1, spinner = 2, collider = 3 };
        // CreateBladeDummy builds into the holder and returns it. The body sits at local height
        // 0.72, the spinner two levels below the body, the collider two levels below the spinner,
        // and the element two levels below that, each named after its part index.
        Assert.Same(holder, GameManager.instance.CreateBladeDummy(b, holder));
        Transform body = holder.GetChild(0);
        Assert.Equal(("Body1(Clone)", new Vector3(0, 0.72f, 0)), (body.name, body.localPosition));
        Transform spinner = body.GetChild(0).GetChild(0);
        Transform collider = spinner.GetChild(0).GetChild(0);
        Assert.Equal(("Spinner2(Clone)", "Collider3(Clone)", "Element3(Clone)"), (spinner.name, collider.name, collider.GetChild(0).GetChild(0).name));
    }
}
