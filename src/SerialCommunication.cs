/*
 * Turns reply frames from a device into configuration, status, clock, product and sensor-log
 * objects. Most parsers first check byte 5 against one reply code, and all of them read their
 * payload from index 6 onward. Each parser returns a freshly created object whose fields stay at
 * their defaults when the code does not match. Configuration and product replies are chains of
 * optional fields, each led by an id byte that is accepted only in ascending order. Sensor-log
 * replies are either fixed-size binary slots or the same record with a spacer byte after each
 * value. Event and battery-change slots found in the binary log are appended as text to two static
 * lists shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace NextGenLib
{
    /// <summary>
    /// Each public Parse method is independent. It takes one complete frame, keeps no position
    /// between calls and returns a new object, so the methods can be called in any order. The only
    /// shared state is the pair of static log lists in the nested classes, which the binary
    /// sensor-log path appends to.
    /// </summary>
    public class SerialCommunication
    {
        public byte Header;
        /// <summary>
        /// Reads reply code 0x05 as up to nine optional fields with ids 0 to 8, tested in ascending
        /// order. On a match the field is decoded and bufIndex moves past it; otherwise bufIndex
        /// stays put and the next id is tested at the same byte. Example: ids 0, 1, 3 read three
        /// fields with 2 absent. Ids 0, 4, 2 read fields 0 and 4, then test byte 2 against 5 to 8,
        /// so nothing more is read.
        /// </summary>
        public DeviceConfiguration.FactoryConfig ParseFactoryConfigData(byte[] buffer)
        {
            // Index 6 is the first payload byte after the reply code at index 5. Once the code
            // matches, the id of every next field is read, so the buffer must extend at least one
            // byte beyond the last field present. Otherwise the read throws
            // IndexOutOfRangeException.
            int bufIndex = 6;
            DeviceConfiguration.FactoryConfig fconfig = new DeviceConfiguration.FactoryConfig();
            if (buffer[5] == 0x05)
            {
                // Converting the byte to decimal text and parsing it back gives the byte's own
                // value, 0 to 255, so this parse cannot fail; hexval is simply the id byte.
                string str = buffer[bufIndex].ToString();
                short hexval = short.Parse(str);
                if (hexval == 0)
                {
                    fconfig.UserName = string.Empty;
                    // The user name is the five bytes at offsets 1 to 5 after the id. Each byte's
                    // decimal text is passed to Utilities.GetNameFromBuffer and the results are
                    // concatenated. With the id at index 6, the name occupies indices 7 to 11.
                    for (int i = 1; i < 6; i++)
                    {
                        fconfig.UserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    // Six bytes in all, the id plus five, so the next id is read at index 12 when
                    // the name opened the payload.
                    bufIndex = bufIndex + 6;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                // The password has the same fixed layout as the user name: id 1 followed by
                // exactly five bytes, six in total.
                if (hexval == 1)
                {
                    fconfig.Password = string.Empty;
                    for (int i = 1; i < 6; i++)
                    {
                        fconfig.Password += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + 6;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                if (hexval == 2)
                {
                    bufIndex++;
                    // Two-byte values are big-endian: the first byte is shifted into the high
                    // half. For bytes 0x01 then 0x2C the result is 256 + 44 = 300, and bufIndex
                    // then moves past both bytes.
                    fconfig.BatchId = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                    bufIndex = bufIndex + 2;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                if (hexval == 3)
                {
                    bufIndex++;
                    fconfig.DeviceAddress = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                    bufIndex = bufIndex + 2;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                // Ids 4 to 6 each carry one raw byte, copied without conversion, so each such
                // field takes two bytes including its id.
                if (hexval == 4)
                {
                    bufIndex++;
                    fconfig.SensorSelection = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                if (hexval == 5)
                {
                    bufIndex++;
                    fconfig.BatteryType = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                if (hexval == 6)
                {
                    bufIndex++;
                    fconfig.Model = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                if (hexval == 7)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    // From id 7 on, fields are length-prefixed: the byte after the id is the
                    // character count and the characters follow it. For an id at 30 with length 3,
                    // the length is at 31, the characters at 32 to 34, and the next id is read at
                    // 35. A length of 0 leaves the field as an empty string.
                    int len1 = int.Parse(str);
                    fconfig.SerialNumber = string.Empty;
                    for (int i = 1; i <= len1; i++)
                    {
                        fconfig.SerialNumber += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len1 + 1;
                }
                str = buffer[bufIndex].ToString();
                hexval = short.Parse(str);
                // Id 8 repeats the length-prefixed layout of id 7; after it, no further id is
                // tested.
                if (hexval == 8)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    int len1 = int.Parse(str);
                    fconfig.FWVersion = string.Empty;
                    for (int i = 1; i <= len1; i++)
                    {
                        fconfig.FWVersion += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len1 + 1;
                }
            }
            return fconfig;
        }
        /// <summary>
        /// Reads reply code 0x07 in a fixed order with no id bytes, so every field is expected and
        /// each is decoded where the previous one ended. One wrong length byte therefore shifts
        /// every field after it. ParseUserConfigData reads the same reply code with an id byte
        /// before each optional field instead.
        /// </summary>
        public DeviceConfiguration.UserConfiguration ParseUserConfigDataOld(byte[] buffer)
        { 
            int bufIndex = 6;
            DeviceConfiguration.UserConfiguration userConfig = new DeviceConfiguration.UserConfiguration();
            if (buffer[5] == 0x07)
            {
                string str;
                int len;
                userConfig.UserName = string.Empty;
                // User name and password are five bytes each with no id or length, at indices 6 to
                // 10 and 11 to 15. This loop runs 0 to 4, unlike the id-led form, which runs 1 to
                // 5 past the id.
                for (int i = 0; i < 5; i++)
                {
                    userConfig.UserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex += 5; 
                userConfig.Password = string.Empty;
                for (int i = 0; i < 5; i++)
                {
                    userConfig.Password += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex += 5; 
                // SiteId is the first length-prefixed field, with its length byte at 16. With
                // length 4, the characters are at 17 to 20 and bufIndex becomes 21.
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SiteId = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SiteId += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                // Four bytes are copied in frame order and handed to Utilities.BytesToInt32, so
                // the byte order applied is that helper's. In the default unchecked context, the
                // cast to uint keeps the bit pattern of a negative result as a large unsigned
                // value.
                byte[] intData = new byte[4];
                intData[0] = buffer[bufIndex];
                intData[1] = buffer[bufIndex + 1];
                intData[2] = buffer[bufIndex + 2];
                intData[3] = buffer[bufIndex + 3];
                userConfig.WakeUpTimeInterval = (uint)Utilities.BytesToInt32(intData);
                bufIndex = bufIndex + 4;
                // The three alert levels are consecutive big-endian 16-bit values, six bytes in
                // total.
                userConfig.LowAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
                userConfig.MidAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
                userConfig.HighAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;

                // The calibration value is four bytes in frame order converted by
                // Utilities.ByteToSingle.
                byte[] singleData = new byte[4];
                singleData[0] = buffer[bufIndex];
                singleData[1] = buffer[bufIndex + 1];
                singleData[2] = buffer[bufIndex + 2];
                singleData[3] = buffer[bufIndex + 3];
                userConfig.CalibrationGasValue = Utilities.ByteToSingle(singleData);
                bufIndex = bufIndex + 4;

                // Seven single-byte settings follow in this fixed order, each copied as a raw byte
                // with no id in front.
                userConfig.H2SGas = buffer[bufIndex];
                bufIndex++;
                userConfig.Temperature = buffer[bufIndex];
                bufIndex++;
                userConfig.TempLoggingUnits = buffer[bufIndex];
                bufIndex++;
                userConfig.Humidity = buffer[bufIndex];
                bufIndex++;
                userConfig.BatteryVoltage = buffer[bufIndex];
                bufIndex++;
                userConfig.SensorDiag = buffer[bufIndex];
                bufIndex++;
                userConfig.BLEWakeupInterval = buffer[bufIndex];
                bufIndex++;
                // BLEName's length byte follows the seven single-byte settings directly; its
                // characters come next.
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.BLEName = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.BLEName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                userConfig.Modem = buffer[bufIndex];
                bufIndex++;
                // The modem wake-up interval is big-endian 16-bit, like the alert levels, and sits
                // between two single-byte modem fields.
                userConfig.ModemWakeUpInterval = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
                userConfig.ModemSignalStrength = buffer[bufIndex];
                bufIndex++;
                // From here most fields repeat the pattern of a length byte followed by its
                // characters. Each advance of len + 1 lands bufIndex on the next field's length
                // byte or value.
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum1 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum1 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum2 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum2 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum3 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum3 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                // This fixed layout carries only the new SIM PIN. The id-led layout also carries
                // the current PIN and two flag bytes, ids 22, 24 and 25.
                userConfig.SIMPinNew = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SIMPinNew += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPPassword = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPPassword += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPFilePath = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPFilePath += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPServerLink = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPServerLink += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPUserName = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPUserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                // The SFTP port is a big-endian 16-bit value placed between the FTP user name and
                // the APN strings.
                userConfig.SFTPPortNumber = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNSetting = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNSetting += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNUserName = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNUserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNPassword = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNPassword += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
                bufIndex += 4; // To Bypass CheckSum Low and High, Tail1 And Tail2
            }
            return userConfig;     
        }

        public bool onetime_details = false;
        /// <summary>
        /// Reads the same 0x07 reply as ParseUserConfigDataOld, but with each field led by an id
        /// from 0 to 39, tested in ascending order, so a device may omit any field. Fields not sent
        /// keep the defaults of the new UserConfiguration. As in ParseFactoryConfigData, an id
        /// lower than the last one tested is left unread, and so is everything after it.
        /// </summary>
        public DeviceConfiguration.UserConfiguration ParseUserConfigData(byte[] buffer)
        {

            int bufIndex = 6;
            DeviceConfiguration.UserConfiguration userConfig = new DeviceConfiguration.UserConfiguration();
            if (buffer[5] == 0x07)
            {
                string str = buffer[bufIndex].ToString();
                int len;
                short cmdid = short.Parse(str);
                // Id 0 has five name bytes at offsets 1 to 5 after the id, then bufIndex advances
                // 6.
                if (cmdid == 0)
                {
                    userConfig.UserName = string.Empty;
                        for (int i = 1; i < 6; i++)
                        {
                            userConfig.UserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                        }
                        bufIndex = bufIndex + 6; 
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 1)
                {
                    userConfig.Password = string.Empty;
                    for (int i = 1; i < 6; i++)
                    {
                        userConfig.Password += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + 6; 

                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                // Id 2 is length-prefixed: bufIndex moves onto the length byte, the characters
                // follow at +1 to +len, and bufIndex ends len + 1 past the length byte. For length
                // 5 at index 19, the characters are at 20 to 24 and the next id is read at 25.
                if (cmdid == 2)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    len = int.Parse(str);
                    userConfig.SiteId = string.Empty;
                    for (int i = 1; i <= len; i++)
                    {
                        userConfig.SiteId += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len + 1;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                // Id 3 carries four bytes, passed to Utilities.BytesToInt32 and cast to uint; five
                // bytes with the id.
                if (cmdid == 3)
                {
                    bufIndex++;
                    byte[] intData = new byte[4];
                    intData[0] = buffer[bufIndex];
                    intData[1] = buffer[bufIndex + 1];
                    intData[2] = buffer[bufIndex + 2];
                    intData[3] = buffer[bufIndex + 3];
                    userConfig.WakeUpTimeInterval = (uint)Utilities.BytesToInt32(intData);
                    bufIndex = bufIndex + 4; 
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                // Ids 4 to 6 are big-endian 16-bit levels, three bytes each with the id. For
                // example, bytes 0x00, 0x64 give 100.
                if (cmdid == 4)
                {
                    bufIndex++;
                    userConfig.LowAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                    bufIndex = bufIndex + 2; 
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 5)
                {
                    bufIndex++;
                    userConfig.MidAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                    bufIndex = bufIndex + 2; 
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 6)
                {
                    bufIndex++;
                    userConfig.HighAlertLevel = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                    bufIndex = bufIndex + 2; 
                }
                // Id 7 is a four-byte value converted by Utilities.ByteToSingle, five bytes with
                // the id.
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 7)
                {
                    bufIndex++;
                    byte[] singleData = new byte[4];
                    singleData[0] = buffer[bufIndex];
                    singleData[1] = buffer[bufIndex + 1];
                    singleData[2] = buffer[bufIndex + 2];
                    singleData[3] = buffer[bufIndex + 3];
                    userConfig.CalibrationGasValue = Utilities.ByteToSingle(singleData);
                    bufIndex = bufIndex + 4;
                }

                // Ids 8 to 14 are single raw bytes: the id, then the value, two bytes per field.
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 8)
                {
                    bufIndex++;
                    userConfig.H2SGas = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 9)
                {
                    bufIndex++;
                    userConfig.Temperature = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 10)
                {
                    bufIndex++;
                    userConfig.TempLoggingUnits = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 11)
                {
                    bufIndex++;
                    userConfig.Humidity = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 12)
                {
                    bufIndex++;
                    userConfig.BatteryVoltage = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 13)
                {
                    bufIndex++;
                    userConfig.SensorDiag = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                if (cmdid == 14)
                {
                    bufIndex++;
                    userConfig.BLEWakeupInterval = buffer[bufIndex];
                    bufIndex++;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                // Id 15 is the length-prefixed BLE name. The same pattern serves ids 19 to 23, 26
                // to 29 and 31 to 33.
                if (cmdid == 15)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    len = int.Parse(str);
                    userConfig.BLEName = string.Empty;
                    for (int i = 1; i <= len; i++)
                    {
                        userConfig.BLEName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len + 1;
                }
                str = buffer[bufIndex].ToString();
                cmdid = short.Parse(str);
                // Ids 16 and 18 are single raw bytes, and id 17 between them is a big-endian
                // 16-bit interval.
                if (cmdid == 16)
            {
                bufIndex++;
                userConfig.Modem = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 17)
            {
                bufIndex++;
                userConfig.ModemWakeUpInterval = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 18)
            {
                bufIndex++;
                userConfig.ModemSignalStrength = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 19)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum1 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum1 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 20)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum2 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum2 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 21)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SMSAlarmMobileNum3 = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SMSAlarmMobileNum3 += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            // Ids 22 and 23 hold the current and new SIM PINs as separate strings. Ids 24 and 25
            // that follow are single raw bytes.
            if (cmdid == 22)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SIMPinCurrent = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SIMPinCurrent += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 23)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.SIMPinNew = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.SIMPinNew += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid ==24)
            {
                bufIndex++;
                userConfig.SIMPinUse= buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 25)
            {
                bufIndex++;
                userConfig.SIMPinChange = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 26)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPPassword = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPPassword += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 27)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPFilePath = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPFilePath += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 28)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPServerLink = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPServerLink += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 29)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.FTPUserName = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.FTPUserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            // Id 30 is the 16-bit big-endian port, three bytes with the id.
            if (cmdid == 30)
            {
                bufIndex++;
                userConfig.SFTPPortNumber = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 31)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNSetting = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNSetting += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 32)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNUserName = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNUserName += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 33)
            {
                bufIndex++;
                str = buffer[bufIndex].ToString();
                len = int.Parse(str);
                userConfig.APNPassword = string.Empty;
                for (int i = 1; i <= len; i++)
                {
                    userConfig.APNPassword += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                }
                bufIndex = bufIndex + len + 1;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            // Id 34 is a big-endian 16-bit start address; ids 35 to 39 after it are single raw
            // bytes, two bytes each with the id.
            if (cmdid == 34)
            {
                bufIndex++;
                userConfig.RegisterStartAddress = (ushort)((buffer[bufIndex] << 8) | buffer[bufIndex + 1]);
                bufIndex = bufIndex + 2;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 35)
            {
                bufIndex++;
                userConfig.DeviceID = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 36)
            {
                bufIndex++;
                userConfig.BaudRate = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 37)
            {
                bufIndex++;
                userConfig.FTPServerType = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 38)
            {
                bufIndex++;
                userConfig.AutoLog = buffer[bufIndex];
                bufIndex++;
            }
            str = buffer[bufIndex].ToString();
            cmdid = short.Parse(str);
            if (cmdid == 39)
            {
                bufIndex++;
                userConfig.Lock = buffer[bufIndex];
                bufIndex++;
            }
        }
            // The last id tested is 39, and any bytes after that field are not examined.
            return userConfig;
        }

        /// <summary>
        /// Reads byte 6 without checking the reply code in byte 5. A value of 0x02 maps to Success
        /// and any other value to Failure, so the initial Success is always overwritten. A buffer
        /// of fewer than 7 bytes throws IndexOutOfRangeException.
        /// </summary>
        public ResponseStatus ParseResponseStatus(byte[] buffer)
        {
            ushort bufindex = 6;
            ResponseStatus commStatus = ResponseStatus.Success;
            byte status = buffer[bufindex];
            if (status == 0x02)
                commStatus = ResponseStatus.Success;
            else
                commStatus = ResponseStatus.Failure;
        return commStatus;
        }

        /// <summary>
        /// Accepts two reply codes, 0x01 and 0x12, and reports Success only when byte 6 is 0x02.
        /// For any other reply code, byte 6 is not read, status stays 0 and the result is Failure.
        /// </summary>
        public ResponseStatus ParseConnectionStatus(byte[] buffer)
        {
            int bufIndex = 6;
            ResponseStatus responseStatus = ResponseStatus.Failure;
            byte status = 0;
            if (buffer[5] == 0x01|| buffer[5] == 0x12)
            {
            status = buffer[bufIndex];
            }
            if (status == 0x02)
                responseStatus = ResponseStatus.Success;
            return responseStatus;
        }

        /// <summary>
        /// For reply code 0x02 or 0x03, the raw byte 6 is stored as Status. For any other code,
        /// Status keeps the default of the new UserAuthentication.
        /// </summary>
        public UserAuthentication ParseUserAuthenticationData(byte[] buffer)
        {
            int bufIndex = 6;
            UserAuthentication UserAuth = new UserAuthentication();
            if (buffer[5] == 0x02 || buffer[5] == 0x03)
            {
                UserAuth.Status = buffer[bufIndex];
            }
            return UserAuth;
        }

        /// <summary>
        /// For reply code 0x09, seven consecutive raw bytes from index 6 fill hours, minutes,
        /// seconds, weekday, month, day and year in that order. They are copied without range
        /// checks or conversion.
        /// </summary>
        public DateTimeSettings ParseDateTime(byte[] buffer)
        {
            int bufIndex = 6;
            DateTimeSettings dateTime = new DateTimeSettings();
            if (buffer[5] == 0x09)
            {
                dateTime.Hours = buffer[bufIndex];
                bufIndex++;
                dateTime.Minutes = buffer[bufIndex];
                bufIndex++;
                dateTime.Seconds = buffer[bufIndex];
                bufIndex++;
                dateTime.WeekDay = buffer[bufIndex];
                bufIndex++;
                dateTime.Month = buffer[bufIndex];
                bufIndex++;
                dateTime.Day = buffer[bufIndex];
                bufIndex++;
                // The year is kept as the single raw byte; unlike the event and battery slots in
                // the sensor log, no 2000 is added here.
                dateTime.Year = buffer[bufIndex];
            }
            return dateTime;
        }
    
        /// <summary>
        /// Always decodes with the binary slot parser, whatever the layout. Buffers of 27 bytes or
        /// fewer are not inspected and give an empty DeviceLoggerData.
        /// </summary>
        public DeviceLoggerData ParseSensorData(byte[] buffer)
        {
            DeviceLoggerData loggerData = new DeviceLoggerData();
            int length = buffer.Length;

        if (length > 27)
          {
             loggerData = DeriveSensorDataList(buffer);
          }
          return loggerData;
       }

        /// <summary>
        /// Chooses between the two sensor-log layouts by looking for a comma byte near the start,
        /// then hands the whole buffer to the matching parser. Like ParseSensorData, it returns an
        /// empty object for buffers of 27 bytes or fewer. That minimum also keeps IsCsvSensorData,
        /// which reads up to index 27, inside the buffer.
        /// </summary>
        public DeviceLoggerData ParseCsvSensorData(byte[] buffer)
        {
            DeviceLoggerData loggerData = new DeviceLoggerData();
            int length = buffer.Length;
            ushort dataLength = (ushort)(buffer[2] + 3);
            if (length > 27)
            {
                // No comma found selects the binary layout. A comma at any odd index from 7 to 27
                // selects the spaced layout read by DeriveFtpSensorDataList.
                if (!IsCsvSensorData(buffer))


                    loggerData = DeriveSensorDataList(buffer);
                else
                    loggerData = DeriveFtpSensorDataList(buffer);
            }
            return loggerData;
        }

        /// <summary>
        /// Maps byte 6 to a mode without checking byte 5: 0x01 is BootMode, 0x02 is AppMode and
        /// 0x03 is Error. Any other value falls back to AppMode, the same as 0x02.
        /// </summary>
        public DeviceModeStatus ParseDeviceModeStatus(byte[] buffer)
        {
            ushort bufindex = 6;
            DeviceModeStatus modeStatus = DeviceModeStatus.AppMode;
            byte status = buffer[bufindex];
            if (status == 0x01)
                modeStatus = DeviceModeStatus.BootMode;
            else if (status == 0x02)
                modeStatus = DeviceModeStatus.AppMode;
            else if (status == 0x03)
                modeStatus = DeviceModeStatus.Error;
            return modeStatus;
        }

        /// <summary>
        /// For reply code 0x11, reads up to three length-prefixed strings with ids 0xF1, 0xF2 and
        /// 0xF3, tested in that order. An absent id is passed over and the next id is tested at the
        /// same byte. The id is compared as a number, so 0xF1 matches a byte of value 241.
        /// </summary>
        public ProductInfo ParseProductInfo(byte[] buffer)
        {
            int bufIndex = 6;
            ProductInfo productInfo = new ProductInfo();
            if (buffer[5] == 0x11)
            {
                string str = buffer[bufIndex].ToString();
                short propertyId = short.Parse(str);
                int len;
                if (propertyId == 0xF1)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    len = int.Parse(str);
                    productInfo.SerialNumber = string.Empty;
                    for (int i = 1; i <= len; i++)
                    {
                        productInfo.SerialNumber += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    // With the id at 6 and a length of 8 at 7, the characters are read from 8 to
                    // 15 and the next id is read at 16.
                    bufIndex = bufIndex + len + 1;
                }
                str = buffer[bufIndex].ToString();
                propertyId = short.Parse(str);
                if (propertyId == 0xF2)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    len = int.Parse(str);
                    productInfo.FWVersion = string.Empty;
                    for (int i = 1; i <= len; i++)
                    {
                        productInfo.FWVersion += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len + 1;
                }
                str = buffer[bufIndex].ToString();
                propertyId = short.Parse(str);
                if (propertyId == 0xF3)
                {
                    bufIndex++;
                    str = buffer[bufIndex].ToString();
                    len = int.Parse(str);
                    productInfo.SiteId = string.Empty;
                    for (int i = 1; i <= len; i++)
                    {
                        productInfo.SiteId += Utilities.GetNameFromBuffer(buffer[bufIndex + i].ToString());
                    }
                    bufIndex = bufIndex + len + 1;
                }
            }
            return productInfo;
        }

        /// <summary>
        /// Holds the battery-change lines produced by DeriveSensorDataList. The list is static, so
        /// it is shared by all SerialCommunication instances, and this class only appends to it.
        /// The private setter keeps outside code from replacing the list, but not from adding to it
        /// or clearing it.
        /// </summary>
        public class BatcParser
        {
            public static List<string> BatCLogLines { get; private set; } = new List<string>();
        }
        /// <summary>
        /// Holds event lines of the form timestamp then text, appended by DeriveSensorDataList. It
        /// is shared statically on the same terms as BatCLogLines.
        /// </summary>
        public class EventParser
        {
            public static List<string> EventLogLines { get; private set; } = new List<string>();
        }
        /// <summary>
        /// Walks a binary sensor-log reply slot by slot. The first byte of a slot selects its kind:
        /// 0xF1 to 0xF4 is a product property, 0xBB an event, 0xCC a battery change, and any other
        /// value a sensor reading. Every kind is read from a 26-byte slot, and the walk then
        /// advances 28 bytes. An exception ends the walk, and what was gathered up to that point is
        /// returned.
        /// </summary>
        private DeviceLoggerData DeriveSensorDataList(byte[] buffer)

            {
    var logger = new DeviceLoggerData();
    var sensorDatalist = new List<SensorData>();

    // The walk runs inside try, so an impossible timestamp in an event or battery slot stops
    // parsing rather than throwing to the caller.
    try
    {
        int buf;
        int BufferLength = buffer.Length;

        // Index where valid sensor data starts
        if (BufferLength == 11) buf = 6;
        else if (BufferLength > 11 && (buffer[11] == 0x28 && buffer[16] == 0x0A)) buf = 17;
        else buf = 6;

                // Only reply code 0x0A with more than 11 bytes is walked. Otherwise SensorDataList
                // is never assigned and keeps the default of the new DeviceLoggerData.
                if (buffer[5] == 0x0A && BufferLength > 11)
                {
        // A slot is read only when all 26 of its bytes fit. For a 62-byte buffer starting at 6,
        // slots start at 6 and 34, and the walk stops at 62 because 62 + 26 exceeds the length.
        while (buf + 26 <= BufferLength)
                    {
                        if (buffer[buf + 2] == 41 && buf + 2 == (BufferLength - 9)) { break; }
                        // When buf + 2 holds 41, buf + 3 holds 40 and buf + 8 holds 10, the nine
                        // bytes from buf are skipped. The loop then re-checks the bounds at the
                        // new position.
                        if (buffer[buf + 2] == 41 && buf + 2 < (BufferLength - 9) && (buffer[buf + 3] == 40 && buffer[buf + 8] == 10)) { buf = buf + 9; continue; }


            int idx = buf;
            // Dispatch uses only this first byte, so a sensor reading is any slot whose first byte
            // matches none of the special markers.
            byte marker = buffer[idx];

            // Special properties handled before sensor record
                if (marker == 0xF1 || marker == 0xF2 || marker == 0xF3 || marker == 0xF4)
                        {
                // next byte is length, followed by ASCII
                int pos = idx + 1;
                // The length byte is capped at 24 so the text stays inside the 26-byte slot of
                // marker, length and up to 24 characters. A declared length of 30 reads 24 bytes.
                byte ln = buffer[pos++];
                int safeLn = Math.Min((int)ln, 24);
                // The text is decoded as plain ASCII, and trailing NUL and space padding is
                // removed.
                string prop = System.Text.Encoding.ASCII.GetString(buffer, pos, safeLn).TrimEnd('\0', ' ');

                switch (marker)
                {
                    // Only the first non-empty value of each property is kept, and later copies
                    // are decoded but discarded. An 0xF4 slot stores nothing.
                    case 0xF1: if (string.IsNullOrEmpty(logger.SerialNumber)) logger.SerialNumber = prop; break;
                    case 0xF2: if (string.IsNullOrEmpty(logger.FWVersion)) logger.FWVersion = prop; break;
                    case 0xF3: if (string.IsNullOrEmpty(logger.SiteId)) logger.SiteId = prop; break;
                    case 0xF4: break;
                }

                buf = idx + 26;   // one record
                // With these two bytes, consecutive slots start 28 bytes apart, the same step used
                // for events, battery changes and readings.
                buf += 2;
                continue;         // do NOT parse temp/humidity/etc. for F-records
            }

            if (marker == 0xBB) // Event record: 6-byte time + 19-byte ASCII event
            {
                int pos = idx + 1;
                // The six time bytes at idx + 1 to idx + 6 are taken as year within the century,
                // month, day, hour, minute and second.
                short yy = buffer[pos++];
                short MM = buffer[pos++];
                short dd = buffer[pos++];
                short hh = buffer[pos++];
                short mm = buffer[pos++];
                short ss = buffer[pos++];

                // The year byte is an offset from 2000, so values 0 to 255 give years 2000 to
                // 2255.
                int yFull = 2000 + yy;
                // The DateTime constructor throws ArgumentOutOfRangeException for an impossible
                // month, day or time, such as month 0 or hour 24. The outer catch then ends the
                // whole walk, not just this slot.
                var dt = new DateTime(yFull, MM, dd, hh, mm, ss);
                string ts = dt.ToString("yyyy-MM-dd HH:mm:ss");

                // The nineteen text bytes run from idx + 7 to idx + 25. Together with the marker
                // and six time bytes they fill the 26-byte slot exactly.
                string eventText = System.Text.Encoding.ASCII
                    .GetString(buffer, pos, 19)
                    .TrimEnd('\0', ' ');

                // The line goes to the static EventLogLines rather than the returned object, so
                // callers read events from EventParser after the call.
                EventParser.EventLogLines.Add($"{ts} {eventText}");

                buf = idx + 26;   // match sensor hop for consistency
                buf += 2;
                continue;
            }

            if (marker == 0xCC) // Battery Change: 6-byte time + 3x UInt16 + 13-byte text
            {
                int pos = idx + 1;
                short yy = buffer[pos++];
                short MM = buffer[pos++];
                short dd = buffer[pos++];
                short hh = buffer[pos++];
                short mm = buffer[pos++];
                short ss = buffer[pos++];

                int yFull = 2000 + yy;
                var dt = new DateTime(yFull, MM, dd, hh, mm, ss);
                string ts = dt.ToString("yyyy-MM-dd HH:mm:ss");


                // BitConverter.ToUInt16 uses the machine's byte order, little-endian on common
                // platforms, unlike the big-endian shifts used for sensor battery values. On such
                // a machine, bytes 0x2C, 0x01 give 300.
                ushort offsetLife = BitConverter.ToUInt16(buffer, pos); pos += 2;
                ushort initLife = BitConverter.ToUInt16(buffer, pos); pos += 2;
                ushort logLife = BitConverter.ToUInt16(buffer, pos); pos += 2;

                // The marker, six time bytes, three 16-bit values and 13 text bytes make 1 + 6 + 6
                // + 13 = 26 bytes, the same slot size as the other kinds.
                string typeText = System.Text.Encoding.ASCII
                    .GetString(buffer, pos, 13)
                    .TrimEnd('\0', ' ');


                // Trim removes the trailing space that is left when the type text is empty.
                BatcParser.BatCLogLines.Add(
                    $"{ts} Off: {offsetLife} Inst: {initLife} Log: {logLife} {typeText}".Trim()
                );

                buf = idx + 26;   // match sensor hop for consistency
                buf += 2;
                continue;
            }

            // --- Sensor record decode, guaranteed to consume 27 bytes starting at marker ---
            var sd = new SensorData();
            // A reading has no marker of its own: the byte at idx is its year and is read as part
            // of the record.
            int p = idx;

            short Year = buffer[p++];
            short Mnt = buffer[p++];
            short Day = buffer[p++];
            // Date and time are built from unpadded numbers as month/day/year and
            // hour:minute:second, with the year left as its raw byte.
            sd.Date = $"{Mnt}/{Day}/{Year}";

            short Hr = buffer[p++];
            short Min = buffer[p++];
            short Sec = buffer[p++];
            sd.Time = $"{Hr}:{Min}:{Sec}";

            // Temp (4 bytes float)
            var tmpBytes = new byte[4];
            // Each float is copied as four bytes in frame order and converted by
            // Utilities.ByteToSingle, so the byte order is the one that helper applies.
            Buffer.BlockCopy(buffer, p, tmpBytes, 0, 4);
            sd.Temperature = Utilities.ByteToSingle(tmpBytes);
            p += 4;

            // Temp unit (1)
            sd.TempUnit = buffer[p++];

            // Humidity (4 bytes float)
            var humBytes = new byte[4];
            Buffer.BlockCopy(buffer, p, humBytes, 0, 4);
            sd.Humidity = Utilities.ByteToSingle(humBytes);
            p += 4;

            // Battery V (2), %, diag (1)
            sd.BatteryVoltage = (ushort)((buffer[p] << 8) | buffer[p + 1]); p += 2;
            // Battery voltage and percentage are both big-endian 16-bit values built by shifting
            // the first byte. For example, bytes 0x0E, 0x10 give 3600.
            sd.BatteryPercentage = (ushort)((buffer[p] << 8) | buffer[p + 1]); p += 2;
            sd.SensorDiag = buffer[p++];

            // H2S (4 bytes float)
            var h2sBytes = new byte[4];
            Buffer.BlockCopy(buffer, p, h2sBytes, 0, 4);
            sd.H2SData = Utilities.ByteToSingle(h2sBytes);
            p += 4;

                    // Alarm status and signal strength are the last two bytes, at idx + 24 and idx
                    // + 25. A reading thus uses 26 bytes: 6 for time, 4 + 1 + 4 for temperature,
                    // unit and humidity, 2 + 2 + 1 for battery and diagnostics, 4 for gas, and
                    // these 2.
                    sd.AlarmStatus = buffer[p++];
                    sd.SignalStrength = buffer[p++];


                    sensorDatalist.Add(sd);

                    // --- Pointer adjustment ---
                    buf = idx + 26; // jump to end of the 27-byte record
                    buf += 2;       // +2 for separator
                    }

                    // SensorDataList is set after the walk even when no reading was found, so a
                    // reply holding only special slots yields an empty list.
                    logger.SensorDataList = sensorDatalist;
                }

        // A normal finish returns any SerialNumber, FWVersion and SiteId taken from property
        // slots, together with the list of readings.
        return logger;
    }
    catch
    {
        // After an exception, the readings gathered so far are kept, but an empty list is not
        // assigned, so in that case the property keeps its default. Properties and log lines added
        // before the failure also remain.
        if (sensorDatalist != null && sensorDatalist.Count > 0)
            logger.SensorDataList = sensorDatalist;
        return logger;
    }
}

    

    /// <summary>
    /// Decodes the layout in which every value byte is followed by a spacer byte, so fields are
    /// read from even offsets and every slot is 56 bytes. It always starts at index 6, without the
    /// index-17 start of the binary path. It has no try/catch, so exceptions raised while decoding
    /// reach the caller.
    /// </summary>
    private DeviceLoggerData DeriveFtpSensorDataList(byte[] buffer)
        {
            DeviceLoggerData LoggerData = new DeviceLoggerData();
            List<SensorData> sensorDatalist = new List<SensorData>();
            SensorData sensorData;
            int buf = 6;
            int BufferLength = buffer.Length;
            // The walk continues while the slot start is below the ninth byte from the end; for a
            // 130-byte buffer, StopIndex is 121.
            int StopIndex = buffer.Length - 9;
            if (buffer[5] == 0x0A && BufferLength > 11)
            {
                while (buf < StopIndex)
                {
                    //**** For Checking Completion Of Data & The Additional Junk Byte *********
                    if (buffer[buf + 2] == 41 && buf + 2 == StopIndex)
                    {
                        break;
                    }
                    // No continue follows this nine-byte skip, so the same pass goes on to decode
                    // at the new position without re-testing StopIndex.
                    if (buffer[buf + 2] == 41 && (buf + 2) < StopIndex && (buffer[buf + 3] == 40 && buffer[buf + 8] == 10))
                        buf = buf + 9;
                    // The byte's decimal text is passed to Utilities.ParseDecimal. A result above
                    // 240 treats the slot as a property record, and anything else as a reading.
                    if (Utilities.ParseDecimal(buffer[buf].ToString()) > 240)
                    {
                        switch (buffer[buf])
                        {
                            case 0xF1:
                                buf = buf + 2;
                                string slen = buffer[buf].ToString();
                                short len1;
                                len1 = short.Parse(slen);
                                // As in the binary layout, only the first non-empty value of each
                                // property is kept: a repeated record reads no characters.
                                if (!string.IsNullOrEmpty(LoggerData.SerialNumber)) len1 = 0;
                                // The characters sit at every second byte after the length; for
                                // length 3 they are read at buf + 2, buf + 4 and buf + 6.
                                for (int i = 2; i <= (len1 * 2); i = i + 2)
                                {
                                    LoggerData.SerialNumber += Utilities.GetNameFromBuffer(buffer[buf + i].ToString());
                                    

                                }

                                // The step of 2 and then 54 moves 56 bytes from the marker, one
                                // full slot whatever the text length.
                                buf = buf + 54;
                                break;

                            case 0xF2:
                                buf = buf + 2;
                                slen = buffer[buf].ToString();
                                len1 = short.Parse(slen);
                                if (!string.IsNullOrEmpty(LoggerData.FWVersion)) len1 = 0;
                                for (int i = 2; i <= (len1 * 2); i = i + 2)
                                {
                                    LoggerData.FWVersion += Utilities.GetNameFromBuffer(buffer[buf + i].ToString());
                                }
                                buf = buf + 54;
                                break;

                            case 0xF3:
                                buf = buf + 2;
                                slen = buffer[buf].ToString();
                                len1 = short.Parse(slen);
                                if (!string.IsNullOrEmpty(LoggerData.SiteId)) len1 = 0;
                                for (int i = 2; i <= (len1 * 2); i = i + 2)
                                {
                                    LoggerData.SiteId += Utilities.GetNameFromBuffer(buffer[buf + i].ToString());
                                }
                                buf = buf + 54;
                                break;
                            // 0xF4, and any other marker above 240, is skipped without reading any
                            // of its content, using the same 56-byte step as the other properties.
                            case 0xF4:
                            default:
                                buf = buf + 2;
                                buf = buf + 54;
                                break;
                        }
                    }
                    else
                    {
                        // A reading uses only even offsets from the slot start. The six time
                        // values are at 0 to 10, and each wider value spreads its bytes over
                        // alternate positions.
                        sensorData = new SensorData();
                        short Year = buffer[buf];
                        buf = buf + 2;
                        short Mnt = buffer[buf];
                        buf = buf + 2;
                        short Day = buffer[buf];
                        buf = buf + 2;
                        sensorData.Date = Mnt.ToString() + "/" + Day.ToString() + "/" + Year.ToString();
                        short Hr = buffer[buf];
                        buf = buf + 2;
                        short Min = buffer[buf];
                        buf = buf + 2;
                        short Sec = buffer[buf];
                        buf = buf + 2;
                        sensorData.Time = Hr.ToString() + ":" + Min.ToString() + ":" + Sec.ToString();
                        // The four float bytes come from buf, buf + 2, buf + 4 and buf + 6,
                        // leaving out the spacer bytes between them, and the position then moves
                        // 8.
                        byte[] temperatureBytes = new byte[4];
                        temperatureBytes[0] = buffer[buf];
                        temperatureBytes[1] = buffer[buf + 2];
                        temperatureBytes[2] = buffer[buf + 4];
                        temperatureBytes[3] = buffer[buf + 6];
                        sensorData.Temperature = Utilities.ByteToSingle(temperatureBytes);
                        buf = buf + 8;
                        sensorData.TempUnit = buffer[buf];
                        buf = buf + 2;
                        byte[] humidityBytes = new byte[4];
                        humidityBytes[0] = buffer[buf];
                        humidityBytes[1] = buffer[buf + 2];
                        humidityBytes[2] = buffer[buf + 4];
                        humidityBytes[3] = buffer[buf + 6];

                        sensorData.Humidity = Utilities.ByteToSingle(humidityBytes);
                        buf = buf + 8;
                        // Battery values are big-endian over two alternate bytes: the byte at buf
                        // is the high half and the one at buf + 2 the low half. Each such field
                        // then moves 4.
                        sensorData.BatteryVoltage = (ushort)((buffer[buf] << 8) | buffer[buf + 2]);
                        buf = buf + 4;
                        sensorData.BatteryPercentage = (ushort)((buffer[buf] << 8) | buffer[buf + 2]);
                        buf = buf + 4;
                        sensorData.SensorDiag = buffer[buf];
                        buf = buf + 2;
                        byte[] h2sBytes = new byte[4];
                        h2sBytes[0] = buffer[buf];
                        h2sBytes[1] = buffer[buf + 2];
                        h2sBytes[2] = buffer[buf + 4];
                        h2sBytes[3] = buffer[buf + 6];
                        sensorData.H2SData = Utilities.ByteToSingle(h2sBytes);
                        buf = buf + 8;
                        sensorData.AlarmStatus = buffer[buf];
                        buf = buf + 2;
                        sensorData.SignalStrength = buffer[buf];
                        buf = buf + 2;
                        // These four bytes bring the slot to 56: 12 for time, 8 temperature, 2
                        // unit, 8 humidity, 4 + 4 battery, 2 diagnostics, 8 gas, 2 + 2 alarm and
                        // signal, plus these 4.
                        buf = buf + 4;
                        sensorDatalist.Add(sensorData);
                    }
                }
                // As in the binary path, the list is assigned only for reply code 0x0A with more
                // than 11 bytes, and in that case even when it is empty.
                LoggerData.SensorDataList = sensorDatalist;
            }
            return LoggerData;
        }

        /// <summary>
        /// Reports whether any odd index from 7 to 27, eleven positions in all, holds 44, the ASCII
        /// comma. It reads up to index 27, so the buffer needs at least 28 bytes, which
        /// ParseCsvSensorData ensures by requiring more than 27.
        /// </summary>
        private bool IsCsvSensorData(byte[] buffer)
            {
            bool status = false;
            for (int i = 7; i < 28; i = i + 2)
            {
                if (buffer[i] == 44)
                    status = true;
                
            }
            return status;
        }


        /// <summary>
        /// Reads readings as text fields, using GetPropertyValuefromBuffer to find each field's end
        /// and stepping past its text and one terminator. Date and time stay as text, and the
        /// battery values go through ushort.Parse. Temperature and humidity go through float.Parse,
        /// which follows the current culture's decimal separator. Both parsers throw
        /// FormatException on non-numeric text, and nothing here catches it.
        /// </summary>
        private List<SensorData> DeriveSensorDataListOld(byte[] buffer)
        {
            List<SensorData> sensorDatalist = new List<SensorData>();
            SensorData sensorData;
            int buf,StopIndex;
            int BufferLength = buffer.Length;
            // Index 17 is used only when a '(' at index 11 and a newline at index 16 mark a
            // multi-record reply.
            if (BufferLength == 11)
                buf = 6;
            else if (BufferLength > 11 && (buffer[11] == 0x28 && buffer[16] == 0x0A))
                buf = 17;
            else
                buf = 6;
            // The walk stops 20 bytes before the end. Buffers of 11 bytes or fewer get a StopIndex
            // of 1, but the length test below excludes them anyway.
            StopIndex = BufferLength > 11 ? BufferLength - 20 : 1;
            if (buffer[5] == 0x0A && BufferLength > 11)
            {
                while (buf < StopIndex)
                {
                    //**** For Checking Completion Of Data & The Additional Junk Byte *********
                    if (buffer[buf + 2] == 41 && buf + 2 == StopIndex)
                    {
                        break;
                    }
                    if (buffer[buf + 2] == 41 && (buf + 2) < StopIndex && (buffer[buf + 3] == 40 && buffer[buf + 8] == 10))
                        buf = buf + 9;
                    sensorData = new SensorData();
                    // The position moves by the length of the returned text plus one for the
                    // terminator; for returned text "12" it moves 3.
                    string date = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.Date = date;
                    buf = buf + date.Length + 1;
                    string time = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.Time = time;
                    buf = buf + time.Length + 1;
                    string temperature = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.Temperature = float.Parse(temperature);
                    buf = buf + temperature.Length + 1;
                    string humidity = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.Humidity = float.Parse(humidity);
                    buf = buf + humidity.Length + 1;

                    string batteryVoltage = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.BatteryVoltage = ushort.Parse(batteryVoltage);
                    buf = buf + batteryVoltage.Length + 1;
                    string batteryPercentage = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.BatteryPercentage = ushort.Parse(batteryPercentage);
                    buf = buf + batteryPercentage.Length + 1;
                    string sensorDiag = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.SensorDiag = buffer[buf];
                    buf = buf + sensorDiag.Length + 1;
                    string alarmStatus = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.AlarmStatus = buffer[buf];
                    buf = buf + alarmStatus.Length + 1;
                    string signalStrength = GetPropertyValuefromBuffer(buffer, buf);
                    sensorData.SignalStrength = buffer[buf];
                    buf = buf + signalStrength.Length + 1;
                    // One more byte is skipped after the last field before the next reading
                    // starts.
                    buf++;
                    sensorDatalist.Add(sensorData);
                }
            }
            return sensorDatalist;
        }

        private DeviceConfiguration ParseData(byte[] buffer)
        {
            DeviceConfiguration appConfig = new DeviceConfiguration();
            return appConfig;
        }

        /// <summary>
        /// Joins the pieces Utilities.GetNameFromBuffer returns for successive bytes from index i,
        /// stopping at the first piece that is a comma, newline or carriage return. The terminator
        /// is not included in the result. A terminator right at i gives an empty string. Without a
        /// terminator before the buffer end, the read past the end throws IndexOutOfRangeException.
        /// </summary>
        private string GetPropertyValuefromBuffer(byte[] byteData, int i)
        {
                string Value = string.Empty;
                int j = 0;
                while (true)
                {
                    string str = Utilities.GetNameFromBuffer(byteData[i + j].ToString());
                    if (str == "," || str == "\n" || str == "\r")
                    {
                        break;
                    }
                    Value = Value + str;
                    j++;
                }
                return Value;
        }
    }
}
