using ZendaRa;

public class FightSceneContext : BaseContext
{
    /// <summary>
    /// Context that opens the stage's controls from View/FightScene/FightSceneView.
    /// </summary>
    public FightSceneContext() : base(new UIType("View/FightScene/FightSceneView"))
    {
    }
}
