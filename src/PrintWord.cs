using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using WMsg;

namespace CreatePS
{
    class PrintWord
    {
        private clsErrorLogs oErrLog = new clsErrorLogs();

        public enum SaveMode
        {
            Save = 1,
            Abandon = 2,

        }
        //enum used to indicate the return value from the function. 
        public enum ReturnCodes
        {
            Success = 1,
            Failure = -1,
            NoDocuments = 0
        }

        private object moWordApp;
        private object moActiveDoc;
        /// <summary>
        /// Opens the document in a visible Word, prints it with PrintOut to sPrintDevise, closes it
        /// and quits Word. Returns Success only if each step up to the printing succeeds.
        /// </summary>
        public ReturnCodes ConvertWordToPS(string sInputFileName, string sPrintDevise, string sPort, ref string sOutputFileName, ref string rsErr)
        {

            ReturnCodes iRet = ReturnCodes.Failure;


            //opening word
            try
            {
                if (moWordApp == null)
                {
                    //get the com type from the prog id

                    moWordApp = Microsoft.VisualBasic.Interaction.CreateObject("Word.Application");
                }
                //making word visible
                object[] oArgs = { true };
                // If Word fails to start or show, the method returns at once and no document is
                // opened.
                moWordApp.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, moWordApp, oArgs);

                iRet = ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintWord");
                rsErr = ex.Message;
                iRet = ReturnCodes.Failure;
            }

            if (iRet != ReturnCodes.Success)
                return iRet;

            //opening document
            object oDocs = null;
            try
            {

                moActiveDoc = null;
                if (moWordApp != null)
                {
                    // A missing file or a failed Open sets rsErr and leaves moActiveDoc null, so
                    // nothing is printed and Failure is returned once Word has quit.
                    if (File.Exists(sInputFileName))
                    {

                        oDocs = moWordApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, moWordApp, null);

                        object[] oArgs = { sInputFileName };
                        moActiveDoc = oDocs.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oDocs, oArgs);
                        if (moActiveDoc != null)
                        {
                            iRet = ReturnCodes.Success;
                        }
                        else
                        {
                            rsErr = MsgManager.GetMessage("M_6036");
                        }
                    }
                    else
                    {
                        rsErr = MsgManager.GetMessage("M_6955");
                    }
                }
                else
                {
                    rsErr = MsgManager.GetMessage("M_6409");
                    oErrLog.WriteErrorLogs("Microsoft Word is either not running or not connected.", "", "PrintWord");
                }
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintWord");
                rsErr = ex.Message;
            }


            //Printing the file to the given printer with the Word API.
            try
            {
                if (moActiveDoc != null)
                {

                    //this is used to pass the Empty Values in instead of default arguments.as C# does not have the pptional parameters 
                    object oMissing = System.Reflection.Missing.Value;

                    // Word prints to its ActivePrinter property; the PrintOut argument of that name
                    // is not used on Windows.
                    moWordApp.GetType().InvokeMember("ActivePrinter", BindingFlags.SetProperty, null, moWordApp, new object[] { sPrintDevise });
                    // Background is false, so PrintOut returns once the job is spooled and the Quit
                    // below cannot cancel it. The fourteenth positional argument is the printer
                    // name. The others are Missing so Word uses its defaults.
                    object[] oArgs = { false, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, sPrintDevise, oMissing, oMissing, oMissing, oMissing, oMissing };

                    moWordApp.GetType().InvokeMember("PrintOut", BindingFlags.InvokeMethod, null, moWordApp, oArgs);

                    // Reached only when the document was opened.
                    iRet = ReturnCodes.Success;
                }
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintWord");
                rsErr = ex.Message;
            }
            if (iRet != ReturnCodes.Success)
                return iRet;

            //Closing the docs that are opened while Printing Process
            try
            {
                object oActivePath = null;
                if (moActiveDoc != null)
                {
                    oActivePath = moActiveDoc.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, moActiveDoc, null);
                    if ((oActivePath != null) && (oActivePath.ToString() != string.Empty))
                    {
                        // False closes without saving, so the source file is left as it was. A
                        // document without a path, which was never saved, is left open.
                        object[] oArgs = { false };
                        moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, moActiveDoc, oArgs);
                        iRet = ReturnCodes.Success;
                    }
                    else
                    {
                        rsErr = MsgManager.GetMessage("M_7048");
                    }
                }
                else
                {
                    rsErr = MsgManager.GetMessage("M_6450");
                }
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintWord");
                rsErr = ex.Message;
            }

            //Quit the  WORD Application.
            try
            {
                if (moWordApp != null)
                {
                    moWordApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, moWordApp, null);
                    // Failure when no document was opened, so nothing was printed.
                    iRet = moActiveDoc != null ? ReturnCodes.Success : ReturnCodes.Failure;
                    moWordApp = null;
                    moActiveDoc = null;
                    // Forces collection so the released COM wrappers free their references and the
                    // Word process can exit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                else
                {
                    rsErr = MsgManager.GetMessage("M_6420");
                }
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintWord");
                rsErr = ex.Message;

            }

            return iRet;
        }
    }
}
