// Part of the stand-ins for the applications CreatePS drives: "printing to printer P" is writing
// a small PostScript page, made from what the stand-in read of the document, to P's port before
// the call returns, as the Windows spooler writes a job to a file port. Ports and the default
// printer are asked of the System.Management stand-in.
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;

namespace Hosts
{
    internal static class Spooler
    {
        /// <summary>
        /// The port of the printer, or of the default printer when none is named.
        /// </summary>
        public static string PortOf(string sPrinter)
        {
            string sQuery = string.IsNullOrEmpty(sPrinter)
                ? "SELECT * FROM win32_printer where Default = True"
                : "SELECT * FROM win32_printer WHERE DeviceId = '" + sPrinter.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            foreach (ManagementObject oPrinter in new ManagementObjectSearcher(sQuery).Get())
                return oPrinter.Properties["PortName"].Value.ToString();
            throw new IOException("The printer " + sPrinter + " was not found.");
        }

        /// <summary>
        /// Writes the page to the printer's port. A port that is not a file path is a device,
        /// which this machine does not have: nothing is written then.
        /// </summary>
        public static void Print(string sPrinter, string sTitle, IEnumerable<string> vsLines, string sMedia = null)
        {
            WritePage(PortOf(sPrinter), sTitle, vsLines, sMedia);
        }

        public static void WritePage(string sPort, string sTitle, IEnumerable<string> vsLines, string sMedia = null)
        {
            if (!Path.IsPathRooted(sPort))
                return;
            StringBuilder oPage = new StringBuilder();
            oPage.Append("%!PS-Adobe-3.0\n%%Title: ").Append(sTitle).Append("\n%%Pages: 1\n");
            if (sMedia != null)
                oPage.Append("%%DocumentMedia: ").Append(sMedia).Append("\n");
            oPage.Append("%%EndComments\n%%Page: 1 1\n/Helvetica findfont 10 scalefont setfont\n");
            int iY = 760;
            foreach (string sLine in System.Linq.Enumerable.Concat(new[] { sTitle }, vsLines))
            {
                oPage.Append("40 ").Append(iY).Append(" moveto (").Append(Escape(sLine)).Append(") show\n");
                iY -= 14;
                if (iY < 40)
                    break;
            }
            oPage.Append("showpage\n%%EOF\n");
            File.WriteAllText(sPort, oPage.ToString());
        }

        private static string Escape(string sText)
        {
            return sText.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }

        /// <summary>
        /// What a stand-in reads of a document: its lines of printable text.
        /// </summary>
        public static List<string> TextOf(string sFile)
        {
            List<string> lsLines = new List<string>();
            foreach (string sLine in File.ReadAllLines(sFile))
            {
                StringBuilder oLine = new StringBuilder();
                foreach (char c in sLine)
                    if (c >= ' ' && c < 127) oLine.Append(c);
                if (oLine.ToString().Trim().Length > 0)
                    lsLines.Add(oLine.ToString().Trim());
            }
            return lsLines;
        }
    }
}
