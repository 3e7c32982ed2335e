/*
 * Method member declaration that takes all its behavior from the signature-based base; cloning
 * builds a new MethodDeclaration over the same statements and code file.
 */
using VBParser;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu.Members
{
    public class MethodDeclaration : SignatureDeclaration
    {
        public MethodDeclaration(StatementCollection statements, CodeFile codeFile)
            : base(statements, codeFile)
        { }

        public override MemberDeclaration NewInstanceOfType()
        {
            return new MethodDeclaration(Statements, this.CodeFile);
        }
    }
}
