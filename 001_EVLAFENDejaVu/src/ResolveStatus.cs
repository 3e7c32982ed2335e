/*
 * Resolve states from None to Done, numbered zero to six in declared order.
 */
namespace EVLAFEN.DejaVu
{
    public enum ResolveStatus
    {
        None, ScopeBuilding, ReferenceResolving, TypeScanning, TypeBuilding,
        Resolving, Done
    }
}
