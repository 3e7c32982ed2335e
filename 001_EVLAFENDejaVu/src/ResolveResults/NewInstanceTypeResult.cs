/*
 * Resolve result for a new instance, which takes its Type from the result it wraps. Children
 * returns that one wrapped result, so a walk over the tree reaches it. ToString prints only the
 * header and the type's qualified name, not the child.
 */
using System.Collections.Generic;
using VBParser;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public class NewInstanceTypeResult : ResolveResult
	{
		public NewInstanceTypeResult( ResolveResult instanceType, Tree tree )
			: base( instanceType.Type, true, false, tree ) 
		{
			InstanceType = instanceType;
		}
		
		public ResolveResult InstanceType { get; private set; }

		public override string ToString( int indentDepth, int indentWidth )
		{
			return string.Format( "{0}Instance of type:{3}{1}{2}", IndentToString( indentDepth * indentWidth ), IndentToString( (indentDepth + 1) * indentWidth ), Type.QualifiedName, System.Environment.NewLine );
		}

		public override IEnumerable<ResolveResult> Children { get { var childs = new List<ResolveResult>(); childs.Add( InstanceType ); return childs; } }
	}
}
