/*
 * Boots the game through Harness and the stub Engine, pumping frames and then checking the scene,
 * loaded data, time stamp, managers, PlayerPrefs and event routing. Tests that need a time server
 * reset the engine, edit the framework prefab and the data asset before the first frame, and run
 * frames until MainScene loads or a load failure is logged. Loopback servers stand in for the time
 * service: one gives a real timestamp, and one gives a fixed body or never answers. Tests must not
 * run in parallel, because every one shares the static engine, log, PlayerPrefs and singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZendaRa;
using Xunit;

public class FrameworkTests
{
    private static ZendaRaFramework Framework
    {
        get { return ZendaRaFramework.Instance; }
    }

    /// <summary>
    /// The prefab and the data asset are edited after Reset but before any frame, so later loads of
    /// the same paths return these edited objects from the Resources cache. RunUntil gives up after
    /// its frame limit, so a test must still check which of the two stop conditions held.
    /// </summary>
    private static void StartWithServer(string url)
    {
        Harness.Reset();
        Resources.Load<GameObject>(Launcher.FRAMEWORK_PATH).GetComponent<ZendaRaFramework>().useServerTime = true;
        Resources.Load<ZendaRaData>("GameData/ZendaRaData").networkConfig.timeStampUrl = url;
        Harness.RunUntil(() => SceneManager.GetActiveScene().name == "MainScene" || Harness.Logged("框架加载失败"));
    }

    /// <summary>
    /// Whole seconds from TimeManager.TimeZeroPoint to now by the local clock; the range checks
    /// below allow up to 5 seconds between the game reading its time and this call.
    /// </summary>
    private static int LocalNow()
    {
        return Convert.ToInt32((DateTime.Now - TimeManager.TimeZeroPoint).TotalSeconds);
    }

    [Fact]
    public void BootLoadsDataTimeAndManagersThenMainScene()
    {
        Harness.Boot();

        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Harness.Logged("SUCCESS"));
        Assert.Equal(4, GameData.Instance.characterDataList.Count);
        Assert.Equal("Stage5", GameData.Instance.stageDataDictionary["5"].SceneName);
        Assert.InRange(TimeManager.Instance.TimeStamp, LocalNow() - 5, LocalNow());
        GameObject framework = Framework.gameObject;
        Assert.NotNull(framework.GetComponent<AudioManager>());
        Assert.NotNull(framework.GetComponent<ClaimTimerHelper>());
        Assert.NotNull(framework.GetComponent<PluginManager>());
        Assert.NotNull(framework.GetComponent<SMSceneManager>());
        Assert.NotNull(framework.GetComponent<XJIAPManager>());
        Assert.Equal(1, ClaimTimerHelper.Instance.GetClaimTimer("DailyGift").ContinuePeriods);
        Assert.Equal(1, PlayerPrefs.GetInt(ZendaRaFramework.KEY_ALLOW_RATE_US));
        Assert.True(Framework.NotificationSwitch && PlayerPrefs.GetInt("notification") == 1);
        Harness.Log.Clear();
        Singleton<XJEventManager>.Instance.PostNotification("iap_event", null, new IapEventArgs(true, "gold"));
        Assert.False(Harness.Logged("无监听者"));
    }

    [Fact]
    public void ServerTimeComesFromTheTimeServer()
    {
        using (var server = new TimeServer())
        {
            StartWithServer(server.Url);
        }
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // With the time server the stamp follows UTC Unix seconds rather than the local offset
        // from TimeZeroPoint.
        Assert.InRange(TimeManager.Instance.TimeStamp, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }

    [Fact]
    public void ServerAnswersDecideTheTimeOrTheFailure()
    {
        using (var server = new AnswerServer("{\"status\":true,\"time\":12345}"))
        {
            StartWithServer(server.Url);
        }
        Assert.Equal(12345, TimeManager.Instance.TimeStamp);

        // A false status is not a failure: boot still reaches MainScene, and the stamp falls back
        // to the local clock.
        using (var server = new AnswerServer("{\"status\":false,\"time\":12345}"))
        {
            StartWithServer(server.Url);
        }
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.InRange(TimeManager.Instance.TimeStamp, LocalNow() - 5, LocalNow());

        // An empty body is treated as a server error, and the scene never changes to MainScene.
        using (var server = new AnswerServer(""))
        {
            StartWithServer(server.Url);
        }
        Assert.True(Harness.Logged("框架加载失败: SERVER_ERROR"));
        Assert.NotEqual("MainScene", SceneManager.GetActiveScene().name);

        // The server is disposed before booting, so its port is closed, the connection is refused,
        // and the result is the same SERVER_ERROR as a bad answer.
        string refused;
        using (var server = new AnswerServer(null))
        {
            refused = server.Url;
        }
        StartWithServer(refused);
        Assert.True(Harness.Logged("框架加载失败: SERVER_ERROR"));
    }

    [Fact]
    public void NoAnswerWithinTwentySecondsIsATimeout()
    {
        // A null body holds the connection open without replying; the server must stay alive
        // inside the using block, or the refusal above would give SERVER_ERROR instead of the
        // timeout.
        using (var server = new AnswerServer(null))
        {
            StartWithServer(server.Url);
            Assert.True(Harness.Logged("框架加载失败: NETWORK_TIMEOUT"));
            Assert.InRange(Time.time, 20f, 21f);
        }
    }

    [Fact]
    public void RateUsIsAllowedWhenStoredOnAndFourDaysInARow()
    {
        // 86400 seconds per day turns seconds into a day index. The last claim is set to
        // yesterday, so the streak goes up by one. For example (1, 3, true) gives 4 periods with
        // the stored flag on, so rating is allowed; with (1, 2, false) 3 periods are too few; with
        // (0, 3, false) the stored flag is off.
        int today = LocalNow() / 86400;
        foreach (var (stored, before, allowed) in new[] { (1, 3, true), (1, 2, false), (0, 3, false) })
        {
            Harness.Reset();
            PlayerPrefs.SetInt(ZendaRaFramework.KEY_ALLOW_RATE_US, stored);
            PlayerPrefs.SetInt("claim_last_DailyGift", today - 1);
            PlayerPrefs.SetInt("claim_continue_DailyGift", before);
            PlayerPrefs.SetInt("notification", stored);
            Engine.Frames(5);
            Assert.Equal(before + 1, ClaimTimerHelper.Instance.GetClaimTimer("DailyGift").ContinuePeriods);
            Assert.Equal(allowed, Framework.AllowRateusPopup);
            Assert.Equal(stored == 1, Framework.NotificationSwitch);
        }

        // The two properties write through to PlayerPrefs at once, as 1 or 0.
        Framework.AllowRateusPopup = true;
        Assert.Equal(1, PlayerPrefs.GetInt(ZendaRaFramework.KEY_ALLOW_RATE_US));
        Framework.AllowRateusPopup = false;
        Assert.Equal(0, PlayerPrefs.GetInt(ZendaRaFramework.KEY_ALLOW_RATE_US));
        Framework.NotificationSwitch = false;
        Assert.Equal(0, PlayerPrefs.GetInt("notification"));
        Framework.NotificationSwitch = true;
        Assert.Equal(1, PlayerPrefs.GetInt("notification"));
    }

    [Fact]
    public void EventsReachListenersOnlyForConfiguredKeys()
    {
        Harness.Boot();
        XJEventManager events = XJEventManager.Instance;
        Assert.Same(Singleton<XJEventManager>.Instance, events);
        var heard = new List<object>();
        EventHandler listener = (sender, args) => heard.Add(sender);

        events.AddListener("OutOfVehicle", listener);
        events.PostNotification("OutOfVehicle", "now", EventArgs.Empty);
        // The delayed post must not arrive within 20 frames, but it must arrive by 30 frames.
        events.PostNotificationDelay("OutOfVehicle", "later", EventArgs.Empty, Framework, 0.5f);
        Engine.Frames(20);
        Assert.Equal(new object[] { "now" }, heard);
        Engine.Frames(10);
        Assert.Equal(new object[] { "now", "later" }, heard);

        events.RemoveListener("OutOfVehicle", listener);
        Harness.Log.Clear();
        // A key with no listeners left logs the failure and delivers nothing, so heard stays at
        // two entries.
        events.PostNotification("OutOfVehicle", "removed", EventArgs.Empty);
        Assert.True(Harness.Logged("通知失败，无监听者"));
        events.AddListener("OutOfVehicle", listener);
        events.RemoveAllListener("OutOfVehicle");
        events.PostNotification("OutOfVehicle", "all removed", EventArgs.Empty);
        Assert.Equal(2, heard.Count);

        // Adding a listener does not register an unconfigured key: the post is refused, and the
        // key is named in the log.
        events.AddListener("NoSuchEvent", listener);
        events.PostNotification("NoSuchEvent", "refused", EventArgs.Empty);
        Assert.Equal(2, heard.Count);
        Assert.True(Harness.Logged("未配置此事件类型: NoSuchEvent"));
    }

    [Fact]
    public void EventParameterLooksUpCommands()
    {
        var parameter = new MyEventParameter(new List<MyArgs> { new MyArgs { key = "ToggleState", value = "0" } });

        Assert.Equal("0", parameter.GetValue("ToggleState"));
        // A key not in the list yields the string "error", not null.
        Assert.Equal("error", parameter.GetValue("Missing"));
    }
}
