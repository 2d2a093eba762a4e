/*
 * One decoded download record. Date and Time are built without padding, such as "3/9/24" and
 * "14:5:30". BatteryVoltage and BatteryPercentage come from two bytes each, high byte first, and
 * the three floats from four bytes each.
 */
namespace NextGenLib
{
    public class SensorData
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public float Temperature { get; set; }
        public byte TempUnit { get; set; }
        public float Humidity { get; set; }
        public ushort BatteryVoltage { get; set; }
        public ushort BatteryPercentage { get; set; }
        public byte SensorDiag { get; set; }
        public float H2SData { get; set; }
        public byte AlarmStatus { get; set; }
        public byte SignalStrength { get; set; }
    }
}
