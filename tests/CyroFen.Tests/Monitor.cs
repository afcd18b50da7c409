/*
 * Runs MonitorStandIn.exe beside the tests with the memory file, ullage, Celsius reading and port
 * path as arguments. It collects the process's standard output lines for Said and stops the
 * process by writing a line to its standard input. WithTable builds the memory images the tests
 * pass in, and Link makes the device links that the description test resolves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace CyroFen.Tests
{
    /// <summary>
    /// The monitor stand-in on a pseudo-terminal of the tests' own, with a memory file made by the test.
    /// </summary>
    class Monitor : IDisposable
    {
        public const string Port = "/dev/ttyUSB97";
        public readonly string MemoryFile;
        readonly Process process;
        readonly List<string> lines = new List<string>();

        public Monitor(byte[] memory, int ullage = 40, string celsius = "21.5", string memoryFile = null)
        {
            MemoryFile = memoryFile ?? Path.GetTempFileName();
            // With no memory given, the file is left as it is: either an empty new temp file or
            // the caller's existing one.
            if (memory != null)
                File.WriteAllBytes(MemoryFile, memory);
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Monitor).Assembly.Location), "MonitorStandIn.exe");
            process = new Process
            {
                StartInfo = new ProcessStartInfo(exe, string.Join(" ", "\"" + MemoryFile + "\"", ullage, celsius, Port))
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                }
            };
            // Output arrives on another thread, so lines is only touched under its own lock.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            // Waits up to 200 × 50 ms, ten seconds, for the start line before giving up.
            for (int i = 0; i < 200 && !Said("Monitor on"); i++)
                Thread.Sleep(50);
            if (!Said("Monitor on"))
                throw new InvalidOperationException("the monitor stand-in did not start");
        }

        public bool Said(string text)
        {
            lock (lines)
                return lines.Exists(line => line.Contains(text));
        }

        public byte[] Memory()
        {
            return File.ReadAllBytes(MemoryFile);
        }

        /// <summary>Puts bytes on the line from the monitor's end, beside the stand-in's own frames.</summary>
        public void Put(params byte[] bytes)
        {
            string end = Path.Combine(Path.GetTempPath(), "monitor-standin-" + process.Id);
            using (FileStream line = new FileStream(end, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                line.Write(bytes, 0, bytes.Length);
        }

        /// <summary>A set-up monitor whose table has the given rows: 10000 litres less 50 a cm.</summary>
        public static byte[] WithTable(int rows, int offset, int outlet)
        {
            // Rows are stored big-endian in bytes 6 and 7, and each litre value big-endian from
            // byte 50. For cm 1, 9950 = 0x26DE puts 26 in byte 52 and DE in byte 53. The array
            // holds at most 847 rows.
            byte[] memory = new byte[1745];
            memory[0] = 0xCC;
            memory[6] = (byte)(rows >> 8);
            memory[7] = (byte)rows;
            memory[39] = (byte)offset;
            memory[40] = (byte)outlet;
            for (int cm = 0; cm < rows; cm++)
            {
                memory[50 + cm * 2] = (byte)(Litres(cm) >> 8);
                memory[51 + cm * 2] = (byte)Litres(cm);
            }
            return memory;
        }

        /// <summary>Makes or replaces a symbolic link, as udev makes device links.</summary>
        public static void Link(string target, string link)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(link));
            // symlink fails on an existing path, so any old link is removed first.
            File.Delete(link);
            if (symlink(target, link) != 0)
                throw new IOException("cannot link " + link);
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int symlink(string target, string link);

        public static int Litres(int cm)
        {
            return 10000 - 50 * cm;
        }

        public void Dispose()
        {
            if (process.HasExited)
                return;
            // After the empty line the process gets ten seconds to exit before it is killed.
            process.StandardInput.WriteLine();
            if (!process.WaitForExit(10000))
                process.Kill();
        }
    }
}
