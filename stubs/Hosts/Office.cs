// Plain stand-ins for Excel, Word and Project, which can't be had here: only the members that
// CreatePS calls. Opening reads the document's text; printing writes a PostScript page of it to
// the printer's port (Spooler).
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Hosts
{
    [ProgId("Excel.Application")]
    public class ExcelApplication
    {
        public bool Visible { get; set; }

        public ExcelWorkbooks Workbooks { get; } = new ExcelWorkbooks();

        /// <summary>
        /// Quit does nothing in this stub; Excel's Quit ends the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class ExcelWorkbooks
    {
        public ExcelWorkbook Open(object Filename)
        {
            return new ExcelWorkbook((string)Filename);
        }
    }

    public class ExcelWorkbook
    {
        public ExcelWorkbook(string sFile)
        {
            Worksheets = new ExcelSheets(sFile, Spooler.TextOf(sFile));
        }

        public ExcelSheets Worksheets { get; }

        public void Close(object SaveChanges = null)
        {
        }
    }

    public class ExcelSheets
    {
        private readonly string msFile;
        private readonly List<string> msLines;

        internal ExcelSheets(string sFile, List<string> vsLines)
        {
            msFile = sFile;
            msLines = vsLines;
        }

        /// <summary>
        /// Prints the sheets to ActivePrinter, or to the default printer when none is given.
        /// </summary>
        public void PrintOut(object From = null, object To = null, object Copies = null, object Preview = null,
            object ActivePrinter = null, object PrintToFile = null, object Collate = null, object PrToFileName = null)
        {
            // Only ActivePrinter is used here; Excel's PrintOut also honours From, To, Copies and
            // printing to the file PrToFileName.
            Spooler.Print(ActivePrinter as string, Path.GetFileName(msFile), msLines);
        }
    }

    [ProgId("Word.Application")]
    public class WordApplication
    {
        private WordDocument moActive;

        public bool Visible { get; set; }

        public WordDocuments Documents
        {
            get { return new WordDocuments(this); }
        }

        internal WordDocument Open(string sFile)
        {
            moActive = new WordDocument(sFile);
            return moActive;
        }

        /// <summary>
        /// The printer that PrintOut prints to; the default printer until it is set.
        /// </summary>
        public string ActivePrinter { get; set; }

        /// <summary>
        /// Prints the open document to ActivePrinter. As in Word, PrintOut's own ActivePrinter
        /// argument is not used.
        /// </summary>
        public void PrintOut(object Background = null, object Append = null, object Range = null, object OutputFileName = null,
            object From = null, object To = null, object Item = null, object Copies = null, object Pages = null,
            object PageType = null, object PrintToFile = null, object Collate = null, object FileName = null,
            object ActivePrinter = null, object ManualDuplexPrint = null, object PrintZoomColumn = null,
            object PrintZoomRow = null, object PrintZoomPaperWidth = null, object PrintZoomPaperHeight = null)
        {
            if (moActive == null)
                throw new COMException("This command is not available because no document is open.");
            // None of PrintOut's arguments is read in this stub; Word honours them, for example
            // Copies, Pages and printing to OutputFileName.
            Spooler.Print(this.ActivePrinter, Path.GetFileName(moActive.FullName), moActive.Lines);
        }

        public void Quit()
        {
            moActive = null;
        }
    }

    public class WordDocuments
    {
        private readonly WordApplication moApp;

        internal WordDocuments(WordApplication voApp)
        {
            moApp = voApp;
        }

        public WordDocument Open(object FileName)
        {
            return moApp.Open((string)FileName);
        }
    }

    public class WordDocument
    {
        internal readonly string FullName;
        internal readonly List<string> Lines;

        internal WordDocument(string sFile)
        {
            FullName = System.IO.Path.GetFullPath(sFile);
            Lines = Spooler.TextOf(sFile);
        }

        public string Path
        {
            get { return System.IO.Path.GetDirectoryName(FullName); }
        }

        /// <summary>
        /// Close leaves the document active here, so PrintOut still prints it; in Word, PrintOut
        /// with no open document fails.
        /// </summary>
        public void Close(object SaveChanges = null)
        {
        }
    }

    [ProgId("MSProject.Application")]
    public class ProjectApplication
    {
        private string msFile;
        private List<string> msLines;

        public bool Visible { get; set; }

        public bool FileOpen(object Name = null, object ReadOnly = null, object Merge = null, object TaskInformation = null,
            object Table = null, object Sheet = null, object NoAuto = null, object UserID = null, object DatabasePassWord = null,
            object FormatID = null, object Map = null, object openPool = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object XMLName = null)
        {
            msLines = Spooler.TextOf((string)Name);
            msFile = (string)Name;
            return true;
        }

        /// <summary>
        /// Prints the open project to the default printer.
        /// </summary>
        public bool FilePrint(object FromPage = null, object ToPage = null, object PageBreaks = null, object Draft = null,
            object Copies = null, object FromDate = null, object ToDate = null, object OnePageWide = null,
            object Preview = null, object Color = null, object ShowIEPrintDialog = null)
        {
            // The arguments are ignored in this stub; Project honours the page range, copies and
            // dates.
            if (msFile == null)
                throw new COMException("No project is open.");
            Spooler.Print(null, Path.GetFileName(msFile), msLines);
            return true;
        }

        public bool Quit(object SaveChanges = null)
        {
            msFile = null;
            return true;
        }
    }

    [ProgId("PrintMicroStationDrw.clsPrintMStation")]
    public class PrintMStation
    {
        private string msFile;
        private List<string> msLines;

        public void InitialiseMS(string sFile)
        {
            msLines = Spooler.TextOf(sFile);
            msFile = sFile;
        }

        /// <summary>
        /// Writes the drawing's page to the port when one is given, else to the printer.
        /// </summary>
        public void GetPSFile(string sFile, string sPort, string sPrinter)
        {
            if (msFile == null)
                throw new COMException("MicroStation is not initialised.");
            if (!string.IsNullOrEmpty(sPort))
                Spooler.WritePage(sPort, Path.GetFileName(sFile), msLines);
            else
                Spooler.Print(sPrinter, Path.GetFileName(sFile), msLines);
        }
    }
}
