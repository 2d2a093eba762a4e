/*
 * Holds a device clock reading as seven raw bytes, which ParseDateTime fills in the order hours,
 * minutes, seconds, weekday, month, day, year.
 */
namespace NextGenLib
{
    public class DateTimeSettings
    {
        public byte Hours { get; set; }
        public byte Minutes { get; set; }
        public byte Seconds { get; set; }
        public byte WeekDay { get; set; }
        public byte Month { get; set; }
        public byte Day { get; set; }
        public byte Year { get; set; }
    }
}
