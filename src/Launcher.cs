/*
 * Starts the game by creating the framework from its resource path. When the load event reports
 * SUCCESS it loads MainScene; any other result is only logged.
 */
using UnityEngine;
using ZendaRa;

/// <summary>
/// 启动脚本：创建框架，加载成功后进入主场景
/// </summary>
public class Launcher : MonoBehaviour
{
    public const string FRAMEWORK_PATH = "ZendaRaFramework";

    void Start()
    {
        ZendaRaFramework.Create(FRAMEWORK_PATH).loadEvent += OnLoad;
    }

    private void OnLoad(LoadEvenetType loadEventType)
    {
        if (loadEventType == LoadEvenetType.SUCCESS)
        {
            SMSceneManager.Instance.LoadScreen("MainScene");
        }
        else
        {
            Debugx.LogError("框架加载失败: " + loadEventType);
        }
    }
}
