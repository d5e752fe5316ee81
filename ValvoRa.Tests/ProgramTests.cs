/*
 * Drives the VelsaVik main form end to end through the helpers of ProgramTest: Start opens a form,
 * PlugIn adds a port that a counter search can find, and List exposes the form's list lines.
 * Reflection handlers on DialogAnswers press buttons or menu items and read private fields, while
 * mAnswers supplies dialog answers and collects the message texts. The tests use those messages
 * and the files in mstrOut to check each result. Protocol gives a fixed dump that the save, load
 * and refuse tests share.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GammaData;
using ValvoRa.Properties;
using Xunit;

namespace ValvoRa.Tests
{
    public class ProgramTests : ProgramTest
    {
        /// <summary>
        /// Two header lines come first, then the lines that GammaDataTests.Lines makes from its V3
        /// records with 32 as the second argument. Every call builds the same array, so tests can
        /// compare a saved or reloaded dump with a fresh call.
        /// </summary>
        internal static string[] Protocol()
        {
            return new[] { "Version 6.10 012345 23", "VELSAVIK Protokoll" }.Concat(GammaDataTests.Lines(GammaDataTests.mstrRecordsV3, 32)).ToArray();
        }

        [Fact]
        public void StartsInTheTrayWithItsTexts()
        {
            // Main changes the thread's cultures through /LANG. The finally block below restores
            // the culture saved here, so later tests on this thread don't run in en-US.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            frmVelsaVik frmStarted = null;
            string strRead = null;
            bool blnTray = false;
            NotifyIcon icon = null;
            // The callback does its work only once, because strRead stays null until the first
            // pass that finds the form. It records the button text, the tray state and the icon,
            // then clicks Exit so that Main can return.
            mAnswers.OnTick = () =>
            {
                frmStarted = Application.OpenForms.OfType<frmVelsaVik>().FirstOrDefault();
                if (frmStarted != null && strRead == null)
                {
                    strRead = ((Button)DialogAnswers.Get(frmStarted, "btnRead")).Text;
                    icon = (NotifyIcon)DialogAnswers.Get(frmStarted, "notifyIcon1");
                    blnTray = !frmStarted.Visible && icon.Visible;
                    DialogAnswers.Click(frmStarted, "exitToolStripMenuItem_Click");
                }
            };
            try
            {
                // Main is invoked by reflection on ValvoRa's assembly. The asserts after it rely
                // on what the OnTick callback captured before it clicked Exit.
                DialogAnswers.Call(typeof(frmVelsaVik).Assembly.GetType("ValvoRa.Program"), "Main", new object[] { new[] { "/tray", "/LANG=en-US" } });
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            }
            // The button keeps its German text even though the UI culture became en-US.
            Assert.Equal("Einlesen", strRead);
            Assert.True(blnTray);
            Assert.True(frmStarted.IsDisposed);
            Assert.False(icon.Visible);
        }

        [Fact]
        public void FindsTheCountersAmongThePorts()
        {
            // Two FTDI ids with different digits after GSNJR and one ACPI port are plugged in.
            // Only the two FTDI ports may be listed, each with the digit as its HW version.
            // OrderBy makes the check independent of the search order.
            PlugIn("COM3", "FTDIBUS\\VID_0403+PID_6001+GSNJR3\\0000");
            PlugIn("COM4", "FTDIBUS\\VID_0403+PID_6001+GSNJR2\\0000");
            PlugIn("COM7", "ACPI\\PNP0501\\1");
            frmVelsaVik frm = Start();
            ComboBox cb = Counters(frm);
            Assert.Equal(new[] { "COM3 HW-Version: 3", "COM4 HW-Version: 2" }, cb.Items.Cast<object>().Select(obj => obj.ToString()).OrderBy(str => str));
            Assert.True(((Button)DialogAnswers.Get(frm, "btnRead")).Enabled);

            // The first entry stays selected when another counter goes.
            cb.SelectedIndex = 0;
            string strSelected = cb.Text;
            // The port file of whichever counter is not selected is deleted, so a new search has
            // to keep the selected entry.
            File.Delete(Path.Combine(mstrPorts, strSelected.StartsWith("COM3") ? "COM4" : "COM3"));
            DialogAnswers.Click(frm, "btnSearchGS_Click");
            Assert.Equal(strSelected, cb.Text);

            // An FTDI id with an unsupported digit is not listed, and the search reports it as an
            // unsupported counter.
            PlugIn("COM9", "FTDIBUS\\VID_0403+PID_6001+GSNJR5\\0000");
            DialogAnswers.Click(frm, "btnSearchGS_Click");
            Assert.Contains(mAnswers.Messages, str => str.Contains("Nicht unterstützter VelsaVik: FTDIBUS\\VID_0403+PID_6001+GSNJR5\\0000"));

            // With no port files left, the list must empty and reading must be disabled.
            foreach (string strFile in Directory.GetFiles(mstrPorts))
                File.Delete(strFile);
            DialogAnswers.Click(frm, "btnSearchGS_Click");
            Assert.Empty(cb.Items);
            Assert.False(((Button)DialogAnswers.Get(frm, "btnRead")).Enabled);
        }

        [Fact]
        public void SavesTheListAsTextAndCsv()
        {
            frmVelsaVik frm = Start();
            // With an empty list, saving shows only the no-data message and writes nothing.
            DialogAnswers.Click(frm, "btnSaveAs_Click");
            Assert.Equal(new[] { "Es sind keine Daten zum Speichern vorhanden." }, mAnswers.Messages);

            List(frm).AddRange(Protocol());
            mAnswers.FileName = Path.Combine(mstrOut, "protokoll.txt");
            DialogAnswers.Click(frm, "btnSaveAs_Click");
            // The text format puts a tab-separated column header on its second line.
            Assert.StartsWith("Nr.\t", File.ReadAllLines(mAnswers.FileName)[1]);

            // A repeated header is reported, and the lines after it are still read.
            List(frm).Insert(3, "VELSAVIK Protokoll");
            // FilterIndex 2 selects the CSV format. The extra header line inserted at index 3 must
            // be skipped without the "not all data read" message.
            mAnswers.FileName = Path.Combine(mstrOut, "protokoll.csv");
            mAnswers.FilterIndex = 2;
            DialogAnswers.Click(frm, "btnSaveAs_Click");
            Assert.Equal(7, File.ReadAllLines(mAnswers.FileName).Length);
            Assert.DoesNotContain("Es wurden nicht alle Daten gelesen.", mAnswers.Messages);
            Assert.Equal("Die Datei " + mAnswers.FileName + " wurde gespeichert.", mAnswers.Messages.Last());
        }

        [Fact]
        public void SavesAndLoadsADmpFile()
        {
            frmVelsaVik frm = Start();
            DialogAnswers.Click(frm, "btnSaveDmp_Click");
            Assert.Equal(new[] { "Es sind keine Daten zum Speichern vorhanden." }, mAnswers.Messages);

            List(frm).AddRange(Protocol());
            mAnswers.FileName = Path.Combine(mstrOut, "protokoll.dmp");
            // A dmp file holds the list lines as they are, so it matches Protocol line for line.
            DialogAnswers.Click(frm, "btnSaveDmp_Click");
            Assert.Equal(Protocol(), File.ReadAllLines(mAnswers.FileName));

            // The list is cleared before reloading, so the assert below can only pass if the lines
            // came back from the file.
            List(frm).Clear();
            DialogAnswers.Click(frm, "btnReadFile_Click");
            Assert.Equal(Protocol(), List(frm).Cast<string>());
            // Loading also parses the lines into mobjGamma: reading is marked done and the start
            // time is taken from the records.
            var objGamma = (clsGammaData)DialogAnswers.Get(frm, "mobjGamma");
            Assert.True(objGamma.ReadingDone);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), objGamma.StartTime);
        }

        [Fact]
        public void RefusesAFileWithoutProtocolHeader()
        {
            frmVelsaVik frm = Start();
            mAnswers.FileName = Path.Combine(mstrOut, "fremd.dmp");
            // The same dump without its "VELSAVIK Protokoll" header is refused with one message,
            // and nothing else is reported.
            File.WriteAllLines(mAnswers.FileName, Protocol().Where(str => str != "VELSAVIK Protokoll"));
            DialogAnswers.Click(frm, "btnReadFile_Click");
            Assert.Equal(new[] { "Die Datei enthält kein VelsaVik-Protokoll." }, mAnswers.Messages);
        }

        [Fact]
        public void HidesInTheTrayAndComesBack()
        {
            frmVelsaVik frm = Start();
            var icon = (NotifyIcon)DialogAnswers.Get(frm, "notifyIcon1");
            DialogAnswers.Click(frm, "btnHide_Click");
            Assert.False(frm.Visible);
            Assert.True(icon.Visible);
            // A left click on the tray icon shows the form again and hides the icon.
            DialogAnswers.Call(frm, "notifyIcon1_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.True(frm.Visible);
            Assert.False(icon.Visible);

            DialogAnswers.Click(frm, "btnHide_Click");
            // The tray menu's Show item brings the form back in the Normal window state.
            DialogAnswers.Click(frm, "showToolStripMenuItem_Click");
            Assert.True(frm.Visible);
            Assert.Equal(FormWindowState.Normal, frm.WindowState);
        }

        [Fact]
        public void ClosingByTheFrameAsksTheExitDialog()
        {
            frmVelsaVik frm = Start();
            // Close acts like the window frame's close button and opens the exit dialog each time.
            // Cancel keeps the form, No hides it to the tray, and Yes disposes it, which makes
            // three dialogs.
            mAnswers.ExitAnswer = DialogResult.Cancel;
            frm.Close();
            Assert.True(frm.Visible);
            mAnswers.ExitAnswer = DialogResult.No;
            frm.Close();
            Assert.False(frm.Visible);
            Assert.True(((NotifyIcon)DialogAnswers.Get(frm, "notifyIcon1")).Visible);
            mAnswers.ExitAnswer = DialogResult.Yes;
            frm.Close();
            Assert.True(frm.IsDisposed);
            Assert.Equal(3, mAnswers.ExitDialogs);

            frm = Start();
            // The Close button ends the form without the exit dialog, so the count stays at three.
            DialogAnswers.Click(frm, "btnClose_Click");
            Assert.True(frm.IsDisposed);
            Assert.Equal(3, mAnswers.ExitDialogs);
        }

        [Fact]
        public void KeepsTheAutoReadSetting()
        {
            frmVelsaVik frm = Start();
            ((CheckBox)DialogAnswers.Get(frm, "cbAutoRead")).Checked = true;
            Settings.Default.Reload();
            Assert.True(Settings.Default.Autoread);
            Assert.True(((CheckBox)DialogAnswers.Get(Start(), "cbAutoRead")).Checked);
        }

        [Fact]
        public void AboutSavesTheSystemInfo()
        {
            frmVelsaVik frm = Start();
            int intAssemblies = 0;
            // The guard on intAssemblies lets the handler act once, on the first visible About
            // form. BeginInvoke queues the saves on the form's message loop instead of running
            // them inside this callback.
            mAnswers.OnOtherForm = form =>
            {
                if (form is frmAbout && form.Visible && intAssemblies == 0)
                {
                    intAssemblies = ((ListBox)DialogAnswers.Get(form, "lbAssemblies")).Items.Count;
                    form.BeginInvoke((Action)(() =>
                    {
                        // The first save goes to a folder that doesn't exist and must fail. The
                        // second goes to mstrOut and must succeed, and setting DialogResult then
                        // closes the modal About dialog.
                        Settings.Default.AutoFolder = Path.Combine(mstrFolder, "fehlt");
                        DialogAnswers.Call(form, "lnkSaveConfig_LinkClicked", null, null);
                        Settings.Default.AutoFolder = mstrOut;
                        DialogAnswers.Call(form, "lnkSaveConfig_LinkClicked", null, null);
                        form.DialogResult = DialogResult.Cancel;
                    }));
                }
            };
            DialogAnswers.Call(frm, "lnkInfo_LinkClicked", null, null);
            Assert.True(intAssemblies > 0);
            string strFile = Directory.GetFiles(mstrOut, "SystemInfo*.txt").Single();
            Assert.Contains("   GammaData, Version=", File.ReadAllText(strFile));
            // The messages must be exactly the failure and then the success for the single
            // SystemInfo file. Backslashes in the messages are turned into slashes before they are
            // compared.
            Assert.Equal(new[] { "Die Datei konnte nicht gespeichert werden.", "Die Datei " + strFile + " wurde gespeichert." }, mAnswers.Messages.Select(str => str.Replace('\\', '/')));
        }
    }
}
