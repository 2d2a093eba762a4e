/*
 * Builds reply frames byte by byte and checks what each SerialCommunication parser reads from
 * them. Bytes and Frame assemble the frames, and the record builders make download records that
 * are all 28 bytes long. These records follow an 11-byte header that puts '(' at frame index 11.
 * Event and battery-change lines land in static lists shared by all parser instances, so those
 * tests only check that a line is contained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NextGenLib;
using Xunit;

namespace NextGenLib.Tests
{
    public class SerialCommunicationTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own parser.
        /// </summary>
        private readonly SerialCommunication serial = new SerialCommunication();

        /// <summary>
        /// Bytes from parts: a number is one byte, a string its ASCII bytes, a byte array as it is.
        /// </summary>
        private static byte[] Bytes(params object[] parts)
        {
            List<byte> bytes = new List<byte>();
            foreach (object part in parts)
            {
                // Convert.ToByte throws OverflowException for numbers outside 0 to 255, so every
                // numeric part must fit in one byte. A nested object[] is not expanded and would
                // fail at that call too.
                if (part is string text)
                    bytes.AddRange(Encoding.ASCII.GetBytes(text));
                else if (part is byte[] array)
                    bytes.AddRange(array);
                else
                    bytes.Add(Convert.ToByte(part));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// A reply frame: header, length byte, command at index 5, the data from index 6, then
        /// checksum and tail bytes.
        /// </summary>
        private static byte[] Frame(byte command, params object[] data)
        {
            // The layout is 0x7E at index 0, the length at 2, the command at 5 and the data from
            // 6, then 0xA1, 0xA2 and two 0x7E bytes, so a frame is the data length plus 10 bytes.
            // The data object[] is passed to Bytes as its params array itself, so its items are
            // flattened one level.
            byte[] frame = Bytes(0x7E, 0x00, 0x00, 0x00, 0x00, command, Bytes(data), 0xA1, 0xA2, 0x7E, 0x7E);
            // The length byte counts everything but the first three bytes: with 17 data bytes the
            // frame is 27 long and frame[2] is 24.
            frame[2] = (byte)(frame.Length - 3);
            return frame;
        }

        private static byte[] Counted(string text)
        {
            // The length prefix goes through Convert.ToByte, so texts longer than 255 characters
            // throw.
            return Bytes(text.Length, text);
        }

        // The multi-record download header: '(' at index 11 and '\n' at 16.
        private static readonly byte[] DownloadHeader = Bytes(1, 2, 3, 4, 5, "(0123\n");
        /// <summary>
        /// Starts with the same 0xA1, 0xA2 that Frame puts after the data, then ')' and the header
        /// text again; the parser must skip it between records.
        /// </summary>
        private static readonly byte[] InnerHeader = Bytes(0xA1, 0xA2, ")(0123\n");

        private static byte[] SensorRecord(byte minute, float temperature, ushort voltage)
        {
            // The 28 bytes are year 24, month 3, day 9, hour 14, the minute and second 30, then
            // temperature, unit 1, humidity, the voltage high byte first, percentage bytes 0x01
            // 0x02, diag 3, H2S, alarm 4, signal 21 and CR LF. For 3650 the voltage bytes are 0x0E
            // and 0x42. Floats use BitConverter, so they are in the machine's byte order.
            return Bytes(24, 3, 9, 14, minute, 30, BitConverter.GetBytes(temperature), 1, BitConverter.GetBytes(45.25f),
                voltage >> 8, voltage & 0xFF, 0x01, 0x02, 3, BitConverter.GetBytes(1.5f), 4, 21, "\r\n");
        }

        /// <summary>
        /// The values of SensorRecord(5, 23.5f, 3650).
        /// </summary>
        private static void AssertFirstRecord(SensorData record)
        {
            // Month, day and year print with slashes and the time has no zero padding, so minute 5
            // shows as "14:5:30".
            Assert.Equal("3/9/24", record.Date);
            Assert.Equal("14:5:30", record.Time);
            Assert.Equal(new[] { 23.5f, 45.25f, 1.5f }, new[] { record.Temperature, record.Humidity, record.H2SData });
            // The percentage bytes 0x01 then 0x02, read high byte first, give 1 * 256 + 2 = 258.
            Assert.Equal(new ushort[] { 3650, 258 }, new[] { record.BatteryVoltage, record.BatteryPercentage });
            Assert.Equal(new byte[] { 1, 3, 4, 21 }, new[] { record.TempUnit, record.SensorDiag, record.AlarmStatus, record.SignalStrength });
        }

        private static byte[] Property(byte marker, string text)
        {
            // One marker byte, one length byte and the text padded with NULs to 26 characters, 28
            // bytes like a sensor record; the length byte tells how much of the padding is text.
            return Bytes(marker, text.Length, text.PadRight(26, '\0'));
        }

        private static byte[] EventRecord(byte month, string text)
        {
            // The 28 bytes are marker 0xBB, year, month, day, hour, minute, second, the text
            // padded to 19 and CR LF. Month 13 gives an impossible date, which the last test uses
            // to end a download.
            return Bytes(0xBB, 24, month, 9, 14, 5, 30, text.PadRight(19, '\0'), "\r\n");
        }

        /// <summary>
        /// The two-byte-stride layout: each byte followed by a comma.
        /// </summary>
        private static byte[] Csv(byte[] record)
        {
            // Each byte is followed by 44, the ASCII comma, so byte k of the record sits at offset
            // 2k.
            return record.SelectMany(b => new byte[] { b, 44 }).ToArray();
        }

        [Fact]
        public void ParseFactoryConfigDataReadsEveryTag()
        {
            // Tags 0 and 1 are followed by five raw characters with no length byte. Tags 2 and 3
            // take two bytes read high first (0x01 0x2C is 300), tags 4 to 6 take one byte, and
            // tags 7 and 8 take counted strings.
            DeviceConfiguration.FactoryConfig config = serial.ParseFactoryConfigData(Frame(0x05,
                0, "admin", 1, "pass1", 2, 0x01, 0x2C, 3, 0x12, 0x34, 4, 7, 5, 2, 6, 9, 7, Counted("SN1"), 8, Counted("1.02")));
            Assert.Equal("admin", config.UserName);
            Assert.Equal("pass1", config.Password);
            Assert.Equal(300, config.BatchId);
            Assert.Equal(0x1234, config.DeviceAddress);
            Assert.Equal(new byte[] { 7, 2, 9 }, new[] { config.SensorSelection, config.BatteryType, config.Model });
            Assert.Equal("SN1", config.SerialNumber);
            Assert.Equal("1.02", config.FWVersion);
        }

        /// <summary>
        /// Each row is a tag number followed by its value bytes, with the ints left boxed so
        /// ParseUserConfigWithout can unbox tag[0]. Two-byte values are high byte first, so tag 4
        /// is 0x012C = 300, tag 5 is 600, tag 6 is 900, tag 17 is 60 and tag 30 is 22. Tags 3 and 7
        /// use BitConverter.
        /// </summary>
        private static readonly object[][] UserConfigTags =
        {
            new object[] { 0, "user1" }, new object[] { 1, "pwd12" }, new object[] { 2, Counted("SITE-7") },
            new object[] { 3, BitConverter.GetBytes(3600) }, new object[] { 4, 0x01, 0x2C }, new object[] { 5, 0x02, 0x58 },
            new object[] { 6, 0x03, 0x84 }, new object[] { 7, BitConverter.GetBytes(25.5f) }, new object[] { 8, 1 },
            new object[] { 9, 1 }, new object[] { 10, 0 }, new object[] { 11, 1 }, new object[] { 12, 1 }, new object[] { 13, 1 },
            new object[] { 14, 5 }, new object[] { 15, Counted("BLE1") }, new object[] { 16, 2 }, new object[] { 17, 0x00, 0x3C },
            new object[] { 18, 20 }, new object[] { 19, Counted("111") }, new object[] { 20, Counted("222") },
            new object[] { 21, Counted("333") }, new object[] { 22, Counted("1234") }, new object[] { 23, Counted("4321") },
            new object[] { 24, 1 }, new object[] { 25, 0 }, new object[] { 26, Counted("ftppw") }, new object[] { 27, Counted("/logs") },
            new object[] { 28, Counted("ftp.local") }, new object[] { 29, Counted("ftpuser") }, new object[] { 30, 0x00, 0x16 },
            new object[] { 31, Counted("apn") }, new object[] { 32, Counted("apnuser") }, new object[] { 33, Counted("apnpw") },
            new object[] { 34, 0x10, 0x01 }, new object[] { 35, 17 }, new object[] { 36, 3 }, new object[] { 37, 1 },
            new object[] { 38, 1 }, new object[] { 39, 9 }
        };

        private DeviceConfiguration.UserConfiguration ParseUserConfigWithout(int leftOutTag)
        {
            // Drops the row whose tag equals leftOutTag and flattens the rest into one data list.
            // The value -1 matches no row, so all forty tags are sent.
            return serial.ParseUserConfigData(Frame(0x07, UserConfigTags.Where(tag => (int)tag[0] != leftOutTag).SelectMany(tag => tag).ToArray()));
        }

        [Fact]
        public void ParseUserConfigDataReadsTagsZeroToThirtyNine()
        {
            DeviceConfiguration.UserConfiguration config = ParseUserConfigWithout(-1);
            Assert.Equal("user1", config.UserName);
            Assert.Equal("SITE-7", config.SiteId);
            Assert.Equal(3600u, config.WakeUpTimeInterval);
            Assert.Equal(300, config.LowAlertLevel);
            Assert.Equal(25.5f, config.CalibrationGasValue);
            Assert.Equal(2, config.Modem);
            Assert.Equal("1234", config.SIMPinCurrent);
            Assert.Equal(9, config.Lock);
        }

        [Fact]
        public void ParseUserConfigDataLeavesAMissingTagAtItsDefault()
        {
            DeviceConfiguration.UserConfiguration config = ParseUserConfigWithout(5);
            // Without tag 5, MidAlertLevel keeps its default 0, yet tag 6 (900) and the last tag
            // 39 are still read, so the parser goes by tag, not by position.
            Assert.Equal(0, config.MidAlertLevel);
            Assert.Equal(900, config.HighAlertLevel);
            Assert.Equal(9, config.Lock);
        }

        [Fact]
        public void ParseUserConfigDataOldReadsTheFixedLayout()
        {
            // The same values as the tag table, in a fixed order with no tag bytes. The user name
            // and password are five raw characters each, and only one counted PIN string, 4321,
            // follows the three phone numbers.
            DeviceConfiguration.UserConfiguration config = serial.ParseUserConfigDataOld(Frame(0x07, "user1", "pwd12", Counted("SITE-7"),
                BitConverter.GetBytes(3600), 0x01, 0x2C, 0x02, 0x58, 0x03, 0x84, BitConverter.GetBytes(25.5f), 1, 1, 0, 1, 1, 1, 5,
                Counted("BLE1"), 2, 0x00, 0x3C, 20, Counted("111"), Counted("222"), Counted("333"), Counted("4321"), Counted("ftppw"),
                Counted("/logs"), Counted("ftp.local"), Counted("ftpuser"), 0x00, 0x16, Counted("apn"), Counted("apnuser"), Counted("apnpw")));
            Assert.Equal("pwd12", config.Password);
            Assert.Equal("SITE-7", config.SiteId);
            Assert.Equal(3600u, config.WakeUpTimeInterval);
            Assert.Equal(900, config.HighAlertLevel);
            Assert.Equal(25.5f, config.CalibrationGasValue);
            Assert.Equal(5, config.BLEWakeupInterval);
            Assert.Equal(60, config.ModemWakeUpInterval);
            Assert.Equal(22, config.SFTPPortNumber);
            Assert.Equal("apnpw", config.APNPassword);
        }

        [Theory]
        [InlineData(0x02, ResponseStatus.Success)]
        [InlineData(0x01, ResponseStatus.Failure)]
        public void ParseResponseStatusIsSuccessOnlyForTwo(byte status, ResponseStatus expected)
        {
            Assert.Equal(expected, serial.ParseResponseStatus(Frame(0x08, status)));
        }

        [Theory]
        [InlineData(0x01, 0x02, ResponseStatus.Success)]
        [InlineData(0x12, 0x02, ResponseStatus.Success)]
        [InlineData(0x05, 0x02, ResponseStatus.Failure)]
        [InlineData(0x01, 0x03, ResponseStatus.Failure)]
        public void ParseConnectionStatusReadsOnlyConnectionReplies(byte command, byte status, ResponseStatus expected)
        {
            // Command bytes 0x01 and 0x12 both count as connection replies. Another command gives
            // Failure even with status 2, and status 3 fails under a matching command.
            Assert.Equal(expected, serial.ParseConnectionStatus(Frame(command, status)));
        }

        [Theory]
        [InlineData(0x02, 5, 5)]
        [InlineData(0x03, 7, 7)]
        [InlineData(0x04, 7, 0)]
        public void ParseUserAuthenticationDataReadsLoginReplies(byte command, byte status, byte expected)
        {
            // Commands 0x02 and 0x03 copy the status byte, while for command 0x04 it stays at 0.
            Assert.Equal(expected, serial.ParseUserAuthenticationData(Frame(command, status)).Status);
        }

        [Fact]
        public void ParseDateTimeReadsTheClockFields()
        {
            // The seven data bytes map in order to hours, minutes, seconds, weekday, month, day
            // and year, taken as sent.
            DateTimeSettings dateTime = serial.ParseDateTime(Frame(0x09, 14, 35, 50, 3, 12, 25, 26));
            Assert.Equal(new byte[] { 14, 35, 50, 3, 12, 25, 26 },
                new[] { dateTime.Hours, dateTime.Minutes, dateTime.Seconds, dateTime.WeekDay, dateTime.Month, dateTime.Day, dateTime.Year });
        }

        [Theory]
        [InlineData(0x01, DeviceModeStatus.BootMode)]
        [InlineData(0x02, DeviceModeStatus.AppMode)]
        [InlineData(0x03, DeviceModeStatus.Error)]
        [InlineData(0x07, DeviceModeStatus.AppMode)]
        public void ParseDeviceModeStatusMapsTheStatusByte(byte status, DeviceModeStatus expected)
        {
            // Status bytes 1, 2 and 3 map to BootMode, AppMode and Error, and an unlisted value
            // such as 7 falls to AppMode.
            Assert.Equal(expected, serial.ParseDeviceModeStatus(Frame(0x0C, status)));
        }

        [Fact]
        public void ParseProductInfoReadsTheThreeTags()
        {
            // Each tag byte 0xF1, 0xF2 and 0xF3 is followed by a counted string.
            ProductInfo info = serial.ParseProductInfo(Frame(0x11, 0xF1, Counted("SN01"), 0xF2, Counted("1.2"), 0xF3, Counted("S7")));
            Assert.Equal("SN01", info.SerialNumber);
            Assert.Equal("1.2", info.FWVersion);
            Assert.Equal("S7", info.SiteId);
        }

        [Fact]
        public void AnotherCommandLeavesTheDefaults()
        {
            // Each parser checks the command byte at index 5 against its own command (0x05, 0x11
            // and 0x0A here). When it differs, the parser returns an object left at its defaults.
            Assert.Null(serial.ParseFactoryConfigData(Frame(0x06, 0, "admin")).UserName);
            Assert.Null(serial.ParseProductInfo(Frame(0x12, 0xF1, Counted("SN01"))).SerialNumber);
            Assert.Null(serial.ParseSensorData(Frame(0x0B, DownloadHeader, SensorRecord(5, 23.5f, 3650))).SensorDataList);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DownloadDecodesRecordsAndProperties(bool csvCall)
        {
            // The download command is 0x0A. The header, two sensor records and three 28-byte
            // property records follow each other with no separator.
            byte[] frame = Frame(0x0A, DownloadHeader, SensorRecord(5, 23.5f, 3650), SensorRecord(15, -4.75f, 3642),
                Property(0xF1, "SN1234"), Property(0xF2, "1.0.7"), Property(0xF3, "SITE9"));
            // With csvCall true, the same comma-free frame goes to ParseCsvSensorData, and both
            // calls must give the same result.
            DeviceLoggerData data = csvCall ? serial.ParseCsvSensorData(frame) : serial.ParseSensorData(frame);
            Assert.Equal(2, data.SensorDataList.Count);
            AssertFirstRecord(data.SensorDataList[0]);
            Assert.Equal("14:15:30", data.SensorDataList[1].Time);
            Assert.Equal(-4.75f, data.SensorDataList[1].Temperature);
            Assert.Equal(3642, data.SensorDataList[1].BatteryVoltage);
            Assert.Equal(new[] { "SN1234", "1.0.7", "SITE9" }, new[] { data.SerialNumber, data.FWVersion, data.SiteId });
        }

        [Fact]
        public void DownloadAddsEventLines()
        {
            serial.ParseSensorData(Frame(0x0A, DownloadHeader, EventRecord(3, "Door opened")));
            // EventLogLines is static and keeps lines from earlier parses, so the test looks for
            // the line instead of counting. The year byte 24 prints as 2024, and the date and time
            // fields are zero padded.
            Assert.Contains("2024-03-09 14:05:30 Door opened", SerialCommunication.EventParser.EventLogLines);
        }

        [Fact]
        public void DownloadAddsBatteryChangeLines()
        {
            // The 28 bytes are marker 0xCC, six date and time bytes, three ushorts in BitConverter
            // order (10, 500 and 490), the name padded to 13 and CR LF.
            serial.ParseSensorData(Frame(0x0A, DownloadHeader, 0xCC, 24, 3, 9, 14, 5, 30, BitConverter.GetBytes((ushort)10),
                BitConverter.GetBytes((ushort)500), BitConverter.GetBytes((ushort)490), "Lithium".PadRight(13, '\0'), "\r\n"));
            Assert.Contains("2024-03-09 14:05:30 Off: 10 Inst: 500 Log: 490 Lithium", SerialCommunication.BatcParser.BatCLogLines);
        }

        // An unknown marker above 240 (0xF5) is skipped as a property, so the loop goes on, and
        // a repeated 0xF1 keeps the first serial number.
        [Fact(Timeout = 10000)]
        public async Task ParseCsvSensorDataReadsEverySecondByte()
        {
            // Task.Run with the Timeout makes a parse that never returns fail after 10 seconds
            // instead of hanging. This frame has no download header, so the comma-spaced records
            // start right at data index 6.
            DeviceLoggerData data = await Task.Run(() => serial.ParseCsvSensorData(Frame(0x0A, Csv(Property(0xF1, "SN77")),
                Csv(Property(0xF5, "X")), Csv(Property(0xF1, "SN88")), Csv(SensorRecord(5, 23.5f, 3650)))));
            Assert.Equal("SN77", data.SerialNumber);
            AssertFirstRecord(Assert.Single(data.SensorDataList));
        }

        [Theory]
        [InlineData(17, false)]
        [InlineData(18, true)]
        public void DownloadOf27BytesOrFewerIsNotDecoded(int dataLength, bool decoded)
        {
            // Frame adds 10 bytes, so 17 data bytes give a 27-byte frame that leaves
            // SensorDataList null, while 18 zero bytes give 28 bytes and a non-null list.
            Assert.Equal(decoded, serial.ParseSensorData(Frame(0x0A, new byte[dataLength])).SensorDataList != null);
        }

        [Fact]
        public void DownloadSkipsAnInnerBlockHeader()
        {
            // InnerHeader sits between the two records, and the second record must still decode
            // with its own time and temperature.
            DeviceLoggerData data = serial.ParseSensorData(Frame(0x0A, DownloadHeader, SensorRecord(5, 23.5f, 3650), InnerHeader,
                SensorRecord(15, -4.75f, 3642)));
            Assert.Equal(2, data.SensorDataList.Count);
            Assert.Equal("14:15:30", data.SensorDataList[1].Time);
            Assert.Equal(-4.75f, data.SensorDataList[1].Temperature);
        }

        [Fact]
        public void DownloadKeepsTheFirstSerialNumber()
        {
            // A second 0xF1 property does not overwrite the serial number already read.
            DeviceLoggerData data = serial.ParseSensorData(Frame(0x0A, DownloadHeader, Property(0xF1, "FIRST"), Property(0xF1, "SECOND")));
            Assert.Equal("FIRST", data.SerialNumber);
        }

        [Fact]
        public void DownloadEndsAtAnImpossibleEventDateAndKeepsTheRecordsBefore()
        {
            // The month-13 event record stops the decoding: the record before it is kept and the
            // one after it is never read.
            DeviceLoggerData data = serial.ParseSensorData(Frame(0x0A, DownloadHeader, SensorRecord(5, 23.5f, 3650), EventRecord(13, "Bad month"),
                SensorRecord(15, -4.75f, 3642)));
            Assert.Equal("14:5:30", Assert.Single(data.SensorDataList).Time);
        }
    }
}
