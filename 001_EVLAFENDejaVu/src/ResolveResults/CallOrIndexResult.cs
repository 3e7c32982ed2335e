/*
 * Abstract resolve result for a call or index expression that holds the resolved qualifier and
 * argument list, and always tells the base it is initialized and not constant.
 */
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public abstract class CallOrIndexResult : ResolveResult
	{
		public CallOrIndexResult(ResolveResult qualifier, List<ResolveResultArgument> arguments, TypeDeclaration type, Tree tree) : base(type, true, false, tree)
		{
			Qualifier = qualifier;
			Arguments = arguments;
		}

		public ResolveResult Qualifier {get; private set;}
		public List<ResolveResultArgument> Arguments {get; private set;}
	}
}
