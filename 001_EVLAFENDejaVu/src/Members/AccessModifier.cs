/*
 * Access levels, each with a Description attribute holding its text; the default None has an empty
 * description.
 */
using System.ComponentModel;

using VBParser;

namespace EVLAFEN.DejaVu.Members
{
    public enum AccessModifier
    {
        [Description("")] None,
        [Description("Public")] Public,
        [Description("Private")] Private,
        [Description("Protected")] Protected,
        [Description("Friend")] Friend,
        [Description("ProtectedFriend")] ProtectedFriend
    }
}
