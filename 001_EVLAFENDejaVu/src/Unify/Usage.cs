/*
 * Five usage states, implicitly numbered zero through four in declared order.
 */
namespace EVLAFEN.DejaVu.Unify
{
    public enum Usage
    {
        FirstWritten,
        FirstRead,
        Declared,
        IndecisivelyUsed,
        NotUsed
    }
}
