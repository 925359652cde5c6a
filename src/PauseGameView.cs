/*
 * Pause menu panel: enabling it pauses time through TimeManager, finds three child buttons by name
 * and hooks them to handlers, and disabling it unpauses and destroys the object. Each handler
 * leaves the menu by popping the ContextManager stack. Returning to the menu or restarting also
 * loads a scene through SMSceneManager. The static Instance points at whichever view ran Awake
 * last.
 */
using UnityEngine;
using ZendaRa;
using UnityEngine.UI;
using UnityEngine.Events;

public class PauseGameView : BaseView {
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened pause view.
    /// </summary>
    public static PauseGameView Instance;

    public Button ReturnMenu_Button;
    public Button KeepGoing_Button;
    public Button Restart_Button;

    public PauseGameView() {

    }
    // Use this for initialization
    void Awake() {
        Instance = this;
    }

    void Start() {

    }
    void OnEnable() {
        TimeManager.Instance.Pause(true);
        // Buttons are looked up on enable, before any listeners are added.
        GetUIComponents();
        InitUIComponents();
    }

    void OnDisable()
    {
        TimeManager.Instance.UnPause(true);
        // The object is destroyed on hide, so a new instance is needed to pause again.
        Destroy(base.gameObject);
    }
    void OnDestroy() {
    }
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
        Destroy(base.gameObject);
    }

    public override void OnResume(ZendaRa.BaseContext context)
    {
        base.OnResume(context);
    }

    private void GetUIComponents()
    {
        ReturnMenu_Button = this.findComponentInChildren<Button>("Return");
        KeepGoing_Button = this.findComponentInChildren<Button>("Continue");
        Restart_Button = this.findComponentInChildren<Button>("Restart");
    }

    private void InitUIComponents()
    {
        ReturnMenu_Button.onClick.AddListener(BackToMenu);
        KeepGoing_Button.onClick.AddListener(KeepGoing);
        Restart_Button.onClick.AddListener(ReloadScene);
    }

    void BackToMenu()
    {
        AudioManager.Instance.PlayTone("ButtonClick");
        ContextManager.Instance.Pop();
        SMSceneManager.Instance.LoadScreen("MainScene");
    }

    public void ReloadScene()
    {
        print(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Restarts by loading the active scene again, using its own name.
        SMSceneManager.Instance.LoadScreen(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        ContextManager.Instance.Pop();
    }

    private void KeepGoing()
    {
        // Resumes time before popping the context.
        TimeManager.Instance.UnPause(true);
        AudioManager.Instance.PlayTone("ButtonClick");
        ContextManager.Instance.Pop();
    }

    /// <summary>
    /// Finds a child by name or slash-separated path under this transform and returns its component
    /// of type T.
    /// </summary>
    private T findComponentInChildren<T>(string path) {
        Transform obj = transform.Find(path);
        if (obj == null) {
            print("sdfsdf");
        }
        return transform.Find(path).GetComponent<T>();
    }
}
