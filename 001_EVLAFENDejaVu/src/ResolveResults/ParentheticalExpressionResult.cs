/*
 * Resolve result for a parenthesized expression: it takes the operand's type, has the operand as
 * its only child and prints as the operand.
 */
using System.Collections.Generic;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
    public class ParentheticalExpressionResult : ResolveResult
    {
        public ParentheticalExpressionResult(ResolveResult operandResult, Tree tree)
            : base(operandResult.Type,true, false,tree)
        {
            this.OperandResult = operandResult;
        }

        public ResolveResult OperandResult { get; private set; }

        public override string ToString(int indentDepth, int indentWidth)
        {
            // Delegates at the same indentation, so the parentheses add no level to the printed
            // tree.
            return OperandResult.ToString(indentDepth, indentWidth);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get 
            {
                var list = new List<ResolveResult>();
                list.Add(OperandResult);  
                return list;
            }
        }
    }
}
