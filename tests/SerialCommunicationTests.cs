using System.Collections.Generic;
using NextGenLib;
using Xunit;

namespace NextGenLib.Tests
{
    public class SerialCommunicationTests
    {
        private readonly SerialCommunication serial = new SerialCommunication();

        /// <summary>
        /// A reply frame: header, length byte, command at index 5, the data from index 6, then
        /// checksum and tail bytes.
        /// </summary>
        private static byte[] Frame(byte command, params byte[] data)
        {
            List<byte> frame = new List<byte> { 0x7E, 0x00, (byte)(data.Length + 7), 0x00, 0x00, command };
            frame.AddRange(data);
            frame.AddRange(new byte[] { 0xA1, 0xA2, 0x7E, 0x7E });
            return frame.ToArray();
        }

        [Fact]
        public void ParseDateTimeReadsTheClockFields()
        {
            DateTimeSettings dateTime = serial.ParseDateTime(Frame(0x09, 14, 35, 50, 3, 12, 25, 26));
            Assert.Equal(new byte[] { 14, 35, 50, 3, 12, 25, 26 },
                new[] { dateTime.Hours, dateTime.Minutes, dateTime.Seconds, dateTime.WeekDay, dateTime.Month, dateTime.Day, dateTime.Year });
        }
    }
}
