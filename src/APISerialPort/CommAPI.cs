/*
 * Gives C# shapes to the Win32 serial-port API: enums holding the Win32 codes, the COMMTIMEOUTS,
 * COMSTAT and DCB layouts as sequential classes, and delegates for error, pin-change and receive
 * events. CommAPI forwards each call unchanged to private kernel32 imports and adds arguments only
 * in CreateFile. Every other call takes the handle that CreateFile returns. SetLastError on each
 * import lets a caller read Marshal.GetLastWin32Error after a false result.
 */
using System;
using System.Runtime.InteropServices;

namespace APISerialPort {
    public delegate void SerialErrorEventHandler(object sender, SerialErrorEventArgs e);
    public delegate void SerialPinChangedEventHandler(object sender, SerialPinChangedEventArgs e);
    public delegate void SerialReceivedEventHandler(object sender, byte[] rxdata, SerialReceivedEventArgs e);

    /// <summary>
    /// The values are the Win32 parity codes written into DCB.Parity, so none is 0 and space is 4.
    /// The byte base type matches that field.
    /// </summary>
    public enum Parity : byte {
        none = 0, odd = 1, even = 2, mark = 3, space = 4
    }

    public enum StopBits : byte {
        one = 0, onePointFive = 1, two = 2
    }

    public enum SerialReceived {
        ReceivedChars = 0x0001 // EV_RXCHAR
    }

    public enum SerialPinChanges {
    }

    // Win32 CE_* bits, as returned by ClearCommError
    [Flags]
    public enum CommErrorFlags : uint {
        None = 0x0000,
        RXOVER = 0x0001,
        OVERRUN = 0x0002,
        RXPARITY = 0x0004,
        FRAME = 0x0008,
        BREAK = 0x0010,
        TXFULL = 0x0100,
        PTO = 0x0200,
        IOE = 0x0400,
        DNS = 0x0800,
        OOP = 0x1000,
        MODE = 0x8000
    }

    [Flags]
    public enum CommEventFlags : uint {
        ALLPC = 0x01FF // EV_RXCHAR .. EV_RING
    }

    // Win32 COMMTIMEOUTS, times in milliseconds
    [StructLayout(LayoutKind.Sequential)]
    public class CommTimeouts {
        /// <summary>
        /// Win32 computes a read's total timeout as ReadTotalTimeoutMultiplier times the bytes
        /// requested plus ReadTotalTimeoutConstant. With 10 and 100, a 64-byte read may wait
        /// 10*64+100 = 740 ms. ReadIntervalTimeout limits the gap between two bytes, and zero in a
        /// field turns that limit off.
        /// </summary>
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }

    // Win32 COMSTAT
    [StructLayout(LayoutKind.Sequential)]
    public class CommStat {
        /// <summary>
        /// Flags is COMSTAT's bitfield DWORD, and cbInQue and cbOutQue count bytes waiting in the
        /// driver's receive and transmit queues. As a class, CommStat is marshalled as a pointer,
        /// so the [Out] on ClearCommError lets the call fill it.
        /// </summary>
        public uint Flags;
        public uint cbInQue;
        public uint cbOutQue;
    }

    // Win32 DCB: the f* members are bits of one DWORD
    [StructLayout(LayoutKind.Sequential)]
    public class DCB {
        public enum DtrControlFlags : uint {
            Disable = 0, Enable = 1
        }

        public enum RtsControlFlags : uint {
            Disable = 0, Enable = 1
        }

        /// <summary>
        /// Win32 requires DCBlength to hold the structure's size. Marshal.SizeOf measures the field
        /// list below, so the fields must keep the order and types of the native DCB.
        /// </summary>
        private uint DCBlength = (uint)Marshal.SizeOf(typeof(DCB));
        public uint BaudRate;
        private uint flags;
        private ushort wReserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public byte Parity;
        public byte StopBits;
        public byte XonChar;
        public byte XoffChar;
        public byte ErrorChar;
        public byte EofChar;
        public byte EvtChar;
        private ushort wReserved1;

        private uint GetBits(int shift, uint mask) {
            return (flags >> shift) & mask;
        }

        private void SetBits(int shift, uint mask, uint value) {
            // Clears the field's bits, then ORs in the value masked to the field's width, so the
            // other bits survive and an oversized value cannot spill. Example: shift 4, mask 3,
            // value 1 on flags 0x31 gives (0x31 & ~0x30) | 0x10 = 0x11.
            flags = (flags & ~(mask << shift)) | ((value & mask) << shift);
        }

        private bool GetFlag(int bit) {
            return GetBits(bit, 1) != 0;
        }

        private void SetFlag(int bit, bool value) {
            SetBits(bit, 1, value ? 1u : 0u);
        }

