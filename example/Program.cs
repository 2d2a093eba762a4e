/*
 * Turns the command-line arguments into a byte frame, one hex byte per argument, and passes it to
 * SerialCommunication.ParseSensorData, then prints the decoded header fields and each sensor
 * record. The event and battery-change lines come from static lists on SerialCommunication that
 * the same parse call fills, so they must be read after it.
 */
using System;
using System.Globalization;
using NextGenLib;

namespace NextGenLib.Example
{
    /// <summary>
    /// Decodes one sensor-data download frame given as hex bytes, for example
    /// dotnet run --project example -- 7E 00 2A ...
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            byte[] frame = new byte[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // NumberStyles.HexNumber takes digits such as 7E without a 0x prefix. A bad digit
                // throws FormatException, and a value above FF throws OverflowException, which
                // ends the program.
                frame[i] = byte.Parse(args[i], NumberStyles.HexNumber);
            }
            DeviceLoggerData loggerData = new SerialCommunication().ParseSensorData(frame);
            Console.WriteLine("Serial number: " + loggerData.SerialNumber);
            Console.WriteLine("Firmware: " + loggerData.FWVersion);
            Console.WriteLine("Site id: " + loggerData.SiteId);
            // The list stays null when the frame was not decoded, for example for a command other
            // than 0x0A or a frame of 27 bytes or fewer.
            if (loggerData.SensorDataList != null)
            {
                foreach (SensorData sd in loggerData.SensorDataList)
                {
                    Console.WriteLine($"{sd.Date} {sd.Time} temperature {sd.Temperature} unit {sd.TempUnit} humidity {sd.Humidity} battery {sd.BatteryVoltage} {sd.BatteryPercentage}% diag {sd.SensorDiag} H2S {sd.H2SData} alarm {sd.AlarmStatus} signal {sd.SignalStrength}");
                }
            }
            foreach (string line in SerialCommunication.EventParser.EventLogLines)
            {
                Console.WriteLine("Event: " + line);
            }
            foreach (string line in SerialCommunication.BatcParser.BatCLogLines)
            {
                Console.WriteLine("Battery change: " + line);
            }
        }
    }
}
