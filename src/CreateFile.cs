/*
 * Routes a document to a printing back end chosen by its file extension, either to produce a print
 * file at a given path (ConvertFile) or to send it to a named printer (PrintToDevice). Both
 * methods first make a printer choice through PrinterSettings. They then hand the file to one of
 * the Excel, AutoCAD, MicroStation, image, Word, MS Project or shell-print helpers. On the normal
 * path they finish with the no-argument SetAsDefaultPrinter call. ConvertFile also deletes any old
 * file at sPort and, on most paths, lets CheckPs on that file set the result. Results are 1 for
 * success and -1 for failure, with a message left in rsErr.
 */
using System;
using System.Collections;
using System.IO;
using WMsg;
namespace CreatePS
{
    /// <summary>
    /// Holds one setting between calls, the sheet size; everything else is local to each call, so
    /// one instance can serve several calls in sequence.
    /// </summary>
    public class CreateFile
    {
        #region Private variables
        /// <summary>
        /// Empty by default. Only PrintToDevice's AutoCAD path reads it, and only when it is
        /// non-empty.
        /// </summary>
        string sSheetSizeDesc = string.Empty;

        #endregion

        #region Properties
        /// <summary>
        /// Size of file to print
        /// </summary>
        public string SheetSize
        {
            set
            {
                this.sSheetSizeDesc = value;
            }
            get
            {
                return this.sSheetSizeDesc;
            }
        }

