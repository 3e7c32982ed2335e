/*
 * Models a binary expression in resolved code and, for the built-in operators, decides whether it
 * is a compile-time constant and folds its value. The abstract base only stores the two operand
 * results. BuildInBinaryOperatorResult works out IsConstant through CheckConstant before its own
 * fields exist, then sets OperatorType and derives ConstantType from the operands. Each of the
 * three value getters recurses into the operands' matching getter, so folding a nested expression
 * walks the whole operand tree. Operators with no case in a getter, such as comparisons, shifts
 * and concatenation, end in a thrown exception.
 */
using VBParser;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public abstract class BinaryOperatorResult : ResolveResult
    {
        /// <summary>
        /// Operands are stored as given. The subclass decides isConstant and passes it through to
        /// ResolveResult.
        /// </summary>
        public BinaryOperatorResult(ResolveResult leftOperand, ResolveResult rightOperand, TypeDeclaration type, bool isConstant, Tree tree) 
            : base(type, true, isConstant, tree)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand;
        }

        public ResolveResult LeftOperand { get; private set; }
        public ResolveResult RightOperand { get; private set; }
    }

    public class BuildInBinaryOperatorResult : BinaryOperatorResult
    {
        /// <summary>
        /// CheckConstant is static because it runs in the base constructor call, before
        /// OperatorType is assigned. ConstantType must be derived after OperatorType is set, since
        /// GetConstantType reads it.
        /// </summary>
        public BuildInBinaryOperatorResult(ResolveResult leftOperand, ResolveResult rightOperand, OperatorType operatorType, TypeDeclaration type, Tree tree)
            :base(leftOperand, rightOperand, type, CheckConstant(leftOperand, rightOperand, operatorType), tree)
        {
            OperatorType = operatorType;
            ConstantType = GetConstantType();
        }

		public OperatorType OperatorType { get; private set; }

        /// <summary>
        /// With indentDepth 1 and indentWidth 2, the first line is indented 2 and the type name and
        /// labels 4. Both operands render two levels deeper, at depth 3, with an indent of 6.
        /// </summary>
        public override string ToString(int indentDepth, int indentWidth)
        {
            return string.Format("{0}Instance of type:{5}{1}{2}{5}{1}From binary expression on operands:{5}{3}{5}{1}and{5}{4}",
                IndentToString(indentDepth * indentWidth),
                IndentToString((indentDepth+1) * indentWidth),
                Type.QualifiedName,
                LeftOperand.ToString(indentDepth + 2, indentWidth),
                RightOperand.ToString(indentDepth + 2, indentWidth),
                System.Environment.NewLine
                );
        }

        /// <summary>
        /// A new list is built on each read, left operand first, then right.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<ResolveResult> Children
        {
            get 
            {
				System.Collections.Generic.List<ResolveResult> children = new System.Collections.Generic.List<ResolveResult>();
				children.Add(LeftOperand);
				children.Add(RightOperand);
				return children;
            }
        }
            
        /// <summary>
        /// Equal operand kinds pass through, except under division. Mixing floating point with
        /// integral gives floating point. Division of any other operands also gives floating point,
        /// and everything else gives None.
        /// </summary>
        private ConstantType GetConstantType()
        {
            // Example: Integral + Integral keeps Integral. Integral / Integral skips this branch
            // and later yields FloatingPoint. FloatingPoint + None matches nothing below and
            // yields None.
            if (LeftOperand.ConstantType == RightOperand.ConstantType && OperatorType != OperatorType.Division)
            {
                return LeftOperand.ConstantType;
            }

            // if one is floatingpoint and one is integral result is floating point
            if (((LeftOperand.ConstantType == ConstantType.FloatingPoint && RightOperand.ConstantType == ConstantType.Integral) || 
                 (RightOperand.ConstantType == ConstantType.FloatingPoint && LeftOperand.ConstantType == ConstantType.Integral)))
            {
                return ConstantType.FloatingPoint;
            }

            if (OperatorType == OperatorType.Division)
            {
                return ConstantType.FloatingPoint;
            }
            
            // Reached for mismatched kinds other than the floating/integral pair, such as a None
            // operand, when the operator is not division.
            return ConstantType.None;;
        }

        /// <summary>
        /// Both operands must be constant. Then the arithmetic operators and InclusiveOR,
        /// ExclusiveOR and BitwiseAND count as constant, while comparisons, shifts and
        /// concatenation do not.
        /// </summary>
        private static bool CheckConstant(ResolveResult leftOperand, ResolveResult rightOperand, OperatorType operatorType)
        {
            if (leftOperand.IsConstant && rightOperand.IsConstant)
            {
                switch (operatorType)
                {
                    case OperatorType.Addition:
                    case OperatorType.Subtraction:
                    case OperatorType.Multiplication:
                    case OperatorType.Division:
                    case OperatorType.ExactDivision:
                    case OperatorType.Exponentiation:
                    case OperatorType.Modulus:
                    case OperatorType.InclusiveOR:
                    case OperatorType.ExclusiveOR:
                        return true;
                    default:
                        return operatorType == OperatorType.BitwiseAND;
                }
            }
            return false;
        }

		/// <summary>
		/// Any exception from folding counts as not negative, whether a zero divisor or an operator
		/// SignedIntegralValue has no case for.
		/// </summary>
		public override bool IsIntegralConstantValueNegative()
		{
			try
			{
				return SignedIntegralValue < 0;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Too big means the signed fold is not negative and the unsigned fold exceeds
		/// long.MaxValue. An exception from UnsignedIntegralValue propagates here, unlike in the
		/// negative check.
		/// </summary>
		public override bool IsIntegralConstantValueToBigForSigned()
		{
			if (IsIntegralConstantValueNegative())
			{
				return false;
			}
			return (ulong)long.MaxValue < UnsignedIntegralValue;
		}

		/// <summary>
		/// Folding uses doubles, so 7 \ 2 truncates the quotient 3.5 to 3, and a division by zero
		/// gives infinity instead of throwing. Bitwise operators are not handled and fall through
		/// to the exception.
		/// </summary>
		public override double DoubleValue
		{
			get
			{
				switch (OperatorType)
				{
					case OperatorType.Addition:
						return LeftOperand.DoubleValue + RightOperand.DoubleValue;
					case OperatorType.Subtraction:
						return LeftOperand.DoubleValue - RightOperand.DoubleValue;
					case OperatorType.Multiplication:
						return LeftOperand.DoubleValue * RightOperand.DoubleValue;
					case OperatorType.Division:
						return LeftOperand.DoubleValue / RightOperand.DoubleValue;
					case OperatorType.ExactDivision:
						return System.Math.Truncate(LeftOperand.DoubleValue / RightOperand.DoubleValue);
					case OperatorType.Comparison:
					case OperatorType.GreaterThan:
					case OperatorType.LowerThan:
						// Comparisons have no numeric fold and fall to the throw below.
						break;
					case OperatorType.Exponentiation:
						return System.Math.Pow(LeftOperand.DoubleValue, RightOperand.DoubleValue);
					case OperatorType.Modulus:
						return LeftOperand.DoubleValue % RightOperand.DoubleValue;
				}
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Folds in long. Division and ExactDivision both use C# integer division, so 7 / 2 gives 3
		/// here where DoubleValue gives 3.5, and a zero divisor throws DivideByZeroException.
		/// </summary>
		public override long SignedIntegralValue
		{
			get
			{
				switch (OperatorType)
				{
					case OperatorType.Addition:
						return LeftOperand.SignedIntegralValue + RightOperand.SignedIntegralValue;
					case OperatorType.Subtraction:
						return LeftOperand.SignedIntegralValue - RightOperand.SignedIntegralValue;
					case OperatorType.Multiplication:
						return LeftOperand.SignedIntegralValue * RightOperand.SignedIntegralValue;
					case OperatorType.Division:
						return LeftOperand.SignedIntegralValue / RightOperand.SignedIntegralValue;
					case OperatorType.ExactDivision:
						return LeftOperand.SignedIntegralValue / RightOperand.SignedIntegralValue;
					case OperatorType.Comparison:
					case OperatorType.GreaterThan:
					case OperatorType.LowerThan:
						break;
					case OperatorType.Exponentiation:
						// Exponentiation goes through double: 2 ^ 10 is Math.Pow(2, 10) = 1024.0,
						// cast back to 1024. Results past double's 53-bit precision lose their low
						// digits before the cast.
						return (long)System.Math.Pow(LeftOperand.SignedIntegralValue, RightOperand.SignedIntegralValue);
					case OperatorType.Modulus:
						return LeftOperand.SignedIntegralValue % RightOperand.SignedIntegralValue;
					case OperatorType.InclusiveOR:
						return LeftOperand.SignedIntegralValue | RightOperand.SignedIntegralValue;
					// Shifts and concatenation have no fold and reach the throw below.
					case OperatorType.ShiftLeft:
					case OperatorType.ShiftRight:
						break;
					case OperatorType.BitwiseAND:
						return LeftOperand.SignedIntegralValue & RightOperand.SignedIntegralValue;
					case OperatorType.Concatenation:
						break;
					case OperatorType.ExclusiveOR:
						return LeftOperand.SignedIntegralValue ^ RightOperand.SignedIntegralValue;
				}
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Same operator cases as SignedIntegralValue, evaluated on the operands' ulong values.
		/// Division likewise truncates, and exponentiation likewise goes through double.
		/// </summary>
		public override ulong UnsignedIntegralValue
		{
			get
			{
				switch (OperatorType)
				{
					case OperatorType.Addition:
						return LeftOperand.UnsignedIntegralValue + RightOperand.UnsignedIntegralValue;
					case OperatorType.Subtraction:
						return LeftOperand.UnsignedIntegralValue - RightOperand.UnsignedIntegralValue;
					case OperatorType.Multiplication:
						return LeftOperand.UnsignedIntegralValue * RightOperand.UnsignedIntegralValue;
					case OperatorType.Division:
						return LeftOperand.UnsignedIntegralValue / RightOperand.UnsignedIntegralValue;
					case OperatorType.ExactDivision:
						return LeftOperand.UnsignedIntegralValue / RightOperand.UnsignedIntegralValue;
					case OperatorType.Comparison:
					case OperatorType.GreaterThan:
					case OperatorType.LowerThan:
						break;
					case OperatorType.Exponentiation:
						return (ulong)System.Math.Pow(LeftOperand.UnsignedIntegralValue, RightOperand.UnsignedIntegralValue);
					case OperatorType.Modulus:
						return LeftOperand.UnsignedIntegralValue % RightOperand.UnsignedIntegralValue;
					case OperatorType.InclusiveOR:
						return LeftOperand.UnsignedIntegralValue | RightOperand.UnsignedIntegralValue;
					case OperatorType.ShiftLeft:
					case OperatorType.ShiftRight:
						break;
					case OperatorType.BitwiseAND:
						return LeftOperand.UnsignedIntegralValue & RightOperand.UnsignedIntegralValue;
					case OperatorType.Concatenation:
						break;
					case OperatorType.ExclusiveOR:
						return LeftOperand.UnsignedIntegralValue ^ RightOperand.UnsignedIntegralValue;
				}
				throw new System.Exception();
			}
		}
	}
}
