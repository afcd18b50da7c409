// Stand-in for the tank-level monitor, which cannot be plugged into these machines. It makes a
// pseudo-terminal pair with socat, links the program's end as a CP210x serial port (/dev/ttyUSB0 and
// /dev/serial/by-id/usb-Silicon_Labs_CP210x_USB_to_UART_Bridge-if00-port0 by default) and speaks
// the monitor's frame protocol on the other end:
//   MonitorStandIn.exe <memory file> <ullage cm> <temperature °C> [port path]
// A read is answered with its memory, a write is stored (and kept in the memory file) and acked, a
// force-reset frame is taken without an answer, and a live-data frame from the given reading goes
// out every few seconds. Enter, end of input or Ctrl+C stops it and removes the links.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace CyroFen
{
    static class Program
    {
        const int MemorySize = 1745, TableStart = 50;
        const int AnswerDelayMs = 40;          // a monitor behind a USB bridge
        const int BytesPerMs = 11;             // a 115200-baud line
        const int LiveEveryMs = 3000;
        const int QuietMs = 5000;              // live data waits while the program is talking to it

        static readonly object line = new object();
        static byte[] memory;
        static string memoryFile;
        static int ullage;
        static double celsius;
        static FileStream output;
        static DateTime lastHeard = DateTime.MinValue;
        static TimeSpan clockOffset = TimeSpan.Zero;

        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: MonitorStandIn.exe <memory file> <ullage cm> <temperature C> [port path]");
                return 2;
            }
            memoryFile = args[0];
            ullage = int.Parse(args[1]);
            celsius = double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture);
            string port = args.Length > 3 ? args[3] : "/dev/ttyUSB0";
            string digits = System.Text.RegularExpressions.Regex.Match(Path.GetFileName(port), @"\d*$").Value;
            string byId = "/dev/serial/by-id/usb-Silicon_Labs_CP210x_USB_to_UART_Bridge-if00-port" + (digits == "" ? "0" : digits);
            string own = Path.Combine(Path.GetTempPath(), "monitor-standin-" + Process.GetCurrentProcess().Id);

            memory = new byte[MemorySize];
            if (File.Exists(memoryFile))
                Array.Copy(File.ReadAllBytes(memoryFile), memory, Math.Min(MemorySize, (int)new FileInfo(memoryFile).Length));
            else
                FactorySettings();

            Process socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=" + own + ",raw,echo=0 PTY,link=" + port + ",raw,echo=0") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(own) && File.Exists(port)); i++)
                Thread.Sleep(50);
            if (!File.Exists(port))
            {
                Console.WriteLine("socat could not make " + port);
                return 1;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(byId));
            File.Delete(byId);
            symlink(port, byId);
            Frame(0x04, 0, 0, new byte[1]);    // compiled before the first question, as firmware answers at once
            Console.WriteLine("Monitor on " + port + " (" + byId + "), memory in " + memoryFile);

            FileStream input = new FileStream(own, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(own, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            new Thread(() => Listen(input)) { IsBackground = true }.Start();
            new Thread(SendLiveData) { IsBackground = true }.Start();

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();

            File.Delete(byId);
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
            File.Delete(port);
            File.Delete(own);
            Console.WriteLine("Monitor stopped");
            return 0;
        }

        /// <summary>
        /// A monitor leaves the factory set up and holding a table: 100 rows, litres falling evenly from
        /// 5000 at 0 cm to 50 at 99 cm, sensor offset 2 and outlet height 8; the history is empty.
        /// </summary>
        static void FactorySettings()
        {
            const int rows = 100;
            memory[0] = 0xCC;
            memory[6] = rows >> 8;
            memory[7] = rows & 0xFF;
            memory[39] = 2;
            memory[40] = 8;
            for (int cm = 0; cm < rows; cm++)
            {
                int litres = 5000 - cm * 50;
                memory[TableStart + cm * 2] = (byte)(litres >> 8);
                memory[TableStart + cm * 2 + 1] = (byte)litres;
            }
        }

        /// <summary>Collects bytes into frames; what is not a whole frame with a good CRC is dropped.</summary>
        static void Listen(FileStream input)
        {
            List<byte> pending = new List<byte>();
            byte[] chunk = new byte[4096];
            DateTime lastByte = DateTime.Now;
            while (true)
            {
                int count;
                try
                {
                    count = input.Read(chunk, 0, chunk.Length);
                }
                catch (IOException)
                {
                    return;    // socat has gone: the monitor is stopping
                }
                if (count <= 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                if ((DateTime.Now - lastByte).TotalMilliseconds > 500)
                    pending.Clear();
                lastByte = DateTime.Now;
                for (int i = 0; i < count; i++)
                    pending.Add(chunk[i]);
                while (pending.Count >= 4)
                {
                    int length = (pending[2] << 8) + pending[3];
                    if (pending[0] != 0x53 || pending[1] != 0x49 || length < 15)
                    {
                        pending.RemoveAt(0);
                        continue;
                    }
                    if (pending.Count < length)
                        break;
                    byte[] frame = pending.GetRange(0, length).ToArray();
                    ushort crc = (ushort)((frame[length - 2] << 8) + frame[length - 1]);
                    if (crc != CalcCRC.GetCRC(frame, length - 2))
                    {
                        pending.RemoveAt(0);
                        continue;
                    }
                    pending.RemoveRange(0, length);
                    lastHeard = DateTime.Now;
                    Handle(frame);
                }
            }
        }

        static void Handle(byte[] frame)
        {
            byte flags = frame[5];
            int start = (frame[9] << 8) + frame[10];
            int end = (frame[11] << 8) + frame[12];
            int dataLength = frame.Length - 15;
            string what = (flags & 0x02) != 0 ? "force reset" : (flags & 0x04) != 0 ? "write" : "read";
            Console.WriteLine("{0:HH:mm:ss.fff} got {1} {2}..{3}, {4} data bytes, flags {5:X2}, time {6:00}:{7:00}:{8:00}", DateTime.Now,
                what, start, end, dataLength, flags, frame[6], frame[7], frame[8]);
            if ((flags & 0x01) != 0)
                clockOffset = new TimeSpan(frame[6], frame[7], frame[8]) - DateTime.Now.TimeOfDay;
            if ((flags & 0x02) != 0)
                return;

            byte answerFlags;
            byte[] data;
            if ((flags & 0x04) != 0)
            {
                bool fits = end >= start && end < MemorySize && end - start + 1 == dataLength;
                if (fits)
                {
                    lock (memory)
                    {
                        Array.Copy(frame, 13, memory, start, dataLength);
                        File.WriteAllBytes(memoryFile, memory);
                    }
                }
                answerFlags = (byte)(fits ? 0x01 : 0x00);
                data = new byte[0];
            }
            else
            {
                if (end < start || end >= MemorySize)
                    return;
                data = new byte[end - start + 1];
                lock (memory)
                    Array.Copy(memory, start, data, 0, data.Length);
                answerFlags = 0x04;
            }
            Thread.Sleep(AnswerDelayMs);
            Send(Frame(answerFlags, start, end, data));
        }

        static byte[] Frame(byte flags, int start, int end, byte[] data)
        {
            byte[] frame = new byte[15 + data.Length];
            DateTime now = DateTime.Now + clockOffset;
            frame[0] = 0x53;
            frame[1] = 0x49;
            frame[2] = (byte)(frame.Length >> 8);
            frame[3] = (byte)frame.Length;
            frame[4] = 0x01;
            frame[5] = flags;
            frame[6] = (byte)now.Hour;
            frame[7] = (byte)now.Minute;
            frame[8] = (byte)now.Second;
            frame[9] = (byte)(start >> 8);
            frame[10] = (byte)start;
            frame[11] = (byte)(end >> 8);
            frame[12] = (byte)end;
            Array.Copy(data, 0, frame, 13, data.Length);
            ushort crc = CalcCRC.GetCRC(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            return frame;
        }

        /// <summary>Writes at the pace of the serial line.</summary>
        static void Send(byte[] frame)
        {
            lock (line)
            {
                for (int offset = 0; offset < frame.Length; offset += BytesPerMs * 4)
                {
                    int count = Math.Min(BytesPerMs * 4, frame.Length - offset);
                    output.Write(frame, offset, count);
                    output.Flush();
                    Thread.Sleep(4);
                }
            }
        }

        /// <summary>Every few seconds while the line is quiet: temperature, ullage, level and capacity.</summary>
        static void SendLiveData()
        {
            while (true)
            {
                Thread.Sleep(LiveEveryMs);
                if ((DateTime.Now - lastHeard).TotalMilliseconds < QuietMs)
                    continue;
                int level, capacity;
                Litres(out level, out capacity);
                int fahrenheit = (int)Math.Round(celsius * 1.8 + 32);
                byte[] data = { (byte)(fahrenheit + 40), (byte)(ullage >> 8), (byte)ullage, (byte)(level >> 8), (byte)level,
                    (byte)(capacity >> 8), (byte)capacity };
                Send(Frame(0x10, 0, 0, data));
            }
        }

        /// <summary>
        /// As the data dump does: the table's litres at the ullage less the sensor offset, less the
        /// litres below the outlet; capacity is the same at the full level.
        /// </summary>
        static void Litres(out int level, out int capacity)
        {
            lock (memory)
            {
                int rows = (memory[6] << 8) + memory[7];
                int offset = memory[39], outlet = memory[40];
                level = capacity = 0;
                if (rows < 2 || outlet > rows)
                    return;
                Func<int, int> table = cm => (memory[TableStart + cm * 2] << 8) + memory[TableStart + cm * 2 + 1];
                int below = table(rows - outlet);
                int at = Math.Max(0, Math.Min(rows - 1, ullage - offset));
                level = Math.Max(0, table(at) - below);
                capacity = Math.Max(0, table(0) - below);
            }
        }

        [DllImport("libc")]
        static extern int symlink(string target, string link);
    }
}
