/*
 * Binds the settings context to the UI at View/MainScene/SettingView.
 */
using UnityEngine;
using ZendaRa;

public class SettingViewContext : BaseContext
{
    public SettingViewContext() : base(new UIType("View/MainScene/SettingView"))
    {
    }
}
