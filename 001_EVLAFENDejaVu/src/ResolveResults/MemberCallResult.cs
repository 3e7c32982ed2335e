/*
 * Represents a resolved call to a method or property. It keeps the chosen member and takes its
 * result type from member.Type, handing qualifier and arguments to CallOrIndexResult. ToString
 * prints type, member, qualifier and arguments as an indented tree, and Children exposes the
 * argument results and qualifier to tree walkers.
 */
namespace EVLAFEN.DejaVu.ResolveResults
{
    using System.Collections.Generic;
    using System.Linq;

    using VBParser;

    using EVLAFEN.DejaVu.Members;

	/// <summary>
	/// The result the resolve if matching a method or property call.  Only search on name is performed.
	/// </summary>
	public class MemberCallResult : CallOrIndexResult
	{
		/// <summary>
		/// member must be non-null, because member.Type is read in the base constructor call.
		/// </summary>
		public MemberCallResult(ResolveResult qualifier, MemberDeclaration member, List<ResolveResultArgument> arguments, Tree tree)
			: base(qualifier, arguments, member.Type, tree)
		{
			Member = member;
		}

		public MemberDeclaration Member { get; private set; }

		public override string ToString(int indentDepth, int indentWidth)
		{
			// A null Type prints a placeholder and a null Qualifier prints local. Arguments are
			// joined one per line, and an argument with no result prints an empty line. A null or
			// empty argument list prints none, which also keeps Aggregate from running on an empty
			// sequence.
			return
				string.Format
				(
					"{0}Instance of type:{7}{1}{3}{7}{1}From call to member:{7}{2}{4}{7}{1}On:{7}{5}{7}{1}With argument(s):{7}{6}",
					IndentToString(indentDepth * indentWidth),
					IndentToString((indentDepth+1) * indentWidth),
					IndentToString((indentDepth+2) * indentWidth),
					Type != null ? Type.QualifiedName : "No type??",
					Member.ToString(),
					Qualifier != null ? Qualifier.ToString(indentDepth + 2, indentWidth) : IndentToString((indentDepth + 2) * indentWidth) + "local",
					Arguments != null && Arguments.Any() ? Arguments.Select(a => a.ResolveResult != null ? a.ResolveResult.ToString(indentDepth + 2, indentWidth) : "").Aggregate((s1, s2) => string.Format("{0}{2}{1}", s1, s2, System.Environment.NewLine)) : IndentToString((indentDepth+2) * indentWidth) + "none",
					System.Environment.NewLine
				);
		}

		public override IEnumerable<ResolveResult> Children
		{
			get 
			{
				var children = new List<ResolveResult>();
				// Argument results come first and the qualifier last. Null entries are not
				// filtered out.
				children.AddRange(Arguments.Select(a => a.ResolveResult));
				children.Add(Qualifier);
				return children;
			}
		}
	}
}
