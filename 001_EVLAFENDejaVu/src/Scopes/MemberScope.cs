/*
 * Derives from Scope with only an empty constructor and nothing added.
 */
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.Scopes
{
	public class MemberScope : Scope
	{
		public MemberScope () { }
		
	}
}
