/*
 * Shows the victory panel. On Start it finds the Restart and Return buttons and the TimeText
 * label, then wires Restart to reload the active scene and Return to load MainScene. It also
 * prints FightSceneView.Instance.usedTime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ZendaRa;


public class VectoryView : BaseView
{
    public Button RestartButton;
    public Button ReturnButton;

    public Text timeText;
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
    /// <summary>
    /// GetUIComponent must run first, since InitUIComponent dereferences the fields it fills.
    /// </summary>
    private void Start()
    {
        GetUIComponent();
        InitUIComponent();
    }

    public override void OnPause(BaseContext context)
    {
        base.OnPause(context);
    }
    void Update()
    {

    }

		

    #region 公共方法
    public override void InitOnce(ZendaRa.BaseContext context)
    {
        base.InitOnce(context);
    }
    public override void OnEnter(ZendaRa.BaseContext context)
    {
        base.OnEnter(context);
    }
    public override void OnExit(ZendaRa.BaseContext context)
    {
        base.OnExit(context);
    }
    public override void OnResume(ZendaRa.BaseContext context)
    {
        base.OnResume(context);
    }

    #endregion


    #region 按钮响应方法

    #endregion
    public void GetUIComponent()
    {

        RestartButton = findComponentInChildren<Button>("Restart");
        ReturnButton = findComponentInChildren<Button>("Return");
        timeText = findComponentInChildren<Text>("TimeText");
    }
    public void InitUIComponent()
    {
        RestartButton.onClick.AddListener(ReloadScene);
        ReturnButton.onClick.AddListener(ToHomeScene);

        // The elapsed time is read only once, when the panel starts, so later changes to usedTime
        // aren't shown.
        timeText.text = FightSceneView.Instance.usedTime.ToString();
    }
    /// <summary>
    /// Throws a NullReferenceException when the path isn't a descendant, because Find returns null.
    /// </summary>
    private T findComponentInChildren<T>(string path)
    {
        Transform trans = transform.Find(path);
        if (trans == null)
        {
        }
        return transform.Find(path).GetComponent<T>();
    }

    public void ToHomeScene()
    {
        SMSceneManager.Instance.LoadScreen("MainScene");
    }
    public void ReloadScene()
    {
        // Reloads whichever scene is active, so Restart replays the current level.
        SMSceneManager.Instance.LoadScreen(SceneManager.GetActiveScene().name);
    }
}
