/*
 * Login status byte from reply commands 0x02 or 0x03, and 0 for any other command.
 */
namespace NextGenLib
{
    public class UserAuthentication
    {
        public byte Status { get; set; }
    }
}
