using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
    /// <summary>
    /// Result standing for a type itself rather than an instance of it, so it is never
    /// initialized and only Shared members can be reached through it.
    /// </summary>
    public class TypeReferenceResult : ResolveResult
    {
        public TypeReferenceResult(TypeDeclaration type, Tree tree)
            : base(type, false, false, tree)
        {
        }

        public override string ToString(int indentDepth, int indentWidth)
        {
            return string.Format("{0}Reference to type:{3}{1}{2}", IndentToString(indentDepth * indentWidth), IndentToString((indentDepth + 1) * indentWidth), Type.QualifiedName, System.Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get { return new List<ResolveResult>(); }
        }
    }
}
