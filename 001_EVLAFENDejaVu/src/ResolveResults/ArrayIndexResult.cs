/*
 * Models indexing into an array: the result takes the array's element type, and its qualifier and
 * index arguments are both printed and exposed as children.
 */
using System.Linq;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;

using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public class ArrayIndexResult : CallOrIndexResult
	{
		/// <summary>
		/// The qualifier's type must be an ArrayTypeDeclaration, whose element type becomes this
		/// result's type.
		/// </summary>
		public ArrayIndexResult(ResolveResult qualifier, List<ResolveResultArgument> arguments, VBParser.Tree tree) :
			base(qualifier, arguments, (qualifier.Type as ArrayTypeDeclaration).ElementType, tree)
		{}
		
		public override string ToString(int indentDepth, int indentWidth)
		{
			// Unresolved arguments print as empty lines, and Aggregate without a seed needs at
			// least one argument.
			return string.Format("{0}Instance of type:{5}{1}{2}{5}{1}From array indexing on:{5}{3}{5}{1}With index(es):{5}{4}",
				IndentToString(indentDepth * indentWidth),
				IndentToString((indentDepth + 1) * indentWidth),
				Type.QualifiedName,
				Qualifier.ToString(indentDepth + 2, indentWidth),
				Arguments.Select(a => a.ResolveResult == null ? "" : a.ResolveResult.ToString(indentDepth + 2, indentWidth)).Aggregate((s1, s2) => string.Format("{0}{2}{1}", s1, s2, System.Environment.NewLine)),
				System.Environment.NewLine);
		}
		
		public override System.Collections.Generic.IEnumerable<ResolveResult> Children
		{
			get
			{
				List<ResolveResult> enumeration = new List<ResolveResult>();
				// Arguments come before the qualifier, and unresolved arguments yield null
				// children.
				enumeration.AddRange(Arguments.Select(a => a.ResolveResult));
				enumeration.Add(Qualifier);
				return enumeration;
			}
		}
	}
}