        public bool fBinary { get { return GetFlag(0); } set { SetFlag(0, value); } }
        public bool fParity { get { return GetFlag(1); } set { SetFlag(1, value); } }
        public bool fOutxCtsFlow { get { return GetFlag(2); } set { SetFlag(2, value); } }
        public bool fOutxDsrFlow { get { return GetFlag(3); } set { SetFlag(3, value); } }
        /// <summary>
        /// A two-bit field at bits 4 and 5, so Enable stores 0x10 in flags. The RTS field below
        /// works the same way at bits 12 and 13, where Enable stores 0x1000.
        /// </summary>
        public DtrControlFlags fDtrControl { get { return (DtrControlFlags)GetBits(4, 3); } set { SetBits(4, 3, (uint)value); } }
        public bool fDsrSensitivity { get { return GetFlag(6); } set { SetFlag(6, value); } }
        public bool fTXContinueOnXoff { get { return GetFlag(7); } set { SetFlag(7, value); } }
        public bool fOutX { get { return GetFlag(8); } set { SetFlag(8, value); } }
        public bool fInX { get { return GetFlag(9); } set { SetFlag(9, value); } }
        public bool fErrorChar { get { return GetFlag(10); } set { SetFlag(10, value); } }
        public bool fNull { get { return GetFlag(11); } set { SetFlag(11, value); } }
        public RtsControlFlags fRtsControl { get { return (RtsControlFlags)GetBits(12, 3); } set { SetBits(12, 3, (uint)value); } }
        public bool fAbortOnError { get { return GetFlag(14); } set { SetFlag(14, value); } }
    }

    // The Win32 serial calls of kernel32 ("kernel32" rather than "kernel32.dll": Mono maps that name to itself)
    public class CommAPI {
        /// <summary>
        /// Win32 access rights and creation disposition for CreateFile: read plus write access, and
        /// open only a device that already exists.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;

        /// <summary>
        /// Share mode 0 lets no other handle open the port at the same time. No attribute flags
        /// makes reads and writes on the handle synchronous. Failure comes back as the Win32
        /// invalid handle value, not as an exception.
        /// </summary>
        public IntPtr CreateFile(string FileName) {
            return Kernel32.CreateFile(FileName, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
        }

        public bool SetupComm(IntPtr hPort, int dwInQueue, int dwOutQueue) {
            return Kernel32.SetupComm(hPort, dwInQueue, dwOutQueue);
        }

        public bool SetCommState(IntPtr hPort, DCB dcb) {
            return Kernel32.SetCommState(hPort, dcb);
        }

        public bool SetCommTimeouts(IntPtr hPort, CommTimeouts timeouts) {
            return Kernel32.SetCommTimeouts(hPort, timeouts);
        }

        public bool SetCommMask(IntPtr hPort, CommEventFlags dwEvtMask) {
            return Kernel32.SetCommMask(hPort, dwEvtMask);
        }

        /// <summary>
        /// cbRead receives how many bytes arrived. That can be fewer than cbToRead when the
        /// timeouts set by SetCommTimeouts expire first, and only that many bytes of buffer are
        /// valid.
        /// </summary>
        public bool ReadFile(IntPtr hPort, byte[] buffer, int cbToRead, ref int cbRead, IntPtr lpOverlapped) {
            return Kernel32.ReadFile(hPort, buffer, cbToRead, ref cbRead, lpOverlapped);
        }

        public bool WriteFile(IntPtr hPort, byte[] buffer, int cbToWrite, ref int cbWritten, IntPtr lpOverlapped) {
            return Kernel32.WriteFile(hPort, buffer, cbToWrite, ref cbWritten, lpOverlapped);
        }

        /// <summary>
        /// Puts the pending error bits in flags and the queue counts in stat. It also clears the
        /// device's error state so that further I/O can proceed.
        /// </summary>
        public bool ClearCommError(IntPtr hPort, ref CommErrorFlags flags, CommStat stat) {
            return Kernel32.ClearCommError(hPort, ref flags, stat);
        }

        public bool CloseHandle(IntPtr hPort) {
            return Kernel32.CloseHandle(hPort);
        }

        private static class Kernel32 {
            [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
                IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool SetupComm(IntPtr hFile, int dwInQueue, int dwOutQueue);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool SetCommState(IntPtr hFile, DCB lpDCB);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool SetCommTimeouts(IntPtr hFile, CommTimeouts lpCommTimeouts);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool SetCommMask(IntPtr hFile, CommEventFlags dwEvtMask);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, int nNumberOfBytesToRead,
                ref int lpNumberOfBytesRead, IntPtr lpOverlapped);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite,
                ref int lpNumberOfBytesWritten, IntPtr lpOverlapped);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool ClearCommError(IntPtr hFile, ref CommErrorFlags lpErrors, [Out] CommStat lpStat);

            [DllImport("kernel32", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);
        }
    }
}
