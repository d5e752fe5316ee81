/*
 * Runs the main form's counter jobs: reading, cancelling a read, setting the clock, clearing the
 * memory, auto-reading, opening the output folder and reporting failures. The counters are either
 * processes of VelsaVikDevice.exe run under mono or TCP listeners inside the test, and each is
 * made known to the program through a port file. PlugInCounter starts a process and collects its
 * standard output in mlstCounterOutput, where CounterSaid looks for lines. Forms come from Start
 * in ProgramTest and are driven by calling their private handlers, while the DialogAnswers timer
 * answers the message boxes they open. Dispose restores the working folder and PATH that
 * ShellStandIns changes, then ends every started process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GammaData;
using ValvoRa.Properties;
using Xunit;

namespace ValvoRa.Tests
{
    /// <summary>
    /// The counter jobs, with the counter stand-in plugged in.
    /// </summary>
    public class DeviceTests : ProgramTest
    {
        /// <summary>
        /// Every process started by PlugInCounter, so that Dispose can end each one.
        /// </summary>
        private readonly List<Process> mlstCounters = new List<Process>();
        /// <summary>
        /// Output lines of all counter processes together. They are added from the processes'
        /// output threads, so every access locks this list.
        /// </summary>
        private readonly List<string> mlstCounterOutput = new List<string>();
        private readonly string mstrStubs;
        /// <summary>
        /// Captured at construction, together with PATH below, so that Dispose can undo what
        /// ShellStandIns changes.
        /// </summary>
        private readonly string mstrCurrentDirectory = Environment.CurrentDirectory;
        private readonly string mstrPath = Environment.GetEnvironmentVariable("PATH");

        public DeviceTests()
        {
            // Walks up from the test binaries' folder until a folder holds ValvoRa.sln. The memory
            // files used below live under its stubs folder.
            string strRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(strRoot, "ValvoRa.sln")))
                strRoot = Path.GetDirectoryName(strRoot);
            mstrStubs = Path.Combine(strRoot, "stubs", "VelsaVikDevice");
        }

        public override void Dispose()
        {
            Environment.CurrentDirectory = mstrCurrentDirectory;
            Environment.SetEnvironmentVariable("PATH", mstrPath);
            base.Dispose();
            // Standard input is closed before the wait. A process still running after 5000 ms is
            // killed, so a hung counter cannot outlive the test.
            foreach (Process prc in mlstCounters)
            {
                prc.StandardInput.Close();
                if (!prc.WaitForExit(5000))
                    prc.Kill();
            }
        }

        private void PlugInCounter(string strPort, string strVersion, string strFirmware, string strMemoryFile)
        {
            // Arguments: program path, port, hardware version, firmware, a fixed serial number and
            // the memory file. The serial 012345 comes back in the version line that
            // ReadsCountersOfBothVersions checks.
            var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} {3} 012345 \"{4}\"",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VelsaVikDevice.exe"), strPort, strVersion, strFirmware, strMemoryFile));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            // The counter gets the same ports folder that ProgramTest puts in this process's
            // environment and that PlugIn writes to.
            psi.EnvironmentVariables["VELSAVIK_PORTS"] = mstrPorts;
            Process prc = Process.Start(psi);
            // The handler runs on another thread, hence the lock. e.Data is null once the stream
            // ends, which CounterSaid skips.
            prc.OutputDataReceived += (sender, e) =>
            {
                lock (mlstCounterOutput)
                    mlstCounterOutput.Add(e.Data);
            };
            prc.BeginOutputReadLine();
            mlstCounters.Add(prc);
            // Polls every 100 ms until a line starts with the port and "eingesteckt", so the
            // counter has announced itself before the test goes on.
            while (!CounterSaid(strPort + " eingesteckt"))
                Thread.Sleep(100);
        }

        private bool CounterSaid(string strText)
        {
            // This is a prefix match over every line collected so far, including lines from
            // earlier steps. That is why SetsTheClockOfBothVersions clears the list between
            // counters.
            lock (mlstCounterOutput)
                return mlstCounterOutput.Any(str => str != null && str.StartsWith(strText));
        }

        private frmVelsaVik StartWith(string strCounter)
        {
            return Select(Start(), strCounter);
        }

        private static frmVelsaVik Select(frmVelsaVik frm, string strCounter)
        {
            ComboBox cb = Counters(frm);
            // FindStringExact gives -1 for a missing entry, and setting SelectedIndex to -1 leaves
            // nothing selected.
            cb.SelectedIndex = cb.FindStringExact(strCounter);
            return frm;
        }

        private static clsGammaData Decode(frmVelsaVik frm)
        {
            // The private AnalyzeListBoxData must return true. Only then is the decoder it filled
            // taken from mobjGamma.
            Assert.True((bool)DialogAnswers.Call(frm, "AnalyzeListBoxData"));
            return (clsGammaData)DialogAnswers.Get(frm, "mobjGamma");
        }

        [Fact]
        public void ReadsCountersOfBothVersions()
        {
            // Both processes share the ports folder, so the form lists both counters and the test
            // can switch between them.
            PlugInCounter("COM3", "3", "6.10", Path.Combine(mstrStubs, "memory3.hex"));
            PlugInCounter("COM4", "2", "5.2", Path.Combine(mstrStubs, "memory2.hex"));
            frmVelsaVik frm = StartWith("COM3 HW-Version: 3");
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal(new[] { "Version 6.10 012345 23", "VELSAVIK Protokoll" }, List(frm).Cast<string>().Take(2));
            Assert.Equal(4, List(frm).Count);
            clsGammaData objGamma = Decode(frm);
            Assert.True(objGamma.ReadingDone);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), objGamma.StartTime);

            Select(frm, "COM4 HW-Version: 2");
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal("Version 5.2", List(frm)[0]);
            // The version line and the header, plus 128 data lines: a version 2 memory of 2048
            // bytes at 16 bytes a line. clsGammaDataV2 joins these lines in pairs.
            Assert.Equal(2 + 128, List(frm).Count);
            objGamma = Decode(frm);
            Assert.IsType<clsGammaDataV2>(objGamma);
            Assert.True(objGamma.ReadingDone);
            Assert.Equal(new DateTime(2026, 11, 5, 9, 30, 0), objGamma.StartTime);

            // A counter that sends its protocol lines all at once.
            string[] astrProtocol = ProgramTests.Protocol();
            // The listener answers 'v' with the version line and 'b' with all remaining lines in a
            // single write. btnSearchGS_Click rescans the ports so that COM5 is listed.
            PlugInListener("COM5", intChar => intChar == 'v' ? astrProtocol[0] : intChar == 'b' ? string.Join("\r\n", astrProtocol.Skip(1)) : null);
            DialogAnswers.Click(frm, "btnSearchGS_Click");
            Select(frm, "COM5 HW-Version: 3");
            DialogAnswers.Click(frm, "btnRead_Click");
            // The list matches the protocol line for line, so the read splits one burst back into
            // separate lines.
            Assert.Equal(astrProtocol, List(frm).Cast<string>());
            Assert.Empty(mAnswers.Messages);
        }

        [Fact]
        public void AsksForACounterBeforeReading()
        {
            // Only a port file is written, and Start selects no counter.
            PlugIn("COM3", "FTDIBUS\\VID_0403+PID_6001+GSNJR3\\0000");
            frmVelsaVik frm = Start();
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal(new[] { "Bitte zuerst einen VelsaVik auswählen." }, mAnswers.Messages);
        }

        [Fact]
        public void CancelsARead()
        {
            string strMemory = Path.Combine(mstrFolder, "memory.hex");
            // 9 header bytes and 3000 two-byte records make 6009 bytes. At 32 bytes a line that is
            // 188 lines, so the read is still running when OnTick acts.
            File.WriteAllText(strMemory, "F5EF0008011226F50A" + string.Concat(Enumerable.Repeat("0001", 3000)));
            PlugInCounter("COM3", "3", "6.10", strMemory);
            frmVelsaVik frm = StartWith("COM3 HW-Version: 3");
            bool blnCancelled = false;
            // OnTick runs from the DialogAnswers timer while the first click is still inside its
            // read. After three list lines it clicks Read a second time, once only, to cancel.
            mAnswers.OnTick = () =>
            {
                if (List(frm).Count >= 3 && !blnCancelled)
                {
                    blnCancelled = true;
                    DialogAnswers.Click(frm, "btnRead_Click");
                }
            };
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal(new[] { "Das Einlesen wurde abgebrochen." }, mAnswers.Messages);
            // Fewer lines than a full read: 2 + 188, the version line and the header plus every
            // data line.
            Assert.True(List(frm).Count < 2 + 188);
            // The counter process itself reported that its output was cancelled.
            Assert.True(CounterSaid("Ausgabe abgebrochen"));
        }

        [Fact]
        public void SetsTheClockOfBothVersions()
        {
            PlugInCounter("COM3", "3", "6.10", Path.Combine(mstrStubs, "memory3.hex"));
            PlugInCounter("COM4", "2", "5.2", Path.Combine(mstrStubs, "memory2.hex"));
            foreach (string strCounter in new[] { "COM3 HW-Version: 3", "COM4 HW-Version: 2" })
            {
                // Each counter gets a fresh form, selected on that counter.
                frmVelsaVik frm = StartWith(strCounter);
                DialogAnswers.Click(frm, "btnSetDateTime_Click");
                Assert.Equal("Datum und Uhrzeit wurden gestellt.", mAnswers.Messages.Single());
                // The counter's clock may read the current minute or, if the minute turned during
                // the call, the one before.
                Assert.True(CounterSaid(string.Format("Uhr: {0:dd.MM.yyyy HH:mm}", DateTime.Now)) || CounterSaid(string.Format("Uhr: {0:dd.MM.yyyy HH:mm}", DateTime.Now.AddMinutes(-1))));
                // Cleared so that Single and CounterSaid see only the next counter's messages and
                // output.
                mAnswers.Messages.Clear();
                lock (mlstCounterOutput)
                    mlstCounterOutput.Clear();
            }
        }

        [Fact]
        public void ClearsTheMemory()
        {
            PlugInCounter("COM3", "3", "6.10", Path.Combine(mstrStubs, "memory3.hex"));
            frmVelsaVik frm = StartWith("COM3 HW-Version: 3");
            DialogAnswers.Click(frm, "btnClear_Click");
            // The confirmation is a YesNo box, which DialogAnswers answers with Yes, and then the
            // done message follows.
            Assert.Equal(new[] { "Soll der Protokollspeicher des VelsaVik wirklich gelöscht werden?", "Der Protokollspeicher wurde gelöscht." }, mAnswers.Messages);
            DialogAnswers.Click(frm, "btnRead_Click");
            // After the clear, the last field of the version line is 0 where the earlier read gave
            // 23.
            Assert.Equal("Version 6.10 012345 0", List(frm)[0]);
        }

        [Fact]
        public void ReadsACounterPluggedInWithAutoRead()
        {
            // The shell scripts write the file strShellLog only once a shell program has been run,
            // and the loop below waits for that file.
            string strShellLog = ShellStandIns();
            Settings.Default.Autoread = true;
            frmVelsaVik frm = Start();
            // The counter is plugged in after the form is shown with Autoread on, so the form has
            // to notice the new port by itself.
            PlugInCounter("COM3", "3", "6.10", Path.Combine(mstrStubs, "memory3.hex"));
            // The message loop of Application.Run raises Idle when it has nothing to do.
            for (int intCnt = 0; intCnt < 300 && !File.Exists(strShellLog); intCnt++)
            {
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
                Thread.Sleep(100);
            }
            // Single fails unless exactly one text export was written.
            string strFile = Directory.GetFiles(mstrOut, "VelsaVik*.txt").Single();
            Assert.Equal(new[] { ".csv", ".dat", ".txt" }, Directory.GetFiles(mstrOut).Select(Path.GetExtension).OrderBy(str => str));
            // Mono hands the Windows path on without its backslash.
            Assert.EndsWith(Path.GetFileName(strFile), File.ReadAllText(strShellLog));
            // The version line is the first line of the .dat file.
            Assert.Equal("Version 6.10 012345 23", File.ReadLines(Path.ChangeExtension(strFile, ".dat")).First());

            // A protocol without its header, and a header that breaks the read, save nothing.
            PlugInListener("COM5", intChar => intChar == 'v' ? "Version 6.10 012345 23" : intChar == 'b' ? string.Join("\r\n", GammaDataTests.Lines(GammaDataTests.mstrRecordsV3, 32)) : null);
            WaitForTheScan(frm, 2);
            Assert.Equal(new[] { "Die Datei enthält kein VelsaVik-Protokoll.", "Die Daten konnten nicht fehlerfrei ausgewertet werden." }, mAnswers.Messages);
            mAnswers.Messages.Clear();
            // The version line ends in a non-hex field, and nothing answers 'b'.
            PlugInListener("COM6", intChar => intChar == 'v' ? "Version 6.10 012345 ZZ" : null);
            WaitForTheScan(frm, 3);
            Assert.Equal(2, mAnswers.Messages.Count);
            Assert.StartsWith("Es ist ein Fehler aufgetreten.", mAnswers.Messages[0]);
            Assert.Equal("Die Daten konnten nicht fehlerfrei ausgewertet werden.", mAnswers.Messages[1]);
            // Neither failed read added a file; only the three from the first read are there.
            Assert.Equal(3, Directory.GetFiles(mstrOut).Length);
        }

        /// <summary>
        /// Raises Idle, as the message loop of Application.Run does, until a scan after a plug-in
        /// has ended with intCount counters.
        /// </summary>
        private static void WaitForTheScan(frmVelsaVik frm, int intCount)
        {
            // mintGSCount is the form's counter count. After 300 rounds the wait gives up silently
            // and leaves the asserts after it to fail.
            for (int intCnt = 0; intCnt < 300 && (int)DialogAnswers.Get(frm, "mintGSCount") != intCount; intCnt++)
            {
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void OpensTheOutputFolderInExplorer()
        {
            string strShellLog = ShellStandIns();
            // The link handler is called with a null sender and null arguments.
            DialogAnswers.Call(Start(), "lnkOpenFolder_LinkClicked", null, null);
            for (int intCnt = 0; intCnt < 100 && !File.Exists(strShellLog); intCnt++)
                Thread.Sleep(100);
            // The script writes its argument with no line break, and Trim drops any whitespace
            // around it.
            Assert.Equal(mstrOut, File.ReadAllText(strShellLog).Trim());
        }

        /// <summary>
        /// Notepad and Explorer, which write what they are given to a file, first on PATH; the
        /// working folder holds %SystemRoot%/system32, as the start script's run folder does. Dispose
        /// puts both back.
        /// </summary>
        private string ShellStandIns()
        {
            string strBin = Path.Combine(mstrFolder, "bin");
            string strLog = Path.Combine(mstrFolder, "shell.log");
            // This creates a folder literally named %SystemRoot%, so a relative path that starts
            // with that unexpanded text resolves here once bin is the working folder.
            Directory.CreateDirectory(Path.Combine(strBin, "%SystemRoot%", "system32"));
            foreach (string strName in new[] { "notepad.exe ", "explorer.exe" })
            {
                // The script writes to a .tmp file and renames it. The polling loops therefore see
                // the log only once it is complete.
                File.WriteAllText(Path.Combine(strBin, strName), "#!/bin/sh\nprintf '%s' \"$1\" > \"" + strLog + ".tmp\"\nmv \"" + strLog + ".tmp\" \"" + strLog + "\"\n");
                // Waits for chmod so that the scripts are executable before anything can run them.
                Process.Start("chmod", "+x \"" + Path.Combine(strBin, strName) + "\"").WaitForExit();
            }
            Environment.CurrentDirectory = strBin;
            // The scripts come first on PATH, which is joined with ':' as on Unix.
            Environment.SetEnvironmentVariable("PATH", strBin + ":" + Environment.GetEnvironmentVariable("PATH"));
            return strLog;
        }

        [Fact]
        public void ReportsACounterThatDoesNotAnswer()
        {
            // Port files written by hand: ports with nothing attached.
            PlugIn("COM5", "FTDIBUS\\VID_0403+PID_6001+GSNJR3\\0000");
            PlugIn("COM6", "FTDIBUS\\VID_0403+PID_6001+GSNJR2\\0000");
            frmVelsaVik frm = StartWith("COM5 HW-Version: 3");
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal(new[] { "Der VelsaVik antwortet nicht." }, mAnswers.Messages);
            // After the failure, both buttons are enabled again.
            Assert.True(((Button)DialogAnswers.Get(frm, "btnRead")).Enabled);
            Assert.True(((Button)DialogAnswers.Get(frm, "btnClose")).Enabled);

            // A version 2 counter is switched into PC mode by hand, and left again at the end.
            Select(frm, "COM6 HW-Version: 2");
            DialogAnswers.Click(frm, "btnRead_Click");
            // Closing after a version 2 read adds the request to switch PC mode off.
            DialogAnswers.Click(frm, "btnClose_Click");
            Assert.Equal(new[] { "Der VelsaVik antwortet nicht.", "Bitte den PC-Modus am VelsaVik einschalten.", "Bitte den PC-Modus am VelsaVik wieder ausschalten." }, mAnswers.Messages);
        }

        [Theory]
        [InlineData("Fehler 12", "Unerwartete Antwort: 'Fehler 12'")]
        [InlineData("Standard", "Bitte den PC-Modus am VelsaVik einschalten.")]
        public void ReportsAnUnexpectedAnswer(string strAnswer, string strMessage)
        {
            // Both 'v' and 'P' get strAnswer: an error text is reported as unexpected, while
            // "Standard" leads to the request for PC mode.
            PlugInListener("COM5", intChar => intChar == 'v' || intChar == 'P' ? strAnswer : null);
            frmVelsaVik frm = StartWith("COM5 HW-Version: 3");
            DialogAnswers.Click(frm, "btnRead_Click");
            Assert.Equal(new[] { strMessage }, mAnswers.Messages);
        }

        /// <summary>
        /// A version 3 counter of the test's own on strPort: it writes the answer that fncAnswer gives
        /// to a character at once, with CR LF.
        /// </summary>
        private void PlugInListener(string strPort, Func<int, string> fncAnswer)
        {
            // Port 0 lets the system pick a free port, which is read back after Start and written
            // into the port file.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Accepts one connection and reads byte by byte until the stream ends (-1), then stops
            // listening.
            listener.BeginAcceptTcpClient(result =>
            {
                NetworkStream stream = listener.EndAcceptTcpClient(result).GetStream();
                for (int intChar = stream.ReadByte(); intChar >= 0; intChar = stream.ReadByte())
                {
                    string strAnswer = fncAnswer(intChar);
                    if (strAnswer != null)
                    {
                        // Each answer is sent as ASCII followed by CR LF, so the program reads it
                        // as a line.
                        byte[] bytAnswer = Encoding.ASCII.GetBytes(strAnswer + "\r\n");
                        stream.Write(bytAnswer, 0, bytAnswer.Length);
                    }
                }
                listener.Stop();
            }, null);
            PlugIn(strPort, "FTDIBUS\\VID_0403+PID_6001+GSNJR3\\0000", ((IPEndPoint)listener.LocalEndpoint).Port);
        }
    }
}
