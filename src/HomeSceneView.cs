/*
 * Builds the home screen: on Start it plays the menu music, finds the setting and rank buttons,
 * four character buttons and four level containers, then clones a template level button once per
 * stage of each character in GameData. InitUIComponents then sets up each level button as playable
 * (number, best time, scene-loading click) or locked (lock image, log-only click), wires the
 * character, setting and rank buttons, and selects character 0. Every selection goes through
 * CurrentChooseCharacter, which saves the choice, tells MainSceneManager to change vehicle and
 * calls ChangeCharacter to gray the other portraits and show only that character's levels.
 * InitUIComponents indexes the lists that GetUIComponents fills, so the two must run in that
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ZendaRa;


public class HomeSceneView : BaseView
{

    /// <summary>
    /// Level buttons for the character at data index 0; button i matches Stage[i] and MinTime[i] of
    /// that entry, because GetUIComponents builds one button per stage.
    /// </summary>
    public List<Button> Levels_1 = new List<Button>();
    public List<Button> Levels_2 = new List<Button>();
    public List<Button> Levels_3 = new List<Button>();
    public List<Button> Levels_4 = new List<Button>();
    /// <summary>
    /// Holds exactly four character buttons, One to Four in order; ChangeCharacter and the click
    /// loop in InitUIComponents index 0 to 3 directly.
    /// </summary>
    public List<Button> Characters = new List<Button>();
    public Button rank_Button;
    public Button Setting_Button;
    /// <summary>
    /// Containers for each character's level buttons; child 0 of each is the template that
    /// GetUIComponents clones.
    /// </summary>
    public Transform levels_1;
    public Transform levels_2;
    public Transform levels_3;
    public Transform levels_4;
    private static UnityAction xp;
    /// <summary>
    /// Stays -1 until InitUIComponents selects character 0 at the end of Start.
    /// </summary>
    private int currentChooseCharacter = -1;
    public int CurrentChooseCharacter
    {
        get 
        {
            return currentChooseCharacter;
        }
        // The value is saved as a string into the shared data and stored in the field, then
        // forwarded to MainSceneManager and used to refresh the portraits and level containers.
        // The field is written before ChangeVehicle reads it back through the getter. Values
        // outside 0 to 3 are still saved and forwarded, but they leave the visuals unchanged
        // because ChangeCharacter's default case does nothing.
        set
        {
            CustomGamedata.Instance.dataUnion.currSelectCharacter = value.ToString();
            currentChooseCharacter = value;

            MainSceneManager.Instance.ChangeVehicle(CurrentChooseCharacter);

            ChangeCharacter(currentChooseCharacter);
        }
    }
    void Awake()
    {
        
    }

    void OnEnable()
    {

    }
    void OnDisable()
    {

    }
    void OnDestroy()
    {
    }

#region 公共方法
    /// <summary>
    /// Unity calls Start once before the first frame. The component lookup must come before
    /// initialization, because InitUIComponents reads the lists that GetUIComponents fills.
    /// </summary>
    private void Start()
    {
        AudioManager.Instance.PlayMusic("mainSceneBack");
        GetUIComponents();
        InitUIComponents();
    }
    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }
    public override void InitOnce(BaseContext context)
    {
        base.InitOnce(context);
    }
    public override void OnEnter(BaseContext context)
    {
        base.OnEnter(context);
    }
    public override void OnExit(BaseContext context)
    {
        base.OnExit(context);
    }
    public override void OnResume(BaseContext context)
    {
        base.OnResume(context);
    }
    #endregion

    /// <summary>
    /// Caches buttons and containers by child path, then fills each Levels list with the template
    /// button plus Stage.Length - 1 clones. For example, 5 stages give the template and 4 clones.
    /// The template is always added, so each character needs at least one stage for
    /// InitUIComponents to index Stage[0]. Levels_4 stays empty when GameData holds three or fewer
    /// characters.
    /// </summary>
    private void GetUIComponents()
    {
        Setting_Button = findComponentInChildren<Button>("Setting_Button");

        rank_Button = findComponentInChildren<Button>("Rank_Button");

        levels_1 = findComponentInChildren<Transform>("Levels/Level_1");
        levels_2 = findComponentInChildren<Transform>("Levels/Level_2");
        levels_3 = findComponentInChildren<Transform>("Levels/Level_3");
        levels_4 = findComponentInChildren<Transform>("Levels/Level_4");

        Characters.Add(findComponentInChildren<Button>("Characters/One"));
        Characters.Add(findComponentInChildren<Button>("Characters/Two"));
        Characters.Add(findComponentInChildren<Button>("Characters/Three"));
        Characters.Add(findComponentInChildren<Button>("Characters/Four"));

        // Clones are parented under the same container, so they follow the template in its layout.
        var item = levels_1.GetChild(0).gameObject;
        Levels_1.Add(item.GetComponent<Button>());
        for (int i = 1; i < GameData.Instance.characterDataList[0].Stage.Length; i++)
        {
            var itemLevel= GameObject.Instantiate(item, levels_1);
            Levels_1.Add(itemLevel.GetComponent<Button>());
        }

        item = levels_2.GetChild(0).gameObject;
        Levels_2.Add(item.GetComponent<Button>());
        for (int i = 1; i < GameData.Instance.characterDataList[1].Stage.Length; i++)
        {
            var itemLevel = GameObject.Instantiate(item, levels_2);
            Levels_2.Add(itemLevel.GetComponent<Button>());
        }

        item = levels_3.GetChild(0).gameObject;
        Levels_3.Add(item.GetComponent<Button>());
        for (int i = 1; i < GameData.Instance.characterDataList[2].Stage.Length; i++)
        {
            var itemLevel = GameObject.Instantiate(item, levels_3);
            Levels_3.Add(itemLevel.GetComponent<Button>());
        }

        // Levels_4 is filled only when there is a fourth data entry; otherwise the fourth
        // container keeps only its template.
        if (GameData.Instance.characterDataList.Count > 3)
        {
            item = levels_4.GetChild(0).gameObject;
            Levels_4.Add(item.GetComponent<Button>());
            for (int i = 1; i < GameData.Instance.characterDataList[3].Stage.Length; i++)
            {
                var itemLevel = GameObject.Instantiate(item, levels_4);
                Levels_4.Add(itemLevel.GetComponent<Button>());
            }
        }
    }

    /// <summary>
    /// Each case hides the Gray overlay on the chosen portrait, shows it on the other three, and
    /// activates only that character's level container. For example, 2 shows levels_3 and hides the
    /// rest.
    /// </summary>
    private void ChangeCharacter(int character)
    {
        switch (character)
        {
            case 0:
                Characters[0].transform.Find("Gray").gameObject.SetActive(false);
                Characters[1].transform.Find("Gray").gameObject.SetActive(true);
                Characters[2].transform.Find("Gray").gameObject.SetActive(true);
                Characters[3].transform.Find("Gray").gameObject.SetActive(true);

                levels_1.gameObject.SetActive(true);
                levels_2.gameObject.SetActive(false);
                levels_3.gameObject.SetActive(false);
                levels_4.gameObject.SetActive(false);
                break;
            case 1:
                Characters[0].transform.Find("Gray").gameObject.SetActive(true);
                Characters[1].transform.Find("Gray").gameObject.SetActive(false);
                Characters[2].transform.Find("Gray").gameObject.SetActive(true);
                Characters[3].transform.Find("Gray").gameObject.SetActive(true);

                levels_1.gameObject.SetActive(false);
                levels_2.gameObject.SetActive(true);
                levels_3.gameObject.SetActive(false);
                levels_4.gameObject.SetActive(false);
                break;
            case 2:
                Characters[0].transform.Find("Gray").gameObject.SetActive(true);
                Characters[1].transform.Find("Gray").gameObject.SetActive(true);
                Characters[2].transform.Find("Gray").gameObject.SetActive(false);
                Characters[3].transform.Find("Gray").gameObject.SetActive(true);
                levels_1.gameObject.SetActive(false);
                levels_2.gameObject.SetActive(false);
                levels_3.gameObject.SetActive(true);
                levels_4.gameObject.SetActive(false);
                break;
            case 3:
                Characters[0].transform.Find("Gray").gameObject.SetActive(true);
                Characters[1].transform.Find("Gray").gameObject.SetActive(true);
                Characters[2].transform.Find("Gray").gameObject.SetActive(true);
                Characters[3].transform.Find("Gray").gameObject.SetActive(false);
                levels_1.gameObject.SetActive(false);
                levels_2.gameObject.SetActive(false);
                levels_3.gameObject.SetActive(false);
                levels_4.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets up every level button from its stage ID and best time, then wires the remaining
    /// buttons. It selects character 0 last, so the setter shows levels_1 only after all listeners
    /// exist.
    /// </summary>
    private void InitUIComponents()
    {
        #region 加载关卡
        for (int i = 0; i < Levels_1.Count; i++)
        {
            // Stage IDs and times are strings, and int.Parse throws on text that isn't an integer.
            // MinTime needs at least as many entries as Stage. An ID above zero marks a playable
            // stage; zero or less marks a locked one.
            var sceneID = GameData.Instance.characterDataList[0].Stage[i];
            var time = GameData.Instance.characterDataList[0].MinTime[i];
            if (int.Parse(sceneID) > 0)
            {
                var mintime = int.Parse(time);
                // A time of 140 or more shows no text and hides the clock. Smaller values are
                // split into hours, minutes and seconds: 125 gives 0, 2 and 5 and the label
                // 0°2′5″.
                if (mintime >= 140)
                {
                    Levels_1[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                    Levels_1[i].transform.Find("Clock").gameObject.SetActive(false);
                }
                else
                {
                    var hour = mintime / 3600;
                    var minute = mintime % 3600 / 60;
                    var seconds = mintime % 60;
                    Levels_1[i].transform.Find("Time").GetComponent<Text>().text = hour + "°" + minute + "′" + seconds + "″";
                }

                // sceneID is declared inside the loop body, so each listener captures its own
                // stage ID. On click the listener records the ID as the entered scene and loads
                // the scene named by that stage's entry; a missing dictionary key throws at click
                // time.
                Levels_1[i].onClick.AddListener(() =>
                {
                    CustomGamedata.Instance.dataUnion.currEnterScene = sceneID;
                    SMSceneManager.Instance.LoadScreen(GameData.Instance.stageDataDictionary[sceneID].SceneName);
                });
                Levels_1[i].transform.Find("Num").GetComponent<Text>().text = (i + 1).ToString();
                Levels_1[i].transform.Find("Normal").gameObject.SetActive(true);
                Levels_1[i].transform.Find("Lock").gameObject.SetActive(false);

                // The button's transition graphic follows whichever image is visible: Normal here,
                // Lock in the locked branch.
                Levels_1[i].targetGraphic = Levels_1[i].transform.Find("Normal").GetComponent<Image>();
            }
            else
            {
                Levels_1[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                Levels_1[i].transform.Find("Clock").gameObject.SetActive(false);
                Levels_1[i].transform.Find("Num").gameObject.SetActive(false);
                Levels_1[i].transform.Find("Normal").gameObject.SetActive(false);
                Levels_1[i].transform.Find("Lock").gameObject.SetActive(true);

                Levels_1[i].targetGraphic = Levels_1[i].transform.Find("Lock").GetComponent<Image>();

                // Clicking a locked level only logs a message.
                Levels_1[i].onClick.AddListener(NoScene);
            }
        }
        for (int i = 0; i < Levels_2.Count; i++)
        {
            var sceneID = GameData.Instance.characterDataList[1].Stage[i];
            var time = GameData.Instance.characterDataList[1].MinTime[i];
            if (int.Parse(sceneID) > 0)
            {
                var mintime = int.Parse(time);
                if (mintime >= 140)
                {
                    Levels_2[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                    Levels_2[i].transform.Find("Clock").gameObject.SetActive(false);
                }
                else
                {
                    var hour = mintime / 3600;
                    var minute = mintime % 3600 / 60;
                    var seconds = mintime % 60;
                    Levels_2[i].transform.Find("Time").GetComponent<Text>().text = hour + "°" + minute + "′" + seconds + "″";
                }
                Levels_2[i].onClick.AddListener(() =>
                {
                    CustomGamedata.Instance.dataUnion.currEnterScene = sceneID;
                    SMSceneManager.Instance.LoadScreen(GameData.Instance.stageDataDictionary[sceneID].SceneName);
                });
                Levels_2[i].transform.Find("Num").GetComponent<Text>().text = (i + 1).ToString();
                Levels_2[i].transform.Find("Normal").gameObject.SetActive(true);
                Levels_2[i].transform.Find("Lock").gameObject.SetActive(false);

                Levels_2[i].targetGraphic = Levels_2[i].transform.Find("Normal").GetComponent<Image>();
            }
            else
            {
                Levels_2[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                Levels_2[i].transform.Find("Clock").gameObject.SetActive(false);
                Levels_2[i].transform.Find("Num").gameObject.SetActive(false);
                Levels_2[i].transform.Find("Normal").gameObject.SetActive(false);
                Levels_2[i].transform.Find("Lock").gameObject.SetActive(true);

                Levels_2[i].targetGraphic = Levels_2[i].transform.Find("Lock").GetComponent<Image>();

                Levels_2[i].onClick.AddListener(NoScene);
            }
        }

        for (int i = 0; i < Levels_3.Count; i++)
        {
            var sceneID = GameData.Instance.characterDataList[2].Stage[i];
            var time = GameData.Instance.characterDataList[2].MinTime[i];
            if (int.Parse(sceneID) > 0)
            {
                int mintime = int.Parse(time);
                if (mintime >= 140)
                {
                    Levels_3[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                    Levels_3[i].transform.Find("Clock").gameObject.SetActive(false);
                }
                else
                {
                    var hour = mintime / 3600;
                    var minute = mintime % 3600 / 60;
                    // The remaining seconds are written back into mintime, which gives the same
                    // label as the other loops.
                    mintime %= 60;
                    Levels_3[i].transform.Find("Time").GetComponent<Text>().text = hour + "°" + minute + "′" + mintime + "″";
                }
                Levels_3[i].onClick.AddListener(() =>
                {
                    CustomGamedata.Instance.dataUnion.currEnterScene = sceneID;
                    SMSceneManager.Instance.LoadScreen(GameData.Instance.stageDataDictionary[sceneID].SceneName);
                });
                Levels_3[i].transform.Find("Num").GetComponent<Text>().text = (i + 1).ToString();
                Levels_3[i].transform.Find("Normal").gameObject.SetActive(true);
                Levels_3[i].transform.Find("Lock").gameObject.SetActive(false);

                Levels_3[i].targetGraphic = Levels_3[i].transform.Find("Normal").GetComponent<Image>();
            }
            else
            {
                Levels_3[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                Levels_3[i].transform.Find("Clock").gameObject.SetActive(false);
                Levels_3[i].transform.Find("Num").gameObject.SetActive(false);
                Levels_3[i].transform.Find("Normal").gameObject.SetActive(false);
                Levels_3[i].transform.Find("Lock").gameObject.SetActive(true);

                Levels_3[i].targetGraphic = Levels_3[i].transform.Find("Lock").GetComponent<Image>();
                
                Levels_3[i].onClick.AddListener(NoScene);
            }
        }

        for (int i = 0; i < Levels_4.Count; i++)
        {
            // Levels_4 is empty when there are fewer than four data entries. This check also keeps
            // the [3] index from running in that case.
            if (GameData.Instance.characterDataList.Count < 4) break;
            var sceneID = GameData.Instance.characterDataList[3].Stage[i];
            if (int.Parse(sceneID) > 0)
            {
                int mintime = int.Parse(GameData.Instance.characterDataList[3].MinTime[i]);
                // The clock is hidden only for times of 140 or more. Below that, it keeps the
                // state it has in the cloned template.
                Levels_4[i].transform.Find("Time").GetComponent<Text>().text = mintime >= 140 ? string.Empty : mintime / 3600 + "°" + mintime % 3600 / 60 + "′" + mintime % 60 + "″";
                if (mintime >= 140)
                    Levels_4[i].transform.Find("Clock").gameObject.SetActive(false);
                Levels_4[i].onClick.AddListener(() =>
                {
                    CustomGamedata.Instance.dataUnion.currEnterScene = sceneID;
                    SMSceneManager.Instance.LoadScreen(GameData.Instance.stageDataDictionary[sceneID].SceneName);
                });
                Levels_4[i].transform.Find("Num").GetComponent<Text>().text = (i + 1).ToString();
                Levels_4[i].transform.Find("Normal").gameObject.SetActive(true);
                Levels_4[i].transform.Find("Lock").gameObject.SetActive(false);

                Levels_4[i].targetGraphic = Levels_4[i].transform.Find("Normal").GetComponent<Image>();
            }
            else
            {
                Levels_4[i].transform.Find("Time").GetComponent<Text>().text = string.Empty;
                Levels_4[i].transform.Find("Clock").gameObject.SetActive(false);
                Levels_4[i].transform.Find("Num").gameObject.SetActive(false);
                Levels_4[i].transform.Find("Normal").gameObject.SetActive(false);
                Levels_4[i].transform.Find("Lock").gameObject.SetActive(true);

                Levels_4[i].targetGraphic = Levels_4[i].transform.Find("Lock").GetComponent<Image>();

                Levels_4[i].onClick.AddListener(NoScene);
            }
        }

        #endregion

        #region UI点击事件
        // temp copies i because a for-loop variable is shared by all closures. Without the copy,
        // every button would set the final value of i, which is 4.
        for (int i = 0; i < 4; i++)
        {
            var temp = i;
            Characters[i].onClick.AddListener(() =>
            {
                CurrentChooseCharacter = temp;
            });
        }

        // Pushing a SettingViewContext onto the ContextManager opens the view at the SettingView
        // path.
        Setting_Button.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayTone("ButtonClick");
            Singleton<ContextManager>.Instance.Push(new SettingViewContext());
        });

        rank_Button.onClick.AddListener(() =>
        {
            ShowRankEvent();
        });
        #endregion

        // Runs the setter, so the first character's portrait and levels are shown and its
        // selection is saved as soon as the screen starts.
        CurrentChooseCharacter = 0;
    }

    /// <summary>
    /// Click handler for locked levels; it only writes a log line.
    /// </summary>
    public void NoScene()
    {
        Debug.Log("No Such scene");
    }
    /// <summary>
    /// 点击开始游戏按钮，跳转到游戏界面
    /// </summary>
    private void ToFightScene()
    {
        AudioManager.Instance.PlayTone("ButtonClick");

        Button btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        SMSceneManager.Instance.LoadScreen("FightGame");
    }
    private void ToShopView()
    {
    }
    /// <summary>
    /// Finds a descendant by a slash-separated path relative to this view and returns its T
    /// component. When the path isn't found, Find returns null and the GetComponent call throws a
    /// NullReferenceException.
    /// </summary>
    private T findComponentInChildren<T>(string path)
    {
        Transform trans = transform.Find(path);
        if (trans == null)
        {
        }
        return transform.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// Plays the click tone, then asks PluginManager to show the leaderboard.
    /// </summary>
    private void ShowRankEvent()
    {
        AudioManager.Instance.PlayTone("ButtonClick");
        PluginManager.Instance.ShowLeaderBoard();
    }

}
