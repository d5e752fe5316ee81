/*
 * DialogAnswers answers modal windows from a Windows Forms timer that ticks every 200 ms on the
 * test's thread. Each modal dialog runs its own message loop, so the timer keeps ticking while a
 * handler called through Click waits in ShowDialog. It also reads private fields and calls private
 * methods by reflection. ProgramTest gives each test its own temp folder with ports and out
 * subfolders, sets the environment variable and settings the program reads, and closes the forms
 * again in Dispose. Tests in the assembly run one at a time because they share the environment,
 * the working folder, Settings.Default and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValvoRa.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvoRa.Tests
{
    /// <summary>
    /// Answers the modal dialogs of the program from a timer of the test's thread, as a user would:
    /// message boxes (Yes, Cancel or OK), the exit dialog, file dialogs (FileName, FilterIndex).
    /// </summary>
    internal sealed class DialogAnswers : IDisposable
    {
        /// <summary>
        /// Covers public and private, instance and static members. Private fields of base types are
        /// not returned, which is why Get walks up the base types.
        /// </summary>
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// A Windows Forms timer ticks only while the thread pumps messages, for instance inside a
        /// modal dialog's loop.
        /// </summary>
        private readonly Timer mTimer = new Timer();
        public readonly List<string> Messages = new List<string>();
        public string FileName;
        /// <summary>
        /// Counted from 1, like FileDialog.FilterIndex. It becomes the file type combo box index by
        /// subtracting 1.
        /// </summary>
        public int FilterIndex = 1;
        /// <summary>
        /// The answer given to every frmExitDialog. Yes closes the program.
        /// </summary>
        public DialogResult ExitAnswer = DialogResult.Yes;
        public int ExitDialogs;
        public Action<Form> OnOtherForm;
        public Action OnTick;
        /// <summary>
        /// Guards against re-entry: a tick that starts a modal loop, such as OnTick clicking Read
        /// or PerformClick, lets further ticks run inside it.
        /// </summary>
        private bool mblnBusy;

        public DialogAnswers()
        {
            mTimer.Interval = 200;
            mTimer.Tick += (sender, e) => Answer();
            mTimer.Start();
        }

        public void Dispose()
        {
            mTimer.Dispose();
        }

        public static object Get(object obj, string strField)
        {
            Type type = obj.GetType();
            // A field that no type declares ends in a NullReferenceException once the walk passes
            // object.
            while (type.GetField(strField, Members) == null)
                type = type.BaseType;
            return type.GetField(strField, Members).GetValue(obj);
        }

        public static object Call(object obj, string strMethod, params object[] args)
        {
            // When a Type is passed, a static method of it is invoked with a null target.
            Type type = obj as Type ?? obj.GetType();
            return type.GetMethod(strMethod, Members).Invoke(obj is Type ? null : obj, args);
        }

        public static void Click(frmVelsaVik frm, string strHandler)
        {
            // Handlers get a null sender and empty event arguments.
            Call(frm, strHandler, null, EventArgs.Empty);
        }

        private void Answer()
        {
            if (mblnBusy)
                return;
            mblnBusy = true;
            try
            {
                AnswerForms();
            }
            finally
            {
                mblnBusy = false;
            }
        }

        private void AnswerForms()
        {
            if (OnTick != null)
                OnTick();
            // Works on a copy, because answering a dialog can remove it from OpenForms during the
            // loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Mono shows message boxes as MessageBoxForm, whose private fields hold the text
                // and the buttons.
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)Get(form, "msgbox_text"));
                    var buttons = (MessageBoxButtons)Get(form, "msgbox_buttons");
                    // YesNo is answered with Yes, RetryCancel with Cancel, and any other buttons
                    // with OK.
                    form.DialogResult = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : buttons == MessageBoxButtons.RetryCancel ? DialogResult.Cancel : DialogResult.OK;
                }
                else if (form is frmExitDialog)
                {
                    ExitDialogs++;
                    form.DialogResult = ExitAnswer;
                }
                else if (form.GetType().Name == "DialogForm" && Get(form, "owner") is FileDialog)
                {
                    // Mono's file dialog window keeps its FileDialog in the owner field. The type
                    // and name are filled in there, and then its open or save button is clicked.
                    var dialog = (FileDialog)Get(form, "owner");
                    ((ComboBox)Get(dialog, "fileTypeComboBox")).SelectedIndex = FilterIndex - 1;
                    ((ComboBox)Get(dialog, "fileNameComboBox")).Text = FileName;
                    ((Button)Get(dialog, "openSaveButton")).PerformClick();
                }
                else if (!(form is frmVelsaVik) && OnOtherForm != null)
                {
                    // Every other form except the main form is handed to OnOtherForm, when one is
                    // set.
                    OnOtherForm(form);
                }
            }
        }
    }

    /// <summary>
    /// A ports folder and an output folder of the test's own, and the answers to its dialogs.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        /// <summary>
        /// Created per test, since xUnit builds a new class instance for each test.
        /// </summary>
        internal readonly DialogAnswers mAnswers = new DialogAnswers();
        /// <summary>
        /// A GUID keeps test folders apart.
        /// </summary>
        protected readonly string mstrFolder = Path.Combine(Path.GetTempPath(), "ValvoRaTests" + Guid.NewGuid().ToString("N"));
        protected readonly string mstrPorts;
        protected readonly string mstrOut;
        internal readonly List<frmVelsaVik> mlstStarted = new List<frmVelsaVik>();

        protected ProgramTest()
        {
            mstrPorts = Path.Combine(mstrFolder, "ports");
            mstrOut = Path.Combine(mstrFolder, "out");
            Directory.CreateDirectory(mstrPorts);
            Directory.CreateDirectory(mstrOut);
            // The program finds its port files through this variable, and PlugInCounter passes the
            // same folder to each counter process.
            Environment.SetEnvironmentVariable("VELSAVIK_PORTS", mstrPorts);
            Settings.Default.AutoFolder = mstrOut;
            Settings.Default.Autoread = false;
        }

        /// <summary>
        /// Closes every open main form through its close handler. It then unhooks each started
        /// form's Application_Idle from the static Application.Idle event: a delegate made for the
        /// same target and method equals the one added, so -= removes it and later tests raising
        /// Idle reach no old form.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (frmVelsaVik frm in Application.OpenForms.OfType<frmVelsaVik>().ToList())
                DialogAnswers.Click(frm, "btnClose_Click");
            // Program has one window for its whole run; the windows of the tests before leave.
            foreach (frmVelsaVik frm in mlstStarted)
                Application.Idle -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), frm, "Application_Idle");
            mAnswers.Dispose();
            // Removes the whole test folder, ports and exports included.
            Directory.Delete(mstrFolder, true);
        }

        protected void PlugIn(string strPort, string strPnpDeviceId, int intTcpPort = 0)
        {
            // First line: the device id. Second line: the TCP port, written only when it is not 0.
            File.WriteAllText(Path.Combine(mstrPorts, strPort), strPnpDeviceId + "\n" + (intTcpPort == 0 ? "" : intTcpPort + "\n"));
        }

        internal static ListBox.ObjectCollection List(frmVelsaVik frm)
        {
            return ((ListBox)DialogAnswers.Get(frm, "listBox1")).Items;
        }

        internal static ComboBox Counters(frmVelsaVik frm)
        {
            return (ComboBox)DialogAnswers.Get(frm, "cbVelsaVik");
        }

        internal frmVelsaVik Start()
        {
            var frm = new frmVelsaVik(false, true);
            mlstStarted.Add(frm);
            frm.Show();
            // Lets the form handle the messages queued by Show before the test goes on.
            Application.DoEvents();
            return frm;
        }
    }
}
