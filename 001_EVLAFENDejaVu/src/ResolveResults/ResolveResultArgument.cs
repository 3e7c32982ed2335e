/*
 * Wraps the resolve result of one argument, which is set once in the constructor.
 */
using VBParser;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public class ResolveResultArgument
	{
		public ResolveResultArgument( ResolveResult argument )
		{
			ResolveResult = argument;
		}

		public ResolveResult ResolveResult { get; private set; }
	}
}
