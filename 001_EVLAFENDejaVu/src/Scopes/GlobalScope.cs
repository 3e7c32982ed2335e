/*
 * Root scope that adds nothing beyond the base Scope state.
 */
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.ResolveResults;

namespace EVLAFEN.DejaVu.Scopes
{
	public class GlobalScope : Scope
	{
		public GlobalScope()
		{
		}
	}
}
