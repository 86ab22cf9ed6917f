/*
 * Prints one image file through System.Drawing printing. imageconvert stores the path in a field
 * and sets up a landscape PrintDocument on the named printer with printing to file enabled. It
 * then calls Print, which raises printDoc_PrintPage to load and draw the stored path. Because the
 * handler reads sPrintFile, the field must be set before Print is called.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using WMsg;

namespace CreatePS
{
    class Imagesprinting
    {
        clsErrorLogs oErrLog = new clsErrorLogs();
        string sPrintFile = string.Empty;
        /// <summary>
        /// Reset to -1 at the start of each call; the field only carries the latest result.
        /// </summary>
        int iRet = -1;
        public int imageconvert(string sInputFileName, string sPrintDevise, string sport, ref string sOutputFileName, ref string rsError)
        {
            iRet = -1;
            try
            {
                sPrintFile = sInputFileName;
                // The image is only loaded, which fails for a file that is not an image, and
                // disposed at once so the file is not held.
                Image img = Image.FromFile(sInputFileName);
                img.Dispose();
                PrintDocument doc = new PrintDocument();
                doc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
                doc.PrinterSettings.PrinterName = sPrintDevise;
                doc.PrinterSettings.PrintToFile = true;
                doc.DefaultPageSettings.Landscape = true;
                // An empty sport leaves PrintFileName unset.
                if (sport != string.Empty)
                    doc.PrinterSettings.PrintFileName = sport;
                doc.Print();
                iRet = 1;
                return iRet;
            }
            catch (Exception e)
            {
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "Imagesprinting");
                rsError = e.Message;
                iRet = -1;
                return iRet;
            }
        }

        /// <summary>
        /// HasMorePages is never set, so each job prints one page. The image is drawn at the
        /// origin, with its pixel width and height passed as the drawn size.
        /// </summary>
        void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            Image img = Image.FromFile(sPrintFile);
            e.Graphics.DrawImage(img, 0, 0, img.Width, img.Height);
            img.Dispose();
        }

    }
}
