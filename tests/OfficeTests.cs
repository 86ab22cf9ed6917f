/*
 * Tests that office and drawing documents print through their applications via CreateFile,
 * starting from PrinterTest's registry state. ConvertFile must write PostScript whose first text
 * line appears as a "(...) show" operator. PrintToDevice must write to whatever port the device
 * has registered and leave the default printer alone. Failing ports and missing documents must
 * give -1 with a message.
 */
using System.IO;
using Xunit;

namespace CreatePS.Tests
{
    public class OfficeTests : PrinterTest
    {
        [Theory]
        [InlineData("budget.xlsx")]
        [InlineData("letter.docx")]
        [InlineData("plan.mpp")]
        [InlineData("site.dgn")]
        public void ConvertFile_PrintsTheDocumentThroughItsApplication(string sName)
        {
            string sInput = Write(sName, "first line of " + sName + "\nsecond line");
            string sPort = Path.Combine(Dir, "port.ps"), sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            Assert.Equal(1, new CreateFile().ConvertFile(sInput, Device, sPort, ref sOutput, ref sErr));
            AssertPostScript(sOutput);
            // Only the first line is expected as a show operator; the second line is not checked.
            Assert.Contains("(first line of " + sName + ") show", File.ReadAllText(sOutput));
            AssertRestored();
        }

        [Theory]
        [InlineData("budget.xls")]
        [InlineData("site.dgn")]
        public void PrintToDevice_WritesThePageToThePrintersPort(string sName)
        {
            string sPort = Path.Combine(Dir, "device.ps"), sErr = string.Empty;
            // PrintToDevice prints to the port registered for the device, so the port is pointed
            // at a file the test can read.
            SetPort(Device, sPort);
            Assert.Equal(1, new CreateFile().PrintToDevice(Write(sName, "contents of " + sName), Device, ref sErr));
            Assert.Contains("(contents of " + sName + ") show", File.ReadAllText(sPort));
            // AssertRestored cannot be used here because the test changed the port itself, so the
            // default and the port are compared directly.
            Assert.Equal(Other + ",winspool,LPT2:", DefaultPrinter());
            Assert.Equal("winspool," + sPort, PortOf(Device));
        }

        [Fact]
        public void PrintToDevice_WorkbookThatFailsToPrint_Fails()
        {
            string sErr = string.Empty;
            // The folder does not exist, so the page cannot be written and printing must fail with
            // a message.
            SetPort(Device, Path.Combine(Dir, "no-such-folder", "device.ps"));
            Assert.Equal(-1, new CreateFile().PrintToDevice(Write("budget.xls", "x"), Device, ref sErr));
            Assert.NotEmpty(sErr);
            Assert.Equal(Other + ",winspool,LPT2:", DefaultPrinter());
        }

        [Fact]
        public void MissingDocuments_FailWithoutWaitingForOutput()
        {
            string sMissing = Path.Combine(Dir, "missing.dgn"), sErr = string.Empty;
            string sPort = Path.Combine(Dir, "port.ps"), sOutput = Path.Combine(Dir, "out.ps");
            Assert.Equal(-1, new CreateFile().ConvertFile(sMissing, Device, sPort, ref sOutput, ref sErr));
            Assert.NotEmpty(sErr);
            // A missing document must not produce an output file.
            Assert.False(File.Exists(sOutput));
            AssertRestored();
            sErr = string.Empty;
            Assert.Equal(-1, new CreateFile().PrintToDevice(sMissing, Device, ref sErr));
            Assert.Contains("missing.dgn", sErr);
        }
    }
}
