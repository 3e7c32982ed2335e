/*
 * Represents a literal in resolved code. One constructor makes a typed but non-constant result
 * with no scanned text. The other stores the literal's text and constant kind and marks it
 * constant. Each value getter parses ScannedLiteral on demand with TryParse and falls back to 0,
 * so missing or unparsable text reads as zero instead of throwing. The result has no children.
 */
namespace EVLAFEN.DejaVu.ResolveResults
{
    using System.Collections.Generic;

    using VBParser;
    using EVLAFEN.DejaVu.Types;
	using EVLAFEN.DejaVu.ResolveResults;
    

	public class LiteralTypeResult : ResolveResult
    {
        public LiteralTypeResult(TypeDeclaration type, Tree tree)
            : base(type, true, false, tree) 
        {
        }

        public LiteralTypeResult(TypeDeclaration type, string scannedLiteral, ConstantType constantType, Tree tree)
            : base(type, true, true, tree) 
        {
            ScannedLiteral = scannedLiteral;
            ConstantType = constantType;
        }

        public string ScannedLiteral { get; private set; }
        
        public override string ToString(int indentDepth, int indentWidth)
        {
            return string.Format("{0}Instance of type:{3}{1}{2}", IndentToString(indentDepth * indentWidth), IndentToString((indentDepth+1) * indentWidth), Type.QualifiedName, System.Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get 
            {
				return new List<ResolveResult>();
            }
        }

		/// <summary>
		/// This TryParse overload follows the current culture's number format.
		/// </summary>
		public override double DoubleValue
		{
			get
			{
				double d;
				if (!double.TryParse(ScannedLiteral, out d))
				{
					return 0;
				}
				return d; 
			}
		}

		public override long SignedIntegralValue
        {
            get
            {
                long l;
				if (!long.TryParse(ScannedLiteral, out l))
                {
                    return 0;
                }
                return l;
            }
        }

		public override ulong UnsignedIntegralValue
        {
			get
			{
                ulong ul;
				if (!ulong.TryParse(ScannedLiteral, out ul))
                {
                    return 0;
                }
                return ul;
            }
        }
 
		/// <summary>
		/// Example: 9223372036854775808 fails the long parse, so it is not negative. It parses as a
		/// ulong above long.MaxValue, giving true. -1 returns false at the negative check, and text
		/// that parses as neither gives 0 and false.
		/// </summary>
		public override bool IsIntegralConstantValueToBigForSigned()
		{
			if (IsIntegralConstantValueNegative())
			{
				return false;
			}
			return long.MaxValue < UnsignedIntegralValue;
		}

		public override bool IsIntegralConstantValueNegative()
		{
			long l;
			if (long.TryParse(ScannedLiteral, out l))
			{
				return l < 0;
			}
			return false;
		}
    }
}
