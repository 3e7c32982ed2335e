/*
 * Resolve result for an expression that stands for an instance of a type; it has no child results.
 */
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
    public class InstanceTypeResult : ResolveResult
    {
        public InstanceTypeResult(TypeDeclaration type,InstanceType instanceType, Tree tree)
            : base(type,true, false,tree)
        {
            this.InstanceType = instanceType;
        }

        public override string ToString(int indentDepth, int indentWidth)
        {
            // Prints the label at the current indent, then the qualified type name on the next
            // line, one indent level deeper.
            return string.Format("{0}Instance of type:{3}{1}{2}", IndentToString(indentDepth*indentWidth), IndentToString((indentDepth+1)*indentWidth), Type.QualifiedName, System.Environment.NewLine);
        }

        public InstanceType InstanceType { get; private set; }

        public override IEnumerable<ResolveResult> Children
        {
            get { return new List<ResolveResult>(); }
        }
    }
}
