/*
 * Holds the pairing of differing subtrees found when two code fragments are matched.
 * MatchSubstitutionVariable links the two resolve results that stand for one variable, with flags
 * for its role and the one-line source text of each side. MatchSubstitution records the two
 * differing trees, their resolve results and type, and ties itself to a SubstitutedVariableName.
 */
using System.Collections.Generic;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Unify;
using VBParser;

namespace EVLAFEN.DejaVu
{
    public class MatchSubstitutionVariable
    {
        public MatchSubstitutionVariable(ResolveResult first, ResolveResult second, string name)
        {
            First = first;
            Second = second;
            Name = name;
        }

        public ResolveResult First { get; set; }
        public ResolveResult Second { get; set; }

        public bool IsParameter { get; set; }
        public bool IsReturnVariable { get; set; }
        public bool IsDeclaredWithin { get; set; }        
        public string Name { get; set; }
        public TypeDeclaration Type
        {
            // Only the first side's type is reported; the second side's type is not consulted.
            get { return First.Type; }
        }

        public string FirstArgumentToString
        {
            get { return TreeSerializer.SerializeToOneLinedString(First.Tree, true).Trim(); }
        }

        public string SecondArgumentToString
        {
            get { return TreeSerializer.SerializeToOneLinedString(Second.Tree, true).Trim(); }
        }


    }
    public class MatchSubstitution
    {
        public MatchSubstitution(Tree first, Tree second, ResolveResult firstResult, ResolveResult secondResult, TypeDeclaration type, SubstitutedVariableName variableSubstitute)
        {
            First = first;
            Second = second;
            FirstResolveResult = firstResult;
            SecondResolveResult = secondResult;
            Type = type;
            VariableSubstitute = variableSubstitute;
            // The back-reference makes the substitute point to this object, so the argument can't
            // be null and the newest object built with a given substitute is the one it refers to.
            VariableSubstitute.MatchSubstitution = this;
            PotentialNames = new List<string>();
        }

        public Tree First { get; private set; }
        
        public Tree Second { get; private set; }

        public ResolveResult FirstResolveResult { get; private set; }
        
        public ResolveResult SecondResolveResult { get; private set; }
        
        public TypeDeclaration Type { get; private set; }

        public SubstitutedVariableName VariableSubstitute { get; private set; }

        public List<string> PotentialNames { get; private set; }

        public MatchSubstitution CopyWithNewSubstitution(SubstitutedVariableName newSubstitution)
        {
            // Keeps the same trees, results and type with another substitute, which then refers
            // back to the copy; the potential names go into the copy's own list.
            var newMatchSubstitution = new MatchSubstitution(First, Second, FirstResolveResult, SecondResolveResult, Type, newSubstitution);
            newMatchSubstitution.PotentialNames.AddRange(this.PotentialNames);
            return newMatchSubstitution;
        }
    }
}
