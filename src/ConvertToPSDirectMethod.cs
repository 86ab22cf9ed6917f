using System;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Collections;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;

namespace CreatePS
{    
    #region PS DirectMethod Class

    /// <summary>
    /// Static helpers that look up the program registered for a file type and switch the default
    /// printer through the registry.
    /// </summary>
    public class ConvertToPSDirectMethod
    {
        #region Exposed Function to Convert file to pdf - ConvertToPDF
        /// <summary>
        /// Function - ConvertToPDF
        /// </summary>
        /// <param name="SourceFileName">Specify the source file full path</param>
        /// <param name="TargetFileName">Specify the target (PDF) file full path</param>
        /// <remarks></remarks>
        public static void ConvertToPDF(string SourceFileName, string TargetFileName)
        {
            #region local variables declaration
            bool defaultPrinterChanged = false;
            string oldDefaultPrinter = "";
            string[] ConvertRestrictedFileExtension = new string[]{".exe", ".pdf", ".dll"}; //Array to hold File Extensions which cannot be converted using this approach
            Array.Sort(ConvertRestrictedFileExtension); //This is required for binary search to work properly
            CaseInsensitiveComparer MyComparer = new CaseInsensitiveComparer(); //Used Incase Insensitive comparision at Array
            int result;
            #endregion

            #region Get and sort the File extension
            // Takes everything from the last dot onward. For example, "C:\docs\plan.mpp" has 16
            // characters with the last dot at 1-based position 13, so Right takes 16 - 13 + 1 = 4
            // characters: ".mpp". With no dot, InStrRev returns 0 and the whole name is taken.
            string _FileExtension = Strings.Right(SourceFileName, SourceFileName.Length - Strings.InStrRev(SourceFileName, ".", -1, CompareMethod.Binary) + 1);
            // BinarySearch returns a negative value when the extension is not in the restricted
            // list. The case-insensitive comparer makes ".EXE" match ".exe".
            result = Array.BinarySearch(ConvertRestrictedFileExtension, _FileExtension, MyComparer);
            #endregion

            #region Search for program associated with the file extension
            //search for the Program path. If Program path is not found then raise warning
            //Also restricted file extensions will not be converted
            if (result < 0 && GetProgramPath(_FileExtension) != "")
            {
                //Change default printer only if required 
                if (defaultPrinterChanged == false)
                {
                    // The flag and the saved printer let the reset step below put back whatever
                    // default was active before.
                    defaultPrinterChanged = true;
                    //Change the default printer to PDF 
                    oldDefaultPrinter = SaveandUpdateDefaultPrinter("Generic PostScript Printer");
                }
                //Convert and save the file to PDF
                ConvertFile(SourceFileName, TargetFileName);
            }
            #endregion

            #region Reset the Printer

            // Restores only when a previous printer was recorded and it was not already the
            // PostScript printer. Otherwise there is nothing to undo.
            if (oldDefaultPrinter != "" && oldDefaultPrinter != "Generic PostScript Printer")
            {
                oldDefaultPrinter = SaveandUpdateDefaultPrinter(oldDefaultPrinter);
            }
            #endregion

        }
        #endregion

        #region GetProgramPath
        /// <summary>
        /// To identify the program installed to print in PDF for the file extension passed as argument.
        /// </summary>
        /// <param name="strExtension">Specifies the FIle Extension</param>
        /// <remarks></remarks>
        public static string GetProgramPath(string strExtension)
        {
            // Res stays at the ClassesRoot root for the second lookup, because HKCR is reassigned
            // to the extension's subkey.
            Microsoft.Win32.RegistryKey HKCR = Registry.ClassesRoot;
            Microsoft.Win32.RegistryKey Res = Registry.ClassesRoot;

            // Setting the Sub Key To Extension.
            HKCR = HKCR.OpenSubKey(strExtension.Trim());
            if ((HKCR != null))
            {
                //Retrieve the Default Entry From that Extension
                Microsoft.Win32.RegistryKey r2 = null;
                string FileType;
                // The default value of an extension key names its file type key, e.g. ".txt" ->
                // "txtfile". The open command is read under that name.
                FileType = (string) (HKCR.GetValue(""));

                // Retrieve the Shell Open Command that is the command line string for
                // specified extension
                r2 = Res.OpenSubKey(FileType + "\\shell\\open\\command");
                // Splitting on quotes handles both command forms. "\"C:\app.exe\" \"%1\"" gives an
                // empty first element, so the second element, the path, is returned. "notepad.exe
                // %1" gives one element, and " %1" is stripped to leave "notepad.exe".
                if ((r2 != null))
                {
                    //Split the String Based on Quote
                    string[] strArray = Strings.Split(System.Convert.ToString(r2.GetValue(null)), "\"");

                    //Gather the First Sub String; an empty command gives one empty string
                    if (strArray[0].Trim().Length > 0 || strArray.Length == 1)
                    {
                        return strArray[0].Replace(" %1", "");
                    }
                    else
                    {
                        //Gather the Second Sub String
                        return strArray[1].Replace(" %1", "");
                    }
                }
                // An empty string means no associated program. Callers compare against "" rather
                // than null.
                return "";
            }
            return "";
        }
        #endregion

