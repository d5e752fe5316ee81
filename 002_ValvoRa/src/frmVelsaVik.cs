/*
 * Lists serial ports whose Plug and Play ID contains GSNJR and talks to the selected device over a
 * line-based serial protocol, to read its stored log, set its clock or clear its log. Received
 * lines are turned into text, CSV and raw dump files through clsGammaDataV2 or clsGammaDataV3
 * objects. A WMI device-change watcher only raises a flag; the UI thread's Idle handler then
 * rebuilds the device list, which may start automatic reads of newly seen devices. Every device
 * command runs on the UI thread: it opens the port through OpenConnection, polls the line queue
 * filled by the DataReceived handler, and closes the port in a finally block. Cancelling, closing
 * and serial errors all work by clearing mblnReading, which the read loop checks between
 * Application.DoEvents calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using GammaData;
using ValvoRa.Properties;

namespace ValvoRa
{
  public partial class frmVelsaVik : Form
  {
    /// <summary>
    /// Combo box entry for one detected device, holding its COM port and version settings plus the
    /// marks GetConnectedGS uses to sweep out devices that are gone and to spot devices seen for
    /// the first time. ToString is both the displayed text and the key for matching entries between
    /// refreshes.
    /// </summary>
    protected class clsGammaState
    {
      public clsGSVersion GSSettings
      {
        get { return mobjGammaVersion; }
      }

      public enum GSState
      {
        Unknown = 0,

        Standard = 1,

        Online = 2,

        PC = 3
      }

      /// <summary>
      /// Sweep mark. GetConnectedGS sets it on every entry before a scan and clears it for each
      /// entry found again; entries still marked afterwards are removed.
      /// </summary>
      private bool mblnDelete;

      private bool mblnSelected;

      /// <summary>
      /// True from construction until Delete is first assigned, so an entry counts as added only
      /// during the refresh that created it.
      /// </summary>
      private bool mblnAdded;

      private clsGSVersion mobjGammaVersion;

      private string mstrSerialNo = string.Empty;

      /// <summary>
      /// Separator used in ToString; port COM3 with version "3" gives "COM3 HW-Version: 3".
      /// </summary>
      private string mstrResourceGSVersion = " HW-Version: ";

      public string SerialNo
      {
        get { return mstrSerialNo; }
      }

      public bool Delete
      {
        get { return mblnDelete; }

        // Any assignment, true or false, also clears Added, so an entry found again in a later
        // scan is no longer treated as new.
        set
        {
          mblnDelete = value;
          mblnAdded = false;
        }
      }

      public bool Selected
      {
        get { return mblnSelected; }

        set { mblnSelected = value; }
      }

      public bool Added
      {
        get { return mblnAdded; }
      }

      /// <summary>
      /// Added starts true. An unknown version string makes clsGSVersion throw, so no entry is
      /// created for it.
      /// </summary>
      public clsGammaState(string strComPort, string strVersion)
      {
        mstrSerialNo = string.Empty;
        mblnAdded = true;

        mobjGammaVersion = new clsGSVersion(strVersion, strComPort);
      }

      /// <summary>
      /// Replaces the serial number and reapplies port and version. SetVersion throws for a version
      /// other than "2" or "3", and by then the port has already been changed.
      /// </summary>
      public void SetValues(string strComPort, string strSerial, string strVersion)
      {
        mstrSerialNo = strSerial;
        mobjGammaVersion.SetData(strVersion, strComPort);
      }

      public override string ToString()
      {
        return mobjGammaVersion.ComPort + mstrResourceGSVersion + mobjGammaVersion.Version;
      }

      /// <summary>
      /// Serial line settings and protocol details that follow from the hardware version.
      /// OpenConnection copies them onto the serial port, and SetPCMode reads AnswerExitPcMode.
      /// </summary>
      public class clsGSVersion
      {
        public string ComPort
        {
          get { return mstrComPort; }
        }

        public int BaudRate
        {
          get { return mintBaudRate; }
        }

        public int DataBits
        {
          get { return mintDataBits; }
        }

        public Parity Parity
        {
          get { return mParity; }
        }

        public string Version
        {
          get { return mstrGSVersion; }
        }

        public string ExitPcMode
        {
          get { return mstrExitPCModeToken; }
        }

        public bool AnswerExitPcMode
        {
          get { return mblnAnswerExitPcMode; }
        }

        public Handshake Handshake
        {
          get { return mHandshake; }
        }

        public StopBits StopBits
        {
          get { return mStopBits; }
        }

        /// <summary>
        /// Assigned only in the version "2" branch, where it is set to None, which is also the
        /// enum's default value.
        /// </summary>
        private Handshake mHandshake;

        private string mstrComPort = "COM1";

        /// <summary>
        /// These field defaults stay unchanged for version "3": 9600 baud, 7 data bits, even parity
        /// and one stop bit.
        /// </summary>
        private int mintBaudRate = 9600;

        private int mintDataBits = 7;

        private Parity mParity = Parity.Even;

        private StopBits mStopBits = StopBits.One;

        private string mstrGSVersion = "0";

        private string mstrExitPCModeToken = "X";

        /// <summary>
        /// When true, SetPCMode waits for one reply line after sending "P" and drops it. Version
        /// "2" turns this off.
        /// </summary>
        private bool mblnAnswerExitPcMode = true;

        public clsGSVersion(string strVersion, string strComPort)
        {
          mstrComPort = strComPort;
          SetVersion(strVersion);
        }

        public void SetData(string strVersion, string strComPort)
        {
          mstrComPort = strComPort;
          SetVersion(strVersion);
        }

        /// <summary>
        /// Version "3" keeps the field defaults, version "2" switches to 2400 baud and turns off
        /// the PC-mode reply wait, and any other value throws. mstrGSVersion is stored before the
        /// check, so a rejected value still remains as Version when it comes through SetData.
        /// </summary>
        public void SetVersion(string strVersion)
        {
          mstrGSVersion = strVersion;
          switch (strVersion)
          {
            case "3":
              break;
            case "2":
              mintBaudRate = 2400;
              mintDataBits = 7;
              mParity = Parity.Even;
              mStopBits = StopBits.One;
              mstrExitPCModeToken = "T";
              mblnAnswerExitPcMode = false;
              mHandshake = Handshake.None;
              break;
            default:
              throw new Exception(string.Format("Unbekannte Version: '{0}'", strVersion));
          }
        }
      }
    }

    /// <summary>
    /// Result of device operations. Retry means the user asked to try again after a silent version
    /// "2" device, and Cancel means the user declined. ErrorMsg follows a caught exception or an
    /// unsupported version. ErrorNoMsg follows a timeout or an unexpected answer that has already
    /// been shown.
    /// </summary>
    private enum ReturnValue
    {
      Ok,

      Retry,

      Cancel,

      ErrorMsg,

      ErrorNoMsg
    }

    /// <summary>
    /// Delegate types that run UI updates through Control.Invoke and let the Idle handler call the
    /// device refresh.
    /// </summary>
    public delegate void ShowProgress(int intProgress);

    public delegate void AddListItem(string strLine);

    public delegate void ProcessBar(bool blnAble);

    public delegate void GetGammaConnectedEvt();

    protected AddListItem addListItemDelegate;

    protected ProcessBar ableProcessBar;

    protected ShowProgress DisplayProgress;

    protected GetGammaConnectedEvt getGammaConnected;

    /// <summary>
    /// Complete lines received from the device. serialPort1_DataReceived fills it on a worker
    /// thread and the UI thread drains it. The queue object is also the lock that guards both
    /// itself and mstrLineBuffer.
    /// </summary>
    protected Queue mqueSyncReceivedLines;

    /// <summary>
    /// Parser for the last analysed protocol. AnalyzeListBoxData and btnReadFile_Click replace it,
    /// and it is set to null when loading a file fails.
    /// </summary>
    protected clsGammaData mobjGamma;

    /// <summary>
    /// Milliseconds waited after each character in SendString and between queue polls in the clock
    /// and clear commands.
    /// </summary>
    protected int mintDelay = 500;

    /// <summary>
    /// Device count after the previous refresh. Comparing it with the new count decides which
    /// balloon appears and whether HandleEvent asks for a refresh.
    /// </summary>
    protected int mintGSCount;

    /// <summary>
    /// Expected payload size of the current read; each counted data line adds mintBytesPerLine
    /// bytes toward it.
    /// </summary>
    private int mintBytesToRead;

    private int mintBytesRead;

    /// <summary>
    /// Balloon tip timeout in milliseconds.
    /// </summary>
    private int mintShowToolTip = 1000;

    /// <summary>
    /// Texts filled by readResources; each stays empty until that runs.
    /// </summary>
    private string mstrResourceNoGSConnected = string.Empty;

    private string mstrResourceOneGSConnected = string.Empty;

    private string mstrResourcenGSConnected = string.Empty;

    private string mstrResourceVelsaVikSVerbunden = string.Empty;

    private string mstrResourceGSRemoved = string.Empty;

    private string mstrResourceGSAdded = string.Empty;

    private string mstrResourceSelectCom = string.Empty;

    private string mstrResourceAdvice = string.Empty;

    private string mstrResourceTimeout1 = string.Empty;

    private string mstrResourceUnexpectedAnswer = string.Empty;

    private string mstrResourceErrorMsg = string.Empty;

    private string mstrResourceErrorHeader = string.Empty;

    private string mstrResourceErrorMsgRead1 = string.Empty;

    private string mstrResourceErrorMsgRead2 = string.Empty;

    private string mstrResourceGSSaveFileName = string.Empty;

    private string mstrResourceGSSaveFilter = string.Empty;

    private string mstrResourceErrorMsgSave = string.Empty;

    private string mstrResourceErrorMsgNoGsFile = string.Empty;

    private string mstrResourceTimeoutTime = string.Empty;

    private string mstrResourceTimeoutDate = string.Empty;

    private string mstrResourceQuestionClear = string.Empty;

    private string mstrResourceQuestion = string.Empty;

    private string mstrResourceTimeoutResetProtocol = string.Empty;

    private string mstrResourceGSProtocolInit = string.Empty;

    private string mstrResourceGSProtocolNotInit = string.Empty;

    private string mstrResourceGSVersion = string.Empty;

    private string mstrResourceWindowClose = string.Empty;

    private string mstrResourceFileSaved = string.Empty;

    private string mstrResourceUnsupportedGS = string.Empty;

    private string mstrResourceSwitchOnPcMode = string.Empty;

    private string mstrResourceDateTimeSet = string.Empty;

    private string mstrResourceDeleteGsData = string.Empty;

    private string mstrResourceReady = string.Empty;

    private string mstrResourceReadGsData = string.Empty;

    private string mstrResourceSetDateTime = string.Empty;

    private string mstrResourceBtnCancel = string.Empty;

    private string mstrResourceBtnRead = string.Empty;

    private string mstrResourceCancelMsg = string.Empty;

    private string mstrResourceMsgExitPcMode = string.Empty;

    private string mstrResourceNoDataToSave = string.Empty;

    /// <summary>
    /// WMI watcher for device change events; it is stopped when the form really closes.
    /// </summary>
    private ManagementEventWatcher mWatcher;

    /// <summary>
    /// Set by the Close button and by the tray menu, so that FormClosing closes without showing the
    /// exit dialog.
    /// </summary>
    private bool mblnClose;

    /// <summary>
    /// True while a read runs. Clearing it from another handler ends the read loop and triggers the
    /// cancel sequence.
    /// </summary>
    private bool mblnReading;

    /// <summary>
    /// When true, caught exceptions are shown with their stack traces. The constructor overwrites
    /// this default.
    /// </summary>
    private bool mblnDebug = true;

    /// <summary>
    /// Set by HandleEvent when the device count changed; Application_Idle consumes it.
    /// </summary>
    private bool mblnRefresh;

    /// <summary>
    /// Set when a version "2" device did not answer, so that closing the form shows the
    /// exit-PC-mode message.
    /// </summary>
    private bool mblnVer2Msg;

    /// <summary>
    /// Bytes represented by one received data line: 16 for version "2" and 32 for version "3".
    /// </summary>
    private int mintBytesPerLine = 32;

    /// <summary>
    /// Text received after the last CR LF, kept until the rest of that line arrives.
    /// </summary>
    private string mstrLineBuffer = string.Empty;

    /// <summary>
    /// blnTray starts the form minimized with the tray icon visible. Resources are read before the
    /// first device scan so that its messages and balloon texts are filled. The device list also
    /// exists before the WMI watcher can request a refresh. The auto folder defaults to the user's
    /// application data path, and a failure to create it is ignored here.
    /// </summary>
    public frmVelsaVik(bool blnTray, bool blnDebug)
    {
      InitializeComponent();
      mblnDebug = blnDebug;

      if (string.IsNullOrEmpty(Settings.Default.AutoFolder))
      {
        Settings.Default.AutoFolder = Application.UserAppDataPath;
        Settings.Default.Save();
      }
      if (!Directory.Exists(Settings.Default.AutoFolder))
      {
        try
        {
          Directory.CreateDirectory(Settings.Default.AutoFolder);
        }
        catch (Exception)
        {
        }
      }

      cbAutoRead.Checked = Settings.Default.Autoread;

      if (blnTray)
      {
        notifyIcon1.Visible = true;
        WindowState = FormWindowState.Minimized;
      }

      Text = string.Format("{0}  Version {1}", Application.ProductName, Application.ProductVersion);

      readResources();
      mqueSyncReceivedLines = new Queue();
      // Matches the CR LF split done in serialPort1_DataReceived.
      serialPort1.NewLine = "\r\n";

      // The delegates are bound once, so the Invoke calls in ReadGamma and Application_Idle can
      // reuse them.
      addListItemDelegate = AddListItemMethod;
      ableProcessBar = EnableDisableProcBar;
      DisplayProgress = ShowProgressValue;
      getGammaConnected = InvGetGSConnected;

      GetConnectedGS(true);

      // Any device change fires HandleEvent, which only counts devices and sets mblnRefresh. The
      // list itself is rebuilt later on the UI thread.
      var wql = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent");
      mWatcher = new ManagementEventWatcher(wql);
      mWatcher.EventArrived += HandleEvent;
      mWatcher.Start();

      Application.Idle += Application_Idle;
      Application.ThreadException += Application_ThreadException;
    }

    /// <summary>
    /// Last-resort handler for unhandled UI-thread exceptions. It shows the message and the stack
    /// whatever mblnDebug says, and a failure while showing them is ignored.
    /// </summary>
    void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
      try
      {
        MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, e.Exception.Message, e.Exception.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Turns a refresh request from the WMI thread into a rebuild on the UI thread, but only while
    /// no read runs and the port is closed. Otherwise the flag stays set and a later idle pass
    /// tries again. The flag is cleared before the rebuild, so an event arriving during the rebuild
    /// asks for another pass.
    /// </summary>
    private void Application_Idle(object sender, EventArgs e)
    {
      if (!mblnReading && mblnRefresh)
      {
        if (!serialPort1.IsOpen)
        {
          mblnRefresh = false;
          Invoke(getGammaConnected);
        }
      }
    }

    /// <summary>
    /// Rebuilds the device list by mark and sweep. Every entry is marked for deletion; each
    /// matching port from WMI either unmarks its existing entry or is added as a new one; marked
    /// entries are then removed. The selection survives only if its device is still present. With
    /// auto read on, each entry added in this pass is selected, read, parsed and saved. Any
    /// exception, including an unsupported device ID, aborts the rest of the pass.
    /// </summary>
    private void GetConnectedGS(bool blnStartUp)
    {
      try
      {
        // Queries Plug and Play entities of one device class. The GUID appears in upper and lower
        // case so that either stored form matches.
        var mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{4D36E978-E325-11CE-BFC1-08002BE10318}' or ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}' ");
        foreach (clsGammaState obj in cbVelsaVik.Items)
        {
          obj.Delete = true;
          obj.Selected = false;
        }

        clsGammaState objSelected = null;
        // Takes the first "COM" plus digits in the device name, for example "COM7" from a name
        // ending in "(COM7)".
        var regex = new Regex("COM[0-9]*");
        foreach (ManagementObject mo in mos.Get())
        {
          Match m = regex.Match(mo["Name"].ToString());
          if (m.Success)
          {
            string deviceId = mo["PNPDeviceID"].ToString();
            clsGammaState objState = null;
            // IDs containing GSNJR3 map to version "3" and GSNJR2 to version "2". Any other GSNJR
            // ID throws with the unsupported-device text.
            if (deviceId.Contains("GSNJR"))
            {
              if (deviceId.Contains("GSNJR3"))
              {
                objState = new clsGammaState(m.Value, "3");
              }
              else if (deviceId.Contains("GSNJR2"))
              {
                objState = new clsGammaState(m.Value, "2");
              }
              else
              {
                throw new Exception(string.Format(mstrResourceUnsupportedGS, mo["PNPDeviceID"]));
              }

              bool blnFound = false;
              int intPos = -1;
              // Matches by ToString, so two entries are the same device only when both port and
              // version agree. A device that moves to another port shows up as one removal plus
              // one addition.
              for (int intCnt = 0; intCnt < cbVelsaVik.Items.Count; intCnt++)
              {
                if (objState.ToString() == ((clsGammaState)cbVelsaVik.Items[intCnt]).ToString())
                {
                  blnFound = true;
                  intPos = intCnt;
                  break;
                }
              }

              if (blnFound)
              {
                ((clsGammaState)cbVelsaVik.Items[intPos]).Delete = false;
              }
              else
              {
                cbVelsaVik.Items.Add(objState);
                cbVelsaVik.Refresh();
              }
            }
          }
        }

        objSelected = null;
        if (cbVelsaVik.SelectedIndex >= 0)
        {
          if (((clsGammaState)cbVelsaVik.SelectedItem).Delete)
          {
            objSelected = null;
          }
          else
          {
            objSelected = (clsGammaState)cbVelsaVik.SelectedItem;
          }
        }

        // Removes from the end so that the remaining indices stay valid while items are deleted.
        for (int intCnt = cbVelsaVik.Items.Count - 1; intCnt >= 0; intCnt--)
        {
          if (((clsGammaState)cbVelsaVik.Items[intCnt]).Delete)
          {
            cbVelsaVik.Items.RemoveAt(intCnt);
          }
        }

        // A selected device that disappeared leaves no selection rather than moving the selection
        // to another device.
        if (objSelected == null)
        {
          cbVelsaVik.SelectedIndex = -1;
        }
        else
        {
          cbVelsaVik.SelectedIndex = cbVelsaVik.Items.IndexOf(objSelected);
        }

        // Runs before mintGSCount is updated, so UpdateTrayIcon still compares against the
        // previous count.
        UpdateTrayIcon(blnStartUp);

        // Only entries created in this pass have Added set, so each device is auto-read once, when
        // it is first seen. At startup that means every detected device.
        if (cbAutoRead.Checked)
        {
          foreach (clsGammaState obj in cbVelsaVik.Items)
          {
            if (obj.Added)
            {
              // The window is shown and the entry selected first, because ReadGamma and
              // OpenConnection work on the selected entry and show their progress in the window.
              btnRead.Enabled = true;
              Application.DoEvents();
              Show();
              WindowState = FormWindowState.Normal;
              cbVelsaVik.SelectedIndex = cbVelsaVik.Items.IndexOf(obj);
              cbVelsaVik.Invalidate();
              Application.DoEvents();

              if (cbVelsaVik.SelectedIndex >= 0)
              {
                ReturnValue enmRetValue = ReturnValue.Ok;
                // Retry comes only from the version "2" prompt in OpenConnection, so the read
                // restarts until the user cancels or the device answers.
                do
                {
                  enmRetValue = ReadGamma();
                  if (enmRetValue == ReturnValue.ErrorMsg)
                  {
                    MessageBox.Show(mstrResourceErrorMsgRead1, mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                  }
                } while (enmRetValue == ReturnValue.Retry);

                if (enmRetValue == ReturnValue.Ok)
                {
                  if (!AnalyzeListBoxData())
                  {
                    MessageBox.Show(mstrResourceErrorMsgRead1, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (mobjGamma != null && !mobjGamma.ReadingDone)
                    {
                      MessageBox.Show(mstrResourceErrorMsgRead2, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // Without a protocol header nothing of this read was decoded, so nothing is saved.
                    continue;
                  }

                  try
                  {
                    // All three files share one base name in the auto folder: VelsaVik followed by
                    // a 14-digit yyyyMMddHHmmss stamp. The raw .dat lines, the text report and the
                    // CSV of one read therefore stay together, and the text report is then opened
                    // in Notepad.
                    DateTime dat = DateTime.Now;
                    string strFile = string.Format("{0}\\VelsaVik{1:yyyyMMddHHmmss}", Settings.Default.AutoFolder, dat);
                    SaveListBoxToDatFile(strFile + ".dat");
                    mobjGamma.SaveAsText(strFile + ".txt");
                    mobjGamma.SaveAsCsv(strFile + ".csv");
                    var prcs = new Process();
                    prcs.EnableRaisingEvents = true;
                    prcs.StartInfo.WorkingDirectory = "%SystemRoot%\\system32";
                    prcs.StartInfo.FileName = "notepad.exe ";
                    prcs.StartInfo.Arguments = strFile + ".txt";
                    prcs.Start();
                  }
                  catch (Exception ex)
                  {
                    if (mblnDebug)
                    {
                      MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                  }
                }
              }
            }
          }
        }

        cbVelsaVik.Refresh();

        // At startup only presence matters. No devices disables the device actions, and any count
        // of one or more enables them.
        if (blnStartUp)
        {
          switch (cbVelsaVik.Items.Count)
          {
            case 0:
              AbleButtons(false, true);
              break;

            case 1:
              AbleButtons(false, false);
              break;

            default:
              AbleButtons(false, false);
              break;
          }
        }
        else
        {
          if (cbVelsaVik.Items.Count == 0)
          {
            AbleButtons(false, true);
          }
          else
          {
            // A lower count than before means a device left, and a higher one means a device
            // arrived. The online state passed to AbleButtons comes from btnReadFile, which is
            // disabled only while an operation runs.
            if (mintGSCount > cbVelsaVik.Items.Count)
            {
              notifyIcon1.ShowBalloonTip(mintShowToolTip, "VelsaVik", mstrResourceGSRemoved, ToolTipIcon.Info);
              AbleButtons(!btnReadFile.Enabled, false);
            }
            else
            {
              if (mintGSCount < cbVelsaVik.Items.Count)
              {
                notifyIcon1.ShowBalloonTip(mintShowToolTip, "VelsaVik", mstrResourceGSAdded, ToolTipIcon.Info);
                AbleButtons(!btnReadFile.Enabled, false);
              }
            }
          }

          // Outside startup the tooltip always uses the several-devices text with the current
          // count.
          notifyIcon1.Text = string.Format(mstrResourcenGSConnected, cbVelsaVik.Items.Count);
        }

        // Stored for the next comparison here and in HandleEvent.
        mintGSCount = cbVelsaVik.Items.Count;
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Runs on a WMI thread, so it touches no controls. It repeats the port query, counts GSNJR
    /// ports and sets mblnRefresh only when that count differs from mintGSCount. A device swapped
    /// for another while the count stays the same therefore causes no refresh.
    /// </summary>
    void HandleEvent(object sender, EventArrivedEventArgs e)
    {
      try
      {
        var mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{4D36E978-E325-11CE-BFC1-08002BE10318}' or ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}' ");

        int intGSCount = 0;

        var regex = new Regex("COM[0-9]*");
        foreach (ManagementObject mo in mos.Get())
        {
          Match m = regex.Match(mo["Name"].ToString());
          if (m.Success)
          {
            if (mo["PNPDeviceID"].ToString().Contains("GSNJR"))
            {
              intGSCount++;
            }
          }
        }

        if (mintGSCount != intGSCount)
        {
          mblnRefresh = true;
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// blnOnline means an operation is running. Then everything is disabled except btnRead while
    /// mblnReading is set, because btnRead serves as the cancel button during a read.
    /// blnNotConncted without blnOnline disables device actions but keeps file actions. For
    /// example, (false, true) leaves btnSaveAs and btnReadFile enabled but disables btnRead,
    /// btnClear and btnSetDateTime.
    /// </summary>
    private void AbleButtons(bool blnOnline, bool blnNotConncted)
    {
      btnClear.Enabled = !blnOnline && !blnNotConncted;
      btnSetDateTime.Enabled = !blnOnline && !blnNotConncted;
      cbVelsaVik.Enabled = !blnOnline && !blnNotConncted;
      btnSaveAs.Enabled = !blnOnline;
      btnSaveDmp.Enabled = !blnOnline && !blnNotConncted;

      btnRead.Enabled = mblnReading || ( !blnOnline && !blnNotConncted );
      btnSearchGS.Enabled = !blnOnline;
      btnReadFile.Enabled = !blnOnline;
      btnClose.Enabled = !blnOnline;
      lnkInfo.Enabled = !blnOnline;
      lnkOpenFolder.Enabled = !blnOnline;
      lnkSelectAutoFolder.Enabled = !blnOnline;
      cbAutoRead.Enabled = !blnOnline;
    }

    /// <summary>
    /// Throws when nothing is selected, because SelectedItem is then null.
    /// </summary>
    private string GetVersion()
    {
      return ((clsGammaState) cbVelsaVik.SelectedItem).GSSettings.Version;
    }

    /// <summary>
    /// DoEvents repaints the status text at once, because the callers then block the UI thread
    /// while they talk to the device.
    /// </summary>
    protected void StatusText(string strText)
    {
      txtStatus.Text = strText;
      Application.DoEvents();
    }

    /// <summary>
    /// Reads the device log on the UI thread. It opens the connection and takes the version line
    /// that OpenConnection left in the queue as the first list line. It then sends "b" and collects
    /// lines until the expected byte count is reached, the user cancels, or no line arrives for 10
    /// seconds. The finally block closes the port and restores the buttons on every path.
    /// </summary>
    private ReturnValue ReadGamma()
    {
      var tsComTimeout = new TimeSpan(0, 0, 10);
      try
      {
        mblnReading = true;
        btnRead.Text = mstrResourceBtnCancel;
        AbleButtons(true, false);

        StatusText(mstrResourceReadGsData);

        ReturnValue enmRetValue = OpenConnection();
        if (enmRetValue != ReturnValue.Ok)
        {
          return enmRetValue;
        }
        listBox1.Items.Clear();

        // OpenConnection returns Ok only after peeking a line that starts with "Version", so the
        // queue is not empty here.
        string strInputLine = Dequeue();

        // The split fields are used only for version "3", whose size field is the fourth one.
        string[] strParts = strInputLine.Split(' ');
        listBox1.Items.Add(strInputLine);
        listBox1.Refresh();
        // Version "2" always sends 2048 bytes in 16-byte lines, which is 128 data lines. Version
        // "3" gives the size in hex as the fourth space-separated field of the version line;
        // "2000" means 8192 bytes, or 256 lines of 32 bytes.
        if (GetVersion() == "2")
        {
          mintBytesToRead = 2048;
          mintBytesPerLine = 16;
        }
        else if (GetVersion() == "3")
        {
          mintBytesToRead = Convert.ToInt32(strParts[3], 16);
          mintBytesPerLine = 32;
        }
        else
        {
          MessageBox.Show(string.Format(mstrResourceUnsupportedGS, GetVersion()), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          return ReturnValue.ErrorMsg;
        }

        mintBytesRead = 0;
        // Leftovers from the handshake are discarded so that only the answer to "b" is counted.
        serialPort1.DiscardInBuffer();
        serialPort1.DiscardOutBuffer();
        ClearQueue();

        statusStrip1.Invoke(ableProcessBar, new object[] { true });
        serialPort1.Write("b");
        DateTime dat = DateTime.Now;
        // Progress example: with 8192 bytes to read, the 64th data line brings mintBytesRead to
        // 2048 and the bar to 2048 * 100 / 8192 = 25.
        while (mintBytesRead < mintBytesToRead && mblnReading)
        {
          if (mqueSyncReceivedLines.Count > 0)
          {
            strInputLine = Dequeue();
            listBox1.Invoke(addListItemDelegate, new object[] { strInputLine });

            // Blank lines and the protocol header line are listed but do not count as data.
            if (!string.IsNullOrEmpty(strInputLine.Trim()) && !strInputLine.Trim().StartsWith("VELSAVIK Protokoll"))
            {
              mintBytesRead = mintBytesRead + mintBytesPerLine;
              statusStrip1.Invoke(DisplayProgress, new object[] { mintBytesRead * 100 / mintBytesToRead });
            }
            // The timeout clock restarts on each received line, so the 10 seconds are a silence
            // limit, not a limit on the whole read.
            dat = DateTime.Now;
          }
          else
          {
            Thread.Sleep(100);
          }
          // DoEvents lets a Cancel click, which clears mblnReading, be processed while the loop
          // runs.
          Application.DoEvents();

          if (DateTime.Now - dat > tsComTimeout)
          {
            MessageBox.Show(mstrResourceTimeout1, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return ReturnValue.ErrorNoMsg;
          }
        }

        // After a cancel, version "3" first gets 20 single bytes of value 27 spaced 15 ms apart.
        // Both versions then get "XXXXXXX". The cancel note is shown only while the window is
        // visible.
        if (!mblnReading)
        {
          if (GetVersion() == "3")
          {
            byte[] bytData = { 27 };
            for (int intCnt = 0; intCnt < 20; intCnt++)
            {
              serialPort1.Write(bytData, 0, 1);
              Thread.Sleep(15);
            }
          }
          serialPort1.Write("XXXXXXX");

          if (Visible)
          {
            MessageBox.Show(mstrResourceCancelMsg, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return ReturnValue.ErrorMsg;
      }
      finally
      {
        // Also runs on the early returns, so the port is closed and the buttons re-enabled however
        // the read ends. CloseConnection itself waits 2 seconds after closing.
        CloseConnection();
        statusStrip1.Invoke(ableProcessBar, new object[] { false });
        StatusText(mstrResourceReady);
        AbleButtons(false, false);
        mblnReading = false;
        btnRead.Text = mstrResourceBtnRead;
      }
      // Error and timeout returns come from inside the try; a caught exception is reported as
      // ErrorMsg.
      return ReturnValue.Ok;
    }

    /// <summary>
    /// Minimizing hides the window into the tray; any other size change hides the tray icon.
    /// </summary>
    private void frmVelsaVik_Resize(object sender, EventArgs e)
    {
      if (FormWindowState.Minimized == WindowState)
      {
        notifyIcon1.Visible = true;
        Hide();
      }
      else
      {
        notifyIcon1.Visible = false;
      }
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The flag makes FormClosing skip the exit dialog.
      mblnClose = true;
      Close();
    }

    private void showToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Show();
      notifyIcon1.Visible = false;
      WindowState = FormWindowState.Normal;
    }

    /// <summary>
    /// Only the left button restores the window; the context menu attached to the icon handles the
    /// right button.
    /// </summary>
    private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        Show();
        notifyIcon1.Visible = false;
        WindowState = FormWindowState.Normal;
      }
    }

    /// <summary>
    /// Shows balloon tips only while the tray icon is visible. At startup the texts give the current
    /// list count.
    /// </summary>
    private void UpdateTrayIcon(bool blnStartup)
    {
      if (notifyIcon1.Visible)
      {
        // The tooltip and the balloon text depend on whether zero, one or several devices are
        // listed.
        if (blnStartup)
        {
          notifyIcon1.Text = string.Format(mstrResourceVelsaVikSVerbunden, cbVelsaVik.Items.Count);
          switch (cbVelsaVik.Items.Count)
          {
            case 0:
              notifyIcon1.ShowBalloonTip(mintShowToolTip, "VelsaVik", mstrResourceNoGSConnected, ToolTipIcon.Info);
              break;

            case 1:
              notifyIcon1.ShowBalloonTip(mintShowToolTip, "VelsaVik", mstrResourceOneGSConnected, ToolTipIcon.Info);
              break;

            default:
              notifyIcon1.ShowBalloonTip(mintShowToolTip, "VelsaVik", string.Format(mstrResourcenGSConnected, cbVelsaVik.Items.Count), ToolTipIcon.Info);
              break;
          }
        }
        else
        {
          // Outside startup the buttons follow the same count rules as in GetConnectedGS, but no
          // balloons are shown here.
          if (cbVelsaVik.Items.Count == 0)
          {
            AbleButtons(false, true);
          }
          else
          {
            if (mintGSCount > cbVelsaVik.Items.Count)
            {
              AbleButtons(!btnReadFile.Enabled, false);
            }
            else
            {
              if (mintGSCount < cbVelsaVik.Items.Count)
              {
                AbleButtons(!btnReadFile.Enabled, false);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Opens the selected device's port and brings the device into PC mode. After a 1.5-second
    /// settle time and cleared buffers it sends "v" and waits up to 15 seconds for a non-empty
    /// line. A reply starting with "Standard" or "Online" triggers SetPCMode; a reply starting with
    /// "Version" is left in the queue for the caller. Ok is returned only in these cases. A port
    /// that is still open is closed first.
    /// </summary>
    private ReturnValue OpenConnection()
    {
      var dat = new DateTime();
      var tsComTimeout = new TimeSpan(0, 0, 15);
      try
      {
        // An empty combo text means nothing is selected, so the SelectedItem casts below are
        // reached only with a selection.
        if (string.IsNullOrEmpty(cbVelsaVik.Text))
        {
          MessageBox.Show(mstrResourceSelectCom, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          cbVelsaVik.Focus();
          return ReturnValue.ErrorNoMsg;
        }
        CloseConnection();

        var objState = (clsGammaState) cbVelsaVik.SelectedItem;
        // Port settings come from the entry's version and override the defaults set in
        // InitializeComponent.
        serialPort1.PortName = objState.GSSettings.ComPort;
        serialPort1.Parity = objState.GSSettings.Parity;
        serialPort1.BaudRate = objState.GSSettings.BaudRate;
        serialPort1.DataBits = objState.GSSettings.DataBits;
        serialPort1.Handshake = objState.GSSettings.Handshake;
        serialPort1.StopBits = objState.GSSettings.StopBits;
        serialPort1.Open();
        Thread.Sleep(1500);
        serialPort1.DiscardInBuffer();
        serialPort1.DiscardOutBuffer();
        // The partial-line buffer is reset under the queue lock, because serialPort1_DataReceived
        // may append to it at the same time.
        lock (mqueSyncReceivedLines)
        {
          mstrLineBuffer = string.Empty;
        }

        ClearQueue();
        serialPort1.Write("v");
        Thread.Sleep(600);
        dat = DateTime.Now;

        // The outer loop repeats until a non-empty line is at the head of the queue. The inner
        // loop polls every 500 ms against the 15-second limit.
        do
        {
          // Wait until buffer has data
          while (mqueSyncReceivedLines.Count == 0)
          {
            Thread.Sleep(500);
            // A silent version "2" device gets the SwitchOnPcMode text with Retry and Cancel, and
            // mblnVer2Msg makes closing show the exit-PC-mode reminder. Silence from version "3"
            // is reported as a plain timeout.
            if (DateTime.Now - dat > tsComTimeout)
            {
              if (((clsGammaState) cbVelsaVik.SelectedItem).GSSettings.Version == "2")
              {
                mblnVer2Msg = true;
                if (DialogResult.Retry == MessageBox.Show(mstrResourceSwitchOnPcMode, mstrResourceAdvice, MessageBoxButtons.RetryCancel, MessageBoxIcon.Asterisk))
                {
                  return ReturnValue.Retry;
                }
                return ReturnValue.Cancel;
              }
              else
              {
                MessageBox.Show(mstrResourceTimeout1, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return ReturnValue.ErrorNoMsg;
              }
            }
          }

          // Any received line restarts the timeout. If only empty lines came, the outer loop waits
          // again.
          dat = DateTime.Now;
          bool blnPeekFound = false;
          // Empty input buffer
          while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
          {
            if (string.IsNullOrEmpty(Peekqueue()))
            {
              Dequeue();
            }
            else
            {
              blnPeekFound = true;
            }
          }
        } while (mqueSyncReceivedLines.Count == 0);

        string strLine = Peekqueue();
        
        // Both mode answers are handled the same way: the queue is cleared and SetPCMode must end
        // with a Version reply.
        if (strLine.StartsWith("Standard"))
        {
          ClearQueue();
          if (!SetPCMode())
          {
            MessageBox.Show(mstrResourceSwitchOnPcMode, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return ReturnValue.ErrorNoMsg;
          }
        }
        else if (strLine.StartsWith("Online"))
        {
          ClearQueue();
          if (!SetPCMode())
          {
            MessageBox.Show(mstrResourceSwitchOnPcMode, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return ReturnValue.ErrorNoMsg;
          }
        }
        else
        {
          // Any other reply counts as unexpected. Version "3" first gets the same sequence of 20
          // bytes of value 27 that is used to cancel a read.
          if (!strLine.Trim().StartsWith("Version"))
          {
            if (GetVersion() == "3")
            {
              byte[] bytData = { 27 };
              for (int intCnt = 0; intCnt < 20; intCnt++)
              {
                serialPort1.Write(bytData, 0, 1);
                Thread.Sleep(15);
              }
            }
            MessageBox.Show(string.Format("{0}: '{1}'", mstrResourceUnexpectedAnswer, strLine), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            ClearQueue();
            return ReturnValue.ErrorNoMsg;
          }
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return ReturnValue.ErrorMsg;
      }
      return ReturnValue.Ok;
    }

    /// <summary>
    /// Returns false only when closing throws. A successful close is followed by a 2-second pause,
    /// which every command takes in its finally block and which OpenConnection takes when a port
    /// was still open.
    /// </summary>
    private bool CloseConnection()
    {
      bool blnRetVal = true;
      try
      {
        if (serialPort1.IsOpen)
        {
          serialPort1.Close();
          Thread.Sleep(2000);
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        blnRetVal = false;
      }
      return blnRetVal;
    }

    /// <summary>
    /// Sends "P" and, for versions whose settings expect it, waits for one non-empty reply and
    /// drops it. It then sends "v" and succeeds only if the next non-empty line starts with
    /// "Version"; that line is left in the queue. Each wait has its own 15-second limit from its
    /// start, and a timeout shows a message and returns false.
    /// </summary>
    private bool SetPCMode()
    {
      var tsCom = new TimeSpan(0, 0, 15);
      DateTime dtNow;

      serialPort1.DiscardInBuffer();
      serialPort1.DiscardOutBuffer();
      ClearQueue();
      serialPort1.Write("P");
      if (((clsGammaState) cbVelsaVik.SelectedItem).GSSettings.AnswerExitPcMode)
      {
        // Alte Value noch lesen
        dtNow = DateTime.Now;
        do
        {
          // Wait until buffer has data
          while (mqueSyncReceivedLines.Count == 0)
          {
            Thread.Sleep(200);
            if (DateTime.Now - dtNow > tsCom)
            {
              MessageBox.Show(mstrResourceTimeout1, "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
              return false;
            }
          }

          bool blnPeekFound = false;
          // Empty input buffer
          while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
          {
            if (string.IsNullOrEmpty(Peekqueue()))
            {
              Dequeue();
            }
            else
            {
              blnPeekFound = true;
            }
          }
        } while (mqueSyncReceivedLines.Count == 0);
        Dequeue(); // Ok weglesen

        // Pause before the version request, as after the first "v" in OpenConnection.
        Thread.Sleep(600);
      }

      serialPort1.Write("v");
      dtNow = DateTime.Now;
      do
      {
        // Wait until buffer has data
        while (mqueSyncReceivedLines.Count == 0)
        {
          Thread.Sleep(200);

          if (DateTime.Now - dtNow > tsCom)
          {
            MessageBox.Show(mstrResourceTimeout1, "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
          }
        }

        bool blnPeekFound = false;
        // Empty input buffer
        while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
        {
          if (string.IsNullOrEmpty(Peekqueue()))
          {
            Dequeue();
          }
          else
          {
            blnPeekFound = true;
          }
        }
      } while (mqueSyncReceivedLines.Count == 0);

      // On failure both the receive buffer and the line queue are emptied, so stale text cannot
      // reach the next command.
      if (!Peekqueue().StartsWith("Version"))
      {
        serialPort1.DiscardInBuffer();
        ClearQueue();
        return false;
      }

      return true;
    }

    /// <summary>
    /// Only Chars events are handled. Example: a buffered "Ver" plus newly read "sion 6\r\n12"
    /// enqueues "Version 6" and keeps "12" for the next event.
    /// </summary>
    private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      try
      {
        if (e.EventType == SerialData.Chars)
        {
          if (serialPort1.IsOpen)
          {
            // DataReceived runs on a worker thread and may deliver partial or several lines at
            // once; text is collected here until a CR LF arrives, and every complete line is split
            // off. The line buffer and the queue are both touched under the queue lock, because the
            // UI thread clears the buffer in OpenConnection and drains the queue through
            // ClearQueue, Dequeue and Peekqueue.
            lock (mqueSyncReceivedLines)
            {
              mstrLineBuffer = mstrLineBuffer + serialPort1.ReadExisting();
              int intPos = mstrLineBuffer.IndexOf("\r\n");
              while (intPos >= 0)
              {
                string strLine = mstrLineBuffer.Substring(0, intPos);
                mstrLineBuffer = mstrLineBuffer.Remove(0, intPos + 2);
                mqueSyncReceivedLines.Enqueue(strLine);
                intPos = mstrLineBuffer.IndexOf("\r\n");
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Writes one character at a time, with mintDelay (500 ms) after each. "XXX" therefore takes
    /// about 1.5 seconds, and the 13-character version "3" clock command about 6.5 seconds.
    /// </summary>
    protected void SendString(string strToSend)
    {
      for (int intCnt = 0; intCnt < strToSend.Length; intCnt++)
      {
        serialPort1.Write(strToSend[intCnt].ToString());
        Thread.Sleep(mintDelay);
      }
    }

    /// <summary>
    /// Runs on a serial-port worker thread. Parity errors are ignored. Any other error during a
    /// read is shown and ends the read loop through mblnReading; outside a read, errors are
    /// ignored.
    /// </summary>
    private void serialPort1_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      if (mblnReading && e.EventType != SerialError.RXParity)
      {
        MessageBox.Show(e.EventType.ToString(), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        mblnReading = false;
      }
    }

    /// <summary>
    /// Works as both Read and Cancel. While a read runs, ReadGamma keeps pumping messages, so this
    /// click arrives again and clears mblnReading. The result of ReadGamma is discarded here; only
    /// GetConnectedGS repeats a read on Retry.
    /// </summary>
    private void btnRead_Click(object sender, EventArgs e)
    {
      if (!mblnReading)
      {
        mblnReading = true;
        ReadGamma();
      }
      else
      {
        mblnReading = false;
      }
    }

    /// <summary>
    /// Finds the optional "Version" line and the "VELSAVIK Protokoll" header in the list, picks the
    /// data parser and feeds it every line after the header. Returns false only when no header
    /// exists; parse problems are shown to the user but still give true.
    /// </summary>
    private bool AnalyzeListBoxData()
    {
      int intCnt = 0;
      bool blnVersionFound = false;
      bool blnGsFound = false;
      string strLine = string.Empty;
      string strVersionLine = string.Empty;
      for (; intCnt < listBox1.Items.Count && !blnGsFound; intCnt++)
      {
        strLine = ( (string) listBox1.Items[intCnt] ).Trim();
        if (strLine.StartsWith("Version"))
        {
          blnVersionFound = true;
          strVersionLine = strLine;
        }
        else if (strLine.StartsWith("VELSAVIK Protokoll"))
        {
          blnGsFound = true;
        }
      }

      if (!blnGsFound)
      {
        MessageBox.Show(mstrResourceErrorMsgNoGsFile, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return false;
      }

      if (blnVersionFound)
      {
        // The second field of the version line is parsed with the invariant culture. For example,
        // "5.3" becomes 5.3, which is below 6 and selects the version 2 parser. A value of 6 or
        // more selects the version 3 parser, which also gets the third field and the fourth one
        // read as hex. Without a Version line the version 2 parser is built with no arguments.
        string[] strParts = strVersionLine.Split(' ');
        if (Convert.ToDouble(strParts[1], CultureInfo.InvariantCulture.NumberFormat) < 6)
        {
          mobjGamma = new clsGammaDataV2(strParts[1]);
        }
        else
        {
          mobjGamma = new clsGammaDataV3(strParts[1], strParts[2], Convert.ToInt32(strParts[3], 16));
        }
      }
      else
      {
        mobjGamma = new clsGammaDataV2();
      }

      bool blnRetValue = true;
      // Parsing starts after the header line, because the search loop has already moved intCnt
      // past it.
      for (int intCnt2 = intCnt; intCnt2 < listBox1.Items.Count; intCnt2++)
      {
        // ReadLine is called for every line, also after a failing one; the result only records
        // whether all lines parsed.
        blnRetValue = mobjGamma.ReadLine((string) listBox1.Items[intCnt2], false) && blnRetValue;
      }

      // A line that failed to parse is reported, but the data are still treated as usable.
      if (!blnRetValue)
      {
        MessageBox.Show(mstrResourceErrorMsgRead1, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }

      // An unfinished protocol is reported as well.
      if (!mobjGamma.ReadingDone)
      {
        MessageBox.Show(mstrResourceErrorMsgRead2, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }

      return true;
    }

    /// <summary>
    /// Parses the listed lines again before saving, so the suggested name comes from the current
    /// parse: the GSSaveFileName resource is formatted with start time, McVersion and serial
    /// number.
    /// </summary>
    private void btnSaveAs_Click(object sender, EventArgs e)
    {
      try
      {
        if (listBox1.Items.Count > 0)
        {
          if (!AnalyzeListBoxData())
          {
            return;
          }
          saveFileDialog1.InitialDirectory = Settings.Default.AutoFolder;
          saveFileDialog1.FileName = string.Format(mstrResourceGSSaveFileName, mobjGamma.StartTime, mobjGamma.McVersion, mobjGamma.SerialNo);
        }
        else
        {
          MessageBox.Show(mstrResourceNoDataToSave, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          return;
        }
        saveFileDialog1.DefaultExt = "txt";
        saveFileDialog1.Filter = mstrResourceGSSaveFilter;
        saveFileDialog1.FilterIndex = 1;
        if (DialogResult.OK == saveFileDialog1.ShowDialog())
        {
          string strFileName = saveFileDialog1.FileName;
          // Filter index 1 saves text and index 2 saves CSV. A name ending in the other format's
          // extension loses its last four characters; "log.csv" saved as text becomes "log".
          switch (saveFileDialog1.FilterIndex)
          {
            case 1:
              if (strFileName.EndsWith(".csv"))
              {
                strFileName = strFileName.Remove(strFileName.Length - 4);
              }
              mobjGamma.SaveAsText(strFileName);
              MessageBox.Show(string.Format(mstrResourceFileSaved, strFileName), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
              break;
            case 2:
              if (strFileName.EndsWith(".txt"))
              {
                strFileName = strFileName.Remove(strFileName.Length - 4);
              }
              mobjGamma.SaveAsCsv(strFileName);
              MessageBox.Show(string.Format(mstrResourceFileSaved, strFileName), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
              break;
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(mstrResourceErrorMsgSave, mstrResourceErrorMsg, MessageBoxButtons.OK, MessageBoxIcon.Error);
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Loads a .dmp or .dat file into the list. Lines up to the header are read to choose the
    /// parser, the rest of the file is appended, and then the lines after the header are parsed
    /// until the parser reports ReadingDone. On any error the parser is set to null.
    /// </summary>
    private void btnReadFile_Click(object sender, EventArgs e)
    {
      StreamReader sr = null;
      try
      {
        openFileDialog1.InitialDirectory = Settings.Default.AutoFolder;

        if (openFileDialog1.ShowDialog() == DialogResult.OK)
        {
          string strLine = string.Empty;
          string strVersionLine = string.Empty;
          bool blnGsFound = false;
          bool blnVersionFound = false;
          int intCnt = 0;
          listBox1.Items.Clear();
          sr = new StreamReader(openFileDialog1.FileName);
          // Reads lines up to and including the header "VELSAVIK Protokoll", keeping intCnt as the
          // index of the first data line. A null ReadLine is not possible here because EndOfStream
          // is checked before each further read.
          do
          {
            strLine = sr.ReadLine();
            intCnt++;
            listBox1.Items.Add(strLine);
            if (strLine.Trim().StartsWith("Version"))
            {
              blnVersionFound = true;
              strVersionLine = strLine.Trim();
            }
            else if (strLine.Trim().StartsWith("VELSAVIK Protokoll"))
            {
              blnGsFound = true;
            }
          } while (!sr.EndOfStream && !blnGsFound);

          // A file without the header leaves its lines in the list but creates no parser.
          if (!blnGsFound)
          {
            MessageBox.Show(mstrResourceErrorMsgNoGsFile, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
          }

          // Same version rule as in AnalyzeListBoxData: a second field below 6 selects the version
          // 2 parser.
          if (blnVersionFound)
          {
            string[] strParts = strVersionLine.Split(' ');
            if (Convert.ToDouble(strParts[1], CultureInfo.InvariantCulture.NumberFormat) < 6)
            {
              mobjGamma = new clsGammaDataV2(strParts[1]);
            }
            else
            {
              mobjGamma = new clsGammaDataV3(strParts[1], strParts[2], Convert.ToInt32(strParts[3], 16));
            }
          }
          else
          {
            mobjGamma = new clsGammaDataV2();
          }

          while ((!sr.EndOfStream) && (!mobjGamma.ReadingDone))
          {
            strLine = sr.ReadLine();
            listBox1.Items.Add(strLine);
          }

          sr.Close();
          sr = null;
          // intCnt counts the lines read through the header, so it is the list index of the first
          // data line. A Version line, a blank line and the header give intCnt 3.
          for (int intCnt2 = intCnt; intCnt2 < listBox1.Items.Count && !mobjGamma.ReadingDone; intCnt2++)
          {
            mobjGamma.ReadLine((string) listBox1.Items[intCnt2], false);
          }
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        mobjGamma = null;
      }
      finally
      {
        if (sr != null)
        {
          sr.Close();
        }
      }
    }

    /// <summary>
    /// Saves the raw list lines without parsing them, under a default name of "VelsaVik " plus a
    /// 12-digit yyyyMMddHHmm stamp and ".dmp".
    /// </summary>
    private void btnSaveDmp_Click(object sender, EventArgs e)
    {
      try
      {
        if (listBox1.Items.Count == 0)
        {
          MessageBox.Show(mstrResourceNoDataToSave, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          return;
        }
        saveFileDialog1.InitialDirectory = Settings.Default.AutoFolder;
        saveFileDialog1.FileName = string.Format("VelsaVik {0:yyyyMMddHHmm}.dmp", DateTime.Now);
        saveFileDialog1.DefaultExt = "dmp";
        saveFileDialog1.Filter = "(*.dmp)|*.dmp";
        saveFileDialog1.FilterIndex = 1;
        if (DialogResult.OK == saveFileDialog1.ShowDialog())
        {
          SaveListBoxToDatFile(saveFileDialog1.FileName);
          MessageBox.Show(string.Format(mstrResourceFileSaved, saveFileDialog1.FileName), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      }
      catch
      {
        MessageBox.Show(mstrResourceErrorMsgSave, mstrResourceErrorMsg, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Writes each list item as one line, so a saved .dmp or .dat file can be loaded again by
    /// btnReadFile_Click.
    /// </summary>
    private void SaveListBoxToDatFile(string strFileName)
    {
      var sw = new StreamWriter(strFileName);
      foreach (string strLine in listBox1.Items)
      {
        sw.WriteLine(strLine);
      }
      sw.Close();
    }

    /// <summary>
    /// Sets the device clock from the PC's local time. OpenConnection is repeated while it returns
    /// Retry, and any other failure returns at once. The finally block closes the port and restores
    /// the buttons in all cases. The command format depends on the selected entry's version.
    /// </summary>
    private void btnSetDateTime_Click(object sender, EventArgs e)
    {
      try
      {
        AbleButtons(true, false);

        StatusText(mstrResourceSetDateTime);

        ReturnValue enmRetValue = ReturnValue.Retry;
        do
        {
          enmRetValue = OpenConnection();
          if (enmRetValue != ReturnValue.Ok && enmRetValue != ReturnValue.Retry)
          {
            return;
          }
        } while (enmRetValue == ReturnValue.Retry);

        // Earlier read data is dropped from the list, so a later save after this command finds
        // nothing to save.
        listBox1.Items.Clear();
        serialPort1.DiscardInBuffer();
        serialPort1.DiscardOutBuffer();
        ClearQueue();
        switch (((clsGammaState) cbVelsaVik.SelectedItem).GSSettings.Version)
        {
          case "2":
            SetDateTimeV2();
            break;

          case "3":
            SetDateTimeV3();
            break;

          default:
            MessageBox.Show(string.Format(mstrResourceUnsupportedGS, ((clsGammaState) cbVelsaVik.SelectedItem).GSSettings.Version), "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            break;
        }
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      finally
      {
        CloseConnection();
        StatusText(mstrResourceReady);
        AbleButtons(false, false);
      }
    }

    /// <summary>
    /// Sends "t" plus the 12 digits of ddMMyyHHmmss as one command and waits up to 15 seconds,
    /// counted after sending, for a non-empty reply. Only the exact text "Datum und Zeit gestellt"
    /// counts as success. "XXX" is sent afterwards on every path except a timeout.
    /// </summary>
    private void SetDateTimeV3()
    {
      string strLine = string.Empty;
      DateTime dat = DateTime.Now;
      SendString("t" + dat.ToString("ddMMyyHHmmss"));

      DateTime stm = DateTime.Now;
      var tsComTimeout = new TimeSpan(0, 0, 15);
      do
      {
        // Wait until buffer has data
        while (mqueSyncReceivedLines.Count == 0)
        {
          Thread.Sleep(mintDelay);
          if (DateTime.Now - stm > tsComTimeout)
          {
            MessageBox.Show(mstrResourceTimeoutTime, "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
          }
        }

        bool blnPeekFound = false;
        // Empty input buffer
        while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
        {
          if (string.IsNullOrEmpty(Peekqueue()))
          {
            Dequeue();
          }
          else
          {
            blnPeekFound = true;
          }
        }
      } while (mqueSyncReceivedLines.Count == 0);

      strLine = Dequeue();
      if (strLine == "Datum und Zeit gestellt")
      {
        MessageBox.Show(mstrResourceDateTimeSet, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
      else
      {
        MessageBox.Show(mstrResourceUnexpectedAnswer + ": " + strLine, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }

      SendString("XXX");
    }

    /// <summary>
    /// Sets time and date with two commands, "U" plus HHmm and then "D" plus ddMMyy, both taken
    /// from one DateTime so that they agree. Each reply is trimmed and compared exactly, and a
    /// wrong reply to the time command stops before the date is sent.
    /// </summary>
    private void SetDateTimeV2()
    {
      string strLine = string.Empty;
      DateTime dat = DateTime.Now;

      // Uhrzeit stellen
      SendString("U" + dat.ToString("HHmm"));

      DateTime stm = DateTime.Now;
      var tsComTimeout = new TimeSpan(0, 0, 15);
      do
      {
        // Wait until buffer has data
        while (mqueSyncReceivedLines.Count == 0)
        {
          Thread.Sleep(mintDelay);
          if (DateTime.Now - stm > tsComTimeout)
          {
            MessageBox.Show(mstrResourceTimeoutTime, "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
          }
        }

        bool blnPeekFound = false;
        // Empty input buffer
        while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
        {
          if (string.IsNullOrEmpty(Peekqueue()))
          {
            Dequeue();
          }
          else
          {
            blnPeekFound = true;
          }
        }
      } while (mqueSyncReceivedLines.Count == 0);

      strLine = Dequeue().Trim();
      if (strLine != "Zeit gestellt")
      {
        MessageBox.Show(mstrResourceUnexpectedAnswer + ": " + strLine, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      serialPort1.DiscardInBuffer();
      serialPort1.DiscardOutBuffer();
      ClearQueue();
      // Datum stellen
      SendString("D" + dat.ToString("ddMMyy"));

      // The timeout still counts from stm, which was taken before the time command. Both replies
      // therefore share one 15-second budget, and that budget includes about 3.5 seconds of
      // sending the date.
      do
      {
        // Wait until buffer has data
        while (mqueSyncReceivedLines.Count == 0)
        {
          Thread.Sleep(mintDelay);
          if (DateTime.Now - stm > tsComTimeout)
          {
            MessageBox.Show(mstrResourceTimeoutDate, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
          }
        }

        bool blnPeekFound = false;
        // Empty input buffer
        while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
        {
          if (string.IsNullOrEmpty(Peekqueue()))
          {
            Dequeue();
          }
          else
          {
            blnPeekFound = true;
          }
        }
      } while (mqueSyncReceivedLines.Count == 0);

      strLine = Dequeue().Trim();
      if (strLine == "Datum gestellt")
      {
        MessageBox.Show(mstrResourceDateTimeSet, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
      else
      {
        MessageBox.Show(mstrResourceUnexpectedAnswer + ": " + strLine, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
    }

    /// <summary>
    /// Erases the device's log after a confirmation whose default button is No. It sends "z" and
    /// waits up to 10 seconds for a non-empty reply; a reply starting with "Protokollspeicher
    /// wieder frei" counts as success. Version "2" devices then get "XXX". A non-Ok OpenConnection,
    /// Retry included, ends the command without another attempt.
    /// </summary>
    private void btnClear_Click(object sender, EventArgs e)
    {
      if (DialogResult.Yes == MessageBox.Show(mstrResourceQuestionClear, mstrResourceQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
      {
        try
        {
          AbleButtons(true, false);
          StatusText(mstrResourceDeleteGsData);

          if (OpenConnection() != ReturnValue.Ok)
          {
            return;
          }
          ClearQueue();
          serialPort1.Write("z");
          var dtNow = DateTime.Now;
          var tsComTimeout = new TimeSpan(0, 0, 10);
          do
          {
            // Wait until buffer has data
            while (mqueSyncReceivedLines.Count == 0)
            {
              Thread.Sleep(mintDelay);
              // DoEvents keeps the window painting during the wait, while the disabled buttons
              // stop another command from starting.
              Application.DoEvents();
              if (DateTime.Now - dtNow > tsComTimeout)
              {
                MessageBox.Show(mstrResourceTimeoutResetProtocol, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
              }
            }

            bool blnPeekFound = false;
            // Empty input buffer
            while (mqueSyncReceivedLines.Count > 0 && !blnPeekFound)
            {
              if (string.IsNullOrEmpty(Peekqueue()))
              {
                Dequeue();
              }
              else
              {
                blnPeekFound = true;
              }
            }
          } while (mqueSyncReceivedLines.Count == 0);

          string strLine = Dequeue();
          if (strLine.Trim().StartsWith("Protokollspeicher wieder frei"))
          {
            MessageBox.Show(mstrResourceGSProtocolInit, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
          else
          {
            MessageBox.Show(mstrResourceGSProtocolNotInit, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }

          if (GetVersion() == "2")
          {
            SendString("XXX");
          }
        }
        catch (Exception ex)
        {
          if (mblnDebug)
          {
            MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
        finally
        {
          CloseConnection();
          StatusText(mstrResourceReady);
          AbleButtons(false, false);
        }
      }
    }

    /// <summary>
    /// A manual rescan is treated like startup, so no balloons appear. The buttons are set from the
    /// new count in finally, even after an error.
    /// </summary>
    private void btnSearchGS_Click(object sender, EventArgs e)
    {
      try
      {
        GetConnectedGS(true);
        mintGSCount = cbVelsaVik.Items.Count;
      }
      catch (Exception ex)
      {
        if (mblnDebug)
        {
          MessageBox.Show(string.Format("{0}\n{1}\nStack:\n{2}", mstrResourceErrorMsg, ex.Message, ex.StackTrace), mstrResourceErrorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      finally
      {
        if (mintGSCount == 0)
        {
          AbleButtons(false, true);
        }
        else
        {
          AbleButtons(false, false);
        }
      }
    }

    private void btnHide_Click(object sender, EventArgs e)
    {
      // Hides to the tray without showing the exit dialog.
      notifyIcon1.Visible = true;
      Hide();
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
      mblnClose = true;
      Close();
    }

    private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      var about = new frmAbout();
      about.ShowDialog();
    }

    /// <summary>
    /// Ignored while btnClose is disabled, which is the case while a device operation runs.
    /// </summary>
    private void lnkInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (!btnClose.Enabled)
      {
        return;
      }

      frmAbout about = null;
      try
      {
        about = new frmAbout();
        about.ShowDialog(this);
      }
      catch
      {
      }
      finally
      {
        about = null;
      }
    }

    /// <summary>
    /// Saves the checkbox at once, so the constructor restores it on the next start.
    /// </summary>
    private void cbAutoRead_CheckedChanged(object sender, EventArgs e)
    {
      Settings.Default.Autoread = cbAutoRead.Checked;
      Settings.Default.Save();
    }

    /// <summary>
    /// Opens the auto folder in Explorer; errors are ignored.
    /// </summary>
    private void lnkOpenFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        var prcs = new Process();
        prcs.EnableRaisingEvents = true;
        prcs.StartInfo.WorkingDirectory = "%SystemRoot%\\system32";
        prcs.StartInfo.FileName = "explorer.exe";
        prcs.StartInfo.Arguments = Settings.Default.AutoFolder;
        prcs.Start();
      }
      catch
      {
      }
    }

    /// <summary>
    /// The chosen folder becomes the target of auto-read files and the start folder of the file
    /// dialogs.
    /// </summary>
    private void lnkSelectAutoFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        folderBrowserDialog1.SelectedPath = Settings.Default.AutoFolder;
        if (DialogResult.OK == folderBrowserDialog1.ShowDialog())
        {
          Settings.Default.AutoFolder = folderBrowserDialog1.SelectedPath;
          Settings.Default.Save();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reads and trims lines until the end of the stream or until mobjGamma reports ReadingDone,
    /// counting them in intCnt and optionally adding them to the list. It returns the last line
    /// read, empty or not. mobjGamma must be set before the call, since the loop condition reads
    /// it.
    /// </summary>
    private string SkipEmptyLines(ref StreamReader sr, ref int intCnt, bool blnAddToListBox)
    {
      string strLine = string.Empty;
      do
      {
        strLine = sr.ReadLine().Trim();
        intCnt++;
        if (blnAddToListBox)
        {
          listBox1.Items.Add(strLine);
        }
      }
      while (!sr.EndOfStream && !mobjGamma.ReadingDone);
      return strLine;
    }

    /// <summary>
    /// Every access to the queue goes through its lock, because serialPort1_DataReceived enqueues
    /// from a worker thread.
    /// </summary>
    private void ClearQueue()
    {
      lock (mqueSyncReceivedLines)
      {
        mqueSyncReceivedLines.Clear();
      }
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException on an empty queue, so callers check Count
    /// first.
    /// </summary>
    private string Dequeue()
    {
      string strRetValue;
      lock (mqueSyncReceivedLines)
      {
        strRetValue = (string) mqueSyncReceivedLines.Dequeue();
      }
      return strRetValue;
    }

    /// <summary>
    /// Returns the head without removing it, so the wait loops can leave a non-empty reply for the
    /// caller to read.
    /// </summary>
    private string Peekqueue()
    {
      string strRetValue;
      lock (mqueSyncReceivedLines)
      {
        strRetValue = (string) mqueSyncReceivedLines.Peek();
      }
      return strRetValue;
    }

    /// <summary>
    /// Loads all user-visible texts from the ValvoRa.ValvoRa resource set and overwrites the
    /// captions set in InitializeComponent. If the resource set is missing, a message is shown and
    /// the fields keep their current values. A non-empty Culture entry then sets the culture of the
    /// current thread, which affects culture-sensitive formatting and parsing done on it later.
    /// </summary>
    private void readResources()
    {
      Assembly assembly = GetType().Assembly;
      string strCulture = string.Empty;

      try
      {
        var rm = new ResourceManager("ValvoRa.ValvoRa", assembly);
        mstrResourceNoGSConnected = rm.GetString("NoGSConnected");
        mstrResourceOneGSConnected = rm.GetString("OneGSConnected");
        mstrResourcenGSConnected = rm.GetString("nGSConnected");
        mstrResourceVelsaVikSVerbunden = rm.GetString("VelsaVikSVerbunden");
        mstrResourceGSRemoved = rm.GetString("GSRemoved");
        mstrResourceGSAdded = rm.GetString("GSAdded");
        mstrResourceSelectCom = rm.GetString("SelectCom");
        mstrResourceAdvice = rm.GetString("Advice");
        mstrResourceTimeout1 = rm.GetString("Timeout1");
        mstrResourceUnexpectedAnswer = rm.GetString("UnexpectedAnswer");
        mstrResourceErrorMsg = rm.GetString("ErrorMsg");
        mstrResourceErrorHeader = rm.GetString("ErrorHeader");
        mstrResourceErrorMsgRead1 = rm.GetString("ErrorMsgRead1");
        mstrResourceErrorMsgRead2 = rm.GetString("ErrorMsgRead2");
        mstrResourceGSSaveFileName = rm.GetString("GSSaveFileName");
        mstrResourceGSSaveFilter = rm.GetString("GSSaveFilter");
        mstrResourceErrorMsgSave = rm.GetString("ErrorMsgSave");
        mstrResourceErrorMsgNoGsFile = rm.GetString("ErrorMsgNoGsFile");
        mstrResourceTimeoutTime = rm.GetString("TimeoutTime");
        mstrResourceTimeoutDate = rm.GetString("TimeoutDate");
        mstrResourceQuestionClear = rm.GetString("QuestionClear");
        mstrResourceQuestion = rm.GetString("Question");
        mstrResourceTimeoutResetProtocol = rm.GetString("TimeoutResetProtocol");
        mstrResourceGSProtocolInit = rm.GetString("GSProtocolInit");
        mstrResourceGSProtocolNotInit = rm.GetString("GSProtocolNotInit");
        mstrResourceGSVersion = rm.GetString("GSVersion");
        mstrResourceWindowClose = rm.GetString("MsgWindowClose");
        btnClear.Text = rm.GetString("btnClearText");
        btnRead.Text = mstrResourceBtnRead = rm.GetString("btnReadText");
        mstrResourceBtnCancel = rm.GetString("btnCancelText");
        btnReadFile.Text = rm.GetString("btnReadFileText");
        btnSaveAs.Text = rm.GetString("btnSaveAsText");
        btnSaveDmp.Text = rm.GetString("btnSaveDmpText");
        btnSetDateTime.Text = rm.GetString("btnSetDateTimeText");
        btnClose.Text = exitToolStripMenuItem.Text = rm.GetString("btnCloseText");
        btnHide.Text = rm.GetString("btnHideText");
        showToolStripMenuItem.Text = rm.GetString("mnuShow");
        mstrResourceFileSaved = rm.GetString("FileSaved");
        mstrResourceUnsupportedGS = rm.GetString("UnsupportedGS");
        mstrResourceSwitchOnPcMode = rm.GetString("SwitchOnPcMode");
        mstrResourceDateTimeSet = rm.GetString("DateTimeSet");
        mstrResourceDeleteGsData = rm.GetString("DeleteGsData");
        txtStatus.Text = mstrResourceReady = rm.GetString("Ready");
        mstrResourceReadGsData = rm.GetString("ReadGsData");
        mstrResourceSetDateTime = rm.GetString("SetDateTime");
        mstrResourceCancelMsg = rm.GetString("CancelMsg");
        mstrResourceMsgExitPcMode = rm.GetString("MsgExitPcMode");
        lnkSelectAutoFolder.Text = rm.GetString("lnkSelectAutoFolderText");
        lnkOpenFolder.Text = rm.GetString("lnkOpenFolderText");
        lnkInfo.Text = rm.GetString("lnkInfoText");
        cbAutoRead.Text = rm.GetString("cbAutoReadText");
        mstrResourceNoDataToSave = rm.GetString("NoDataToSave");
        openFileDialog1.Title = rm.GetString("OpenDmpTitle");
        openFileDialog1.Filter = rm.GetString("OpenDmpFilter");
        strCulture = rm.GetString("Culture");
      }
      catch (MissingManifestResourceException ex)
      {
        MessageBox.Show("Fehler beim Auslesen der String-Ressourcen: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      if (!string.IsNullOrEmpty(strCulture))
      {
        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(strCulture);
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(strCulture);
      }
    }

    /// <summary>
    /// A disabled btnClose means an operation is running, so closing is refused. Without mblnClose
    /// the exit dialog decides: Cancel keeps the window, No hides it to the tray, and any other
    /// result closes. On a real close, a running read is flagged to stop and a 2-second pause
    /// follows; then the WMI watcher is stopped and the tray icon removed.
    /// </summary>
    private void frmVelsaVik_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        if (!btnClose.Enabled)
        {
          e.Cancel = true;
          return;
        }
        if (!mblnClose)
        {
          var objDlg = new frmExitDialog();
          DialogResult drPopUp = objDlg.ShowDialog();
          if (drPopUp == DialogResult.Cancel)
          {
            e.Cancel = true;
          }
          else if (drPopUp == DialogResult.No)
          {
            e.Cancel = true;
            notifyIcon1.Visible = true;
            Hide();
          }
        }
        if (!e.Cancel)
        {
          if (mblnReading)
          {
            mblnReading = false;
            Thread.Sleep(2000);
          }
          if (mWatcher != null)
          {
            mWatcher.Stop();
          }
          notifyIcon1.Visible = false;
          if (mblnVer2Msg)
          {
            MessageBox.Show(mstrResourceMsgExitPcMode, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Value is reset to 0 in both branches, so the bar starts empty on the next read.
    /// </summary>
    private void EnableDisableProcBar(bool blnAble)
    {
      if (blnAble)
      {
        tsProgressBar.Value = 0;
        tsProgressBar.Maximum = 100;
        tsProgressBar.Visible = true;
      }
      else
      {
        tsProgressBar.Value = 0;
        tsProgressBar.Maximum = 100;
        tsProgressBar.Visible = false;
      }
    }

    /// <summary>
    /// Caps the value at 100. With 100 bytes to read and 32-byte lines, the fourth line gives 128 *
    /// 100 / 100 = 128, which is shown as 100.
    /// </summary>
    private void ShowProgressValue(int intValue)
    {
      tsProgressBar.Value = intValue > 100 ? 100 : intValue;
    }

    /// <summary>
    /// Adapter that lets the Idle handler invoke a non-startup refresh through a parameterless
    /// delegate.
    /// </summary>
    private void InvGetGSConnected()
    {
      GetConnectedGS(false);
    }

    /// <summary>
    /// Appends a received line and leaves the new last item unselected.
    /// </summary>
    private void AddListItemMethod(string strLine)
    {
      listBox1.Items.Add(strLine);
      listBox1.SetSelected(listBox1.Items.Count - 1, false);
    }
  }
}
