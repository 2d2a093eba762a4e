/*
 * Device mode from the 0x0C reply, where unknown status bytes map to AppMode.
 */
namespace NextGenLib
{
    public enum DeviceModeStatus
    {
        BootMode,
        AppMode,
        Error
    }
}
