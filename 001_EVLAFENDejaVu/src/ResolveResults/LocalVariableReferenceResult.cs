/*
 * Resolve result for a reference to a local variable. It keeps the variable's declaration, takes
 * its type as the result type, and has no child results, so dependency walks stop at it.
 */
using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Members;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
    public class LocalVariableReferenceResult : ResolveResult
    {
        public LocalVariableReferenceResult(MemberDeclaration variable, Tree tree)
            : base(variable.Type, true, false, tree)
        {
            Variable = variable;
        }

        public MemberDeclaration Variable { get; private set; }

	    public override string ToString(int indentDepth, int indentWidth)
	    {
		    // Prints the type line one indent deeper than the header and the variable two levels
		    // deeper. A null Type prints a placeholder instead of failing.
		    return String.Format(
			    "{0}Instance of type:{5}{1}{3}{5}{1}From reference to local variable:{5}{2}{4}",
			    IndentToString(indentDepth * indentWidth),
			    IndentToString((indentDepth+1) * indentWidth),
			    IndentToString((indentDepth + 2) * indentWidth),
			    (Type != null ? Type.QualifiedName : "No type??"),
			    Variable.ToString(),
			    Environment.NewLine);
	    }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public override IEnumerable<ResolveResult> Children { get { return new List<ResolveResult>(); }}
    }
}
