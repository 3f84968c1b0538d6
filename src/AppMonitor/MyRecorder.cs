/*
 * Appends lines to a text file and keeps a running line count. The constructor seeds the count
 * from the non-empty lines already in the file, or creates an empty file if there is none.
 */
using System;
using System.IO;

namespace AppMonitor {
    public class MyRecorder {
        private Int32 count;
        private FileInfo RFile;

        public Int32 Count {
            get { return count; }
        }

        /// <summary>
        /// Reopens and closes the file on every call. The count grows even for an empty Line:
        /// appending "" gives Count 1, but a new recorder on that file counts 0.
        /// </summary>
        public int Append(String Line) {
            StreamWriter sw = new StreamWriter(RFile.FullName, true);
            sw.WriteLine(Line);
            sw.Flush();
            sw.Close();
            ++count;
            return count;
        }

        public MyRecorder(FileInfo RecordFile) {
            RFile = RecordFile;
            count = 0;
            if (RFile.Exists) {
                StreamReader sr = new StreamReader(RFile.FullName);
                String line;
                while (!sr.EndOfStream) {
                    line = sr.ReadLine();
                    if (line.Length > 0)
                        ++count;
                }
                sr.Close();
            } else {
                // Opening in append mode creates the missing file empty, and count stays 0.
                StreamWriter sw = new StreamWriter(RFile.FullName, true);
                sw.Flush();
                sw.Close();
                return;
            }
        }
    }
}
