/*
 * Context that opens the view at the FightScene VectoryView path.
 */
using ZendaRa;

public class VectoryContext : BaseContext
{
	public VectoryContext () : base (new UIType ("View/FightScene/VectoryView"))
	{

	}
}
