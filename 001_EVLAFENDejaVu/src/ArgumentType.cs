using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// A call argument as overload resolution sees it: its resolved value, its name ("" when
    /// positional) and whether it is the literal 0.
    /// </summary>
    class ArgumentType
    {
        public ResolveResult ResolveResult { get; set; }
        public bool IsLiteral0 { get; set; }
        public string Name { get; set; }

        public TypeDeclaration Type
        {
            get { return ResolveResult == null ? null : ResolveResult.Type; }
        }
    }
}
