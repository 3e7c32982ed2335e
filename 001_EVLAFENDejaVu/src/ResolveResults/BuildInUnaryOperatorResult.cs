/*
 * Holds the resolved result of a built-in unary operator applied to one operand, and folds
 * constant values through it. The constructor decides constancy with CheckConstant. The value
 * properties recompute from the operand on each read rather than storing a result. ToString prints
 * the result type and then the operand, indented one level further.
 */
using System;
using System.Collections.Generic;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
	{
	/// <summary>
	/// Describes invocation of a build in unary operator.
	/// </summary>
	public class BuildInUnaryOperatorResult : UnaryOperatorResult
		{
        /// <summary>
        /// The constant flag is passed to the base constructor before the body sets OperatorType,
        /// so CheckConstant takes the operator type as a parameter.
        /// </summary>
        public BuildInUnaryOperatorResult(ResolveResult operand, TypeDeclaration type, OperatorType operatorType,Tree tree) :
            base(operand, type, CheckConstant(operand, operatorType), tree) 
			{
            OperatorType = operatorType;
			}

        public override string  ToString(int indentDepth, int indentWidth)
        {
            // The placeholders are: {0} the indent at the current depth, {1} one level deeper, {2}
            // the type name, {3} the operand rendered two levels deeper, and {4} a newline.
            return String.Format("{0}Instance of type:{4}{1}{2}{4}{1}From unary operator on operand:{4}{3}", IndentToString(indentDepth * indentWidth), IndentToString((indentDepth + 1) * indentWidth), Type.QualifiedName, Operand.ToString(indentDepth + 2, indentWidth), System.Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get 
            {
                // A new list is built on every read, so changing the returned list has no effect
                // on this result.
                List<ResolveResult> children = new List<ResolveResult>();
                children.Add(Operand);
                return children;
            }
        }

		/// <summary>
		/// Gets the operator type.
		/// </summary>
		public OperatorType OperatorType { get; private set; }

		/// <summary>
		/// Only Negate, UnaryPlus and Not on a constant operand count as constant; any other
		/// operator, or a null or non-constant operand, gives false.
		/// </summary>
		private static bool CheckConstant(ResolveResult operand, OperatorType operatorType)
			{
			if (operand != null && operand.IsConstant)
            	switch (operatorType)
				{
					case OperatorType.Negate:
					case OperatorType.UnaryPlus:
					case OperatorType.Not:
					    return true;
                }

			return false;
			}

        /// <summary>
        /// The sign flips only under Negate; Not folds to 0 or 1, so it is never negative. Example:
        /// -(-5) gives true XOR true, which is false, so not negative.
        /// </summary>
        public override bool IsIntegralConstantValueNegative()
            {
            return OperatorType != OperatorType.Not && Operand.IsIntegralConstantValueNegative() ^ OperatorType == OperatorType.Negate;
            }

        /// <summary>
        /// A negative value is never reported as out of the signed range. Otherwise the test is
        /// whether the unsigned value exceeds long.MaxValue. Example: +9223372036854775808 is
        /// 9223372036854775808, which exceeds 9223372036854775807, so it gives true.
        /// </summary>
        public override bool IsIntegralConstantValueToBigForSigned()
            {
            if (IsIntegralConstantValueNegative())
                return false;
            else
                return (ulong)long.MaxValue < UnsignedIntegralValue;
            }

        public override double DoubleValue
            {
            get
                {
                switch (OperatorType)
                    {
                    case OperatorType.Negate:
                        return -Operand.DoubleValue;
                    case OperatorType.Not:
                        // Not folds zero to 1 and any other value to 0, the same rule the integral
                        // properties use.
                        return Operand.DoubleValue != 0 ? 0 : 1;
                    default:
                        return Operand.DoubleValue;
                    }
                }
            }

        public override long SignedIntegralValue
            {
            get
                {
                switch (OperatorType)
                    {
                    case OperatorType.Negate:
                        // Negating long.MinValue stays long.MinValue in unchecked arithmetic. The
                        // literal 9223372036854775808 has no signed value, so its unsigned value,
                        // read as long.MinValue, is negated instead.
                        if (Operand.IsIntegralConstantValueToBigForSigned())
                            return -(long)Operand.UnsignedIntegralValue;
                        return -Operand.SignedIntegralValue;
                    case OperatorType.Not:
                        return Operand.SignedIntegralValue != 0 ? 0 : 1;
                    default:
                        return Operand.SignedIntegralValue;
                    }
                }
            }

        public override ulong UnsignedIntegralValue
            {
            get
                {
                switch (OperatorType)
                    {
                    case OperatorType.Negate:
                        // The signed result is cast to unsigned. Example: an operand of 5 gives
                        // -5, which wraps to 18446744073709551611.
                        return (ulong)(-Operand.SignedIntegralValue);
                    case OperatorType.Not:
                        return Operand.UnsignedIntegralValue != 0 ? 0ul : 1ul;
                    default:
                        return Operand.UnsignedIntegralValue;
                    }
                }
            }
        }
    }
