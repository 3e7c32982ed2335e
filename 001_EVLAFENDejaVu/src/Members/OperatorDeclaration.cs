/*
 * Describes an operator member: its token and the operator kind derived from it, widening and
 * narrowing flags, and a parameter-type comparison between two operators of the same kind.
 */
using System;
using System.Linq;
using VBParser;

namespace EVLAFEN.DejaVu.Members
{
    public class OperatorDeclaration : SignatureDeclaration
    {
        public OperatorDeclaration(StatementCollection statements,CodeFile codeFile)
            : base(statements,codeFile)
        {
        }

        public override MemberDeclaration NewInstanceOfType()
        {
            return new OperatorDeclaration(Statements,CodeFile);
        }

        public Token OperatorToken { get; set; }

        /// <summary>
        /// Needs OperatorToken to be set; the token type is read as a binary operator.
        /// </summary>
        public OperatorType OperatorType { get { return Parser.GetBinaryOperator(OperatorToken.Type,false); } }
        
        public bool IsWidening { get; set; }

        public bool IsNarrowing { get; set; }

        /// <summary>
        /// Throws on a different operator or parameter count. The first position with differing
        /// types decides: it returns whether other's type is a subtype of this one's or widens to
        /// it, and identical lists return false.
        /// </summary>
        internal bool IsMoreSpecificThen(OperatorDeclaration other)
        {
            if (other.OperatorType != OperatorType || other.ParameterTypes.Count!=ParameterTypes.Count)
                throw new Exception("cannot compare to different operators");

            for (int i = 0; i < ParameterTypes.Count; i++)
            {
                if (other.ParameterTypes[i].Type != ParameterTypes[i].Type)
                    return other.ParameterTypes[i].Type.IsSubTypeOfOrHasWideningTo(ParameterTypes[i].Type);
            }
            return false;
        }
    }
}
