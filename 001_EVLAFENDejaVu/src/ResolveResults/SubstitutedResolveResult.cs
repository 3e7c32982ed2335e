/*
 * Resolves a placeholder variable to an initialized value typed by its match substitution, with no
 * type while no substitution is attached; it has no child results.
 */
using System.Collections.Generic;

namespace EVLAFEN.DejaVu.ResolveResults
{
    /// <summary>
    /// Result for a placeholder variable of a match: an initialized value of the substitution's
    /// type.
    /// </summary>
    public class SubstitutedResolveResult : ResolveResult
    {
        public SubstitutedResolveResult(SubstitutedVariableName name)
            : base(name.MatchSubstitution == null ? null : name.MatchSubstitution.Type, true, false, name)
        {
            Name = name;
        }

        public SubstitutedVariableName Name { get; private set; }

        public override string ToString(int indentDepth, int indentWidth)
        {
            // Placeholders: {0} this level's indent, {1} the next level's indent, {2} the type
            // name, {3} the variable name, {4} a line break.
            return string.Format("{0}Substituted variable {3}:{4}{1}{2}", IndentToString(indentDepth * indentWidth), IndentToString((indentDepth + 1) * indentWidth), Type.QualifiedName, Name.Name, System.Environment.NewLine);
        }

        public override IEnumerable<ResolveResult> Children
        {
            get { return new List<ResolveResult>(); }
        }
    }
}
