// Stand-in support: reads the device files of the Brasatra Modbus device stand-in
// (stubs/FdtFrame/devices/*.txt; each file documents the format in its header).
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using static FdtFrame.Devices.DeviceFileText;

namespace FdtFrame.Devices
{
    /// <summary>
    /// Fills a <see cref="ModbusDeviceSimulator"/> from a device file. One entry per line, '#'
    /// starts a comment, numbers are decimal or hex (0x...):
    /// holding, int32, float, text, pin, coil, id, coefficient, link, address/baudrate/parity/writeprotect,
    /// eventarchive, event, measurementarchive, measurement.
    /// </summary>
    internal static class ModbusDeviceFileReader
    {
        #region Public Methods

        internal static void Read(string path, ModbusDeviceSimulator device)
        {
            ArchiveWindow events = null;
            ArchiveWindow measurements = null;
            DeviceFileText.Read(path, (line, words) => ReadEntry(device, line, words, ref events, ref measurements));

            // The count registers always tell how many records the archive holds.
            foreach (var archive in device.Archives)
            {
                SetInt32(device, archive.CountRegister, (uint)archive.Records.Count);
            }
        }

        #endregion

        #region Private Methods

        private static void ReadEntry(ModbusDeviceSimulator device, string line, string[] words, ref ArchiveWindow events, ref ArchiveWindow measurements)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "holding":
                    Need(words, 3);
                    for (var k = 2; k < words.Length; k++)
                    {
                        device.Holding[Address(words[1]) + k - 2] = checked((ushort)Integer(words[k]));
                    }

                    break;

                case "int32":
                    Need(words, 3);
                    SetInt32(device, Address(words[1]), unchecked((uint)Integer(words[2])));
                    break;

                case "float":
                    Need(words, 3);
                    SetInt32(device, Address(words[1]), BitConverter.ToUInt32(BitConverter.GetBytes(Float(words[2])), 0));
                    break;

                case "text":
                    Need(words, 3);
                    SetInt32(device, Address(words[1]), Pack(Encoding.ASCII.GetBytes(Rest(line, 2))));
                    break;

                case "pin":
                    Need(words, 3);
                    if (words[2].Length != 4 || !words[2].All(char.IsDigit))
                    {
                        throw new FormatException("a PIN has four digits");
                    }

                    SetInt32(device, Address(words[1]), Pack(words[2].Select(c => (byte)(c - '0')).ToArray()));
                    break;

                case "coil":
                    Need(words, 3);
                    for (var k = 2; k < words.Length; k++)
                    {
                        device.Coils[Address(words[1]) + k - 2] = Integer(words[k]) != 0;
                    }

                    break;

                case "id":
                    Need(words, 3);
                    device.Identification[checked((byte)Integer(words[1]))] = Rest(line, 2);
                    break;

                case "coefficient":
                    Need(words, 3);
                    if (words[2].Equals("bytes", StringComparison.OrdinalIgnoreCase))
                    {
                        Need(words, 7);
                        var bytes = words.Skip(3).Take(4).Select(w => checked((byte)Integer(w))).ToArray();
                        device.Coefficients[checked((byte)Integer(words[1]))] = BitConverter.ToUInt32(bytes, 0);
                    }
                    else
                    {
                        device.Coefficients[checked((byte)Integer(words[1]))] = BitConverter.ToUInt32(BitConverter.GetBytes(Float(words[2])), 0);
                    }

                    break;

                case "link":
                    Need(words, 4);
                    var byteIndex = (int)Integer(words[3]);
                    if (byteIndex < 0 || byteIndex > 3)
                    {
                        throw new FormatException("the byte of a coefficient is 0 to 3");
                    }

                    device.Links[words[1]] = new[] { (int)checked((byte)Integer(words[2])), byteIndex };
                    break;

                case "address":
                case "baudrate":
                case "parity":
                case "writeprotect":
                    Need(words, 2);
                    device.Settings[words[0]] = checked((byte)Integer(words[1]));
                    break;

                case "eventarchive":
                    events = AddArchive(device, words);
                    break;

                case "measurementarchive":
                    measurements = AddArchive(device, words);
                    break;

                case "event":
                    Need(words, 6);
                    AddRecord(events, "eventarchive", words[1], EncodeEvent(words));
                    break;

                case "measurement":
                    Need(words, 5);
                    AddRecord(measurements, "measurementarchive", words[1], EncodeMeasurement(words));
                    break;

