/*
 * Strings read from the 0x11 reply, from tags 0xF1, 0xF2 and 0xF3.
 */
namespace NextGenLib
{
    public class ProductInfo
    {
        public string SerialNumber { get; set; }
        public string FWVersion { get; set; }
        public string SiteId { get; set; }
    }
}
