using ZendaRa;

public class PauseGameContext : BaseContext
{
    /// <summary>
    /// Pushed by the pause control. It opens View/FightScene/PauseGameView.
    /// </summary>
    public PauseGameContext() : base(new UIType("View/FightScene/PauseGameView"))
    {
    }
}
