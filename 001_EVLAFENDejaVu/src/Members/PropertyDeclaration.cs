/*
 * Represents a property member. NewInstanceOfType builds a new declaration on the same statements
 * and code file, leaving IsDefault false.
 */
using VBParser;

namespace EVLAFEN.DejaVu.Members
{
	public class PropertyDeclaration : SignatureDeclaration
	{
		public PropertyDeclaration(StatementCollection statements, CodeFile codeFile)
			: base(statements, codeFile) { }

		public override MemberDeclaration NewInstanceOfType()
		{
			return new PropertyDeclaration(Statements, this.CodeFile);
		}

		public bool IsDefault { get; set; }
	}
}