        #region SaveandUpdateDefaultPrinter
        /// <summary>
        /// Function -  SaveandUpdateDefaultPrinter
        /// Update the printer as default printer to convert to PDF.
        /// </summary>
        /// <param name="strNewPrinter">Specifies the Printer Name to Set as Default Printer</param>
        /// <remarks></remarks>
        public static string SaveandUpdateDefaultPrinter(string strNewPrinter)
        {
            string strOldPrinter;
            Microsoft.Win32.RegistryKey WindowsKey;

            //Read the Current Printer
            WindowsKey = Registry.CurrentUser.OpenSubKey("Software\\\\Microsoft\\\\Windows NT\\\\CurrentVersion\\\\Windows", true);

            //Create the SubKey If Not exists.
            if ((WindowsKey == null))
            {
                WindowsKey.CreateSubKey("Device");
                strOldPrinter = "";
            }
            else
            {
                //Get the current printer
                strOldPrinter = (string)(WindowsKey.GetValue("Device"));
            }

            //Update the Printer to Set as Default
            if ((strOldPrinter != strNewPrinter))
            {
                // Writes only when the value differs, so restoring the same printer does not
                // rewrite the key.
                WindowsKey.SetValue("Device", strNewPrinter);
            }
            WindowsKey.Close();

            //Return the Old Printer
            return strOldPrinter;
        }
        #endregion

        #region ConvertFile
        /// <summary>
        /// Function - ConvertFile
        /// Convert the file to PDF 
        /// </summary>
        /// <param name="strFilePath">Specifies the Input File Full Path</param>
        /// <param name="strTargetFile">Specifies the Output File Full Path</param>
        public static void ConvertFile(string strFilePath, string strTargetFile)
        {
            FileInfo FileInfo = new FileInfo(strFilePath);

            //Get the Input File Type Extension
            string FileType = FileInfo.Extension;

            //Get the Program that is used to Open the File Extension with
            string Program_Path = GetProgramPath(FileType);

            if (Program_Path != "")
            {
                new ConvertToPSDirectMethod().PrintToAdobePDF(strFilePath);
            }
        }
        #endregion

        #region Print to Adobe PDF
        /// <summary>
        /// The "Print" verb asks the shell to print through the program associated with the file.
        /// WaitForExit blocks until that process ends, and any exception is swallowed.
        /// </summary>
        public void PrintToAdobePDF(string InputfilePath)
        {
            try
            {
                MessageBox.Show(InputfilePath);

                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(InputfilePath);
                info.Verb = "Print";
                Process process = new Process();
                process.StartInfo = info;
                process.Start();
                process.WaitForExit();                
            }
            catch (Exception)
            {
            }
        }

        #endregion

    }
    #endregion


    #region PrintMsProject Class

    /// <summary>
    /// Drives the project application through late-bound COM calls: open a file, print it, then
    /// quit.
    /// </summary>
    class PrintMsProject
    {
        public object moProjectApp=null;
        public object moActiveProject=null;

        clsErrorLogs oErrLog = new clsErrorLogs();

        /// <summary>
        /// Enum attribute to return status of execution
        /// </summary>
        public enum ReturnCodes
        {
            /// <summary>
            /// Positive is success and negative is failure. NoDocuments is declared here but this
            /// class never returns it.
            /// </summary>
            Success = 1,
            Failure = -1,
            NoDocuments = 0
           
        }


