/*
 * Tests CreateFile and PrinterSettings on top of PrinterTest, which makes OtherPrinter the default
 * and sets PSPrinter's port to LPT1: before each test. ConvertFile and PrintToDevice return 1 or
 * -1 and put any message in the ref error string. Most tests end with AssertRestored, which shows
 * that the setup state is back after both success and failure. The cases cover a real PNG, an
 * unknown extension, content that is neither a picture nor a drawing, a missing printer, missing
 * or blank files, and a file held open for reading. One test walks PrinterSettings through
 * switching the default printer and its port and then switching back.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace CreatePS.Tests
{
    public class CreateFileTests : PrinterTest
    {
        [Fact]
        public void ConvertFile_Image_WritesPostScriptAndRestoresPrinter()
        {
            string sPort = Path.Combine(Dir, "port.ps");
            string sOutput = Path.Combine(Dir, "out.ps");
            string sErr = string.Empty;
            // A 40 by 30 PNG must give 1 and leave, at the ref output path, a file starting with
            // %!PS.
            Assert.Equal(1, new CreateFile().ConvertFile(Png(), Device, sPort, ref sOutput, ref sErr));
            AssertPostScript(sOutput);
            AssertRestored();
        }

        [Fact]
        public void ConvertFile_UnknownExtension_FailsAndRestoresPrinter()
        {
            string sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            // An unknown extension must fail with exactly message M_6238.
            Assert.Equal(-1, new CreateFile().ConvertFile(Write("a.xyz", "x"), Device, Path.Combine(Dir, "port.ps"), ref sOutput, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6238"), sErr);
            AssertRestored();
        }

        [Theory]
        [InlineData("bad.png")]
        [InlineData("bad.dwg")]
        public void FailedImagesAndDrawings_RestoreThePrinter(string sName)
        {
            // Text content in a .png or .dwg must make both ConvertFile and PrintToDevice fail,
            // and each must leave the printers as they were.
            string sInput = Write(sName, "neither a picture nor a drawing");
            string sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            Assert.Equal(-1, new CreateFile().ConvertFile(sInput, Device, Path.Combine(Dir, "port.ps"), ref sOutput, ref sErr));
            AssertRestored();
            Assert.Equal(-1, new CreateFile().PrintToDevice(sInput, Device, ref sErr));
            AssertRestored();
        }

        [Fact]
        public void ConvertFile_MissingPrinter_FailsBeforeTheDocument()
        {
            string sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            // The input file does not exist either, so an error that names the printer shows that
            // the printer is checked first; StartsWith allows for text after the name.
            Assert.Equal(-1, new CreateFile().ConvertFile(Path.Combine(Dir, "none.png"), "NoSuchPrinter", Path.Combine(Dir, "port.ps"), ref sOutput, ref sErr));
            Assert.StartsWith(WMsg.MsgManager.GetMessage("M_7083") + "NoSuchPrinter", sErr);
            AssertRestored();
        }

        [Fact]
        public void PrinterSettings_SwitchesAndRestoresDefaultAndPort()
        {
            PrinterSettings oSettings = new PrinterSettings();
            string sErr = string.Empty;
            // Switching with a port must write the full "PSPrinter,winspool,/tmp/switched.ps"
            // string as the default device.
            Assert.NotEqual(-1, oSettings.SetAsDefaultPrinter(Device, "/tmp/switched.ps", ref sErr));
            Assert.Equal(Device + ",winspool,/tmp/switched.ps", DefaultPrinter());
            // Other instances, collected meanwhile, leave the switched printer alone.
            Unused();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(Device + ",winspool,/tmp/switched.ps", DefaultPrinter());
            // The overload that takes only the error string switches back and must return 1.
            Assert.Equal(1, oSettings.SetAsDefaultPrinter(ref sErr));
            AssertRestored();

            // With an empty port, only the "PSPrinter," prefix of the default is checked.
            Assert.NotEqual(-1, oSettings.SetAsDefaultPrinterForDevice(Device, "", ref sErr));
            Assert.StartsWith(Device + ",", DefaultPrinter());
            // An unknown printer must return -1 with an error that starts with M_7083.
            Assert.Equal(-1, oSettings.SetAsDefaultPrinterForDevice("NoSuchPrinter", "", ref sErr));
            Assert.StartsWith(WMsg.MsgManager.GetMessage("M_7083"), sErr);
        }

        /// <summary>
        /// NoInlining keeps the loop in its own frame so the JIT cannot leave the instances rooted
        /// in the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Unused()
        {
            for (int i = 0; i < 10; i++)
                new PrinterSettings();
        }

        [Fact]
        public void CheckPs_CopiesAFileThatIsThere()
        {
            PrinterSettings oSettings = new PrinterSettings();
            oSettings.sOutputFileName = Path.Combine(Dir, "copy.ps");
            string sErr = string.Empty;
            // CheckPs must copy an existing port file to sOutputFileName and return 1.
            Assert.Equal(1, oSettings.CheckPs(Write("port.ps", "%!PS-Adobe-3.0\n"), ref sErr));
            AssertPostScript(oSettings.sOutputFileName);
        }

        [Fact]
        public void PrintToDevice_RejectsMissingFilesAndEmptySizes()
        {
            string sErr = string.Empty;
            Assert.Equal(-1, new CreateFile().PrintToDevice(Path.Combine(Dir, "none.png"), Device, ref sErr));
            // The error for a missing input must name the file.
            Assert.Contains("none.png", sErr);
            // A .doc made of 11776 spaces must be rejected with message M_6226.
            string sEmpty = Write("empty.doc", new string(' ', 11776));
            Assert.Equal(-1, new CreateFile().PrintToDevice(sEmpty, Device, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6226"), sErr);
            AssertRestored();
        }

        [Fact]
        public void PrintToDevice_UnknownExtension_FailsAndRestoresPrinter()
        {
            string sErr = string.Empty, sFile = Write("a.xyz", "x");
            // Another program that reads the file lets it be read, not written.
            using (File.OpenRead(sFile))
                Assert.Equal(-1, new CreateFile().PrintToDevice(sFile, Device, ref sErr));
            // Even while the file is held open for reading, the unknown extension must give
            // message M_7399.
            Assert.Equal(WMsg.MsgManager.GetMessage("M_7399"), sErr);
            AssertRestored();
        }
    }
}
