using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace CreatePS
{
    class PrintExcell
    {

        /// <summary>
        /// This fuction used to print the excell work Sheet
        /// </summary>
        /// <param name="sInputFileName">sInputFileName</param>
        /// <param name="sPrintDevise">sPrintDevise</param>
        /// <param name="sPort">sPort</param>
        /// <param name="sOutputFileName">sOutputFileName</param>
        /// <param name="rsErr">rsErr</param>
        /// <returns>return 1 or -1 </returns>
        public int ConvertExcellToPS(string sInputFileName, string sPrintDevise, string sPort, ref string sOutputFileName, ref  string rsErr)
        {

            clsErrorLogs oErrLog = new clsErrorLogs();
            int iRet = 0;
            object oExcelApp = null;
            object oActiveWorkBook = null;
            object oExWorkSheets = null;

            object oWorkBooks;


            try
            {


                // oExcelApp is a local that is always null here, so every call starts a new Excel.
                if (oExcelApp == null)
                {

                    //get the com type from the prog id
                    oExcelApp = Microsoft.VisualBasic.Interaction.CreateObject("Excel.Application");
                }

                //opening workbook
                oActiveWorkBook = null;
                // A missing file fails with a message; Excel is quit below.
                if (File.Exists(sInputFileName))
                {
                    oWorkBooks = oExcelApp.GetType().InvokeMember("Workbooks", BindingFlags.GetProperty, null, oExcelApp, null);
                    object[] oArgs = { sInputFileName };


                    oActiveWorkBook = oWorkBooks.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oWorkBooks, oArgs);
                    oArgs = new object[] { true };
                    oExcelApp.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, oExcelApp, oArgs);
                    if (oExcelApp != null)
                    {
                        // Eight slots map positionally to PrintOut's parameters, in the order
                        // From, To, Copies, Preview, ActivePrinter, PrintToFile, Collate,
                        // PrToFileName. Only a port is printed to as a file, the file sPort.
                        Object[] oParms = new Object[8];

                        oParms[0] = 1;                      //From
                        oParms[1] = Type.Missing;           //To 
                        oParms[2] = 1;                      //Copies
                        oParms[3] = false;                  //Preview
                        oParms[4] = sPrintDevise;           //Active Printer
                        oParms[5] = sPort != string.Empty;  //Print To File
                        oParms[6] = false;                  //Collate
                        if (sPort != string.Empty)
                            oParms[7] = sPort;              //PrToFileName

                        oExWorkSheets = oActiveWorkBook.GetType().InvokeMember("Worksheets", BindingFlags.GetProperty, null, oActiveWorkBook, null);

                        try
                        {
                            // A printing error is reported; the workbook is still closed and
                            // Excel quit.
                            oExWorkSheets.GetType().InvokeMember("PrintOut", BindingFlags.InvokeMethod, null, oExWorkSheets, oParms);
                        }

                        catch (Exception ex)
                        {
                            rsErr = ex.Message;
                            iRet = -1;
                        }


                        object[] Parm = { false };
                        // False closes the workbook without saving changes.
                        oActiveWorkBook.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, oActiveWorkBook, Parm);
                        oExcelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, oExcelApp, null);
                        oExcelApp = null;

                        if (iRet != -1)
                            iRet = 1;
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6042");
                        iRet = -1;
                        oErrLog.WriteErrorLogs("Failed to open workBook", "Failed to open workBook", "PrintExcell.cs");
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6955");
                    iRet = -1;
                }
            }
            catch (Exception ex)
            {
                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintExcell.cs");
                rsErr = ex.Message;
                iRet = -1;
            }
            finally
            {
                // Excel is still held here when the file was missing or a call threw.
                if (oExcelApp != null)
                {
                    try
                    {
                        oExcelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, oExcelApp, null);
                    }
                    catch
                    {
                    }
                }
            }

            return iRet;

        }
    }
}
