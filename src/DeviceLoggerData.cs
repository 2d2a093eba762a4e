/*
 * Result of a download parse: the header strings from properties 0xF1 to 0xF3 and the sensor
 * records, with SensorDataList null when nothing was decoded.
 */
using System.Collections.Generic;
namespace NextGenLib
{
    public class DeviceLoggerData
    {
        public string SerialNumber { get; set; }
        public string FWVersion { get; set; }
        public string SiteId { get; set; }
        public List<SensorData> SensorDataList { get; set; }
    }
}
