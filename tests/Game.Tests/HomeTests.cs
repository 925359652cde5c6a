/*
 * Tests the home view returned by Harness.Boot: its stage buttons, character choice, scene entry
 * and the views it opens. Helpers read named children of each stage button ("Num", "Time",
 * "Clock", "Normal", "Lock"), the "Gray" overlay of each character, the four stage containers and
 * the children of MainSceneManager. They also find views by their instantiated name under
 * "Canvas". Tests call onClick handlers directly, so changes show at once, and they step
 * Engine.Frame only where a scene load or a destroy must land. The choice and entered stage are
 * read back from CustomGamedata.Instance.dataUnion.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZendaRa;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Transform.Find returns null for a missing child, so reading .gameObject throws, and a
    /// renamed prefab part fails the test at once.
    /// </summary>
    private static GameObject Part(Button stage, string name)
    {
        return stage.transform.Find(name).gameObject;
    }

    private static string Text(Button stage, string name)
    {
        return Part(stage, name).GetComponent<Text>().text;
    }

    /// <summary>
    /// Returns one flag per character button, in button order; in the assertions true means that
    /// character is not the chosen one.
    /// </summary>
    private static bool[] Grays(HomeSceneView home)
    {
        return home.Characters.Select(c => c.transform.Find("Gray").gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// The lowercase levels_N fields are container transforms and the capitalised Levels_N are
    /// button lists; array position is the character index.
    /// </summary>
    private static bool[] Shown(HomeSceneView home)
    {
        return new[] { home.levels_1, home.levels_2, home.levels_3, home.levels_4 }.Select(t => t.gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// Reads the active flag of every MainSceneManager child in child order; the tests expect only
    /// the chosen character's child to be active.
    /// </summary>
    private static bool[] Previews()
    {
        Transform manager = MainSceneManager.Instance.transform;
        return Enumerable.Range(0, manager.childCount).Select(i => manager.GetChild(i).gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// Instantiate names copies with a "(Clone)" suffix. GameObject.Find skips inactive objects, so
    /// this only finds a view while it is shown.
    /// </summary>
    private static GameObject View(string name)
    {
        return GameObject.Find("Canvas/" + name + "(Clone)");
    }

    [Fact]
    public void HomeOpensWithAButtonPerStageAndCharacterZeroChosen()
    {
        HomeSceneView home = Harness.Boot();

        Assert.True(home.gameObject.activeSelf);
        // Button counts per character's stage list; the container of list one holds exactly its
        // four buttons and nothing else.
        Assert.Equal(new[] { 4, 3, 2, 3 }, new[] { home.Levels_1, home.Levels_2, home.Levels_3, home.Levels_4 }.Select(l => l.Count));
        Assert.Equal(4, home.levels_1.childCount);
        Assert.Equal(new[] { "1", "2", "3" }, home.Levels_1.Take(3).Select(b => Text(b, "Num")));
        // The three time parts are not zero-padded, so the seconds part reads "5″" and not "05″".
        Assert.Equal("0°2′5″", Text(home.Levels_1[0], "Time"));
        Assert.Equal("0°0′59″", Text(home.Levels_1[2], "Time"));
        Assert.Equal("0°1′30″", Text(home.Levels_2[0], "Time"));
        Assert.Equal("0°1′15″", Text(home.Levels_3[0], "Time"));
        Assert.True(Part(home.Levels_1[0], "Clock").activeSelf);
        Assert.Equal("2", Text(home.Levels_4[1], "Num"));
        // The first stage of each list is open, and its Normal image is the button's
        // targetGraphic, so press tinting lands on the visible image.
        foreach (Button open in new[] { home.Levels_1[0], home.Levels_2[0], home.Levels_3[0], home.Levels_4[0] })
        {
            Assert.True(Part(open, "Normal").activeSelf);
            Assert.False(Part(open, "Lock").activeSelf);
            Assert.Same(Part(open, "Normal").GetComponent<Image>(), open.targetGraphic);
        }
        // Locked buttons hide number, clock and time text and make the Lock image the target
        // graphic instead.
        foreach (Button locked in new[] { home.Levels_1[3], home.Levels_2[2], home.Levels_3[1], home.Levels_4[2] })
        {
            Assert.True(Part(locked, "Lock").activeSelf);
            Assert.False(Part(locked, "Normal").activeSelf);
            Assert.False(Part(locked, "Num").activeSelf);
            Assert.False(Part(locked, "Clock").activeSelf);
            Assert.Equal(string.Empty, Text(locked, "Time"));
            Assert.Same(Part(locked, "Lock").GetComponent<Image>(), locked.targetGraphic);
        }
        // Booting the home plays the background track, seen through the logged audio key.
        Assert.True(Harness.Logged("Audio: mainSceneBack"));
        Assert.Equal(0, home.CurrentChooseCharacter);
        // At start only character 0 has its overlay hidden, its own stage list and preview are
        // shown, and its index is stored as the string "0".
        Assert.Equal(new[] { false, true, true, true }, Grays(home));
        Assert.Equal(new[] { true, false, false, false }, Shown(home));
        Assert.Equal(new[] { true, false, false, false }, Previews());
        Assert.Equal("0", CustomGamedata.Instance.dataUnion.currSelectCharacter);
    }

    [Fact]
    public void ChoosingACharacterShowsItsStagesAndVehicle()
    {
        HomeSceneView home = Harness.Boot();

        home.Characters[2].onClick.Invoke();

        Assert.Equal(2, home.CurrentChooseCharacter);
        Assert.Equal(new[] { true, true, false, true }, Grays(home));
        Assert.Equal(new[] { false, false, true, false }, Shown(home));
        Assert.Equal(new[] { false, false, true, false }, Previews());
        Assert.Equal("2", CustomGamedata.Instance.dataUnion.currSelectCharacter);
    }

    [Fact]
    public void AnUnlockedStageLoadsItsSceneAndALockedOneOnlyLogs()
    {
        HomeSceneView home = Harness.Boot();
        // Saved so the locked click can be shown to leave the entered stage untouched.
        string entered = CustomGamedata.Instance.dataUnion.currEnterScene;

        // The fourth stage of list one is locked: after a frame the click only logs, and the home
        // stays active in MainScene.
        home.Levels_1[3].onClick.Invoke();
        Engine.Frame();
        Assert.True(Harness.Logged("No Such scene"));
        Assert.Equal(entered, CustomGamedata.Instance.dataUnion.currEnterScene);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(home.gameObject.activeInHierarchy);

        // currEnterScene is set at once to the button's Num text; the load to "Stage3" only
        // happens on the next frame.
        home.Levels_1[2].onClick.Invoke();
        Assert.Equal("3", CustomGamedata.Instance.dataUnion.currEnterScene);
        Engine.Frame();
        Assert.Equal("Stage3", SceneManager.GetActiveScene().name);
        // Unity's overloaded == reports destroyed objects as null, so this proves the home view
        // went away with the old scene.
        Assert.True(home == null);
    }

    [Fact]
    public void SettingsOpenOverTheHomeView()
    {
        HomeSceneView home = Harness.Boot();

        home.Setting_Button.onClick.Invoke();

        // Settings opens on top: the click sound plays and the home object stays active
        // underneath.
        Assert.True(Harness.Logged("Audio: ButtonClick"));
        Assert.True(View("SettingView").activeSelf);
        Assert.True(home.gameObject.activeSelf);
    }

    [Fact]
    public void RankButtonOpensTheLeaderboard()
    {
        HomeSceneView home = Harness.Boot();

        home.rank_Button.onClick.Invoke();

        Assert.True(Harness.Logged("Audio: ButtonClick"));
        // Only the logs are checked, since the leaderboard has no view under Canvas.
        Assert.True(Harness.Logged("Leaderboard opened"));
    }

    [Fact]
    public void PushAndPopEnterAndExitViewsAndReloadADestroyedOne()
    {
        HomeSceneView home = Harness.Boot();
        // Push shows the view for a context and disables the home component, leaving its
        // GameObject active; Pop hides that view and enables the home again.
        ContextManager stack = Singleton<ContextManager>.Instance;

        stack.Push(new SettingViewContext());
        GameObject setting = View("SettingView");
        Assert.True(setting.activeSelf);
        Assert.False(home.enabled);
        stack.Pop();
        Assert.False(setting.activeSelf);
        Assert.True(home.gameObject.activeSelf);
        Assert.True(home.enabled);

        stack.Push(new SettingViewContext());
        // A second push reuses the hidden instance instead of instantiating another.
        Assert.Same(setting, View("SettingView"));
        Assert.True(setting.activeSelf);
        stack.Pop();
        // Object.Destroy only takes effect at the end of a frame, so the frame is needed before
        // the next push can see the view gone.
        Object.Destroy(setting);
        Engine.Frame();

        stack.Push(new SettingViewContext());
        GameObject again = View("SettingView");
        Assert.NotNull(again);
        Assert.NotSame(setting, again);
        Assert.True(again.activeSelf);
        // Exactly one clone under Canvas proves the reload neither duplicated the view nor kept
        // the destroyed one.
        Assert.Single(GameObject.Find("Canvas").transform.Cast<Transform>(), t => t.name == "SettingView(Clone)");
    }

    [Fact]
    public void BestTimesOf140OrMoreAreHidden()
    {
        HomeSceneView home = Harness.Boot();

        // These two buttons hold the slow best times: no time or clock shown, yet the stage stays
        // unlocked.
        foreach (Button slow in new[] { home.Levels_1[1], home.Levels_2[1] })
        {
            Assert.Equal(string.Empty, Text(slow, "Time"));
            Assert.False(Part(slow, "Clock").activeSelf);
            Assert.True(Part(slow, "Normal").activeSelf);
        }
    }

    [Fact]
    public void WithThreeCharactersTheFourthListStaysEmpty()
    {
        Harness.Reset();
        while (GameData.Instance == null)
        {
            Engine.Frame();
        }
        Assert.Null(View("MainSceneView"));
        GameData.Instance.characterDataList.RemoveAt(3);
        // Five frames give the home view time to build from the shortened list.
        Engine.Frames(5);
        HomeSceneView home = View("MainSceneView").GetComponent<HomeSceneView>();

        Assert.Empty(home.Levels_4);
        // The fourth container keeps one child even though its button list is empty, unlike list
        // one, where children and buttons match.
        Assert.Equal(1, home.levels_4.childCount);
        Assert.Equal(new[] { 4, 3, 2 }, new[] { home.Levels_1, home.Levels_2, home.Levels_3 }.Select(l => l.Count));
        // The fourth character button still exists, and choosing it shows only the fourth
        // container.
        home.Characters[3].onClick.Invoke();
        Assert.Equal(new[] { false, false, false, true }, Shown(home));
    }

    [Fact]
    public void MaskClickPopsOnlyWhenTouchToClose()
    {
        HomeSceneView home = Harness.Boot();
        home.Setting_Button.onClick.Invoke();
        GameObject setting = View("SettingView");
        // The mask is the first child of the setting view.
        UIMask mask = setting.transform.GetChild(0).GetComponent<UIMask>();

        // With touchToClose on, a click pops the view, and the home is enabled again so character
        // buttons respond.
        mask.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.False(setting.activeSelf);
        Assert.True(home.enabled);
        home.Characters[1].onClick.Invoke();
        Assert.Equal(1, home.CurrentChooseCharacter);

        home.Setting_Button.onClick.Invoke();
        // The same instance is reused by the second push, so turning touchToClose off on the held
        // mask makes the next click leave the view open.
        mask.touchToClose = false;
        mask.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.True(setting.activeSelf);
    }
}
