// Stand-in for the AN1310 serial bootloader's command-line utility (AN1310cl.exe), a Windows program
// that commands the monitor's bootloader over the serial port and cannot be had here. It takes the
// program's calls and answers them as the utility does, line by line:
//   AN1310cl.exe /d <port> /b <baud> /a                  assert break and hold it until stopped
//   AN1310cl.exe /d <port> /b <baud> /p "<hex file>"     program the Intel HEX file, block by block
//   AN1310cl.exe /d <port> /b <baud> /r                  run the application
// There is no bootloader behind the port: the HEX file is read and checked, not written anywhere.
// Progress goes to standard output, errors to standard error.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace AN1310cl
{
    static class Program
    {
        const int BlockSize = 0x7C0, RowSize = 0x40;

        static int Main(string[] args)
        {
            string port = Argument(args, "/d");
            SerialPort serial = new SerialPort(new Container()) { PortName = port ?? "", BaudRate = int.Parse(Argument(args, "/b") ?? "115200") };
            try
            {
                serial.Open();
            }
            catch (Exception)
            {
                Complain("Could not open COM port " + port);
                return 1;
            }
            try
            {
                if (Array.IndexOf(args, "/a") >= 0)
                {
                    serial.BreakState = true;
                    Say("BREAK asserted");
                    Thread.Sleep(Timeout.Infinite);
                }
                if (Argument(args, "/p") != null)
                    return ProgramHex(Argument(args, "/p"));
                if (Array.IndexOf(args, "/r") >= 0)
                {
                    Say("Bootloader Revision 1.05, running application");
                    return 0;
                }
                Say("usage: AN1310cl /d <port> /b <baud> [/a | /p \"<hex file>\" | /r]");
                return 2;
            }
            finally
            {
                serial.Close();
            }
        }

        static string Argument(string[] args, string name)
        {
            int at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
        }

        /// <summary>Each line goes out as it happens: the caller reads it line by line.</summary>
        static void Say(string line)
        {
            Console.WriteLine(line);
            Console.Out.Flush();
        }

        /// <summary>Errors go to standard error, as the utility writes them.</summary>
        static void Complain(string line)
        {
            Console.Error.WriteLine(line);
            Console.Error.Flush();
        }

        static int ProgramHex(string file)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(file);
            }
            catch (Exception)
            {
                Complain("Could not open file " + file);
                return 1;
            }
            SortedDictionary<long, byte> image = new SortedDictionary<long, byte>();
            long upper = 0;
            for (int number = 0; number < lines.Length; number++)
            {
                string line = lines[number].Trim();
                if (line.Length == 0)
                    continue;
                byte[] record = Record(line);
                if (record == null)
                {
                    Complain("HEX file failure: bad record on line " + (number + 1));
                    return 1;
                }
                int length = record[0], address = (record[1] << 8) + record[2], type = record[3];
                if (type == 0)
                    for (int i = 0; i < length; i++)
                        image[upper + address + i] = record[4 + i];
                else if (type == 1)
                    break;
                else if (type == 2 && length == 2)
                    upper = ((record[4] << 8) + record[5]) << 4;
                else if (type == 4 && length == 2)
                    upper = (long)((record[4] << 8) + record[5]) << 16;
            }
            if (image.Count == 0)
            {
                Complain("HEX file failure: no data");
                return 1;
            }

            long lowest = image.Keys.First(), highest = image.Keys.Last();
            for (long block = lowest; block <= highest; block += BlockSize)
            {
                Thread.Sleep(150);
                Say("Writing address: " + block.ToString("X"));
            }
            // The last 0x40-byte row is written on its own and named last (7BC0 for an image that
            // fills the memory below the bootloader), which takes the progress bar to its end.
            Thread.Sleep(150);
            Say("Writing address: " + (highest - (highest - lowest) % RowSize).ToString("X"));
            Thread.Sleep(300);
            Say("Programming complete");
            return 0;
        }

        /// <summary>The record's bytes, or null when it is not a record or its checksum is wrong.</summary>
        static byte[] Record(string line)
        {
            if (line[0] != ':' || line.Length < 11 || line.Length % 2 != 1)
                return null;
            byte[] bytes = new byte[(line.Length - 1) / 2];
            int sum = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.Substring(1 + i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                    return null;
                sum += bytes[i];
            }
            if ((sum & 0xFF) != 0 || bytes.Length != bytes[0] + 5)
                return null;
            return bytes;
        }
    }
}
