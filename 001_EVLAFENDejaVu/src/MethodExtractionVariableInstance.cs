/*
 * Records, for one variable declaration, where it is assigned and where it is read relative to a
 * code section. There are six independent flags for before, inside and after that section, all
 * false until a caller sets them.
 */
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu
{

    public class MethodExtractionVariableInstance
    {
        public MethodExtractionVariableInstance(MemberDeclaration variable)
        {
            Variable = variable;
        }

        public MemberDeclaration Variable { get; private set; }
        public bool IsAssignedValueBeforeCodeSection { get; set; }
        public bool IsValueUsedBeforeCodeSection { get; set; }
        public bool IsAssignedValueInCodeSection { get; set; }
        public bool IsValueUsedInCodeSection { get; set; }
        public bool IsAssignedValueAfterCodeSection {get; set; }
        public bool IsValueUsedAfterCodeSection { get; set; }
    }
}
