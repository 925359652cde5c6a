// The example: it does the engine's part and nothing more. It starts the game's boot script, pumps
// frames, builds each scene's objects when it loads, clicks and holds the controls a player would,
// sends the finish trigger's message, and the console shows what the game did.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Build is added before the Launcher exists, so MainScene's objects are made in the same
        // load notification the second handler logs. Handlers run in the order they were added, so
        // Build runs first.
        SceneManager.sceneLoaded += Scenes.Build;
        SceneManager.sceneLoaded += (scene, mode) => Say("scene loaded: " + scene.name);
        new GameObject("Launcher").AddComponent<Launcher>();
        // Frames at their real pace until the home view is up; with server time, past the 20 s timeout.
        GameObject homeView = null;
        // The loop stops at the first pass that finds the home view, or after 1100 passes. With a
        // 20 ms sleep each, that is at least 22 s.
        for (int i = 0; i < 1100 && homeView == null; i++)
        {
            Engine.Frame();
            Thread.Sleep(20);
            homeView = GameObject.Find("Canvas/MainSceneView(Clone)");
        }
        if (homeView == null)
        {
            Say("the game did not reach the home screen");
            return;
        }

        HomeSceneView home = homeView.GetComponent<HomeSceneView>();
        for (int i = 0; i < home.Levels_1.Count; i++)
        {
            Transform button = home.Levels_1[i].transform;
            // A button counts as locked when its Lock child is active. Only an unlocked one has
            // its Num and Time texts read.
            Say("character One, stage button " + (i + 1) + ": " + (button.Find("Lock").gameObject.activeSelf ? "locked" : "number " + button.Find("Num").GetComponent<Text>().text + ", best time '" + button.Find("Time").GetComponent<Text>().text + "'"));
        }
        Say("click Settings");
        home.Setting_Button.onClick.Invoke();
        GameObject setting = GameObject.Find("Canvas/SettingView(Clone)");
        // ContextManager.Push disables the view it covers through OnPause, so home.enabled shows
        // whether a context now sits over the home view.
        Say("settings view open: " + setting.activeSelf + ", home view updating: " + home.enabled);
        Say("click the settings mask");
        // The mask's click handler is reached through the interface and given a PointerEventData
        // built without an EventSystem.
        setting.transform.Find("mask").GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(null));
        Say("settings view open: " + setting.activeSelf + ", home view updating: " + home.enabled);
        Say("click character Two");
        home.Characters[1].onClick.Invoke();
        // Reads the first four children of MainSceneManager, which are the previews BuildMainScene
        // made. ChangeVehicle leaves active only the child at the chosen index.
        Say("previews shown: " + string.Join(", ", Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => MainSceneManager.Instance.transform.GetChild(i).gameObject.activeSelf)));
        Say("click its first stage");
        home.Levels_2[0].onClick.Invoke();
        // Scenes.stage is set only when a Stage scene's sceneLoaded fires, so frames are pumped
        // before it is read.
        Engine.Frames(3);

        Stage stage = Scenes.stage;
        // This EventTrigger is the one FightSceneView.HoldControl added. OnPointerDown runs the
        // entry that sets moveForward, and OnPointerUp runs the one that clears it.
        EventTrigger forward = FightSceneView.Instance.transform.Find("Forward").GetComponent<EventTrigger>();
        Say("hold Forward for 1 s");
        forward.OnPointerDown(new PointerEventData(null));
        Engine.Frames(50);
        // This path exists only on the vehicle BuildOneWheeler makes, so the line needs
        // Scenes.Build to have chosen vehicle 1.
        Say("wheel motor on: " + stage.vehicle.transform.Find("Vehicle1/cheshen/lunzi/lunzi/lunzi").GetComponent<HingeJoint2D>().useMotor);
        forward.OnPointerUp(new PointerEventData(null));

        Say("click Pause");
        // The listener is FightSceneView.PauseGame. It pushes PauseGameContext, which disables
        // FightSceneView, so usedTime stops growing while the pause view is on top.
        FightSceneView.Instance.transform.Find("Pause").GetComponent<Button>().onClick.Invoke();
        Engine.Frames(10);
        Say("time scale while paused: " + Time.timeScale + ", time used: " + FightSceneView.Instance.usedTime.ToString("F2"));
        Say("click Continue");
        PauseGameView.Instance.KeepGoing_Button.onClick.Invoke();
        Engine.Frames(25);

        Say("the rider reaches the finish");
        // The trunk collider carries the mainPart tag that matches the finish's touchBody. The
        // finish names GameWin, the event FightSceneManager listens for.
        stage.finish.SendMessage("OnTriggerStay2D", stage.mainPart);
        Engine.Frames(3);
        // The name is the clone Instantiate gives a view loaded under Canvas. If no victory view
        // was made, Find returns null and GetComponent throws.
        VectoryView victory = GameObject.Find("Canvas/VectoryView(Clone)").GetComponent<VectoryView>();
        Say("victory view shows the time: " + victory.timeText.text);
        Say("click Return");
        victory.ReturnButton.onClick.Invoke();
        Engine.Frames(3);
        Say("active scene: " + SceneManager.GetActiveScene().name);
    }

    private static void Say(string text)
    {
        Console.WriteLine("[example] " + text);
    }
}
