using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
    /// <summary>
    /// The result of the evaluation of an argument of a method invocation.
    /// </summary>
    public class ArgumentResult : ResolveResult
    {
        /// <summary>
        /// Takes its type from the expression result, which therefore must not be null.
        /// </summary>
        public ArgumentResult(ResolveResult expressionResult, Tree tree)
            : base(expressionResult.Type, true, false, tree)
        {
            ExpressionResult = expressionResult;
        }

        /// <summary>
        /// The ResolveResult of the expression of the argument.
        /// </summary>
        public ResolveResult ExpressionResult { get; private set; }

        /// <summary>
        /// Adds no text of its own, so an argument prints exactly like its expression at the same
        /// indent.
        /// </summary>
        public override string ToString(int indentDepth, int indentWidth)
        {
            return ExpressionResult.ToString(indentDepth, indentWidth);
        }

        /// <summary>
        /// Exposes the wrapped expression as the single child, keeping tree walks going through
        /// arguments.
        /// </summary>
        public override IEnumerable<ResolveResult> Children
        {
            get
            {
                return new List<ResolveResult>() { this.ExpressionResult };
            }
        }
    }
}
