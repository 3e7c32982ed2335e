using VBParser;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// The placeholder name that stands for a value substituted in a match; it links back to its
    /// substitution.
    /// </summary>
    public class SubstitutedVariableName : SimpleName
    {
        public SubstitutedVariableName(string name)
            : base(name, TypeCharacter.None, false, new Span())
        {
        }

        public MatchSubstitution MatchSubstitution { get; set; }
    }
}
