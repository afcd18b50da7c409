// Stand-in for System.IO.Ports.SerialPort on non-Windows builds, compiled into the program in place
// of System.dll's (warning CS0436): Mono's cannot open a pseudo-terminal and never raises
// DataReceived on Linux. It opens the device node raw through libc, reads on a background thread
// and raises DataReceived when bytes arrive, as the Windows driver does. Only the members the
// program calls are here.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.IO.Ports
{
    /// <summary>
    /// Open puts a fresh byte queue and the descriptor in place under sync, then starts a reader
    /// thread bound to that handle and queue. The thread polls, appends what arrives, pulses sync
    /// for a waiting ReadByte and then raises DataReceived. It stops once fd no longer equals its
    /// handle, which Close brings about before it joins the thread and closes the descriptor.
    /// </summary>
    internal delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    internal class SerialDataReceivedEventArgs : EventArgs
    {
    }

    internal class SerialPort : Component
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, TCSANOW = 0, TCIFLUSH = 0;
        const short POLLIN = 1;
        const int TIOCSBRK = 0x5427, TIOCCBRK = 0x5428;

        readonly object sync = new object();
        Queue<byte> received = new Queue<byte>();
        Thread reader;
        int fd = -1;
        bool breakState;

        public SerialPort(IContainer container)
        {
            container.Add(this);
        }

        public event SerialDataReceivedEventHandler DataReceived;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public bool IsOpen { get { return fd >= 0; } }
        /// <summary>
        /// Always 0 here, because Write returns only after write has taken every byte;
        /// System.IO.Ports reports the bytes still waiting in its output buffer.
        /// </summary>
        public int BytesToWrite { get { return 0; } }

        public int BytesToRead
        {
            get { lock (sync) return received.Count; }
        }

        public bool BreakState
        {
            get { return breakState; }
            set
            {
                EnsureOpen();
                // A pseudo-terminal has no line to hold in break: the ioctl fails there and is left so.
                ioctl(fd, value ? TIOCSBRK : TIOCCBRK, IntPtr.Zero);
                breakState = value;
            }
        }

        public static string[] GetPortNames()
        {
            List<string> names = new List<string>();
            foreach (string pattern in new[] { "ttyS*", "ttyUSB*", "ttyACM*" })
                names.AddRange(Directory.GetFiles("/dev", pattern));
            return names.ToArray();
        }

        public void Open()
        {
            if (IsOpen)
                throw new InvalidOperationException("The port is already open.");
            if (!File.Exists(PortName))
                throw new IOException("The port '" + PortName + "' does not exist.");
            int handle = open(PortName, O_RDWR | O_NOCTTY | O_NONBLOCK);
            if (handle < 0)
                throw new UnauthorizedAccessException("Access to the port '" + PortName + "' is denied.");
            byte[] termios = new byte[256];
            if (tcgetattr(handle, termios) == 0)
            {
                cfmakeraw(termios);
                cfsetspeed(termios, Speed(BaudRate));
                tcsetattr(handle, TCSANOW, termios);
            }
            tcflush(handle, TCIFLUSH);    // what arrived while the port was closed is not delivered
            Queue<byte> buffer = new Queue<byte>();
            lock (sync)
            {
                received = buffer;
                fd = handle;
            }
            reader = new Thread(() => ReadLoop(handle, buffer)) { IsBackground = true, Name = "SerialPort " + PortName };
            reader.Start();
        }

        public void Close()
        {
            int handle;
            lock (sync)
            {
                handle = fd;
                fd = -1;
                received = new Queue<byte>();
            }
            if (handle < 0)
                return;
            if (reader != null && reader != Thread.CurrentThread)
                reader.Join();
            reader = null;
            breakState = false;
            close(handle);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            EnsureOpen();
            while (count > 0)
            {
                byte[] rest = new byte[count];
                Array.Copy(buffer, offset, rest, 0, count);
                int written = write(fd, rest, (IntPtr)count);
                if (written < 0)
                {
                    if (Marshal.GetLastWin32Error() != 11)    // EAGAIN: the line is busy, try again
                        throw new IOException("Write to " + PortName + " failed.");
                    Thread.Sleep(1);
                    continue;
                }
                offset += written;
                count -= written;
            }
        }

        /// <summary>Waits for the next byte, as the driver's infinite ReadTimeout does.</summary>
        public int ReadByte()
        {
            lock (sync)
            {
                while (true)
                {
                    EnsureOpen();
                    if (received.Count > 0)
                        return received.Dequeue();
                    Monitor.Wait(sync, 100);
                }
            }
        }

        public void DiscardInBuffer()
        {
            EnsureOpen();
            lock (sync)
                received.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        void EnsureOpen()
        {
            if (!IsOpen)
                throw new InvalidOperationException("The port is closed.");
        }

        /// <summary>Reads until the port is closed; bytes go to this connection's own buffer only.</summary>
        void ReadLoop(int handle, Queue<byte> buffer)
        {
            byte[] chunk = new byte[4096];
            PollFd[] poll = { new PollFd { fd = handle, events = POLLIN } };
            while (fd == handle)
            {
                poll[0].revents = 0;
                if (Poll(poll, 1, 50) <= 0 || (poll[0].revents & POLLIN) == 0)
                {
                    if (poll[0].revents != 0)
                        Thread.Sleep(50);    // the other end has hung up: nothing to read until it is back
                    continue;
                }
                int count = read(handle, chunk, (IntPtr)chunk.Length);
                if (count <= 0)
                {
                    Thread.Sleep(50);
                    continue;
                }
                lock (sync)
                {
                    if (fd != handle)
                        break;
                    for (int i = 0; i < count; i++)
                        buffer.Enqueue(chunk[i]);
                    Monitor.PulseAll(sync);
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, new SerialDataReceivedEventArgs());
            }
        }

        static uint Speed(int baudRate)
        {
            switch (baudRate)
            {
                case 9600: return 13;         // B9600
                case 19200: return 14;        // B19200
                case 38400: return 15;        // B38400
                case 57600: return 4097;      // B57600
                // Any rate other than the four above opens the line at B115200 here, whereas
                // System.IO.Ports applies whatever BaudRate was set.
                default: return 4098;         // B115200
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        static extern int close(int fd);

        [DllImport("libc", SetLastError = true)]
        static extern int read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        static extern int write(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", EntryPoint = "poll", SetLastError = true)]
        static extern int Poll([In, Out] PollFd[] fds, uint count, int timeout);

        [DllImport("libc", SetLastError = true)]
        static extern int ioctl(int fd, int request, IntPtr argument);

        [DllImport("libc")]
        static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        static extern int tcsetattr(int fd, int action, byte[] termios);

        [DllImport("libc")]
        static extern void cfmakeraw(byte[] termios);

        [DllImport("libc")]
        static extern int tcflush(int fd, int queue);

        [DllImport("libc")]
        static extern int cfsetspeed(byte[] termios, uint speed);
    }
}
