/*
 * Groups the two configuration sets read from device replies: FactoryConfig from the tagged 0x05
 * reply and UserConfiguration from the 0x07 reply, which comes in a tagged or a fixed layout. The
 * classes only carry values, so a field whose tag is missing from a reply keeps its C# default,
 * such as null or 0. Two-byte numbers arrive high byte first, while WakeUpTimeInterval and
 * CalibrationGasValue are the four bytes the tests build with BitConverter.
 */
namespace NextGenLib
{
    public class DeviceConfiguration
    {
        public class FactoryConfig
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            /// <summary>
            /// Read from two bytes, high byte first: 0x01, 0x2C gives 300.
            /// </summary>
            public ushort BatchId { get; set; }
            public ushort DeviceAddress { get; set; }
            public byte SensorSelection { get; set; }
            public byte BatteryType { get; set; }
            public byte Model { get; set; }
            public string SerialNumber { get; set; }
            public string FWVersion { get; set; }
        }

        public class UserConfiguration
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public string SiteId { get; set; }
            /// <summary>
            /// Four bytes, built in the tests by BitConverter, so 3600 comes back as 3600.
            /// </summary>
            public uint WakeUpTimeInterval { get; set; }
            public ushort LowAlertLevel { get; set; }
            public ushort MidAlertLevel { get; set; }
            public ushort HighAlertLevel { get; set; }
            public float CalibrationGasValue { get; set; }
            public byte H2SGas { get; set; }
            public byte Temperature { get; set; }
            public byte TempLoggingUnits { get; set; }
            public byte Humidity { get; set; }
            public byte BatteryVoltage { get; set; }
            public byte SensorDiag { get; set; }
            public byte BLEWakeupInterval { get; set; }
            public string BLEName { get; set; }
            public byte Modem { get; set; }
            /// <summary>
            /// Two bytes, high byte first: 0x00, 0x3C gives 60.
            /// </summary>
            public ushort ModemWakeUpInterval { get; set; }
            public byte ModemSignalStrength { get; set; }
            public string SMSAlarmMobileNum1 { get; set; }
            public string SMSAlarmMobileNum2 { get; set; }
            public string SMSAlarmMobileNum3 { get; set; }
            public string SIMPinCurrent { get; set; }
            public string SIMPinNew { get; set; }
            public byte SIMPinUse { get; set; }
            public byte SIMPinChange { get; set; }
            public string FTPPassword { get; set; }
            public string FTPFilePath { get; set; }
            public string FTPServerLink { get; set; }
            public string FTPUserName { get; set; }
            /// <summary>
            /// Two bytes, high byte first: 0x00, 0x16 gives 22.
            /// </summary>
            public ushort SFTPPortNumber { get; set; }
            public string APNSetting { get; set; }
            public string APNUserName { get; set; }
            public string APNPassword { get; set; }
            public ushort RegisterStartAddress { get; set; }
            public byte DeviceID { get; set; }
            public byte BaudRate { get; set; }
            public byte FTPServerType { get; set; }
            public byte AutoLog { get; set; }
            public byte Lock { get; set; }
        }
    }
}
