/*
 * Resolve result for an implicit instance of a type, with no child results. ToString prints a
 * header at indent depth times width and the type's qualified name on the next line, one level
 * deeper; for depth 1 and width 2 these indents are 2 and 4.
 */
using System.Collections;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public class ImplicitInstanceTypeResult : ResolveResult
	{
		public ImplicitInstanceTypeResult ( TypeDeclaration type, Tree tree )
			: base( type, true, false, tree ) 
		{}

		public override string ToString( int indentDepth, int indentWidth )
		{
			return string.Format( "{0}Implicit instance of type:{3}{1}{2}", IndentToString( indentDepth * indentWidth ), IndentToString( (indentDepth + 1) * indentWidth ), Type.QualifiedName, System.Environment.NewLine );
		}

		public override IEnumerable<ResolveResult> Children { get { return new List<ResolveResult>(); } }
	}
}
