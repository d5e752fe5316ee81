namespace ValvoRa
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ValvoRa
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ValvoRa()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValvoRa.ValvoRa", typeof(ValvoRa).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Advice
        {
            get { return ResourceManager.GetString("Advice", resourceCulture); }
        }

        internal static string btnCancelText
        {
            get { return ResourceManager.GetString("btnCancelText", resourceCulture); }
        }

        internal static string btnClearText
        {
            get { return ResourceManager.GetString("btnClearText", resourceCulture); }
        }

        internal static string btnCloseText
        {
            get { return ResourceManager.GetString("btnCloseText", resourceCulture); }
        }

        internal static string btnHideText
        {
            get { return ResourceManager.GetString("btnHideText", resourceCulture); }
        }

        internal static string btnReadFileText
        {
            get { return ResourceManager.GetString("btnReadFileText", resourceCulture); }
        }

        internal static string btnReadText
        {
            get { return ResourceManager.GetString("btnReadText", resourceCulture); }
        }

        internal static string btnSaveAsText
        {
            get { return ResourceManager.GetString("btnSaveAsText", resourceCulture); }
        }

        internal static string btnSaveDmpText
        {
            get { return ResourceManager.GetString("btnSaveDmpText", resourceCulture); }
        }

        internal static string btnSetDateTimeText
        {
            get { return ResourceManager.GetString("btnSetDateTimeText", resourceCulture); }
        }

        internal static string CancelMsg
        {
            get { return ResourceManager.GetString("CancelMsg", resourceCulture); }
        }

        internal static string cbAutoReadText
        {
            get { return ResourceManager.GetString("cbAutoReadText", resourceCulture); }
        }

        internal static string DateTimeSet
        {
            get { return ResourceManager.GetString("DateTimeSet", resourceCulture); }
        }

        internal static string DeleteGsData
        {
            get { return ResourceManager.GetString("DeleteGsData", resourceCulture); }
        }

        internal static string ErrorHeader
        {
            get { return ResourceManager.GetString("ErrorHeader", resourceCulture); }
        }

        internal static string ErrorMsg
        {
            get { return ResourceManager.GetString("ErrorMsg", resourceCulture); }
        }

        internal static string ErrorMsgNoGsFile
        {
            get { return ResourceManager.GetString("ErrorMsgNoGsFile", resourceCulture); }
        }

        internal static string ErrorMsgRead1
        {
            get { return ResourceManager.GetString("ErrorMsgRead1", resourceCulture); }
        }

        internal static string ErrorMsgRead2
        {
            get { return ResourceManager.GetString("ErrorMsgRead2", resourceCulture); }
        }

        internal static string ErrorMsgSave
        {
            get { return ResourceManager.GetString("ErrorMsgSave", resourceCulture); }
        }

        internal static string FileSaved
        {
            get { return ResourceManager.GetString("FileSaved", resourceCulture); }
        }

        internal static string frmAboutbtnClose
        {
            get { return ResourceManager.GetString("frmAboutbtnClose", resourceCulture); }
        }

        internal static string frmAboutbtnCloseText
        {
            get { return ResourceManager.GetString("frmAboutbtnCloseText", resourceCulture); }
        }

        internal static string frmAboutlnkSaveConfigText
        {
            get { return ResourceManager.GetString("frmAboutlnkSaveConfigText", resourceCulture); }
        }

        internal static string frmAboutlnkWebText
        {
            get { return ResourceManager.GetString("frmAboutlnkWebText", resourceCulture); }
        }

        internal static string frmAboutText
        {
            get { return ResourceManager.GetString("frmAboutText", resourceCulture); }
        }

        internal static string frmExitDialogbtnCancelText
        {
            get { return ResourceManager.GetString("frmExitDialogbtnCancelText", resourceCulture); }
        }

        internal static string frmExitDialogbtnCloseText
        {
            get { return ResourceManager.GetString("frmExitDialogbtnCloseText", resourceCulture); }
        }

        internal static string frmExitDialogbtnTrayText
        {
            get { return ResourceManager.GetString("frmExitDialogbtnTrayText", resourceCulture); }
        }

        internal static string frmExitDialogMsg
        {
            get { return ResourceManager.GetString("frmExitDialogMsg", resourceCulture); }
        }

        internal static string frmExitDialogText
        {
            get { return ResourceManager.GetString("frmExitDialogText", resourceCulture); }
        }

        internal static string VelsaVikSVerbunden
        {
            get { return ResourceManager.GetString("VelsaVikSVerbunden", resourceCulture); }
        }

        internal static string GSAdded
        {
            get { return ResourceManager.GetString("GSAdded", resourceCulture); }
        }

        internal static string GSProtocolInit
        {
            get { return ResourceManager.GetString("GSProtocolInit", resourceCulture); }
        }

        internal static string GSProtocolNotInit
        {
            get { return ResourceManager.GetString("GSProtocolNotInit", resourceCulture); }
        }

        internal static string GSRemoved
        {
            get { return ResourceManager.GetString("GSRemoved", resourceCulture); }
        }

        internal static string GSSaveFileName
        {
            get { return ResourceManager.GetString("GSSaveFileName", resourceCulture); }
        }

        internal static string GSSaveFilter
        {
            get { return ResourceManager.GetString("GSSaveFilter", resourceCulture); }
        }

        internal static string GSVersion
        {
            get { return ResourceManager.GetString("GSVersion", resourceCulture); }
        }

        internal static string lnkInfoText
        {
            get { return ResourceManager.GetString("lnkInfoText", resourceCulture); }
        }

        internal static string lnkOpenFolderText
        {
            get { return ResourceManager.GetString("lnkOpenFolderText", resourceCulture); }
        }

        internal static string lnkSelectAutoFolderText
        {
            get { return ResourceManager.GetString("lnkSelectAutoFolderText", resourceCulture); }
        }

        internal static string mnuShow
        {
            get { return ResourceManager.GetString("mnuShow", resourceCulture); }
        }

        internal static string MsgExitPcMode
        {
            get { return ResourceManager.GetString("MsgExitPcMode", resourceCulture); }
        }

        internal static string nGSConnected
        {
            get { return ResourceManager.GetString("nGSConnected", resourceCulture); }
        }

        internal static string NoDataToSave
        {
            get { return ResourceManager.GetString("NoDataToSave", resourceCulture); }
        }

        internal static string NoGSConnected
        {
            get { return ResourceManager.GetString("NoGSConnected", resourceCulture); }
        }

        internal static string OneGSConnected
        {
            get { return ResourceManager.GetString("OneGSConnected", resourceCulture); }
        }

        internal static string OpenDmpFilter
        {
            get { return ResourceManager.GetString("OpenDmpFilter", resourceCulture); }
        }

        internal static string OpenDmpTitle
        {
            get { return ResourceManager.GetString("OpenDmpTitle", resourceCulture); }
        }

        internal static string Question
        {
            get { return ResourceManager.GetString("Question", resourceCulture); }
        }

        internal static string QuestionClear
        {
            get { return ResourceManager.GetString("QuestionClear", resourceCulture); }
        }

        internal static string ReadGsData
        {
            get { return ResourceManager.GetString("ReadGsData", resourceCulture); }
        }

        internal static string Ready
        {
            get { return ResourceManager.GetString("Ready", resourceCulture); }
        }

        internal static string SelectCom
        {
            get { return ResourceManager.GetString("SelectCom", resourceCulture); }
        }

        internal static string SetDateTime
        {
            get { return ResourceManager.GetString("SetDateTime", resourceCulture); }
        }

        internal static string SwitchOnPcMode
        {
            get { return ResourceManager.GetString("SwitchOnPcMode", resourceCulture); }
        }

        internal static string Timeout1
        {
            get { return ResourceManager.GetString("Timeout1", resourceCulture); }
        }

        internal static string TimeoutDate
        {
            get { return ResourceManager.GetString("TimeoutDate", resourceCulture); }
        }

        internal static string TimeoutResetProtocol
        {
            get { return ResourceManager.GetString("TimeoutResetProtocol", resourceCulture); }
        }

        internal static string TimeoutTime
        {
            get { return ResourceManager.GetString("TimeoutTime", resourceCulture); }
        }

        internal static string UnexpectedAnswer
        {
            get { return ResourceManager.GetString("UnexpectedAnswer", resourceCulture); }
        }

        internal static string UnsupportedGS
        {
            get { return ResourceManager.GetString("UnsupportedGS", resourceCulture); }
        }

        internal static string WWW
        {
            get { return ResourceManager.GetString("WWW", resourceCulture); }
        }
    }
}
