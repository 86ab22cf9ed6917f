/*
 * Prints a file by starting it with the shell's Print verb, so the application registered for its
 * extension does the printing.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;


namespace CreatePS
{
    class PrintDirect
    {
        clsErrorLogs oErrLog = new clsErrorLogs();
        public int PrintToPsFile(string InputfilePath, ref string rsErr)
        {
            int iRet = -1;
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(InputfilePath);

                info.Verb = "Print";
                Process pro = new Process();
                pro.StartInfo = info;
                // Start returns once the process is launched and Dispose does not wait for it, so
                // a result of 1 means only that the launch succeeded.
                pro.Start();
                pro.Dispose();

                iRet = 1;
            }
            catch (Exception e)
            {

                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "PrintDirect");
                rsErr =  e.Message;
                iRet = -1;
                return iRet;
            }

            return iRet;
        }
    }
}
