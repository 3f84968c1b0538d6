/*
 * Runs a WinForms front end that polls units on a serial line and logs their replies to a CSV
 * recorder file. At startup the constructor reads port and timing settings from the shared
 * Configuration XML and fills the command list with every Command subclass found in assemblies in
 * the startup folder. The Check button runs CheckScan in the background, sending "OP" and "ID" to
 * addresses 0 to 127 and listing the units that answer. While recording, each MainTimer tick runs
 * TakeSample in the background, and SampleComplete writes one timestamped line per sample. Replies
 * arrive through sp_ReceivedEvent, are split into lines and interpreted by HandleRxData on the UI
 * thread according to AppMonitorState, which then signals RxEvent to release the waiting sender.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.IO;
using APISerialPort;
using System.Reflection;
using System.Globalization;

namespace AppMonitor
{
    public partial class AppMonitorForm : Form
    {
        /// <summary>
        /// Created on demand by btStart_Click, btCheck_Click or TakeSample, and closed and set back
        /// to null by CloseFile and at the end of CheckScan.
        /// </summary>
        SerialPort sp;
        /// <summary>
        /// These four elements sit under Configuration.RootNode; changing InnerText and then
        /// calling Configuration.Save is how settings are persisted.
        /// </summary>
        XmlNode SerialSetting;
        XmlNode MeasuretimeSetting;
        XmlNode MeasureintervalSetting;
        XmlNode CommandSetting;
        /// <summary>
        /// Null while no file is open; SampleComplete copies it to a local because CloseFile can
        /// clear it from the UI thread.
        /// </summary>
        MyRecorder Recorder;
        /// <summary>
        /// Recording gates MainTimer_Tick; StopRecording asks SampleComplete to close the file once
        /// the sample in progress has been written.
        /// </summary>
        bool Recording;
        bool StopRecording;

        /// <summary>
        /// Collects the characters of the current reply line until a CR or LF arrives, or until a
        /// sender times out and flushes it.
        /// </summary>
        StringBuilder RxBuffer;
        System.Windows.Forms.Timer MainTimer, ShowTimer;
        /// <summary>
        /// TimeToNext counts down once per ShowTimer tick and is reset on each MainTimer tick;
        /// RecordTimeLeft shrinks by one interval per MainTimer tick.
        /// </summary>
        MyTime RecordTimeLeft, TimeToNext;
        CheckedListBox.CheckedItemCollection ScanUnits;
        CheckedListBox.CheckedItemCollection Commands;
        /// <summary>
        /// CurrentAddr and CurrentCmd are written by the background sender and read by HandleRxData
        /// to label and parse replies.
        /// </summary>
        int CurrentAddr;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne; HandleRxData sets it after every handled
        /// line.
        /// </summary>
        AutoResetEvent RxEvent;
        Command CurrentCmd;
        /// <summary>
        /// Selects the branch in HandleRxData: -1 before any traffic, 0 and 1 for the scan's OP and
        /// ID replies, 2 and 3 for a sample's OP and command replies.
        /// </summary>
        int AppMonitorState;
        /// <summary>
        /// Values for one sample in command order; SampleComplete turns it into a file line and
        /// replaces it with an empty list.
        /// </summary>
        List<string> LoggingData;

        /// <summary>
        /// Used for both TakeSample and CheckScan so either can run through BeginInvoke with a
        /// completion callback.
        /// </summary>
        private delegate void StartTakeSample();
        private delegate void dHandleRxData(string RxData);
        private delegate void dSimple();

        public AppMonitorForm()
        {
            Recorder = null;
            AppMonitorState = -1;
            RecordTimeLeft = MyTime.Parse("01:00:00");

            InitializeComponent();
            Recording = false;
            StopRecording = false;         
            RxEvent = new AutoResetEvent(false);
            RxBuffer = new StringBuilder();
            MainTimer = new System.Windows.Forms.Timer();
            MainTimer.Tick += new EventHandler(MainTimer_Tick);
            ShowTimer = new System.Windows.Forms.Timer();
            ShowTimer.Tick += new EventHandler(ShowTimer_Tick);
            ShowTimer.Interval = 1000;

            // Setup serial
            portNameToolStripComboBox.Items.AddRange(SerialPort.GetPortNames());
            // Setting SelectedIndex on an empty list would throw, so it is only done when at least
            // one port was found.
            if (portNameToolStripComboBox.Items.Count > 0)
                portNameToolStripComboBox.SelectedIndex = 0;
            portSpeedToolStripComboBox.Items.AddRange(new object[] { 4800, 9600, 19200, 38400, 57600, 115200, 230400 });
            // Index 1 selects 9600 from the list above.
            portSpeedToolStripComboBox.SelectedIndex = 1;
            // CheckConf writes the default into the configuration if the element is missing, so
            // this is non-null on a first run.
            SerialSetting = CheckConf("SerialSetting", "COM1,9600");
            if (SerialSetting != null)
            {
                String[] Tokens = SerialSetting.InnerText.Split(new char[] { ',' });
                portNameToolStripComboBox.SelectedItem = Tokens[0];
                // Parsed to int rather than left as text so it equals one of the boxed int items
                // added above.
                portSpeedToolStripComboBox.SelectedItem = int.Parse(Tokens[1]);
            }
            MeasuretimeSetting = CheckConf("MeasureTime", "01:00:00");
            if (MeasuretimeSetting != null)
            {
                tbMeasuretime.Text = MeasuretimeSetting.InnerText;
            }
            MeasureintervalSetting = CheckConf("MeasureInterval", "00:00:20");
            if (MeasureintervalSetting != null)
            {
                tbInterval.Text = MeasureintervalSetting.InnerText;
            }

            /*
             * Get all commands and add them to the check command list,
             * checking those that are in the saved setting.
             */

            CommandSetting = CheckConf( "Commands", "GN" );
            String[] CommandStrs = CommandSetting.InnerText.Split( new char[] { ',' } );

            DirectoryInfo dir = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);
            foreach (FileInfo fIn in dir.GetFiles())
            {
                if (fIn.Extension.Equals(".dll") || fIn.Extension.Equals(".exe"))
                {
                    try
                    {
                        // Rebuilds the assembly name by dropping only the last dot part:
                        // "My.Cmds.dll" gives "My", "Cmds", "dll", and the loop joins the first
                        // two into "My.Cmds".
                        string[] Tockens = fIn.Name.Split('.');
                        for (int j = 1; j + 1 < Tockens.Length; j++)
                            Tockens[0] += @"." + Tockens[j];

                        // Any file that fails to load or to list its types is skipped by the empty
                        // catch below.
                        Assembly asm = Assembly.Load(Tockens[0]);
                        foreach (Type T in asm.GetTypes())
                        {
                            // Only direct subclasses match, because only BaseType is compared; a
                            // class deriving from another Command subclass is not listed.
                            if (T.BaseType != null && T.BaseType.FullName.Equals("AppMonitor.Command"))
                            { 
                                // Needs a public parameterless constructor; a type without one
                                // throws and the rest of that assembly is skipped.
                                Command c = (Command)Activator.CreateInstance(T);
                                // The test is a substring match on the whole saved comma list, so
                                // with the default "GN" a command whose Cmd is "G" would also
                                // start checked.
                                if ( CommandSetting.InnerText.Contains( c.Cmd ) )
                                {
                                    clbCmdList.Items.Add( c, true );
                                }
                                else
                                {
                                    clbCmdList.Items.Add(c); 
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs every 1000 ms while recording: shows both counters, then lowers TimeToNext so the
        /// next tick shows one less.
        /// </summary>
        void ShowTimer_Tick(object sender, EventArgs e)
        {
            tbTimeLeft.Text = RecordTimeLeft.ToString();
            tbTimeToNext.Text = TimeToNext.ToString();
            TimeToNext -= 1;
        }

        /// <summary>
        /// Ticks keep arriving while paused, but nothing happens unless Recording is true.
        /// </summary>
        void MainTimer_Tick(object sender, EventArgs e)
        {
            if (Recording)
            {
                StartTakeSample TakeSample = new StartTakeSample(this.TakeSample);
                // TakeSample runs off the UI thread and SampleComplete is called when it ends,
                // with the delegate passed along so EndInvoke can be called on it.
                TakeSample.BeginInvoke(new AsyncCallback(SampleComplete), TakeSample);
                TimeToNext = new MyTime(MainTimer.Interval / 1000);
                tbMeasuretime.Text = MeasuretimeSetting.InnerText;
                // Plus one because the sample just started has not yet been appended to the
                // recorder.
                tbCount.Text = ( Recorder.Count + 1 ).ToString();
                MyTime interval = MyTime.Parse(MeasureintervalSetting.InnerText);
                tbInterval.Text = interval.ToString();
                // With 01:00:00 and a 20 s interval, 179 ticks bring the time left down to 20; on
                // tick 180 it is no longer greater, so that tick takes the last sample (180 in
                // all) and stops the timers.
                if (RecordTimeLeft > TimeToNext)
                {
                    RecordTimeLeft -= TimeToNext;
                }
                else
                {
                    MainTimer.Stop();
                    ShowTimer.Stop();
                    tbTimeLeft.Text = "0"; // Rather than use 00:00:00 we should use simple form
                    tbTimeToNext.Text = "0";
                    Recording = false;
                    // The file is not closed here; SampleComplete sees this flag after the last
                    // sample is written and closes it then.
                    StopRecording = true;
                }
            }
        }

        /// <summary>
        /// CheckFileExists is off so a new name can be typed, and an existing file is refused so a
        /// new recording never reuses one.
        /// </summary>
        private void NewFile(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.CheckFileExists = false;
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.Filter = "CSV (*.csv)|*.csv|All Files (*.*)|*.*";

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                FileInfo fi = new FileInfo(openFileDialog.FileName);
                if (fi.Exists)
                {
                    MessageBox.Show(fi.Name + " already exists", "NewFile", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Recorder = new MyRecorder(fi);
                this.Text = "AppMonitor [" + fi.Name + "]";
                btStart.Enabled = true;
                LoggingData = new List<string>();
                tbCount.Text = Recorder.Count.ToString();
            }
        }

        /// <summary>
        /// Unlike NewFile, an existing file is accepted, which is how the Append menu item
        /// continues a recording.
        /// </summary>
        private void OpenFile(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.Filter = "CSV (*.csv)|*.csv|All Files (*.*)|*.*";

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                FileInfo fi = new FileInfo(openFileDialog.FileName);
                Recorder = new MyRecorder(fi);
                this.Text = "AppMonitor - [" + fi.Name + "]";
                btStart.Enabled = true;
                LoggingData = new List<string>();
                tbCount.Text = Recorder.Count.ToString();
            }
        }

        /// <summary>
        /// Also called directly by Exit, Stop and SampleComplete; it resets the recorder UI and
        /// disposes the port so the next Start builds a new one and saves the settings again.
        /// </summary>
        private void CloseFile(object sender, EventArgs e)
        {
            if (Recorder != null)
            {
                Recorder = null;
                this.Text = "AppMonitor -";
                btStart.Enabled = false;
                btPause.Enabled = false;
                btStop.Enabled = false;
                MainTimer.Stop();
                ShowTimer.Stop();
                tbTimeLeft.Text = "0";
                tbTimeToNext.Text = "0";
                Recording = false;
            }

            if (sp != null)
            {
                if (sp.IsOpen)
                {
                    sp.Close();
                }
                sp.Dispose();
                sp = null;
            }

            // ReEnable the Check button
            btCheck.Enabled = true;
        }

        private void ExitToolsStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseFile(this, e);
            Close();
        }

        /// <summary>
        /// Set by btStart_Click when any GH_CMDS command is checked; TakeSample then sends "HW"
        /// before polling the units.
        /// </summary>
        bool UseHWcommand = false;

        /// <summary>
        /// The first Start after opening a file saves the settings, opens the port and starts both
        /// timers; a later Start after Pause only sets Recording and reopens the port, while the
        /// timers have kept running.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            UseHWcommand = false;

            // Check command list
            int check = 0;
            CheckedListBox.CheckedItemCollection selUnits = clbUnits.CheckedItems;
            CheckedListBox.CheckedItemCollection selCmd = clbCmdList.CheckedItems;
            if (selCmd.Count == 0 || selUnits.Count == 0)
            {
                MessageBox.Show("You must select at least one command and one unit", "Command List Problem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            foreach (Command c in selCmd)
            {
                // Bit 1 marks other commands checked beside SG or SN, bit 2 marks more than one
                // unit checked; either one blocks the start.
                if (c is SG_CMDS || c is SN_CMDS)
                {
                    if (selCmd.Count != 1)
                        check |= 1;
                    if (selUnits.Count != 1)
                        check |= 2;
                }
                if (c is GH_CMDS)
                {
                    UseHWcommand = true;
                }
            }
            if (check != 0)
            {
                MessageBox.Show("SG and SN commands must be only command on a single LDU", "Command List Problem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btStart.Enabled = false;
            btPause.Enabled = true;
            btStop.Enabled = true;
            btCheck.Enabled = false;
            btStop.Focus();
            Recording = true;

            if (sp == null)
            {
                sp = new SerialPort((String)portNameToolStripComboBox.SelectedItem, (int)portSpeedToolStripComboBox.SelectedItem);

                SerialSetting.InnerText = portNameToolStripComboBox.SelectedItem.ToString() + ',' + portSpeedToolStripComboBox.SelectedItem.ToString();

                MeasuretimeSetting.InnerText = tbMeasuretime.Text;
                // Saved as typed, before the interval is raised to its minimum below.
                MeasureintervalSetting.InnerText = tbInterval.Text;

                /*
                 * Here we should save the check list
                 */
                if (selCmd.Count > 0)
                {
                    StringBuilder cList = new StringBuilder();
                    for (int i = 0; i < selCmd.Count; i++)
                    {
                        if( i > 0 )
                            cList.Append(',');
                        cList.Append(((Command) selCmd[i]).Cmd);
                    }
                    CommandSetting.InnerText = cList.ToString();
                }
                Configuration.Save();

                sp.ReceivedEvent += new SerialReceivedEventHandler(sp_ReceivedEvent);
                sp.Open();
                RecordTimeLeft = MyTime.Parse(tbMeasuretime.Text);
                // Both counts are at least one here, per the check above; with 2 units, 3 commands
                // and 9600 baud this gives 200000000 / 57600 = 3472 ms, which the floor below
                // raises to 10000 ms.
                int min_interval_ms = (int) Math.Round( (200000000.0 / (clbUnits.CheckedItems.Count * clbCmdList.CheckedItems.Count * sp.BaudRate)), MidpointRounding.AwayFromZero );
                if (min_interval_ms < 10000)
                    min_interval_ms = 10000;

                // "00:00:20" gives 20000 ms and is kept; "00:00:05" gives 5000 ms, is raised to
                // 10000 and the text box then shows "00:00:10".
                TimeSpan interval_renew = TimeSpan.Parse( tbInterval.Text );
                if ( interval_renew.TotalMilliseconds < min_interval_ms )
                {
                    interval_renew = TimeSpan.FromMilliseconds( min_interval_ms );
                }
                int interval = (int) interval_renew.TotalMilliseconds;

                MainTimer.Interval = interval;
                tbInterval.Text = interval_renew.ToString();
                // Shown before the first tick so the countdown starts from the full interval in
                // seconds, e.g. 20000 / 1000 = 20.
                TimeToNext = new MyTime(MainTimer.Interval / 1000);
                tbTimeToNext.Text = TimeToNext.ToString();
                MainTimer.Start();
                ShowTimer.Start();
            }
            else
            {
                if (!sp.IsOpen) sp.Open();
            }
        }

        /// <summary>
        /// For each checked unit it sends "OP" plus the address and waits up to 100 ms; any reply
        /// line sets RxEvent, and then each checked command is sent with a 200 ms wait.
        /// </summary>
        private void TakeSample()
        {
            SerialPort port = sp;
            if (port == null)
            {
                // Recreates the port if CloseFile disposed it while a sample was starting, wiring
                // the same receive handler.
                port = sp = new SerialPort((String)portNameToolStripComboBox.SelectedItem, (int)portSpeedToolStripComboBox.SelectedItem);
                port.ReceivedEvent += new SerialReceivedEventHandler(sp_ReceivedEvent);
            }
            if (!port.IsOpen) port.Open();
            if (UseHWcommand)
                port.WriteLine("HW");

            ScanUnits = clbUnits.CheckedItems;
            foreach (ScanUnit lu in ScanUnits)
            {
                CurrentAddr = lu.Addr;
                // Invoke blocks until the UI thread has shown the address, so the label is current
                // before the OP command goes out.
                Invoke(new dSimple(ShowAddr));
                AppMonitorState = 2;
                port.WriteLine("OP" + CurrentAddr.ToString());
                if (RxEvent.WaitOne(100))
                {
                    Commands = clbCmdList.CheckedItems;
                    foreach (Command Cmd in Commands)
                    {
                        CurrentCmd = Cmd;
                        AppMonitorState = 3;
                        port.WriteLine(Cmd.Cmd);
                        // A reply with no line ending never reaches HandleRxData by itself; after
                        // the wait times out any buffered text is handled as the reply. A command
                        // with no reply at all adds no value to LoggingData.
                        if ( !RxEvent.WaitOne(200) && RxBuffer.Length > 0)
                        {
                            HandleRxData(RxBuffer.ToString());
                            RxBuffer = new StringBuilder();
                        }
                    }
                }
            }
            AppMonitorState = 2;

        }

        /// <summary>
        /// Called when TakeSample ends; EndInvoke rethrows any exception it raised.
        /// </summary>
        private void SampleComplete(IAsyncResult ar)
        {
            StartTakeSample vc = (StartTakeSample)ar.AsyncState;
            vc.EndInvoke(ar);

            MyRecorder recorder = Recorder;
            if (LoggingData.Count > 0 && recorder != null)
            {
                // The first character of the current culture's list separator, e.g. ',' under
                // en-US, splits fields; the line has the form dd-MM-yyyy, HH:mm:ss, then one field
                // per value.
                char separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator[0];
                DateTime t = DateTime.Now;
                StringBuilder fields = new StringBuilder();
                fields.Append(t.Day.ToString("D2"));
                fields.Append("-");
                fields.Append(t.Month.ToString("D2"));
                fields.Append("-");
                fields.Append(t.Year.ToString("D4"));
                fields.Append(separator);
                fields.Append(t.Hour.ToString("D2"));
                fields.Append(":");
                fields.Append(t.Minute.ToString("D2"));
                fields.Append(":");
                fields.Append(t.Second.ToString("D2"));
                fields.Append(separator);

                foreach (string s in LoggingData)
                {
                    fields.Append(s);
                    fields.Append(separator);
                };
                string l = fields.ToString();
                // Drops the separator that the loop leaves after the last value.
                recorder.Append(l.Substring(0, l.Length - 1));
                LoggingData = new List<string>();
            }

            // The flag is cleared before closing so a later sample cannot close a new file;
            // CloseFile must run on the UI thread because it changes controls.
            if (StopRecording)
            {
                StopRecording = false;
                Invoke(new EventHandler(CloseFile), this, new EventArgs());
            }
        }

        /// <summary>
        /// Needs sp to exist, as btCheck_Click ensures. Each address waits 2000000 / baud ms: 208
        /// ms at 9600, 17 ms at 115200, so a full pass of 128 addresses at 9600 can take about 53
        /// s.
        /// </summary>
        private void CheckScan()
        {
            SerialPort port = sp;
            if (!port.IsOpen) port.Open();
            int ResponseWaitMs = 2000000 / port.BaudRate;
            for ( int i = 0; i < 128; i++ )
            {
                CurrentAddr = i;
                Invoke(new dSimple(ShowAddr));
                AppMonitorState = 0;
                port.WriteLine("OP" + i.ToString());
                if (RxEvent.WaitOne(ResponseWaitMs))
                {
                    AppMonitorState = 1;
                    port.WriteLine("ID");
                    if ( !RxEvent.WaitOne(ResponseWaitMs) && RxBuffer.Length > 0)
                    {
                        HandleRxData(RxBuffer.ToString());
                        RxBuffer = new StringBuilder();
                    }
                }
            }
            port.Close();
            // Only clears the field if it still refers to the port this scan used.
            if (sp == port)
                sp = null;
        }

        private void ShowAddr()
        {
            lbCurrentAddr.Text = CurrentAddr.ToString();
        }

        /// <summary>
        /// Called off the UI thread, so the button is re-enabled through Invoke.
        /// </summary>
        private void CheckScanCompleete(IAsyncResult ar)
        {
            StartTakeSample vc = (StartTakeSample)ar.AsyncState;
            vc.EndInvoke(ar);

            Invoke(new dSimple(CheckScanCompleete2));
        }

        private void CheckScanCompleete2()
        {
            btCheck.Enabled = true;
        }


        /// <summary>
        /// Each byte is cast to one char, and CR or LF ends a line; a CR LF pair gives one line
        /// because the buffer is empty when the second byte arrives. Bytes that throw are dropped
        /// by the empty catch.
        /// </summary>
        private void sp_ReceivedEvent(object sender, byte[] rxdata, SerialReceivedEventArgs e)
        {
            int ReceivedBytesCount = rxdata.Length;
            if (ReceivedBytesCount > 0)
            {
                for (int i = 0; i < ReceivedBytesCount; i++)
                {
                    try
                    {
                        byte b = rxdata[i];

                        if (b == 0x0d || b == 0x0A)
                        {
                            if (RxBuffer.Length > 0)
                            {
                                HandleRxData(RxBuffer.ToString());
                                RxBuffer = new StringBuilder();
                            }
                        }
                        else
                        {
                            RxBuffer.Append((char)b);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Called from the receive thread and the sender threads, so it reruns itself on the UI
        /// thread through Invoke, which also blocks the caller until the line is handled.
        /// </summary>
        private void HandleRxData(string RxData)
        {
            if (tbTData.InvokeRequired)
            {
                Invoke(new dHandleRxData(HandleRxData), RxData);
                return;
            }

            // Replies are parsed with en-US rules so '.' is always the decimal point, whatever the
            // PC's culture.
            CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            switch (AppMonitorState)
            {
                // OP and ID replies are written on one transcript line, which the ID case then
                // ends.
                case 0: // LDU OP
                    tbTData.AppendText("OP" + CurrentAddr.ToString() + "= ");
                    tbTData.AppendText(RxData);
                    break;
                case 1: // LDU Identification
                    tbTData.AppendText(", ID= ");
                    tbTData.AppendText(RxData);
                    tbTData.AppendText("\n");
                    // Test for OP.Addr ID Text to isolate LDU from other units
                    int lduIdx = clbUnits.Items.Add(new ScanUnit(CurrentAddr, RxData));

                    if ( RxData.Contains(":68") )
                    {
                        clbUnits.SetItemChecked(lduIdx, true);
                    }
                    if (RxData.Contains(":69"))
                    {
                        clbUnits.SetItemChecked(lduIdx, true);
                    }
                    if (RxData.Contains(":72"))
                    {
                        clbUnits.SetItemChecked(lduIdx, true);
                    }
                    if ( RxData.Contains(":78") )
                    {
                        clbUnits.SetItemChecked( lduIdx, true );
                    }
                    if (RxData.Contains(":88"))
                    {
                        clbUnits.SetItemChecked(lduIdx, true);
                    }
                    break;
                // "OK" moves the state to 3, though TakeSample also sets 3 itself before each
                // command.
                case 2: // The first answer for command in the command table.
                    tbTData.AppendText("OP" + CurrentAddr.ToString() + "= ");
                    tbTData.AppendText(RxData);
                    if (RxData.Contains("OK"))
                    {
                        AppMonitorState++;
                    }
                    break;
                case 3:
                    tbTData.AppendText(", " + CurrentCmd.Cmd + "= ");
                    tbTData.AppendText(RxData);

                    // The value is the text after the first match of the command's pattern: with a
                    // pattern "=" and reply "GN=12.50" it is "12.50", parsed to 12.5 and written
                    // back in the current culture.
                    int find = RxData.IndexOf(CurrentCmd.RxPattern);
                    if (find >= 0)
                    {
                        string DataIn = RxData.Substring(find + CurrentCmd.RxPattern.Length);
                        // Data Correction
                        try
                        {
                            double a = Double.Parse(DataIn, culture);
                            LoggingData.Add(a.ToString());
                        }
                        catch
                        {
                            // Non-numeric text is logged as received.
                            LoggingData.Add(DataIn);
                        }
                    }
                    else
                    {
                        // An empty value keeps the column in place when the pattern is missing
                        // from the reply.
                        LoggingData.Add("");
                    }
                    tbTData.AppendText("\n");
                    break;
            }
            // Set in every state, including -1, so a waiting sender is always released by any
            // complete line.
            RxEvent.Set();
        }

        /// <summary>
        /// Lets the user type straight to the device; the character is cut to its low 8 bits.
        /// </summary>
        private void tbTData_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (sp != null)
            {
                if (!sp.IsOpen) sp.Open();
                sp.Write(new byte[] { (byte)e.KeyChar });
            }
        }

        /// <summary>
        /// Timers are left running; ticks do nothing until Start sets Recording again, so the time
        /// left does not decrease while paused.
        /// </summary>
        private void btPause_Click(object sender, EventArgs e)
        {
            btStart.Enabled = true;
            btPause.Enabled = false;
            btStop.Enabled = true;
            Recording = false;
        }

        /// <summary>
        /// While recording, the close waits for SampleComplete, which runs after the next tick's
        /// sample, up to one interval later; otherwise the file is closed at once.
        /// </summary>
        private void btStop_Click(object sender, EventArgs e)
        {
            if (Recording)
            {
                StopRecording = true;
            }
            else
            {
                CloseFile(this, e);
            }
        }

        /// <summary>
        /// The first use saves settings and wires the receive handler; the unit list is cleared
        /// before each scan and the button stays disabled until CheckScanCompleete.
        /// </summary>
        private void btCheck_Click(object sender, EventArgs e)
        {
            if (sp == null)
            {
                sp = new SerialPort((String)portNameToolStripComboBox.SelectedItem, (int)portSpeedToolStripComboBox.SelectedItem);
                SerialSetting.InnerText = portNameToolStripComboBox.SelectedItem.ToString() + ',' + portSpeedToolStripComboBox.SelectedItem.ToString();
                MeasuretimeSetting.InnerText = tbMeasuretime.Text;
                MeasureintervalSetting.InnerText = tbInterval.Text;
                /*
                 * Here we should save the check list
                 */
                CheckedListBox.CheckedItemCollection selCmd = clbCmdList.CheckedItems;
                if (selCmd.Count > 0)
                {
                    StringBuilder cList = new StringBuilder();
                    for (int i = 0; i < selCmd.Count; i++)
                    {
                        if (i > 0)
                            cList.Append(',');
                        cList.Append(((Command)selCmd[i]).Cmd);
                    }
                    CommandSetting.InnerText = cList.ToString();
                }
                Configuration.Save();
                sp.ReceivedEvent += new SerialReceivedEventHandler(sp_ReceivedEvent);
            }
            if (!sp.IsOpen) sp.Open();
            tbTData.Clear();
            clbUnits.Items.Clear();
            StartTakeSample Scan = new StartTakeSample(CheckScan);
            Scan.BeginInvoke(new AsyncCallback(CheckScanCompleete), Scan);
            btCheck.Enabled = false;
        }

        /// <summary>
        /// Returns the first child element of the configuration root with this name, creating it
        /// with the default and saving if missing; returns null if it is missing and the default is
        /// null or empty.
        /// </summary>
        private XmlNode CheckConf(String Name, String Default)
        {
            XmlNode Root = Configuration.RootNode;
            XmlNode a = Root[Name];
            if (a == null && Default != null && Default.Length > 0)
            {
                a = Root.OwnerDocument.CreateNode(XmlNodeType.Element, Name, null);
                a.InnerText = Default;
                Root.AppendChild(a);
                Configuration.Save();
            }
            return a;
        }
    }
}