                default:
                    throw new FormatException("unknown entry '" + words[0] + "'");
            }
        }

        private static ArchiveWindow AddArchive(ModbusDeviceSimulator device, string[] words)
        {
            Need(words, 4);
            var archive = new ArchiveWindow(Address(words[1]), Address(words[2]), Address(words[3]));
            device.Archives.Add(archive);
            // The page starts at record 1 until the DTM selects another.
            SetInt32(device, archive.IndexRegister, 1);
            return archive;
        }

        private static void AddRecord(ArchiveWindow archive, string declaration, string number, byte[] record)
        {
            if (archive == null)
            {
                throw new FormatException("records need an '" + declaration + "' line before them");
            }

            archive.Records[(int)Integer(number)] = record;
        }

        /// <summary>
        /// event &lt;n&gt; &lt;yyyy-MM-dd&gt; &lt;HH:mm:ss&gt; &lt;type&gt; &lt;parameter&gt; [crc]: seconds,
        /// minutes, hours, day + low 3 year bits (bits 5-7), month + high year bits (bits 4-7; year
        /// 2000-2127), type, parameter, crc, as EventArchiveItem decodes it.
        /// </summary>
        private static byte[] EncodeEvent(string[] words)
        {
            var time = DateTime.ParseExact(words[2] + " " + words[3], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var year = time.Year - 2000;
            if (year < 0 || year > 127)
            {
                throw new FormatException("the event archive holds the years 2000 to 2127");
            }

            return new[]
            {
                (byte)time.Second, (byte)time.Minute, (byte)time.Hour,
                (byte)(time.Day | ((year & 0x07) << 5)), (byte)(time.Month | ((year >> 3) << 4)),
                checked((byte)Integer(words[4])), checked((byte)Integer(words[5])),
                words.Length > 6 ? checked((byte)Integer(words[6])) : (byte)0
            };
        }

        /// <summary>
        /// measurement &lt;n&gt; &lt;MM-dd&gt; &lt;HH:mm&gt; &lt;average flow&gt; [crc]: minute, hour + high 2
        /// month bits (bits 5-6), day + low 2 month bits (bits 5-6), the flow as a little-endian float,
        /// crc, as MeasurementArchiveItem decodes it.
        /// </summary>
        private static byte[] EncodeMeasurement(string[] words)
        {
            var date = words[2].Split('-');
            var time = words[3].Split(':');
            var month = (int)Integer(date[0]);
            var day = (int)Integer(date[1]);
            var hour = (int)Integer(time[0]);
            var minute = (int)Integer(time[1]);
            if (month < 1 || month > 12 || day < 1 || day > 31 || hour > 23 || minute > 59)
            {
                throw new FormatException("invalid date or time");
            }

            var flow = BitConverter.GetBytes(Float(words[4]));
            return new[]
            {
                (byte)minute, (byte)(hour | ((month >> 2) << 5)), (byte)(day | ((month & 0x03) << 5)),
                flow[0], flow[1], flow[2], flow[3],
                words.Length > 5 ? checked((byte)Integer(words[5])) : (byte)0
            };
        }

        /// <summary>
        /// Puts up to four bytes into a 32-bit value so that, stored high word first, the first byte is
        /// the low byte of the second register: the layout the PEM's string and PIN converters read.
        /// </summary>
        private static uint Pack(byte[] bytes)
        {
            if (bytes.Length > 4)
            {
                throw new FormatException("at most 4 characters fit in two registers");
            }

            var buffer = new byte[4];
            bytes.CopyTo(buffer, 0);
            return BitConverter.ToUInt32(buffer, 0);
        }

        private static void SetInt32(ModbusDeviceSimulator device, int address, uint value)
        {
            device.Holding[address] = (ushort)(value >> 16);
            device.Holding[address + 1] = (ushort)value;
        }

        private static void Need(string[] words, int count)
        {
            if (words.Length < count)
            {
                throw new FormatException("'" + words[0] + "' needs " + (count - 1) + " values");
            }
        }

        private static string Rest(string line, int skipWords)
        {
            var rest = line.TrimStart();
            for (var k = 0; k < skipWords; k++)
            {
                var end = rest.IndexOfAny(new[] { ' ', '\t' });
                rest = end < 0 ? string.Empty : rest.Substring(end).TrimStart();
            }

            return rest.TrimEnd();
        }

        private static int Address(string word)
        {
            var value = Integer(word);
            if (value < 0 || value > 0xFFFF)
            {
                throw new FormatException("an address is 0 to 65535");
            }

            return (int)value;
        }

        #endregion
    }
}
