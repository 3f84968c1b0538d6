/*
 * Checks three parts of the program on their own: MyTime parsing, arithmetic and equality;
 * MyRecorder's row counting and appending; and where Configuration keeps its file. Configuration
 * tests start from a deleted file and a cleared cache through Bus.FreshConfiguration. MyRecorder
 * tests use a temporary path that is free at the start and deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NUnit.Framework;

namespace AppMonitor.Tests {
    [TestFixture]
    public class MyTimeTests {
        [Test]
        public void ParsesHoursMinutesSecondsForms() {
            Assert.AreEqual("01:02:03", MyTime.Parse("01:02:03").ToString());
            // A two-part form is minutes and seconds, and a bare number is seconds. 3700 is 3600 +
            // 100, which gives 1 h 1 min 40 s.
            Assert.AreEqual("00:02:03", MyTime.Parse("2:03").ToString());
            Assert.AreEqual("01:01:40", MyTime.Parse("3700").ToString());
        }

        [Test]
        public void RejectsBadForms() {
            Assert.Throws<FormatException>(delegate { MyTime.Parse("1:2:3:4"); });
            Assert.Throws<FormatException>(delegate { MyTime.Parse("ab:10"); });
        }

        [Test]
        public void AddsSubtractsAndCompares() {
            MyTime minute = MyTime.Parse("00:01:00");
            Assert.IsTrue(minute + MyTime.Parse("30") == MyTime.Parse("1:30"));
            // An int operand counts seconds, so 60 - 20 gives MyTime(40).
            Assert.IsTrue(minute - 20 == new MyTime(40));
            Assert.IsTrue(minute > new MyTime(59));
            Assert.IsFalse(minute > new MyTime(60));
            Assert.IsTrue(new MyTime(59) < minute);
            Assert.AreEqual(-1, new MyTime(59).CompareTo(minute));
            // Comparing with null gives false for == and true for !=, and throws no exception.
            Assert.IsFalse(minute == null);
            Assert.IsTrue(minute != null);
            Assert.IsTrue(minute.Equals((object)new MyTime(60)));
            // Equal times must also hash alike, or the set lookup would miss.
            Assert.IsTrue(new HashSet<MyTime> { new MyTime(60) }.Contains(minute));
        }
    }

    [TestFixture]
    public class MyRecorderTests {
        private string path;

        [SetUp]
        public void NewPath() {
            path = Path.GetTempFileName();
            File.Delete(path);
        }

        [TearDown]
        public void DeletePath() {
            File.Delete(path);
        }

        [Test]
        public void NewFileIsCreatedWithCountZero() {
            MyRecorder recorder = new MyRecorder(new FileInfo(path));
            Assert.IsTrue(File.Exists(path));
            Assert.AreEqual(0, recorder.Count);
        }

        [Test]
        public void ExistingFileCountsNonEmptyLinesAndAppendAddsOne() {
            // Two of the three lines are non-empty, so Count is 2. Append writes a fourth line and
            // returns 3, the new row count.
            File.WriteAllText(path, "a\n\nb\n");
            MyRecorder recorder = new MyRecorder(new FileInfo(path));
            Assert.AreEqual(2, recorder.Count);
            Assert.AreEqual(3, recorder.Append("c"));
            Assert.AreEqual(new string[] { "a", "", "b", "c" }, File.ReadAllLines(path));
        }
    }

    [TestFixture]
    public class ConfigurationTests {
        [SetUp]
        public void FirstStart() {
            Bus.FreshConfiguration(true);
        }

        [Test]
        public void CreatesItsFileNamedAfterTheProgram() {
            XmlNode root = Configuration.RootNode;
            Assert.AreEqual(Bus.ProgramName, root.Name);
            Assert.IsTrue(File.Exists(Bus.ConfigurationPath));
        }

        [Test]
        public void SavedValueIsInTheFileAndReadBack() {
            XmlNode node = Configuration.RootNode.OwnerDocument.CreateElement("MeasureTime");
            node.InnerText = "00:30:00";
            Configuration.RootNode.AppendChild(node);
            Configuration.Save();
            StringAssert.Contains("<MeasureTime>00:30:00</MeasureTime>", File.ReadAllText(Bus.ConfigurationPath));
            // Reading again after the cache is cleared shows the value came from the file on disk.
            Bus.FreshConfiguration(false);
            Assert.AreEqual("00:30:00", Configuration.RootNode["MeasureTime"].InnerText);
        }

        [Test]
        public void CopyBesideTheProgramSeedsIt() {
            // A file named after the program in its start-up folder is used when no configuration
            // exists yet. Reading it also writes the configuration file.
            string seed = Path.Combine(System.Windows.Forms.Application.StartupPath, Bus.ProgramName + ".conf");
            File.WriteAllText(seed, "<" + Bus.ProgramName + "><Commands>GG</Commands></" + Bus.ProgramName + ">");
            try {
                Assert.AreEqual("GG", Configuration.RootNode["Commands"].InnerText);
                Assert.IsTrue(File.Exists(Bus.ConfigurationPath));
            } finally {
                File.Delete(seed);
            }
        }
    }
}
