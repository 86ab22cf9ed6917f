/*
 * Drives a late-bound COM component, created from a ProgID through Visual Basic's CreateObject, to
 * render a MicroStation drawing either to a file or to a printer. Both methods call InitialiseMS
 * with the input path, then call the component's GetPSFile with three arguments: the input path, a
 * port and a printer name. GetPSFile fills the port, PrintToDevice fills the printer, and each
 * leaves the other empty. Each returns 1 when no call throws and -1 otherwise, logging the
 * exception, and releases the COM object on both paths.
 */
using System;
using System.Runtime.InteropServices;

namespace CreatePS
{
    internal class MicroStation
    {
        private clsErrorLogs oErrLog = new clsErrorLogs();
        public int GetPSFile(string sInputFileName, string sPort, ref string sOutputFileName, ref string rsErr)
        {
            int iRet = -1;
            object[] oArgs;
            object oMSObject = null;

            try
            {
                oMSObject = Microsoft.VisualBasic.Interaction.CreateObject("PrintMicroStationDrw.clsPrintMStation");

                oArgs = new object[] { sInputFileName };
                oMSObject.GetType().InvokeMember("InitialiseMS", System.Reflection.BindingFlags.InvokeMethod, null, oMSObject, oArgs);

                oArgs = new object[] { sInputFileName, sPort, "" };
                // The component's return value is discarded, so success here means only that no
                // exception was raised.
                oMSObject.GetType().InvokeMember("GetPSFile", System.Reflection.BindingFlags.InvokeMethod, null, oMSObject, oArgs);

                // A failed job releases the object in the catch below. An object that is not a
                // COM object is not released.
                if (Marshal.IsComObject(oMSObject))
                    Marshal.ReleaseComObject(oMSObject);
                iRet = 1;
            }
            catch (Exception Ex)
            {
                oErrLog.WriteErrorLogs(Ex.Message, Ex.ToString(), "MicroStation");
                iRet = -1;
                rsErr = Ex.Message;
                if (oMSObject != null && Marshal.IsComObject(oMSObject))
                    Marshal.ReleaseComObject(oMSObject);

                return iRet;
            }

            return iRet;
        }
        public int PrintToDevice(string sInputFileName, string sPrinterName, ref string rsErr)
        {
            int iRet = -1;
            object[] oArgs;
            object oMSObject = null;

            try
            {
                oMSObject = Microsoft.VisualBasic.Interaction.CreateObject("PrintMicroStationDrw.clsPrintMStation");

                oArgs = new object[] { sInputFileName };
                oMSObject.GetType().InvokeMember("InitialiseMS", System.Reflection.BindingFlags.InvokeMethod, null, oMSObject, oArgs);

                // The empty second argument is the port; the printer name goes third.
                oArgs = new object[] { sInputFileName, "", sPrinterName };
                oMSObject.GetType().InvokeMember("GetPSFile", System.Reflection.BindingFlags.InvokeMethod, null, oMSObject, oArgs);

                if (Marshal.IsComObject(oMSObject))
                    Marshal.ReleaseComObject(oMSObject);
                iRet = 1;
            }
            catch (Exception Ex)
            {
                oErrLog.WriteErrorLogs(Ex.Message, Ex.ToString(), "MicroStation");
                iRet = -1;
                rsErr = Ex.Message;
                if (oMSObject != null && Marshal.IsComObject(oMSObject))
                    Marshal.ReleaseComObject(oMSObject);

                return iRet;
            }

            return iRet;
        }
    }
}
