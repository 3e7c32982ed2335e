/*
 * Abstract node of a resolved-expression tree: each result carries its type, its initialized and
 * constant flags, and the syntax tree it came from, and exposes its child results. Printing uses
 * an indent width of two by default and returns an error text when no type was resolved. The
 * numeric accessors return zero unless a subclass overrides them.
 */
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.ResolveResults
{
	public abstract class ResolveResult 
	{
		public abstract string ToString(int indentDepth, int indentWidth);
		public abstract IEnumerable<ResolveResult> Children { get; }

		public ResolveResult(TypeDeclaration type, bool initialized, bool isConstant, Tree tree)
		{
			Type = type;
			Initialized = initialized;
			IsConstant = isConstant;
			Tree = tree;
		}

		public TypeDeclaration Type { get; private set; }
		public bool Initialized {get; private set;}
		public bool IsConstant {get; private set;}
		public ConstantType ConstantType {get; protected set;}

		public override string ToString()
		{
			return ToString(2);
		}

		public string ToString(int indentWidth)
		{
			if(Type == null)
				return "Something went wrong";

			return ToString(0, indentWidth);
		}

		public Tree Tree {get;set;}

		protected string IndentToString(int indent)
		{
			// Returns a string of indent spaces, so 4 gives four spaces; a negative indent throws
			// from Enumerable.Range.
			return new string(Enumerable.Range(0, indent).Select(i=>' ').ToArray());
		}

		public virtual double DoubleValue
		{
			get { return 0; }
		}

		public virtual long SignedIntegralValue
		{
			get { return 0; }
		}

		public virtual ulong UnsignedIntegralValue
		{
			get { return 0; }
		}
		/// <summary>
		/// The base answer is true, so a result that does not override this counts as too large for
		/// a signed value.
		/// </summary>
		public virtual bool IsIntegralConstantValueToBigForSigned()
		{
			return true;
		}

		public virtual bool IsIntegralConstantValueNegative()
		{
			return false;
		}
	}
}