        #endregion
        /// <summary>
        /// For Creation of Ps File
        /// </summary>
        /// <param name="sInputFileName">Input file to be printed</param>
        /// <param name="sPrintDevise">Printer Name</param>
        /// <param name="sPort">PS/PDF file name to be created</param>
        /// <param name="sOutputFileName">Full Path name of Ps/pdf file</param>
        /// <param name="rsErr">Error message while creting</param>
        /// <returns>1 success</returns>
        public int ConvertFile(string sInputFileName, string sPrintDevise, string sPort, ref string sOutputFileName, ref string rsErr)
        {
            clsErrorLogs oErrLog = new clsErrorLogs();
            // Starts at -1, so a path that never assigns a success value returns failure.
            int iRet = -1;
            try
            {
                // Any file already at sPort is deleted before printing, so a file found there
                // afterwards comes from this run.
                if (File.Exists(sPort))
                {
                    File.Delete(sPort);
                }
                string sExtension = Path.GetExtension(sInputFileName);
                ArrayList arrlstDirectPrint = new ArrayList();
                ArrayList arrlstImagePrint = new ArrayList();
                // Extensions are compared upper-cased, so ".txt" and ".TXT" both match. A match is
                // replaced by the group name DIRECT or IMAGE, which are case labels below; other
                // extensions keep their dotted form, such as ".XLSX". ".DOC" and ".DOCX" are
                // absent here, so they reach the Word case, unlike in PrintToDevice.
                arrlstDirectPrint.AddRange(new string[] { ".TXT", ".RTF", ".IPT", ".IDW", ".PPT", ".MSG" });
                arrlstImagePrint.AddRange(new string[] { ".BMP", ".JPG", ".ICO", ".GIF", ".TIF", ".TIFF", ".PNG" });
                if (arrlstDirectPrint.Contains(sExtension.ToUpper()))
                {
                    sExtension = "DIRECT";
                }
                else
                {
                    if (arrlstImagePrint.Contains(sExtension.ToUpper()))
                    {
                        sExtension = "IMAGE";
                    }
                }
                PrinterSettings setPrintSettings = new PrinterSettings();
                // A return of -1 leaves here, before any helper runs and without the no-argument
                // SetAsDefaultPrinter call at the end.
                iRet = setPrintSettings.SetAsDefaultPrinter(sPrintDevise, sPort, ref rsErr);
                if (iRet == -1)
                    return iRet;
                setPrintSettings.sOutputFileName = sOutputFileName;
                switch (sExtension.ToUpper())
                {
                    case ".XLS":

                        PrintExcell objPrintExcell = new PrintExcell();
                        iRet = objPrintExcell.ConvertExcellToPS(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);

                        // The converter's result in iRet is overwritten here, so for workbooks the
                        // returned value is CheckPs's alone.
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;

                    case ".XLSX":
                        PrintExcell objPrintExcell1 = new PrintExcell();
                        iRet = objPrintExcell1.ConvertExcellToPS(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;

                    case ".DWG":
                        string sConnectString = string.Empty;
                        int iStart = -1;
                        WrenchAutoCADLink objACADLink = new WrenchAutoCADLink();
                        try
                        {
                            // A new visible AutoCAD is started unconditionally on this path;
                            // PrintToDevice tries to connect to a running one first.
                            if (objACADLink.StartAutoCAD(WrenchAutoCADLink.ShowMode.Visible, ref sConnectString) == WrenchAutoCADLink.ReturnCodes.Success)
                            {
                                iStart = 1;
                            }
                            if (iStart == 1)
                            {
                                if (objACADLink.OpenFile(sInputFileName, ref sConnectString) == WrenchAutoCADLink.ReturnCodes.Success)
                                {
                                    // Only a return of exactly 1 counts as success; any other
                                    // value becomes -1 with message M_6038 followed by the
                                    // connection text.
                                    iRet = objACADLink.printtofile(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref sConnectString);
                                    if (iRet != 1)
                                    {
                                        iRet = -1;
                                        rsErr = MsgManager.GetMessage("M_6038") + sConnectString;
                                        // Leaving the switch skips CheckPs; the finally block quits
                                        // AutoCAD and the default printer is restored below.
                                        break;
                                    }
                                    objACADLink.CloseDocument(WrenchAutoCADLink.SaveMode.Abandon, ref sConnectString);
                                }
                                else
                                {
                                    iRet = -1;
                                    rsErr = MsgManager.GetMessage("M_6038") + sConnectString;
                                    oErrLog.WriteErrorLogs(rsErr, "", "WrenchAutoCadLinks");
                                    break;
                                }
                            }
                            else
                            {
                                iRet = -1;
                                rsErr = MsgManager.GetMessage("M_5890") + sConnectString;
                                oErrLog.WriteErrorLogs(rsErr, "", "WrenchAutoCadLinks");
                                break;
                            }
                            // Reached only when the file opened and printtofile returned 1;
                            // CheckPs then sets the final result.
                            iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        }
                        catch (Exception ex)
                        {
                            iRet = -1;
                            oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "WrenchAutoCadLinks");
                            rsErr = ex.Message;
                            break;
                        }
                        finally
                        {
                            // Runs on every exit from the try, including each break, so the
                            // AutoCAD started above is quit after failures too.
                            objACADLink.QuitApplication(ref rsErr);
                            objACADLink = null;
                        }
                        break;

                    case ".DGN":
                        MicroStation objMStation = new MicroStation();
                        // GetPSFile returns 1 whenever none of its COM calls throws, and only then
                        // is CheckPs consulted.
                        iRet = objMStation.GetPSFile(sInputFileName, sPort, ref sOutputFileName, ref rsErr);
                        if (iRet == 1)
                            iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;

                    case "IMAGE":

                        Imagesprinting imagepro = new Imagesprinting();
                        // A failed conversion keeps its -1 and message; CheckPs runs only after a
                        // return of 1.
                        iRet = imagepro.imageconvert(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        if (iRet != 1)
                            break;
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;
                    case ".DOCX":
                    case ".DOC":
                        PrintWord objWord = new PrintWord();                        
                        // The Word helper's return value is not stored; the outcome is taken from
                        // CheckPs alone.
                        objWord.ConvertWordToPS(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;

                    case ".MPP":
                        PrintMsProject objProject = new PrintMsProject();
                        // rsErr is cleared first, so any message left afterwards comes from the
                        // converter or CheckPs.
                        rsErr = string.Empty;
                        objProject.ConvertMSProjectToPs(sInputFileName, ref rsErr);
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;
                    case "DIRECT":

                        PrintDirect dir = new PrintDirect();
                        // PrintToPsFile returns once the shell print process has started, without
                        // waiting for it, and its return value is not stored.
                        dir.PrintToPsFile(sInputFileName, ref rsErr);
                        iRet = setPrintSettings.CheckPs(sPort, ref rsErr);
                        break;

                    default:
                        // Extensions in neither group and matching no case label, such as ".PDF"
                        // or ".MSG" written without a group, end here with M_6238.
                        rsErr = MsgManager.GetMessage("M_6238");
                        iRet = -1;

                        break;
                }

                // Every case leaves the switch to reach this restore. An exception caught below
                // leaves sPrintDevise as the default printer.
                setPrintSettings.SetAsDefaultPrinter(ref rsErr);
                setPrintSettings = null;
            }
            catch (Exception e)
            {
                // Exceptions from any step, including the early file deletion, are logged and
                // reported as -1; the printer restore above is then skipped.
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "CreateFile.cs");
                rsErr = e.Message;
                iRet = -1;
            }
            return iRet;
        }
        /// <summary>
        /// Printing of files to a device
        /// </summary>
        /// <param name="sInputFileName">Input file name</param>
        /// <param name="sPrintDevise">Printer Device name</param>
        /// <param name="rsErr">Error returned if any</param>
        /// <returns>1 if success -1 if faliure</returns>
        public int PrintToDevice(string sInputFileName, string sPrintDevise, ref string rsErr)
        {
            int iRet = -1;
            try
            {
                string sFileExtension = Path.GetExtension(sInputFileName);
                // Opens the file for reading only to read its length. This throws if the file is
                // missing or locked, and the outer catch reports that.
                FileStream rdr = new FileStream(sInputFileName, FileMode.Open, FileAccess.Read);
                // Only the length is used; the stream is closed straight away.
                long lFileLength = rdr.Length;
                rdr.Close();
                // Files of exactly 11776 or 10752 bytes are refused with M_6226, before any
                // printer setting is touched.
                if ((lFileLength == 11776) || (lFileLength == 10752))
                {
                    iRet = -1;
                    rsErr = MsgManager.GetMessage("M_6226");
                    return iRet;
                }
                ArrayList arrlstDirectPrint = new ArrayList();
                ArrayList arrlstImagePrint = new ArrayList();
                // ".DOC", ".DOCX" and ".MPP" are in the direct list here, so they go to the
                // shell-print case rather than the Word or MS Project helpers. ".MSG" is not
                // listed, so it falls to the default case.
                arrlstDirectPrint.AddRange(new string[] { ".DOC", ".DOCX", ".TXT", ".RTF", ".IPT", ".IDW", ".MPP", ".PPT" });
                arrlstImagePrint.AddRange(new string[] { ".BMP", ".JPG", ".ICO", ".GIF", ".TIF", ".TIFF", ".PNG" });
                if (arrlstDirectPrint.Contains(sFileExtension.ToUpper()))
                {
                    sFileExtension = "DIRECT";
                }
                else
                {
                    if (arrlstImagePrint.Contains(sFileExtension.ToUpper()))
                    {
                        sFileExtension = "IMAGE";
                    }
                }
                // Both stay empty for the whole call. Given an empty port, PrintExcell passes
                // PrintToFile false and no file name to Excel's PrintOut, so the sheet goes to the
                // device.
                string sPort = string.Empty;
                string sOutputFileName = string.Empty;
                PrinterSettings setPrintSettings = new PrinterSettings();
                // A -1 return leaves here, before any helper runs and without the closing
                // SetAsDefaultPrinter call.
                iRet = setPrintSettings.SetAsDefaultPrinterForDevice(sPrintDevise, sPort, ref rsErr);
                if (iRet == -1)
                    return iRet;
                setPrintSettings.sOutputFileName = sOutputFileName;
                switch (sFileExtension.ToUpper())
                {
                    case ".XLS":

                        PrintExcell objPrintExcell = new PrintExcell();
                        // No CheckPs follows in this method; the helper's own result is returned.
                        iRet = objPrintExcell.ConvertExcellToPS(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        break;

                    case ".XLSX":
                        PrintExcell objPrintExcell1 = new PrintExcell();
                        iRet = objPrintExcell1.ConvertExcellToPS(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        break;

                    case ".DWG":
                        string sConnectString = string.Empty;
                        int istart = -1;
                        bool bConnected = false;
                        WrenchAutoCADLink objACADLink = new WrenchAutoCADLink();

                        try
                        {
                            // An AutoCAD instance that is already running is reused, and left
                            // running. A new one starts only when connecting fails.
                            if (objACADLink.ConnectToAutoCAD(WrenchAutoCADLink.ShowMode.Visible, ref sConnectString) != WrenchAutoCADLink.ReturnCodes.Success)
                            {
                                if (objACADLink.StartAutoCAD(WrenchAutoCADLink.ShowMode.Visible, ref sConnectString) == WrenchAutoCADLink.ReturnCodes.Success)
                                {
                                    istart = 1;
                                }
                            }
                            else
                            {
                                istart = 1;
                                // Marks the instance as found running, so the finally block below
                                // leaves it open.
                                bConnected = true;
                            }
                            if (istart == 1)
                            {
                                if (objACADLink.OpenFile(sInputFileName, ref sConnectString) == WrenchAutoCADLink.ReturnCodes.Success)
                                {
                                    // Forwarded only when set; otherwise the link's own SheetSize
                                    // value is kept.
                                    if (sSheetSizeDesc != string.Empty)
                                        objACADLink.SheetSize = sSheetSizeDesc;
                                    // Only a return of exactly 1 counts as success; other values
                                    // become -1 with M_6038 plus the connection text.
                                    iRet = objACADLink.printToDevices(sInputFileName, sPrintDevise, ref sConnectString);
                                    if (iRet != 1)
                                    {
                                        iRet = -1;
                                        rsErr = MsgManager.GetMessage("M_6038") + sConnectString;
                                        break;
                                    }
                                    objACADLink.CloseDocument(WrenchAutoCADLink.SaveMode.Abandon, ref sConnectString);
                                }
                                else
                                {
                                    iRet = -1;
                                    rsErr = MsgManager.GetMessage("M_6038") + sConnectString;
                                    break;
                                }
                            }
                            else
                            {
                                iRet = -1;
                                rsErr = MsgManager.GetMessage("M_5890") + sConnectString;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            iRet = -1;
                            rsErr = ex.Message;
                            break;
                        }
                        finally
                        {
                            // Quit runs after every exit from the try, including each break, but
                            // only for an instance started by this call.
                            if (!bConnected)
                                objACADLink.QuitApplication(ref rsErr);
                            objACADLink = null;
                        }
                        break;
                    // The break sits inside the try because a break in a case must leave the
                    // switch. The catch breaks too.
                    case ".DGN":
                        try
                        {
                            MicroStation MStation = new MicroStation();
                            // MicroStation.PrintToDevice passes the printer name where GetPSFile
                            // passes the port.
                            iRet = MStation.PrintToDevice(sInputFileName, sPrintDevise, ref rsErr);
                            break;
                        }
                        catch (Exception ex)
                        {
                            iRet = -1;
                            rsErr = ex.Message;
                            break;
                        }
                    case "IMAGE":

                        Imagesprinting objImgPrint = new Imagesprinting();
                        // sPort is empty here, so imageconvert assigns no PrintFileName to its
                        // print document.
                        iRet = objImgPrint.imageconvert(sInputFileName, sPrintDevise, sPort, ref sOutputFileName, ref rsErr);
                        break;

                    case ".MPP":
                        PrintMsProject objProject = new PrintMsProject();
                        rsErr = string.Empty;
                        objProject.ConvertMSProjectToPs(sInputFileName, ref rsErr);
                        break;

                    case "DIRECT":

                        PrintDirect dir = new PrintDirect();
                        // The helper's return value is not stored, so iRet keeps the value from
                        // SetAsDefaultPrinterForDevice, which already passed the -1 check.
                        dir.PrintToPsFile(sInputFileName, ref rsErr);
                        break;

                    default:
                        // Extensions matched by no case, such as ".MSG" or ".PDF", end here with
                        // M_7399.
                        rsErr = MsgManager.GetMessage("M_7399");
                        iRet = -1;
                        break;
                }

                // Reached after every case; an exception caught below skips it.
                setPrintSettings.SetAsDefaultPrinter(ref rsErr);
                setPrintSettings = null;
            }
            catch (Exception e)
            {
                // Unlike ConvertFile, this path writes no log entry.
                rsErr = e.Message;
                iRet = -1;
            }
            return iRet;
        }
    }
}
