/*
 * Abstract base for members that have a signature. It holds the member's statement collection,
 * fixed at construction, and its type parameters and parameter types, which start as empty lists
 * that callers fill or replace.
 */
namespace EVLAFEN.DejaVu.Members
{
	using System.Collections.Generic;

	using VBParser;
	using TypeParameter = EVLAFEN.DejaVu.Types.TypeParameter;

	using EVLAFEN.DejaVu.Types;
	
	public abstract class SignatureDeclaration : MemberDeclaration
	{
		public SignatureDeclaration(StatementCollection statements, CodeFile codeFile)
			: base(codeFile) 
		{
			Statements = statements;
			ParameterTypes = new List<ParameterType>();
			TypeParameters = new List<TypeParameter>();
		}

		public StatementCollection Statements { get; private set; }
		public List<TypeParameter> TypeParameters { get; set; }
		public List<ParameterType> ParameterTypes { get; set; }

		private bool LastParameterIsParamArray { get; set; }
	}
}
