/*
 * A Scope subclass that adds no members, so only its type distinguishes it.
 */
namespace EVLAFEN.DejaVu.Scopes
{
	public class BlockScope : Scope
	{
		public BlockScope()
		{
		}		
	}
}
