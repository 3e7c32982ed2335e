/*
 * Represents a constructor member whose parsed statements and code file are handled by the
 * signature base class.
 */
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.Members
{
    public class ConstructorDeclaration : SignatureDeclaration
    {
        public ConstructorDeclaration(StatementCollection statements, CodeFile codeFile)
            : base(statements, codeFile)
        { }

        public override MemberDeclaration NewInstanceOfType()
        {
            // The new instance receives this instance's statements and code file, not copies of
            // them.
            return new ConstructorDeclaration(Statements, CodeFile);
        }
    }
}
