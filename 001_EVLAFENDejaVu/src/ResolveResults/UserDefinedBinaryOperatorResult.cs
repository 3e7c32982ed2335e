/*
 * Records a binary expression resolved to a user-declared operator, keeping that declaration for
 * lookup. ToString renders a nested, indented description, and Children exposes both operands.
 */
using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;
using OperatorDeclaration = EVLAFEN.DejaVu.Members.OperatorDeclaration;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu.ResolveResults
{
    public class UserDefinedBinaryOperatorResult : BinaryOperatorResult
    {
        public UserDefinedBinaryOperatorResult(ResolveResult leftOperand, ResolveResult rightOperand, OperatorDeclaration binaryOperator, Tree tree)
            : base(leftOperand, rightOperand, binaryOperator.Type, false, tree)
        {
            Operator = binaryOperator;
        }

        public OperatorDeclaration Operator { get; private set; }
        public override string ToString(int indentDepth, int indentWidth)
        {
            // Placeholder 7 is the newline; operands are indented by (depth + 2) * width, e.g. 12
            // at depth 1 with width 4.
            return String.Format("{0}Instance of type:{7}{1}{3}{7}{1}From binary expression with operator found in:{7}{2}{4}{7}{1}On operands:{7}{5}{7}{1}and{7}{6}",
            IndentToString(indentDepth * indentWidth), IndentToString((indentDepth + 1) * indentWidth), IndentToString((indentDepth + 2) * indentWidth),
            Type.QualifiedName,
            Operator.Parent.QualifiedName, LeftOperand.ToString(indentDepth + 2, indentWidth), RightOperand.ToString(indentDepth + 2, indentWidth), Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get
            {
                // A new list is built on every call, left operand first.
                return new List<ResolveResult>() { LeftOperand, RightOperand };
            }
        }
    }
}
