/*
 * Represents a reference to one member of an enumeration. Its type is taken from the enumeration's
 * resolved type, and it is never marked constant. EnumValue holds the member as text. The
 * enumeration result is its only child, both in Children and in the nested ToString output, where
 * it is rendered two levels deeper than this result.
 */
namespace EVLAFEN.DejaVu.ResolveResults
{
    using System.Collections.Generic;
    
	using VBParser;

	public class EnumerationMemberResult : ResolveResult
    {
        /// <summary>
        /// enumerationType must be non-null, because its Type is read in the base constructor call.
        /// </summary>
        public EnumerationMemberResult(ResolveResult enumerationType, string enumValue, Tree tree)
			: base(enumerationType.Type, true, false, tree) 
        {
            EnumerationType = enumerationType;
            EnumValue = enumValue;
        }

        public ResolveResult EnumerationType { get; private set; }
        public string EnumValue { get; private set; }

        public override string ToString(int indentDepth, int indentWidth)
        {
            return string.Format("{0}Instance of type:{4}{1}{2}{4}{1}Member on enumeration:{4}{3}", 
                IndentToString(indentDepth * indentWidth), 
                IndentToString((indentDepth+1) * indentWidth), 
                Type.QualifiedName,
                EnumerationType.ToString(indentDepth + 2, indentWidth),
                System.Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get 
            {
				List<ResolveResult> children = new List<ResolveResult>();
				children.Add(EnumerationType);
				return children;
            }
        }

    }

}
