/*
 * Outcome of a reply, where status byte 2 is the only Success shown.
 */
namespace NextGenLib
{
    public enum ResponseStatus
    {
        Success,
        Failure
    }
}