        /// <summary>
        /// Convert the MS Project to Postscript
        /// </summary>
        /// <param name="sFilePath">Input fully qualified File name</param>
        /// <param name="sErr">Returns the error message</param>
        /// <returns></returns>
        public ReturnCodes ConvertMSProjectToPs(string sFilePath, ref string sErr)
        {
            // Starts as Failure so that any stage that fails without setting the code ends the
            // method with Failure.
            ReturnCodes retCode = ReturnCodes.Failure;
            Object[] targetParameters = null;
            try
            {
                try
                {
                    //Create project object
                    if (moProjectApp == null)
                    {
                        // Creates the application from its registered ProgID only when no instance
                        // is held from an earlier call.
                        moProjectApp = Interaction.CreateObject("MSProject.Application");
                    }

                    //Make the application visible
                    targetParameters = new object[] { true }; 
                    moProjectApp.GetType().InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, moProjectApp, targetParameters);                                       
                    retCode = ReturnCodes.Success;
                }
                catch (Exception ex)
                {
                    oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintMsProject");
                    sErr = ex.Message;
                }

                //If the connection to the project application fails
                if (retCode != ReturnCodes.Success)
                {
                    return retCode;
                }

                try
                {
                    if (moProjectApp == null)
                        throw new Exception("No active Project");


                    // FileOpen gets the file name first and Missing for the remaining 15
                    // positions, so the application applies its own defaults for those arguments.
                    targetParameters = new object[] { sFilePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
					                                  System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,
					                                  System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,System.Reflection.Missing.Value,
					                                  System.Reflection.Missing.Value}; 
                    moActiveProject = moProjectApp.GetType().InvokeMember("FileOpen", System.Reflection.BindingFlags.InvokeMethod, null, moProjectApp, targetParameters);

                    // FileOpen returns false for a file that could not be opened.
                    if (Convert.ToBoolean(moActiveProject))
                        retCode = ReturnCodes.Success;
                    else
                        throw new Exception("Failed to open workbook.");
                }
                catch (Exception ex)
                {
                    oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintMsProject");
                    sErr = ex.Message;
                }
                //if project file open failed

                if (retCode != ReturnCodes.Success)
                {
                    return retCode;
                }

                //Print the output
                try
                {
                    if (moProjectApp == null)
                        throw new Exception("No active Project");


                    // FilePrint gets Missing for the first ten positions and false for the
                    // eleventh.
                    targetParameters = new object[] { System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
					                                  System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, false}; 
                    moActiveProject = moProjectApp.GetType().InvokeMember("FilePrint", System.Reflection.BindingFlags.InvokeMethod, null, moProjectApp, targetParameters);

                    if (moActiveProject != null)
                        retCode = ReturnCodes.Success;
                    else
                        throw new Exception("Failed to Print workbook.");
                }
                catch (Exception ex)
                {
                    oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintMsProject");
                    sErr = ex.Message;
                }
                //If print fails
                if (retCode != ReturnCodes.Success)
                {
                    return retCode;
                }


                //Close the project and quit the application
                try
                {

                    if (moProjectApp == null)
                        throw new Exception("No active Project");
                    targetParameters = new object[] { false }; 
                    // After the project is printed, Quit is called with false as its only
                    // argument.
                    moActiveProject = moProjectApp.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, moProjectApp, targetParameters);                    

                    if (moActiveProject != null)
                    {
                        retCode = ReturnCodes.Success;
                        // The application reference is cleared only after Quit has been called.
                        moProjectApp = null;
                    }
                    else
                        throw new Exception("Failed to quit application.");
                }
                catch (Exception ex)
                {
                    oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintMsProject");
                    sErr = ex.Message;
                }

            }
            catch (Exception ex)
            {
                sErr = ex.Message;

                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "PrintMsProject");
            }
            finally
            {
                //Dispose off the objects created
                if (moProjectApp != null)

                    moProjectApp = null;
                // Clearing both references means the next call creates a new application instance
                // instead of reusing one that has quit.
                if (moActiveProject != null)
                    moActiveProject = null;

            }

            return retCode;
        }
    }
    #endregion

    /// <summary>
    /// The static fields hold the default printer and the port that were in place before the
    /// switch. They are shared by every instance, so the restore overload can run from any
    /// instance, including the finalizer.
    /// </summary>
    public class PrinterSettings
    {
                
        public static string ApplicationName = string.Empty;

        public static string sDefaultprinterName = string.Empty;

        public static string sDefaultprinterPortName = string.Empty;

        public static string sNewPrinterSet = string.Empty;

        private System.Windows.Forms.Timer timerForPS;

        public string sPort = string.Empty;

        public string sOutputFileName = string.Empty;

        public bool iSpsCreated = false;

        /// <summary>
        /// True from this instance's switch of the default printer until it is restored.
        /// </summary>
        private bool bPrinterSwitched = false;

        public PrinterSettings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Restores the previous default printer when the object is collected, if this instance
        /// switched it and did not restore it. This runs on the finalizer thread at an
        /// unpredictable time.
        /// </summary>
        ~PrinterSettings()
        {
            string rsErr = string.Empty;
            if (bPrinterSwitched)
                SetAsDefaultPrinter(ref rsErr);
        }

        /// <summary>
        /// Used to Initialize the timer and other values.
        /// </summary>
        private void InitializeComponent()
        {
            this.timerForPS = new System.Windows.Forms.Timer();
            this.timerForPS.Tick += new System.EventHandler(this.timerForPS_Tick);
            this.timerForPS.Interval = 240000;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string or object path key.
        /// </summary>
        private static string EscapeWql(string value)
        {
            // Null passes through unchanged so the caller's string concatenation still works.
            if (value == null)
                return value;
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again. For example, O'Neil\A becomes O\'Neil\\A.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// This function sets the printer passed as parameter as default printer and the port value provided as argument size to the port of the Printer.
        /// </summary>
        /// <param name="printerDevice">Specifies the Printer Name</param>
        /// <param name="sport">Specifies the Port Name to be Set.</param>
        /// <param name="rsErr">Pass error message, it any printer setting fails.</param>
        /// <returns>Integer denoting the status of the operation</returns>
        public int SetAsDefaultPrinter(string printerDevice, string sport, ref string rsErr)
        {
            int printerSetcode = -1;

            try
            {
                System.Management.ManagementObjectSearcher mosPrinterLookup = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer WHERE DeviceId = '" + EscapeWql(printerDevice) + "'");
                System.Management.ManagementObjectSearcher mosPrinterLookupDefault = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer where Default = True");
                System.Management.ManagementObjectCollection mocPrinter = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer ").Get();

                System.Management.ManagementObjectCollection moc = mosPrinterLookup.Get();
                System.Management.ManagementObjectCollection mocDefault = mosPrinterLookupDefault.Get();
                int i = mocPrinter.Count;

                if (moc.Count > 0)
                {
                    // Records the current default printer before changing it. If several are
                    // reported, the last one wins.
                    foreach (System.Management.ManagementObject mo in mocDefault)
                    {
                        sDefaultprinterName = mo.Properties["Name"].Value.ToString();
                        sNewPrinterSet = printerDevice;
                    }
                    string myPath = "win32_printer.DeviceId='" + EscapeWql(printerDevice) + "'";

                    using (System.Management.ManagementObject myPrinter = new System.Management.ManagementObject(myPath))
                    {
                        //Get the previous set port
                        System.Management.ManagementBaseObject setDefaultParams = myPrinter.InvokeMethod("SetDefaultPrinter", null, null);
                        // WMI returns ReturnValue as uint32, which is why it is unboxed as uint
                        // before the cast. Zero is success.
                        printerSetcode = (int)(uint)setDefaultParams.Properties["ReturnValue"].Value;
                        // The port is read before it is overwritten so that the restore overload
                        // can put it back.
                        sDefaultprinterPortName = myPrinter.Properties["PortName"].Value.ToString();
                        if (sport.Trim() != string.Empty)
                        {
                            // A blank port leaves the printer's existing port in place.
                            myPrinter.SetPropertyValue("PortName", sport);
                        }
                        // Put commits the changed properties. Without it the port change would not
                        // be saved.
                        myPrinter.Put();
                        bPrinterSwitched = true;
                    }
                }
                else
                {
                    printerSetcode = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_7083") + printerDevice + " or the port " + sport + " is not configured ";
                    return printerSetcode;
                }
                try
                {

                    // Deletes any leftover file at the port path, so that CheckPs only sees output
                    // from the new print job. Failures are ignored.
                    if (System.IO.File.Exists(sport))
                        System.IO.File.Delete(sport);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                rsErr = (ex.Message);

                printerSetcode = -1;
                return printerSetcode;
            }
            return printerSetcode;
        }
        /// <summary>
        ///  This function sets the printer passed as parameter as default printer and the port value provided as argument size to the port of the Printer.
        /// </summary>
        /// <param name="rsErr">Pass error message, it any printer setting fails.</param>
        /// <returns>Integer denoting the status of the operation</returns>
        public int SetAsDefaultPrinter(ref string rsErr)
        {
            int printerSetcode = -1;

            try
            {
                // No default printer was recorded, so there is nothing to restore.
                if (sDefaultprinterName.Length == 0)
                    return -1;


                {

                    string myPath = "win32_printer.DeviceId='" + EscapeWql(sDefaultprinterName) + "'";

                    using (System.Management.ManagementObject myPrinter = new System.Management.ManagementObject(myPath))
                    {
                        System.Management.ManagementBaseObject setDefaultParams = myPrinter.InvokeMethod("SetDefaultPrinter", null, null);

                        printerSetcode = (int)(uint)setDefaultParams.Properties["ReturnValue"].Value;
                        //Set the previous port
                        if (sNewPrinterSet == sDefaultprinterName)
                            myPrinter.SetPropertyValue("PortName", sDefaultprinterPortName);

                        myPrinter.Put();
                    }
                    // sDefaultprinterPortName was read from the switched printer, so the port goes
                    // back to that printer, not to the previous default.
                    if (sNewPrinterSet != sDefaultprinterName)
                    {
                        myPath = "win32_printer.DeviceId='" + EscapeWql(sNewPrinterSet) + "'";
                        using (System.Management.ManagementObject myPrinter = new System.Management.ManagementObject(myPath))
                        {
                            //Set the previous port
                            myPrinter.SetPropertyValue("PortName", sDefaultprinterPortName);
                            myPrinter.Put();
                        }
                    }
                    // Returns 1 once every step completes, whatever ReturnValue reported.
                    printerSetcode = 1;
                    bPrinterSwitched = false;
                }
            }
            catch (Exception ex)
            {
                printerSetcode = -1;
                rsErr = ex.Message;
                return printerSetcode;
            }
            return printerSetcode;
        }

        /// <summary>
        /// Desc: Used for printing Ebcdic printers
        /// </summary>
        /// <param name="printerDevice"></param>
        /// <param name="sport"></param>
        /// <param name="rsErr"></param>
        /// <returns></returns>
        public int SetAsDefaultPrinterForDevice(string printerDevice, string sport, ref string rsErr)
        {
            int printerSetcode = -1;

            try
            {
                System.Management.ManagementObjectSearcher mosPrinterLookup = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer WHERE DeviceId = '" + EscapeWql(printerDevice) + "'");
                System.Management.ManagementObjectSearcher mosPrinterLookupDefault = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer where Default = True");
                System.Management.ManagementObjectCollection mocPrinter = new System.Management.ManagementObjectSearcher("SELECT * FROM win32_printer ").Get();

                System.Management.ManagementObjectCollection moc = mosPrinterLookup.Get();
                System.Management.ManagementObjectCollection mocDefault = mosPrinterLookupDefault.Get();
                int i = mocPrinter.Count;

                // Records the current default printer, so that the restore overload can put it
                // back.
                foreach (System.Management.ManagementObject mo in mocDefault)
                {
                    sDefaultprinterName = mo.Properties["Name"].Value.ToString();
                    sNewPrinterSet = printerDevice;
                }
                try
                {
                    string myPath = "win32_printer.DeviceId='" + EscapeWql(printerDevice) + "'";

                    using (System.Management.ManagementObject myPrinter = new System.Management.ManagementObject(myPath))
                    {
                        System.Management.ManagementBaseObject setDefaultParams = myPrinter.InvokeMethod("SetDefaultPrinter", null, null);
                        printerSetcode = (int)(uint)setDefaultParams.Properties["ReturnValue"].Value;
                        sDefaultprinterPortName = myPrinter.Properties["PortName"].Value.ToString();
                        if (sport.Trim() != string.Empty)
                        {
                            myPrinter.SetPropertyValue("PortName", sport);
                        }
                        myPrinter.Put();
                        bPrinterSwitched = true;
                    }

                }
                catch
                {
                    printerSetcode = -1;
                    rsErr = WMsg.MsgManager.GetMessage("M_7083") + printerDevice + " or the port " + sport + " is not configured ";
                    return printerSetcode;
                }
                try
                {
                    if (System.IO.File.Exists(sport))
                        System.IO.File.Delete(sport);
                }
                catch
                {
                }
                return printerSetcode;
            }
            catch (Exception ex)
            {
                rsErr = (ex.Message);
                printerSetcode = -1;
                return printerSetcode;
            }
        }

        /// <summary>
        /// Ends the wait loops in CheckPs on the first tick, whether or not the file exists. The
        /// tick comes 240000 ms, i.e. 4 minutes, after the timer starts.
        /// </summary>
        private void timerForPS_Tick(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();

            if (System.IO.File.Exists(sPort))
            {
                iSpsCreated = true;
                timerForPS.Stop();
            }

            else
            {

                timerForPS.Stop();
                iSpsCreated = true;
            }
        }


        /// <summary>
        /// Waits for the print output at vsPort and copies it to sOutputFileName. A successful
        /// FileStream open is taken to mean the writer has finished with the file. Returns 1 on
        /// copy and -1 otherwise.
        /// </summary>
        public int CheckPs(string vsPort, ref string rsErr)
        {
            int returncode = -1;
            sPort = vsPort;
            iSpsCreated = false;
            try
            {
                // The loops below run on the UI thread, and a Windows Forms timer only ticks while
                // messages are pumped. DoEvents keeps the timeout working.
                System.Windows.Forms.Application.DoEvents();
                if (System.IO.File.Exists(vsPort))
                {
                    try
                    {

                        FileStream fs = new FileStream(sPort, FileMode.Open);

                        timerForPS.Stop();
                        fs.Close();
                        if (System.IO.File.Exists(sPort))
                        {
                            System.IO.File.Copy(sPort, sOutputFileName, true);
                            returncode = 1;
                        }

                        return returncode;

                    }
                    catch
                    {
                        // Set the timer time.
                        timerForPS.Start();

                        // Retries the open until the timer tick sets iSpsCreated.
                        while (iSpsCreated == false)
                        {
                            try
                            {
                                FileStream fs = new FileStream(sPort, FileMode.Open);
                                System.Windows.Forms.Application.DoEvents();
                                timerForPS.Stop();

                                fs.Close();
                                if (System.IO.File.Exists(sPort))
                                {
                                    System.IO.File.Copy(sPort, sOutputFileName, true);

                                    returncode = 1;
                                }
                                return returncode;
                            }
                            catch
                            {
                                // Messages are pumped while the file stays locked, so the timer
                                // can tick.
                                System.Windows.Forms.Application.DoEvents();
                            }
                        }
                        try
                        {
                            FileStream fs = new FileStream(sPort, FileMode.Open);
                            timerForPS.Stop();
                            fs.Close();
                            if (System.IO.File.Exists(sPort))
                            {
                                System.IO.File.Copy(sPort, sOutputFileName, true);
                                returncode = 1;
                            }
                            return returncode;
                        }

                        catch
                        {
                            return -1;
                        }
                    }
                }
                else
                {

                    timerForPS.Start();

                    //Do not exit without trying the timer.
                    while (iSpsCreated == false)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        if (System.IO.File.Exists(vsPort))
                        {
                            returncode = 1;
                            timerForPS.Stop();
                            try
                            {

                                FileStream fs = new FileStream(sPort, FileMode.Open);
                                timerForPS.Stop();
                                fs.Close();
                                System.IO.File.Copy(sPort, sOutputFileName, true);

                                returncode = 1;
                                return returncode;
                            }
                            catch
                            {
                                timerForPS.Start();
                            }
                        }
                    }

                    timerForPS.Stop();
                    // The timer expired and no output file ever appeared.
                    if (System.IO.File.Exists(vsPort) == false)
                    {
                        returncode = -1;
                        rsErr = WMsg.MsgManager.GetMessage("M_6757");
                        return returncode;
                    }

                }
                try
                {
                    FileStream fs = new FileStream(sPort, FileMode.Open);
                    timerForPS.Stop();
                    fs.Close();
                    System.IO.File.Copy(sPort, sOutputFileName, true);

                    returncode = 1;
                    return returncode;
                }

                catch
                {
                    returncode = -1;
                    timerForPS.Start();
                }


            }
            catch (Exception ex)
            {
                returncode = -1;
                rsErr = ex.Message;

                return returncode;
            }
            return returncode;
        }

    }
}
