/*
 * Pairs a declared member with the kind of use made of it; both values are set once in the
 * constructor and exposed read-only.
 */
using EVLAFEN.DejaVu.Members;
using VBParser;

namespace EVLAFEN.DejaVu
{
    public class LocalVariableUsage
    {
        public LocalVariableUsage(MemberDeclaration variable, LocalVariableUsageType usageType)
        {
            Variable = variable;
            UsageType = usageType;
        }

        public MemberDeclaration Variable { get; private set; }
        public LocalVariableUsageType UsageType { get; private set; }
    }
}
