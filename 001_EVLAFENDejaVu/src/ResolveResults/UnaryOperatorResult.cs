using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using VBParser;
using OperatorDeclaration = EVLAFEN.DejaVu.Members.OperatorDeclaration;

namespace EVLAFEN.DejaVu.ResolveResults
{
    /// <summary>
    /// The ResolveResult that a unary operator expression has.
    /// </summary>
    public abstract class UnaryOperatorResult : ResolveResult
    {
        /// <param name="operand">The operand of the unary operator expression.</param>
        /// <param name="type">The result type of the unary operator expression</param>
        public UnaryOperatorResult(ResolveResult operand, TypeDeclaration type, bool isConstant, Tree tree)
            : base(type, true, isConstant, tree)
        {
            Operand = operand;
        }

        /// <summary>
        /// The operand of the unary operator expression.
        /// </summary>
        public ResolveResult Operand { get; private set; }
    }

    /// <summary>
    /// The ResolveResult that a unary operator expression has, if it uses a user defined operator.
    /// </summary>
    public class UserDefinedUnaryOperatorResult : UnaryOperatorResult
    {
        /// <summary>
        /// The result type is the declared type of the operator, and the result is never constant,
        /// because a user-defined operator call is not folded.
        /// </summary>
        public UserDefinedUnaryOperatorResult(ResolveResult operand, OperatorDeclaration unaryOperator, Tree tree)
            : base(operand, unaryOperator.Type, false, tree)
        {
            Operator = unaryOperator;
        }

        /// <summary>
        /// The operator that was invoked by the unary operator expression.
        /// </summary>
        public OperatorDeclaration Operator { get; private set; }

        /// <summary>
        /// Prints three lines at increasing indents; with indentDepth 1 and indentWidth 4 the
        /// header sits at 4 spaces, labels at 8, and the operator's container and the operand at
        /// 12.
        /// </summary>
        public override string ToString(int indentDepth, int indentWidth)
        {
            // Operator.Parent is printed, so this throws if the operator has no parent.
            return string.Format("{0}Instance of type:{6}{1}{3}{6}{1}From unary expression with operator found in:{6}{2}{4} {6}{1}On operand:{6}{5}{6}{1}",
                IndentToString(indentDepth * indentWidth),
                IndentToString((indentDepth + 1) * indentWidth),
                IndentToString((indentDepth + 2) * indentWidth),
                Type.QualifiedName,
                Operator.Parent.QualifiedName,
                Operand.ToString(indentDepth + 2, indentWidth),
                Environment.NewLine
                );
        }

        /// <summary>
        /// Returns a new list on every call, so callers may change it without affecting this
        /// result.
        /// </summary>
        public override IEnumerable<ResolveResult> Children
        {
            get
            {
                List<ResolveResult> list = new List<ResolveResult>();
                // The operand is the only child; the operator declaration is not part of the
                // result tree.
                list.Add(this.Operand);
                return list;
            }
        }
    }
}
