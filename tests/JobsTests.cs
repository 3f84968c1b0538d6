/*
 * Runs the AppMonitor window and the SerialPort class against a Python process that serves a
 * terminal. Bus.Start stores the first line that process prints in an environment variable named
 * after the port. The set-up fixture starts it once as COM1 for every fixture in the namespace.
 * JobsTests builds a new form per test after deleting the configuration file and reaches its
 * private fields by reflection. It drives the form with PerformClick while Bus.WaitFor pumps
 * window messages, so timers and UI callbacks keep running. Bus.WithoutPorts reruns a start in a
 * second AppDomain that reads an empty registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using APISerialPort;
using NUnit.Framework;

namespace AppMonitor.Tests {
    // The LDU bus stand-in (stubs/ldu.py) and the program's configuration, as a start of the program finds them
    internal static class Bus {
        public static string ProgramName {
            // The executable's file name up to its first dot, so "runner.exe" gives "runner" and
            // "a.b.exe" gives "a".
            get { return Path.GetFileName(Application.ExecutablePath).Split('.')[0]; }
        }

        public static string ConfigurationPath {
            get {
                string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(Path.Combine(data, "SelreTra"), ProgramName + ".conf");
            }
        }

        // A new start of the program reads the configuration again; a first start finds no file
        public static void FreshConfiguration(bool firstStart) {
            // File.Delete does nothing when the file is missing, so one first start may follow
            // another.
            if (firstStart)
                File.Delete(ConfigurationPath);
            // Clears Configuration's private static Doc field. If that field is renamed, GetField
            // returns null and SetValue throws NullReferenceException.
            typeof(Configuration).GetField("Doc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // Starts ldu.py and points the port variable (COM1, ...) at its terminal
        public static Process Start(string port) {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs/ldu.py");
            ProcessStartInfo start = new ProcessStartInfo("python3", script);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process ldu = Process.Start(start);
            // Blocks until the script prints its first line, then stores that line under the
            // port's name. If the script ends without printing, ReadLine gives null and the
            // variable is removed instead.
            Environment.SetEnvironmentVariable(port, ldu.StandardOutput.ReadLine());
            return ldu;
        }

        // Runs a start on a machine without serial ports: a new domain reads the registry again, from an empty one
        public static void WithoutPorts(CrossAppDomainDelegate start) {
            // Kept so it can be restored afterwards. If it was unset, restoring null removes the
            // variable again.
            string registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(empty);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", empty);
            // The new domain gets the current setup so it loads the same test assemblies. The
            // delegate runs there, so callers pass static methods; an instance method would need
            // its target marshalled across domains.
            AppDomain machine = AppDomain.CreateDomain("without ports", null, AppDomain.CurrentDomain.SetupInformation);
            try {
                machine.DoCallBack(start);
            } finally {
                AppDomain.Unload(machine);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
                Directory.Delete(empty, true);
            }
        }

        /// <summary>
        /// Polls done every 10 ms while DoEvents pumps messages, so form timers and marshalled
        /// calls keep running on this thread. It returns false only if one last check at the
        /// deadline also fails. Five seconds means roughly 500 polls, and WaitFor(() =&gt; false,
        /// n) serves as an n-second pumped pause.
        /// </summary>
        public static bool WaitFor(Func<bool> done, int seconds) {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end) {
                if (done())
                    return true;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }
    }

    // COM1 is the LDU bus for every test
    [SetUpFixture]
    public class BusOnCom1 {
        private Process ldu;

        [SetUp]
        public void StartBus() {
            ldu = Bus.Start("COM1");
        }

        [TearDown]
        public void StopBus() {
            ldu.Kill();
        }
    }

    [TestFixture]
    public class JobsTests {
        /// <summary>
        /// A recorded row: a dd-dd-dddd date, an hh:mm:ss time and two signed decimal numbers,
        /// comma-separated, with nothing else on the line.
        /// </summary>
        private const string Row = @"^\d\d-\d\d-\d{4},\d\d:\d\d:\d\d,-?[\d.]+,-?[\d.]+$";
        private AppMonitorForm form;
        private string csv;

        [SetUp]
        public void StartProgram() {
            Bus.FreshConfiguration(true);
            form = new AppMonitorForm();
            form.Show();
            // GetTempFileName creates an empty file. Deleting it leaves a unique free path, so the
            // recorder built later starts a new file with no rows.
            csv = Path.GetTempFileName();
            File.Delete(csv);
        }

        [TearDown]
        public void CloseProgram() {
            // A test that already exited leaves a disposed form, so only a live form is closed
            // through its Exit item.
            if (!form.IsDisposed)
                Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick();
            File.Delete(csv);
        }

        private T Get<T>(string field) {
            // Reads a private instance field of the form by name. A name that no longer exists
            // makes GetField return null and the call throw NullReferenceException, so these
            // strings must follow the form's field names.
            return (T)typeof(AppMonitorForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private void Set(string field, object value) {
            typeof(AppMonitorForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        private CheckedListBox Commands {
            get { return Get<CheckedListBox>("clbCmdList"); }
        }

        /// <summary>
        /// Checks exactly the listed commands and unchecks all others, matching Command.Cmd
        /// case-sensitively. Tick() with no arguments clears every item.
        /// </summary>
        private void Tick(params string[] commands) {
            for (int i = 0; i < Commands.Items.Count; i++)
                Commands.SetItemChecked(i, commands.Contains(((Command)Commands.Items[i]).Cmd));
        }

        // What File > New sets, then the unit that Check would list, the commands and the times
        private void NewRecording(string measureTime, string interval, params string[] commands) {
            Set("Recorder", new MyRecorder(new FileInfo(csv)));
            Set("LoggingData", new List<string>());
            Get<Button>("btStart").Enabled = true;
            Get<CheckedListBox>("clbUnits").Items.Add(new ScanUnit(2, "LDU2:69 V1.0"), true);
            Get<ToolStripComboBox>("portSpeedToolStripComboBox").SelectedItem = 38400;
            Get<TextBox>("tbMeasuretime").Text = measureTime;
            Get<TextBox>("tbInterval").Text = interval;
            Tick(commands);
        }

        // Presses a button and closes the warning it may show; returns the warning's caption
        private string Press(string button) {
            // PerformClick does not return while a modal warning is open. This timer, fed by the
            // modal loop's messages, closes every form other than the main one every 100 ms. It
            // keeps the caption of the last form it closed, and null means none appeared.
            string warning = null;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += delegate {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) {
                    if (open != form) {
                        warning = open.Text;
                        open.Close();
                    }
                }
            };
            closer.Start();
            Get<Button>(button).PerformClick();
            closer.Stop();
            return warning;
        }

        private string[] Rows() {
            return File.ReadAllLines(csv);
        }

        private bool Closed() {
            return Get<MyRecorder>("Recorder") == null;
        }

        [Test]
        public void StartShowsPortsSpeedsSettingsAndCommands() {
            // The first start lists the ports it finds, COM1 and COM2 here, and offers a fixed
            // list of speeds.
            Assert.AreEqual(new object[] { "COM1", "COM2" }, Get<ToolStripComboBox>("portNameToolStripComboBox").Items.Cast<object>().ToArray());
            Assert.AreEqual(new object[] { 4800, 9600, 19200, 38400, 57600, 115200, 230400 },
                Get<ToolStripComboBox>("portSpeedToolStripComboBox").Items.Cast<object>().ToArray());
            Assert.AreEqual("01:00:00", Get<TextBox>("tbMeasuretime").Text);
            Assert.AreEqual("00:00:20", Get<TextBox>("tbInterval").Text);
            Assert.AreEqual(7, Commands.Items.Count);
            Assert.AreEqual(new string[] { "GN" }, Commands.CheckedItems.Cast<Command>().Select(c => c.Cmd).ToArray());
            string saved = File.ReadAllText(Bus.ConfigurationPath);
            StringAssert.Contains("<MeasureInterval>00:00:20</MeasureInterval>", saved);
            StringAssert.Contains("<Commands>GN</Commands>", saved);
            Bus.WithoutPorts(StartWithoutPorts);
        }

        private static void StartWithoutPorts() {
            using (AppMonitorForm form = new AppMonitorForm()) {
                FieldInfo ports = typeof(AppMonitorForm).GetField("portNameToolStripComboBox", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.AreEqual(0, ((ToolStripComboBox)ports.GetValue(form)).Items.Count);
            }
        }

        [Test]
        public void CheckListsAnsweringUnitsAndTicksKnownTypes() {
            Get<ToolStripComboBox>("portSpeedToolStripComboBox").SelectedItem = 38400;
            Press("btCheck");
            // Check disables its button while scanning, so the scan is over once btCheck is
            // enabled again.
            Assert.IsTrue(Bus.WaitFor(() => Get<Button>("btCheck").Enabled, 60));
            CheckedListBox units = Get<CheckedListBox>("clbUnits");
            Assert.AreEqual(new string[] { "[01]=LDU1:68 V1.0", "[02]=LDU2:69 V1.0", "[07]=LDU7:40 V1.0" },
                units.Items.Cast<object>().Select(u => u.ToString()).ToArray());
            // Only the first two units are ticked. Unit 7, of type 40, is listed but not ticked.
            Assert.AreEqual(new int[] { 0, 1 }, units.CheckedIndices.Cast<int>().ToArray());
            StringAssert.Contains("OP7= OK, ID= LDU7:40 V1.0", Get<TextBox>("tbTData").Text);
            Assert.AreEqual("127", Get<Label>("lbCurrentAddr").Text);
            StringAssert.Contains("<SerialSetting>COM1,38400</SerialSetting>", File.ReadAllText(Bus.ConfigurationPath));
        }

        [Test]
        public void SettingsAreReadBackAtTheNextStart() {
            Get<ToolStripComboBox>("portSpeedToolStripComboBox").SelectedItem = 230400;
            Get<TextBox>("tbMeasuretime").Text = "00:30:00";
            Tick("GG", "GN");
            Press("btCheck");
            Assert.IsTrue(Bus.WaitFor(() => Get<Button>("btCheck").Enabled, 60));
            // Closing the form and dropping the cached configuration while keeping its file acts
            // as quitting and starting again. The new form is never shown, yet its fields already
            // hold the values it read.
            form.Close();
            Bus.FreshConfiguration(false);
            form = new AppMonitorForm();
            Assert.AreEqual(230400, Get<ToolStripComboBox>("portSpeedToolStripComboBox").SelectedItem);
            Assert.AreEqual("00:30:00", Get<TextBox>("tbMeasuretime").Text);
            Assert.AreEqual(new string[] { "GG", "GN" }, Commands.CheckedItems.Cast<Command>().Select(c => c.Cmd).ToArray());
        }

        [Test]
        public void StartRecordsRowsAndClosesAtTheEndOfTheMeasureTime() {
            // Nothing here presses Stop or File > Close, so a close within 30 s means the measure
            // time ended the recording. The test then expects exactly one row and a count of 1.
            NewRecording("00:00:10", "00:00:01", "GH", "GN");
            Press("btStart");
            Assert.IsTrue(Bus.WaitFor(Closed, 30));
            Assert.AreEqual(1, Rows().Length);
            StringAssert.IsMatch(Row, Rows()[0]);
            Assert.AreEqual("1", Get<TextBox>("tbCount").Text);
            Assert.IsFalse(Get<Button>("btStart").Enabled);
            StringAssert.Contains("<Commands>GH,GN</Commands>", File.ReadAllText(Bus.ConfigurationPath));
        }

        [Test]
        public void StartRefusesWithoutUnitAndSgBesideAnotherCommand() {
            NewRecording("01:00:00", "00:00:01", "GN");
            // With the only unit unticked, Start refuses and shows the warning whose caption Press
            // returns.
            Get<CheckedListBox>("clbUnits").SetItemChecked(0, false);
            Assert.AreEqual("Command List Problem", Press("btStart"));
            Get<CheckedListBox>("clbUnits").SetItemChecked(0, true);
            Tick("SG", "GN");
            Assert.AreEqual("Command List Problem", Press("btStart"));
            Assert.IsFalse(Get<bool>("Recording"));

            Tick("SG");
            Assert.IsNull(Press("btStart"));
            Assert.IsTrue(Get<bool>("Recording"));
            Assert.AreEqual("00:00:10", Get<TextBox>("tbInterval").Text);
        }

        [Test]
        public void PauseStopsSamplingAndStartResumesOnTheSameFile() {
            NewRecording("01:00:00", "00:00:10", "GG", "GN");
            Press("btStart");
            Press("btPause");
            // With a 10 s interval, no row within 12 s of Pause shows sampling stopped. The row
            // written after Start lands in the same csv file.
            Assert.IsFalse(Bus.WaitFor(() => Rows().Length > 0, 12));
            Press("btStart");
            Assert.IsTrue(Bus.WaitFor(() => Rows().Length == 1, 12));
            StringAssert.IsMatch(Row, Rows()[0]);
        }

        [Test]
        public void StopWhileRecordingClosesAfterTheSample() {
            NewRecording("01:00:00", "00:00:10", "GG", "GN");
            Press("btStart");
            // Stop does not close the file at once. The sample in progress finishes and writes its
            // one row first.
            Press("btStop");
            Assert.IsFalse(Closed());
            Assert.IsTrue(Bus.WaitFor(Closed, 15));
            Assert.AreEqual(1, Rows().Length);
        }

        [Test]
        public void KeysTypedInResponsesReachThePort() {
            NewRecording("01:00:00", "00:00:10", "GN");
            Press("btStart");
            Press("btPause");
            // Reset before typing, so a signal seen later comes from a reply to the typed keys.
            // WaitOne(0) polls without blocking and, on an AutoResetEvent, consumes the signal.
            AutoResetEvent answered = Get<AutoResetEvent>("RxEvent");
            answered.Reset();
            // OnKeyPress is protected on Control, so reflection raises the TextBox's KeyPress
            // handlers as typing "OP2" and Enter would.
            MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char key in "OP2\r")
                keyPress.Invoke(Get<TextBox>("tbTData"), new object[] { new KeyPressEventArgs(key) });
            Assert.IsTrue(Bus.WaitFor(() => answered.WaitOne(0), 5));
        }

        [Test]
        public void FileCloseEndsTheRecordingAndExitClosesTheWindow() {
            NewRecording("01:00:00", "00:00:10", "GN");
            Get<CheckedListBox>("clbUnits").Items.Add(new ScanUnit(5, "LDU5:72 V1.0"), true);
            Get<CheckedListBox>("clbUnits").Items.Add(new ScanUnit(6, "LDU6:72 V1.0"), true);
            Press("btStart");
            // File > Close during a sample, while the missing unit 5 keeps silent: the sample goes on to unit 6 and records nothing
            Assert.IsTrue(Bus.WaitFor(() => Get<Label>("lbCurrentAddr").Text == "5", 15));
            Get<ToolStripMenuItem>("closeToolStripMenuItem").PerformClick();
            Assert.IsTrue(Closed());
            Assert.IsNull(Get<SerialPort>("sp"));
            Assert.IsFalse(Get<Button>("btStart").Enabled || Get<Button>("btPause").Enabled || Get<Button>("btStop").Enabled);
            Assert.IsTrue(Get<Button>("btCheck").Enabled);
            Assert.IsTrue(Bus.WaitFor(() => Get<Label>("lbCurrentAddr").Text == "6", 5));
            Assert.IsFalse(Bus.WaitFor(() => Rows().Length > 0, 1));
            // and during a scan, which goes on to its last address
            Get<ToolStripComboBox>("portSpeedToolStripComboBox").SelectedItem = 230400;
            Press("btCheck");
            // Check at 230400 reaches address 3 within 5 s, and closing afterwards does not stop
            // it before address 127.
            Assert.IsTrue(Bus.WaitFor(() => Get<Label>("lbCurrentAddr").Text == "3", 5));
            Get<ToolStripMenuItem>("closeToolStripMenuItem").PerformClick();
            Assert.IsTrue(Bus.WaitFor(() => Get<Label>("lbCurrentAddr").Text == "127", 15));
            Bus.WaitFor(() => false, 1); // the scan's end
            Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick();
            Assert.IsTrue(form.IsDisposed);
        }
    }

    [TestFixture]
    public class SerialPortTests {
        private static string Received(StringBuilder rx, Action send, string expected) {
            send();
            // Waits up to 5 s for the expected text and returns whatever arrived either way, so a
            // failing assertion shows the actual reply. The receive handler appends under the same
            // lock, from whichever thread the port raises the event on.
            Bus.WaitFor(() => { lock (rx) return rx.ToString().Contains(expected); }, 5);
            lock (rx) return rx.ToString();
        }

        [Test]
        public void OpensWritesAndReceives() {
            SerialPort port = new SerialPort("COM1", 9600);
            StringBuilder rx = new StringBuilder();
            port.ReceivedEvent += delegate(object sender, byte[] data, SerialReceivedEventArgs e) {
                lock (rx) rx.Append(Encoding.ASCII.GetString(data));
            };
            Assert.IsTrue(port.Open());
            port.NewLine = "\r\n";
            StringAssert.Contains("OK\r\n", Received(rx, () => port.WriteLine("OP2"), "OK\r\n"));
            port.BaudRate = 19200;
            byte[] id = Encoding.ASCII.GetBytes("xxID\r");
            // Offset 2 and count 3 of "xxID\r" send only "ID\r", at the new speed set while the
            // port is open.
            StringAssert.Contains("LDU2:69", Received(rx, () => port.Write(id, 2, 3), "LDU2:69"));
            Assert.IsTrue(port.Close());
            Assert.IsFalse(port.IsOpen);
        }

        // How many of this process's handles are open on the device
        private static int HandlesOn(string device) {
            // Lists this process's /proc file-descriptor links that point at the device, one per
            // output line, which works on Linux only. Two open handles give two lines.
            ProcessStartInfo find = new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname " + device);
            find.UseShellExecute = false;
            find.RedirectStandardOutput = true;
            using (Process handles = Process.Start(find))
                return handles.StandardOutput.ReadToEnd().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        [Test]
        public void OpenThrowsWhenThePortIsMissingOrCannotBeSetUp() {
            Environment.SetEnvironmentVariable("COM9", null);
            Assert.Catch<Exception>(delegate { new SerialPort("COM9").Open(); });
            Bus.WithoutPorts(FirstPortOfNone);

            string device = Environment.GetEnvironmentVariable("COM1");
            int before = HandlesOn(device);
            // A speed the device setup rejects must throw CommPortException. It must also close
            // the handle the open already took, so the number of handles on the device is
            // unchanged.
            Assert.Throws<CommPortException>(delegate { new SerialPort("COM1", 12345).Open(); });
            Assert.AreEqual(before, HandlesOn(device));
        }

        private static void FirstPortOfNone() {
            SerialPort first = new SerialPort();
            Assert.Catch<Exception>(delegate { first.Open(); });
        }

        [Test]
        public void ErrorEventWhenTheDeviceGoesAway() {
            Process gone = Bus.Start("COM2");
            SerialPort port = new SerialPort("COM2");
            ManualResetEvent failed = new ManualResetEvent(false);
            port.ErrorEvent += delegate { failed.Set(); };
            port.Open();
            Assert.IsFalse(failed.WaitOne(200));
            gone.Kill();
            Assert.IsTrue(failed.WaitOne(5000));
            port.Close();
        }
    }
}
