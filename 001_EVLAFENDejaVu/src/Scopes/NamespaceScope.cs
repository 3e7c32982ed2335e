/*
 * A namespace scope that adds nothing beyond the base Scope.
 */
using EVLAFEN.DejaVu.Types;
using VBParser;

namespace EVLAFEN.DejaVu.Scopes
{
    public class NamespaceScope : Scope
    {
       public NamespaceScope() : base() { }
    }
}
