/*
 * Ends a stage in a win. Awake publishes the instance, the GameWin listener stays registered only
 * while the manager is enabled, and Start pushes the controls context. OnWin sets isWin and pushes
 * VectoryContext over it.
 */
using System;
using UnityEngine;
using ZendaRa;

/// <summary>
/// 关卡：打开战斗界面，终点事件到达时胜利
/// </summary>
public class FightSceneManager : MonoBehaviour
{
    public static FightSceneManager instance;

    public bool isWin;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        Singleton<XJEventManager>.Instance.AddListener("GameWin", OnWin);
    }

    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("GameWin", OnWin);
    }

    void Start()
    {
        Singleton<ContextManager>.Instance.Push(new FightSceneContext());
    }

    /// <summary>
    /// Posted by the stage's finish TriggerController.
    /// </summary>
    public void OnWin(object sender, EventArgs args)
    {
        // isWin stops FightSceneView from adding to usedTime.
        isWin = true;
        Singleton<ContextManager>.Instance.Push(new VectoryContext());
    }
}
