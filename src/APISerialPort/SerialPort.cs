using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace APISerialPort {
    public class CommPortException : Exception {
        //###### Methods ######

        public CommPortException(string desc)
            : base(desc) {
        }
    };

    public class SerialErrorEventArgs : System.EventArgs {
        private CommErrorFlags _EventType;
        private System.Exception innerException;

        //##### Properties #####
        public CommErrorFlags EventType { get { return _EventType; } }
        public Exception InnerException { get { return innerException; } }

        //###### Methods ######

        //Set the inner exception to null only in case CommErrorFlags event is activated.
        public SerialErrorEventArgs(CommErrorFlags eventType) {
            this._EventType = eventType;
            this.innerException = null;
        }

        //Set the EventType to None only in case Exception or Win32Error has occured.
        public SerialErrorEventArgs(Exception InnerException) {
            this._EventType = CommErrorFlags.None;
            this.innerException = InnerException;
        }

        public override string ToString() {
            // For a flag set the names come in ascending value order: FRAME | OVERRUN gives "UART
            // Error: OVERRUN, FRAME". The exception constructor leaves EventType at None, which
            // gives "UART Error: None".
            return "UART Error: " + Enum.Format(typeof(CommErrorFlags), EventType, "G");
        }
    };

    //Event to be returned whenever any Serial Pin has been changed.
    public class SerialPinChangedEventArgs : System.EventArgs {
        private SerialPinChanges _EventType;

        //##### Properties #####
        public SerialPinChanges EventType { get { return _EventType; } }

        //###### Methods ######

        public SerialPinChangedEventArgs(SerialPinChanges eventType) {
            this._EventType = eventType;
        }

        public override string ToString() {
            return "Serial Pin Changed: " + Enum.Format(typeof(SerialPinChanges), EventType, "G");
        }
    };

    //Event to be returned whenever a new Char has been received.
    public class SerialReceivedEventArgs : System.EventArgs {
        private SerialReceived _EventType;

        //##### Properties #####
        public SerialReceived EventType { get { return _EventType; } }

        //###### Methods ######

        public SerialReceivedEventArgs(SerialReceived eventType) {
            _EventType = eventType;
        }

        public override string ToString() {
            return "Serial Received Event: " + Enum.Format(typeof(SerialReceived), EventType, "G");
        }
    };

    //##########################################################################
    // Main SerialPort Class
    //##########################################################################
    public class SerialPort : IDisposable, ICloneable {
        public class Consts {
            public const int InitBaudRate = 9600;
            public const Parity InitParity = Parity.none;
            public const int InitDataBits = 8;
            public const StopBits InitStopBits = StopBits.one;
            public const bool InitDtrEnable = false;
            public const bool InitRtsEnable = false;
        };

        CommAPI m_CommAPI = new CommAPI();


        /// <summary>
        /// -1 is the Win32 invalid handle value. It marks "no handle" here, and CommThread sets it
        /// back after closing.
        /// </summary>
        private IntPtr hPort = new IntPtr(-1);
        private DCB dcb = new DCB();

        private bool isOpen = false;
        private string _portName;
        private bool _dtrEnable;
        private bool _rtsEnable;
        private System.Text.Encoding _encoding;
        private string _newLine;
        /// <summary>
        /// Open waits on this until CommThread has finished setting up the port, whether or not
        /// that worked.
        /// </summary>
        private AutoResetEvent OpenedEvent;
        /// <summary>
        /// CommThread sets this when setup fails. Open rethrows it and clears it, so a later Open
        /// does not throw a stale error.
        /// </summary>
        private Exception ThreadException;
        private Thread RdTh;


        /// <summary>
        /// Sends to Another Serial Port object the configuration of
        /// this object. But it does not open the port. 
        /// This private method should only be called from Clone method.
        /// </summary>
        /// <param name="org"></param>
        private SerialPort(SerialPort org) {
            _dtrEnable = org._dtrEnable;
            _rtsEnable = org._rtsEnable;
            OpenedEvent = new AutoResetEvent(false);
            ThreadException = null;
            RdTh = null;
            // The copy takes Environment.NewLine and the default encoding rather than the
            // source's. It has no handle and starts closed.
            _newLine = Environment.NewLine;
            _portName = org._portName;

            // The DCB is copied member by member because DCB is a class: sharing one instance
            // would let one port's setting changes reach the other.
            dcb.BaudRate = org.dcb.BaudRate;
            dcb.ByteSize = org.dcb.ByteSize;
            dcb.EofChar = org.dcb.EofChar;
            dcb.ErrorChar = org.dcb.ErrorChar;
            dcb.EvtChar = org.dcb.EvtChar;
            dcb.fAbortOnError = org.dcb.fAbortOnError;
            dcb.fBinary = org.dcb.fBinary;
            dcb.fDsrSensitivity = org.dcb.fDsrSensitivity;
            dcb.fDtrControl = org.dcb.fDtrControl;
            dcb.fErrorChar = org.dcb.fErrorChar;
            dcb.fInX = org.dcb.fInX;
            dcb.fNull = org.dcb.fNull;
            dcb.fOutX = org.dcb.fOutX;
            dcb.fOutxCtsFlow = org.dcb.fOutxCtsFlow;
            dcb.fOutxDsrFlow = org.dcb.fOutxDsrFlow;
            dcb.fParity = org.dcb.fParity;
            dcb.fRtsControl = org.dcb.fRtsControl;
            dcb.fTXContinueOnXoff = org.dcb.fTXContinueOnXoff;
            dcb.Parity = org.dcb.Parity;
            dcb.StopBits = org.dcb.StopBits;
            dcb.XoffChar = org.dcb.XoffChar;
            dcb.XonChar = org.dcb.XonChar;
            dcb.XonLim = org.dcb.XonLim;
            dcb.XoffLim = org.dcb.XoffLim;
        }

        //###### Class Constructor ######

        //The SerialPort first constructor will configure the first port found (none: no port name) as 9600,n,8,1!
        public SerialPort()
            : this(GetPortNames().Length > 0 ? GetPortNames()[0] : null, Consts.InitBaudRate, Consts.InitParity, Consts.InitDataBits, Consts.InitStopBits) {
        }

        //The SerialPort second constructor will configure port against the given Port Name
        //with a baud rate of 9600 and parity set to None, Data bits set to 8, and Stop bits set to 1.
        public SerialPort(string portName)
            : this(portName, Consts.InitBaudRate, Consts.InitParity, Consts.InitDataBits, Consts.InitStopBits) {
        }

        //The SerialPort third constructor will configure port "portName" and baudRate
        //Parity will be set to None, Data bits set to 8, and Stop bits set to 1.
        public SerialPort(string portName, int baudRate)
            : this(portName, baudRate, Consts.InitParity, Consts.InitDataBits, Consts.InitStopBits) {
        }

        //The SerialPort fourth constructor will configure port "portName" and baudRate
        //and parity, Data bits set to 8, and Stop bits set to 1.
        public SerialPort(string portName, int baudRate, Parity parity)
            : this(portName, baudRate, parity, Consts.InitDataBits, Consts.InitStopBits) {
        }

        //The SerialPort 5th constructor will configure port "portName" and baudRate,
        //parity and Data bits, and Stop bits set to 1.
        public SerialPort(string portName, int baudRate, Parity parity, int dataBits)
            : this(portName, baudRate, parity, dataBits, Consts.InitStopBits) {
        }

        //The SerialPort 6th constructor will configure port "portName" and baudRate,
        //parity, Data bits and Stop bits.
        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) {
            _dtrEnable = Consts.InitDtrEnable;
            _rtsEnable = Consts.InitRtsEnable;
            OpenedEvent = new AutoResetEvent(false);
            ThreadException = null;
            RdTh = null;
            _newLine = Environment.NewLine;
            _portName = portName;

            dcb.BaudRate = (uint)baudRate;
            dcb.ByteSize = (byte)dataBits;
            // fErrorChar, fInX and fOutX are false below, so ErrorChar, XonChar, XoffChar and both
            // limits are stored but not acted on.
            dcb.EofChar = 0x04;
            dcb.ErrorChar = 0x15;
            dcb.EvtChar = 0;
            dcb.fAbortOnError = false;
            // Win32 serial ports only support binary mode, so fBinary stays true.
            dcb.fBinary = true;
            dcb.fDsrSensitivity = false;
            dcb.fDtrControl = DCB.DtrControlFlags.Disable;
            dcb.fErrorChar = false;
            dcb.fInX = false;
            dcb.fNull = false;
            dcb.fOutX = false;
            dcb.fOutxCtsFlow = false;
            dcb.fOutxDsrFlow = false;
            dcb.fParity = false;
            dcb.fRtsControl = DCB.RtsControlFlags.Disable;
            dcb.fTXContinueOnXoff = true;
            dcb.Parity = (byte)parity;
            dcb.StopBits = (byte)stopBits;
            dcb.XoffChar = 0x13;
            dcb.XonChar = 0x11;
            dcb.XonLim = dcb.XoffLim = 0xFF;
        }

        //Serial Port Class Destructor, frees and closes serial port
        ~SerialPort() {
            // While CommThread runs, its delegate keeps this object reachable, so the finalizer
            // only runs once no thread is left running.
            Close();
        }

        //##### Events #####
        public event SerialErrorEventHandler ErrorEvent;
        public event SerialReceivedEventHandler ReceivedEvent;
        public event SerialPinChangedEventHandler PinChangedEvent;

        //###### Methods ######

        // Close the Serial Port, Die Event Thread and Close THe API
        public bool Close() {
            // Clearing isOpen ends CommThread's loop once its current read returns, which the 5 ms
            // read timeouts keep short, and once any running event handler returns.
            if (RdTh != null) {
                isOpen = false;
                if (!RdTh.Join(1000)) { // Wait 1 second for the thread to exit.
                    RdTh.Abort();  // Kill it
                    RdTh.Join();   // Wait until until it is really gone.
                }
                RdTh = null;
            }

            // This is true whenever the port ends closed, including when it was never opened.
            return !isOpen;
        }

        protected void Dispose(bool disposing) {
            this.Close();
        }

        public void Dispose() {
            this.Dispose(true);
        }


        //Open the Serial Port with the user's input parameters
        public bool Open() {
            Exception  ex = null;

            //Spawn the Event reading thread if one was not already started.
            if (this.RdTh == null) {
                this.RdTh = new Thread(CommThread);
                this.RdTh.Start();
                this.OpenedEvent.WaitOne(); //Wait for thread to finish initializing
            }

            //If Something happened during initialization
            //then pass it to our caller.

            if (this.ThreadException != null) {
                // Close joins the thread, which has already returned, and clears RdTh, so the next
                // Open starts a new thread.
                this.Close();

				ex = ThreadException;
				ThreadException = null;
				throw ex;
            }

            return isOpen;
        }

        //Returns the Port Names as string array
		public static string[] GetPortNames() 
		{
			RegistryKey key;
            List<string> tmp = new List<string>();

			key=Registry.LocalMachine;
			key=key.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
			if (key == null)
				return tmp.ToArray();

			string[] names=key.GetValueNames();
			for(int i=0;i<=names.GetUpperBound(0);i++)
			{
               // The registry values hold the device names. Sorting is by string, so COM10 comes
               // before COM2.
               tmp.Add(key.GetValue(names[i]).ToString());
			}

			key.Close();
            tmp.Sort();
			return tmp.ToArray();
		}

		//Write string to the port
		public void Write(string str) 
		{
			int dwBytesWritten = 0;
			// Encoding defaults to ASCII, which turns characters above 0x7F into '?'.
			byte[] writeBuffer=Encoding.GetBytes(str);
			// The lock keeps writes and setting changes from overlapping. ReadFile in CommThread
			// runs outside it, so a write does not wait for a read to time out.
			lock(m_CommAPI)
			{
				m_CommAPI.WriteFile(hPort,writeBuffer,writeBuffer.Length,ref dwBytesWritten,IntPtr.Zero);
			};
		}

		//Write bytes to the port
		public void Write(byte[] buffer) 
		{
			int dwBytesWritten = 0;

			lock(m_CommAPI)
			{
				m_CommAPI.WriteFile(hPort,buffer, buffer.Length, ref dwBytesWritten, IntPtr.Zero);
			};
		}

		//Write bytes to the port with an offset
		public void Write(byte[] buffer, int offset, int count) 
		{
			int dwBytesWritten = 0;

			// With offset 0, count is passed as given. Otherwise the copy stops at the buffer's
			// end: buffer length 5, offset 2 and count 10 send 3 bytes.
			if(offset==0) 
			{
				lock(m_CommAPI)
				{
					m_CommAPI.WriteFile(hPort,buffer, count, ref dwBytesWritten, IntPtr.Zero);
				}
            } else {
				byte[] writeBuffer;

				if (offset+count > buffer.Length)
					writeBuffer = new byte[buffer.Length - offset];
				else
					writeBuffer = new byte[count];

				Array.Copy(buffer, offset, writeBuffer, 0, writeBuffer.Length);
				lock(m_CommAPI)
				{
					m_CommAPI.WriteFile(hPort,writeBuffer, writeBuffer.Length, ref dwBytesWritten, IntPtr.Zero);
				}
            };
        }

		//Write a string to the port and add the new line characters.
		public void WriteLine(string str) 
		{
			this.Write(str+this.NewLine);
		}

		//Thread Read Loop
		private void CommThread() 
		{
			int dwBytesRead=0;
			byte[] readBuffer=new byte[1024];
			CommTimeouts ctoCommPort = new CommTimeouts();

			// The total read timeout is 0 × bytes + 5 ms, so ReadFile returns within about 5 ms,
			// possibly with no bytes, and the loop polls. A write gives up after 500 ms, whatever
			// its length.
			ctoCommPort.ReadIntervalTimeout = 5;
			ctoCommPort.ReadTotalTimeoutConstant = 5;
			ctoCommPort.ReadTotalTimeoutMultiplier = 0;
			ctoCommPort.WriteTotalTimeoutConstant = 500;
			ctoCommPort.WriteTotalTimeoutMultiplier = 0;

			this.isOpen=false;


			//First see if someone has passed in a pre-created handle.
			if (hPort != new IntPtr(-1)) 
			{
				lock(m_CommAPI)
				{
					// The 32768-byte queue sizes are a request that the driver may change. Each
					// setup step runs only if the one before it succeeded.
					if(m_CommAPI.SetupComm(hPort, 32768, 32768)) 
					{
						if (m_CommAPI.SetCommState(hPort, this.dcb)) 
						{
							if (m_CommAPI.SetCommTimeouts(hPort, ctoCommPort))
								this.isOpen = true;
						}
					}
				}
				if(!this.isOpen) 
				{
					this.ThreadException = new CommPortException("Failed to initialize COM port");
				}
			} else 
			{
				string prefixedPortName;
				// The \\.\ prefix lets CreateFile open ports past COM9, which it does not
				// recognise by their bare names.
				prefixedPortName = @"\\.\" + _portName;
				lock(m_CommAPI)
				{
					this.hPort = m_CommAPI.CreateFile(prefixedPortName);
				}
				try 
				{
					// The last Win32 error is turned into an exception only so it can be stored
					// for Open.
					if (this.hPort == new IntPtr(-1))
						Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
				} 
				catch (Exception ex) 
				{
					this.ThreadException = ex;
				}
				if (this.ThreadException == null) 
				{
					if(m_CommAPI.SetupComm(hPort, 32768, 32768)) 
					{
						if (m_CommAPI.SetCommState(hPort, this.dcb)) 
						{
							if (m_CommAPI.SetCommTimeouts(hPort, ctoCommPort))
								this.isOpen = true;
						}
					}
					if(!this.isOpen) 
					{
						// Closing after a failed setup keeps the port from staying held. hPort is
						// reset only if the close worked.
						if (m_CommAPI.CloseHandle(hPort))
							this.hPort = new IntPtr(-1);
						this.ThreadException = new CommPortException("Failed to initialize COM port");
					}
				}
			}
			// This must be reached on every path before returning, or Open waits forever.
			this.OpenedEvent.Set(); //Tell other thread that we've inited all we can.

            //Exit now if any errors occured.
			if (this.ThreadException != null) 
			{
				return;
			}
			lock(m_CommAPI)
			{
				m_CommAPI.SetCommMask(hPort, CommEventFlags.ALLPC);
			}

			while (this.isOpen) 
			{
				dwBytesRead = 0;

				lock(m_CommAPI)
				{
					m_CommAPI.SetCommMask(hPort, CommEventFlags.ALLPC);
				}

				// This runs without the lock. A read that times out empty still succeeds, with
				// dwBytesRead 0, and raises no event.
				if (m_CommAPI.ReadFile(hPort, readBuffer, readBuffer.Length, ref dwBytesRead, IntPtr.Zero)) 
				{
					if (dwBytesRead > 0) 
					{
						// A fresh array is made for each event, so a handler may keep it while
						// readBuffer is reused. Handlers run on this thread.
						byte[] buff = new byte[dwBytesRead];
						Array.Copy(readBuffer, buff, dwBytesRead);
						if (ReceivedEvent != null)
							this.ReceivedEvent(this, buff, new SerialReceivedEventArgs(SerialReceived.ReceivedChars));
					};
				};
				CommErrorFlags errorFlags = CommErrorFlags.None;
				CommStat comStat = new CommStat();
				bool success = true;
				
				lock(m_CommAPI)
				{
					// This reads and clears the error bits on each pass, so each error is reported
					// once. If the call keeps failing, as when the device goes away, ErrorEvent
					// fires on every pass until Close.
					success = m_CommAPI.ClearCommError(hPort, ref errorFlags, comStat);
				};
				if (!success) 
				{
					string error = String.Format("ClearCommError Failed: {0}", Marshal.GetLastWin32Error());

					if (this.ErrorEvent != null)
						this.ErrorEvent(this, new SerialErrorEventArgs(new CommPortException(error)));
				};

				if (errorFlags != CommErrorFlags.None) 
				{
					if (this.ErrorEvent != null)
						this.ErrorEvent(this, new SerialErrorEventArgs(errorFlags));
				}
            };

			// The handle belongs to this thread: it is closed here, after the loop, and not by
			// Close.
			lock(m_CommAPI)
			{
				if (m_CommAPI.CloseHandle(hPort))
				{
					this.hPort = new IntPtr(-1);
				}
			}
        }


        //##### Properties #####
        public int BaudRate {
            get {
                return (int)this.dcb.BaudRate;
            }
            set {
                // While the port is closed, hPort is -1, so SetCommState fails and the value only
                // waits in dcb for the next Open. While the port is open, the value applies at
                // once. The same holds for the setters below.
                this.dcb.BaudRate = (uint)value;
                lock(m_CommAPI)
                {
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }
            }
        }

        public int BytesToRead {
            //######## NOT SUPPORTED... OPTIONAL.
            get {
                return 0;
            }
        }

        public int DataBits {
            get {
                return this.dcb.ByteSize;
            }

            set {
                this.dcb.ByteSize = (byte)value;
                lock(m_CommAPI)
                {
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }
            }
        }

        public bool DtrEnable {
            get {
                return _dtrEnable;
            }

            set {
                _dtrEnable = value;
                lock(m_CommAPI)
                {
                    if (_dtrEnable)
                        this.dcb.fDtrControl = DCB.DtrControlFlags.Enable;
                    else
                        this.dcb.fDtrControl = DCB.DtrControlFlags.Disable;
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }

            }
        }

        public System.Text.Encoding Encoding {
            get {
                if (_encoding == null)
                    _encoding = new System.Text.ASCIIEncoding();

                return _encoding;
            }
            set {
                _encoding = value;
            }
        }

        public bool IsOpen {
            //returns the state of the COM port
            get {
                return this.isOpen;
            }
        }

        public string NewLine {
            //Get & Set the new line chars.
            get {
                return _newLine;
            }
            set {
                _newLine = value;
            }
        }

        public Parity Parity {
            //Get and Set the Parity of the Serial Port
            get {
                return (Parity)this.dcb.Parity;
            }
            set {
                this.dcb.Parity = (byte)value;
                lock(m_CommAPI)
                {
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }
            }
        }

        public string PortName {
            get {
                return _portName;
            }
            set {
                // Only the name is refused while the port is open; the other setters apply to the
                // open port.
                if (this.isOpen)
                    throw (new CommPortException("SerialPort is Open"));

                _portName = value;
            }
        }

        public bool RtsEnable {
            get {
                return _rtsEnable;
            }

            set {
                _rtsEnable = value;
                lock(m_CommAPI)
                {
                    if (_rtsEnable)
                        this.dcb.fRtsControl = DCB.RtsControlFlags.Enable;
                    else
                        this.dcb.fRtsControl = DCB.RtsControlFlags.Disable;
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }

            }
        }

        public StopBits StopBits {
            get {
                return (StopBits)this.dcb.StopBits;
            }
            set {
                this.dcb.StopBits = (byte)value;
                lock(m_CommAPI)
                {
                    m_CommAPI.SetCommState(hPort, this.dcb);
                }
            }
        }

        public object Clone() {
            return new SerialPort(this);
        }
    }
}
