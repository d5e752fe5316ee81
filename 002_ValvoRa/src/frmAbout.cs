/*
 * Shows an About dialog with the product name and version, the runtime version, OS, platform,
 * processor count and every assembly loaded in the current application domain, and can write the
 * same details to a text file. The constructor builds the controls and then loads localized texts
 * through readResources, which also sets the link target and the message texts that both link
 * handlers use later. The save handler builds the file name from the AutoFolder setting and
 * reports success or failure with those loaded texts.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace ValvoRa
{
    public partial class frmAbout : Form
    {
        /// <summary>
        /// Default link target, replaced by the WWW resource when readResources succeeds.
        /// </summary>
        private string mstrWWW = "www.dosimeter-vendor.example";
        /// <summary>
        /// These message texts stay empty if the resource set cannot be loaded, so the save message
        /// boxes then show blank text.
        /// </summary>
        private string mstrResourceFileSaved = string.Empty;
        private string mstrResourceAdvice = string.Empty;
        private string mstrResourceErrorMsgSave = string.Empty;

        public frmAbout()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it sets Text on controls created there.
            readResources();

            lblGsTbVer.Text = string.Format("{0}  Version {1}", Application.ProductName, Application.ProductVersion);
            lblDotNetVerVal.Text = Environment.Version.ToString();
            lblOsVal.Text = Environment.OSVersion.ToString();
            lblNoProcVal.Text = Environment.ProcessorCount.ToString();
            lblPlatformVal.Text = Environment.OSVersion.Platform.ToString();

            AppDomain currentDomain = AppDomain.CurrentDomain;
            Assembly[] assemblies = currentDomain.GetAssemblies();
            // Lists only the assemblies loaded at the moment the dialog is built.
            foreach (Assembly assembly in assemblies)
            {
                lbAssemblies.Items.Add(assembly.FullName);
            }
        }

        private void readResources()
        {
            Assembly assembly = this.GetType().Assembly;
            try
            {
                // Same base name as the generated ValvoRa class; GetString without a culture uses
                // the thread's CurrentUICulture, which Program may set from /LANG=.
                ResourceManager resources = new ResourceManager("ValvoRa.ValvoRa", assembly);
                btnClose.Text = resources.GetString("frmAboutbtnCloseText");
                mstrWWW = resources.GetString("WWW");
                lnkSaveConfig.Text = resources.GetString("frmAboutlnkSaveConfigText");
                lnkWeb.Text = resources.GetString("frmAboutlnkWebText");
                this.Text = resources.GetString("frmAboutText");
                mstrResourceFileSaved = resources.GetString("FileSaved");
                mstrResourceAdvice = resources.GetString("Advice");
                mstrResourceErrorMsgSave = resources.GetString("ErrorMsgSave");
            }
            catch (MissingManifestResourceException ex)
            {
                MessageBox.Show("Fehler beim Auslesen der String-Ressourcen: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void lnkWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Hands the address to the shell; any failure is swallowed, so the click then does
                // nothing.
                Process.Start(mstrWWW);
            }
            catch
            {
            }
        }

        private void lnkSaveConfig_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The file is written to the AutoFolder setting, with a time stamp in the name. At
                // 14:05 the stamp ends in "1405". A space follows the stamp before ".txt".
                string fileName = string.Format("{0}\\SystemInfo{1:yyyyMMddHHmm }.txt", global::ValvoRa.Properties.Settings.Default.AutoFolder, DateTime.Now);
                // Creates or overwrites the file, so two saves in the same minute leave only the
                // second.
                StreamWriter writer = new StreamWriter(fileName);
                string separator = "--------------------------------------------------------------------------------------------------";

                writer.WriteLine(separator);
                // The en-US culture keeps the date format in the file independent of the UI
                // language.
                writer.WriteLine(string.Format("Date: {0}", DateTime.Now.ToString("G", new CultureInfo("en-US"))));
                writer.WriteLine(string.Format("Program name: {0} Version {1}", Application.ProductName, Application.ProductVersion));
                writer.WriteLine(separator);
                writer.WriteLine("");
                writer.WriteLine(string.Format("OS:                {0}", Environment.OSVersion.ToString()));
                writer.WriteLine(string.Format("Platform:          {0}", Environment.OSVersion.Platform.ToString()));
                writer.WriteLine(string.Format("No. of processors: {0}", Environment.ProcessorCount.ToString()));
                writer.WriteLine(string.Format(".Net Version:      {0}", Environment.Version.ToString()));
                writer.WriteLine("Assemblies:");

                AppDomain currentDomain = AppDomain.CurrentDomain;
                Assembly[] assemblies = currentDomain.GetAssemblies();
                foreach (Assembly assembly in assemblies)
                {
                    writer.WriteLine(string.Format("   {0} ", assembly.FullName));
                }

                writer.WriteLine("");
                writer.WriteLine(separator);
                writer.Close();

                // FileSaved is used as a format string whose {0} receives the full path of the
                // written file.
                MessageBox.Show(string.Format(mstrResourceFileSaved, fileName), mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception)
            {
                // Reached for any failure, such as a missing AutoFolder or no write permission.
                MessageBox.Show(mstrResourceErrorMsgSave, mstrResourceAdvice, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Looks up strKey in the GammaData.GammaData resources and turns each literal backslash-t
        /// into a tab. It falls back to strKey itself when that resource set is missing or the
        /// value is null or empty.
        /// </summary>
        private string GetStringResource(string strKey)
        {
            Assembly assembly = this.GetType().Assembly;
            string value = strKey;
            try
            {
                ResourceManager resources = new ResourceManager("GammaData.GammaData", assembly);
                value = resources.GetString(strKey);
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.Replace("\\t", "\t");
                }
            }
            catch (MissingManifestResourceException)
            {
            }
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return strKey;
        }
    }
}
