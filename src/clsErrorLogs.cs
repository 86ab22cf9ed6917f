/*
 * Appends one formatted error block to a text log under the application's startup folder, catching
 * every I/O failure so logging never throws into the caller. The file name joins the current date,
 * hour and minute with the caller-supplied form name. Entries written in the same minute for the
 * same form therefore share a file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using WMsg;
namespace CreatePS
{
    class clsErrorLogs
    {

        public void WriteErrorLogs(string sError, string sErrShownToUser, string sFormName)
        {

            byte[] buffer = null;
            FileStream objFilestream = null;
            string sErrMessage = string.Empty;
            string sFile = string.Empty;
            string sFiletime;
            // Frame 1 is the method that called WriteErrorLogs; its name is logged as the Method
            // Name.
            StackFrame oSF = new StackFrame(1, true);
            string action = oSF.GetMethod().Name;

            // Hour and minute are not zero-padded: 9:07 gives "97", and both 1:11 and 11:01 give
            // "111".
            sFiletime = DateTime.Now.Date.ToString("dd/MM/yy") + "_" + DateTime.Now.Hour + ":" +
                        DateTime.Now.Minute + "";
            sFiletime = sFiletime.Replace("/", "");
            sFiletime = sFiletime.Replace(":", "");
            try
            {
                if (!(Directory.Exists(Application.StartupPath + "\\LogDetails")))
                {
                    Directory.CreateDirectory(Application.StartupPath + "\\LogDetails");
                }
                sFile = Application.StartupPath + "\\LogDetails\\" + sFiletime + "_" + "CreatePS_" + sFormName + "_ErrorLog.txt";
            }
            catch
            {
                // If the LogDetails folder can't be checked or created, the log goes straight into
                // the startup folder under a different prefix.
                sFile = Application.StartupPath + "\\" + sFiletime + "_" + "PDF_FORCECREATOR_" + sFormName + "_ErrorLog.txt";
            }
            try
            {
                if (!File.Exists(sFile))
                {
                    // A file that can't be created here fails the append below, which is caught:
                    // logging never throws into the caller.
                    StreamWriter objFile = new StreamWriter(sFile);
                    objFile.Close();
                }
            }
            catch
            {
            }

            string sMachineName = System.Environment.MachineName;


            // The time fields are unpadded here too, so 9:07:05 is written as "9:7:5".
            sErrMessage = "-----------------------------------------" + "\r\n"
                            + "Machine Name      :" + sMachineName + "\r\n"
                            + "Date              :" + System.DateTime.Now.ToString("dd/MM/yy") + "\r\n"
                            + "Time              :" + System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Second.ToString() + "\r\n"
                            + "Method Name       :" + action + "\r\n"
                            + "Class(Form)       :" + sFormName + "\r\n";
            sErrMessage += "Error message displayed to the User" + "\r\n" + "*******------*************-----****" + "\r\n";
            sErrMessage = sErrMessage + sErrShownToUser;
            sErrMessage += "\r\n" + "Error Messages Followings" + "\r\n" + "***--*-**-****-*****-****" + "\r\n";
            sErrMessage = sErrMessage + sError + "\r\n" + "\r\n";
            try
            {
                // ASCII turns non-ASCII characters into '?'; a surrogate pair gives one byte, so
                // the byte count can be less than sErrMessage.Length.
                buffer = System.Text.Encoding.ASCII.GetBytes(sErrMessage);
                objFilestream = new FileStream(sFile, FileMode.Append, FileAccess.Write);

                // A stream that reports it can't write drops the entry; either way the finally
                // block closes the stream.
                if (objFilestream.CanWrite)
                {
                    objFilestream.Write(buffer, 0, buffer.Length);
                    return;
                }
                else
                {
                    return;
                }

            }
            catch
            {
            }
            finally
            {
                if (objFilestream != null)
                    objFilestream.Close();
            }
        }
    }
}
