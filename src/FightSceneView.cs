/*
 * Turns the stage's on-screen controls into held flags. Start gives each named child an
 * EventTrigger whose pointer-down entry sets its flag and whose pointer-up entry clears it, and
 * wires Pause to push PauseGameContext. Update adds frame time to usedTime until
 * FightSceneManager.instance.isWin or Character.Instance.CharacterDead is true, so both instances
 * must exist once it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZendaRa;

/// <summary>
/// Stage controls: each flag is true while its on-screen control is held. usedTime counts the
/// seconds in the stage until it is won or the rider dies.
/// </summary>
public class FightSceneView : BaseView
{
    public static FightSceneView Instance;

    public bool turnLeft;
    public bool turnRight;
    public bool moveForward;
    public bool moveBack;
    public bool special1Down;
    public bool special2Down;
    public bool special3Down;

    public float usedTime;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        HoldControl("TurnLeft", isDown => turnLeft = isDown);
        HoldControl("TurnRight", isDown => turnRight = isDown);
        HoldControl("Forward", isDown => moveForward = isDown);
        HoldControl("Back", isDown => moveBack = isDown);
        HoldControl("Special1", isDown => special1Down = isDown);
        HoldControl("Special2", isDown => special2Down = isDown);
        HoldControl("Special3", isDown => special3Down = isDown);
        transform.Find("Pause").GetComponent<Button>().onClick.AddListener(PauseGame);
    }

    void Update()
    {
        // While the pause view is on top, ContextManager has disabled this view, so Update does
        // not run and usedTime holds.
        if (!FightSceneManager.instance.isWin && !Character.Instance.CharacterDead)
        {
            usedTime += Time.deltaTime;
        }
    }

    private void HoldControl(string path, Action<bool> setHeld)
    {
        // A missing child makes this line throw, so Start stops before the later controls and
        // Pause are wired.
        EventTrigger trigger = transform.Find(path).gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry down = new EventTrigger.Entry();
        down.eventID = EventTriggerType.PointerDown;
        down.callback.AddListener(data => setHeld(true));
        trigger.triggers.Add(down);
        EventTrigger.Entry up = new EventTrigger.Entry();
        up.eventID = EventTriggerType.PointerUp;
        up.callback.AddListener(data => setHeld(false));
        trigger.triggers.Add(up);
    }

    private void PauseGame()
    {
        AudioManager.Instance.PlayTone("ButtonClick");
        Singleton<ContextManager>.Instance.Push(new PauseGameContext());
    }
}
