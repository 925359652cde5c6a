/*
 * Binds the home screen context to the UI at View/MainScene/MainSceneView.
 */
using UnityEngine;
using ZendaRa;

public class HomeSceneContext : BaseContext
{
    public HomeSceneContext() : base(new UIType("View/MainScene/MainSceneView"))
    {
    }
}
