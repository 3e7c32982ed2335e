/*
 * Holds the substitution variable that one match parameter is bound to.
 */
using VBParser;
using EVLAFEN.DejaVu.ResolveResults;

namespace EVLAFEN.DejaVu.Unify
{
	public class MatchParameter
	{
		public MatchSubstitutionVariable Variable { get; set; }
	}
}
