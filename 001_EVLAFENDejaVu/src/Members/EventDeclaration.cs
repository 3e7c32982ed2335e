/*
 * Represents an event member as a signature with statements; NewInstanceOfType builds a new one
 * from the same statements and code file.
 */
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.Members
{
    public class EventDeclaration : SignatureDeclaration
    {
        public EventDeclaration(StatementCollection statements,CodeFile codeFile) : base(statements,codeFile)
        {
        }

        public override MemberDeclaration NewInstanceOfType()
        {
            return new EventDeclaration(this.Statements,this.CodeFile);
        }
    }
}
