/*
 * Checks the link's drawing jobs beyond attributes: following external references into the FILES
 * and GENEALOGY tables and resetting their paths, inserting blocks and images, plotting to a file
 * or a printer port, and the CreateFile class that converts or prints a drawing. Each test builds
 * its drawings with the base class's Drawing helper and opens them through Open. Results are
 * checked by reading back the saved drawing text or the PostScript page written to a port file.
 */
using System.Data;
using System.IO;
using System.Linq;
using Xunit;
using Link = CreatePS.WrenchAutoCADLink;

namespace CreatePS.Tests
{
    public class AutoCADDrawingTests : AutoCADTest
    {
        static DataRow File(DataSet oData, string sName)
        {
            // Finds the FILES row with this name. Single throws when the name is absent or listed
            // twice, so each lookup also asserts that the file appears exactly once.
            return oData.Tables["FILES"].Select("FILE_NAME = '" + sName + "'").Single();
        }

        [Fact]
        public void Xrefs_ListedWithTheirRelationsAndPathsReset()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "sub"));
            Drawing(Path.Combine("sub", "grand.dwg"), "<entity type='AcDbCircle'/>");
            // child.dwg refers to the same file twice under two xref names, and that file still
            // gets a single row.
            Drawing("child.dwg", "<xref name='grand' path='sub/grand.dwg'/><xref name='grand2' path='sub/grand.dwg'/>");
            // The root also refers to a path that does not exist; that reference still gets a row,
            // marked as unread.
            Link oLink = Open(Drawing("root.dwg", Title + "<xref name='child' path='child.dwg'/><xref name='missing' path='gone/missing.dwg'/>"));
            string sErr = string.Empty;
            Assert.Equal(Link.ReturnCodes.Success, oLink.HasXrefs(ref sErr));
            DataSet oData = null;
            Assert.Equal(Link.ReturnCodes.Success, oLink.GetXrefs(ref oData, ref sErr));

            DataTable oFiles = oData.Tables["FILES"];
            // The expected order is depth first: child.dwg's own reference, grand.dwg, comes
            // before the root's second reference, missing.dwg.
            Assert.Equal(new[] { "root.dwg", "child.dwg", "grand.dwg", "missing.dwg" }, oFiles.Rows.Cast<DataRow>().Select(r => (string)r["FILE_NAME"]));
            Assert.Equal(1, File(oData, "root.dwg")["IS_ROOT"]);
            // FILE_PATH holds the resolved absolute path, Dir/sub/grand.dwg, not the relative
            // sub/grand.dwg written in the xref.
            Assert.Equal(Path.Combine(Dir, "sub", "grand.dwg"), File(oData, "grand.dwg")["FILE_PATH"]);
            // The root's direct references are first level (1); grand.dwg, reached through
            // child.dwg, is not (0).
            Assert.Equal("1,0,1", File(oData, "child.dwg")["IS_FIRST_LEVEL"] + "," + File(oData, "grand.dwg")["IS_FIRST_LEVEL"] + "," + File(oData, "missing.dwg")["IS_FIRST_LEVEL"]);
            Assert.Equal(0, File(oData, "missing.dwg")["READ_STATUS"]);
            Assert.NotEmpty((string)File(oData, "missing.dwg")["MESSAGE"]);
            // Only the child-to-grand link becomes a GENEALOGY row. The root's direct references
            // are marked by IS_FIRST_LEVEL instead, and the second reference to grand.dwg adds no
            // row.
            DataRow oRelation = oData.Tables["GENEALOGY"].Rows.Cast<DataRow>().Single();
            Assert.Equal(File(oData, "child.dwg")["SL_NO"], oRelation["PARENT_SL_NO"]);
            Assert.Equal(File(oData, "grand.dwg")["SL_NO"], oRelation["CHILD_SL_NO"]);

            // After ResetPath the saved drawing keeps only the file name of each reference, so
            // gone/missing.dwg becomes missing.dwg.
            Assert.Equal(Link.ReturnCodes.Success, oLink.ResetPath(ref sErr));
            string sSaved = Path.Combine(Dir, "saved.dwg");
            oLink.SaveDocument(sSaved, ref sErr);
            Assert.Contains("path=\"missing.dwg\"", System.IO.File.ReadAllText(sSaved));

            Link oPlain = Open(Drawing("plain.dwg", Title));
            // A drawing with no xref elements makes HasXrefs return Failure.
            Assert.Equal(Link.ReturnCodes.Failure, oPlain.HasXrefs(ref sErr));
        }

        [Fact]
        public void InsertBlock_IntoModelAndPaperSpace()
        {
            // The inserted block takes its name, frame, from the file name and brings the file's
            // polyline entity with it.
            string sFrame = Drawing("frame.dwg", "<entity type='AcDbPolyline'/>");
            string sFile = Drawing("a.dwg", Title);
            Link oLink = Open(sFile);
            string sErr = string.Empty;
            double[] adPoint = { 1, 2, 0 };
            Assert.Equal(Link.ReturnCodes.Success, oLink.InsertBlock(Link.AcadSpace.AcadModelSpace, 0, sFrame, adPoint, null, 0, "", ref sErr));
            Assert.Equal(Link.ReturnCodes.Success, oLink.InsertBlock(Link.AcadSpace.AcadPaperSpace, 0, sFrame, adPoint, null, 400, "", ref sErr));
            // The same call with 1 as the second argument fails and leaves M_6953's text in sErr.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.InsertBlock(Link.AcadSpace.AcadPaperSpace, 1, sFrame, adPoint, null, 0, "", ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6953"), sErr);
            Assert.Equal(Link.ReturnCodes.Failure, oLink.InsertBlock(Link.AcadSpace.AcadModelSpace, 0, Path.Combine(Dir, "none.dwg"), adPoint, null, 0, "", ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6937"), sErr);
            // An empty path saves over the opened a.dwg, which the assertions below read.
            oLink.SaveDocument(string.Empty, ref sErr);
            string sSaved = System.IO.File.ReadAllText(sFile);
            Assert.Contains("<blockref name=\"frame\" effectiveName=\"frame\" space=\"Model\" x=\"1\" y=\"2\"", sSaved);
            Assert.Contains("<blockref name=\"frame\" effectiveName=\"frame\" space=\"Layout1\"", sSaved);
            Assert.Contains("AcDbPolyline", sSaved);
        }

        [Fact]
        public void InsertImage_AtTheAttributesInsertionPoint()
        {
            string sFile = Drawing("a.dwg", Title);
            Link oLink = Open(sFile);
            string sErr = string.Empty;
            Assert.Equal(Link.ReturnCodes.Success, oLink.InsertImage("TITLE", "DWGNO", Png(), ref sErr));
            oLink.SaveDocument(string.Empty, ref sErr);
            // The raster lands at 10,5,0, the x, y and z of the DWGNO attribute in Title's TITLE
            // block, and its path is Dir/picture.png.
            Assert.Contains("<raster path=\"" + Path.Combine(Dir, "picture.png") + "\" space=\"Model\" x=\"10\" y=\"5\" z=\"0\"", System.IO.File.ReadAllText(sFile));
        }

        [Fact]
        public void Plot_ToFileAndToDeviceOnTheChosenMedia()
        {
            string sFile = Drawing("a.dwg", Title);
            Link oLink = Open(sFile);
            string sErr = string.Empty, sOut = string.Empty, sPlot = Path.Combine(Dir, "plot.ps");
            // With no output path, printtofile returns -1 and sets M_6234; with a path, it returns
            // 1 and writes the page there.
            Assert.Equal(-1, oLink.printtofile(sFile, Device, string.Empty, ref sOut, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6234"), sErr);
            Assert.Equal(1, oLink.printtofile(sFile, Device, sPlot, ref sOut, ref sErr));
            // The plotted page shows the TITLE block with its attribute values, A-100 and 1.
            Assert.Contains("(TITLE DWGNO=A-100 REV=1) show", System.IO.File.ReadAllText(sPlot));

            string sPort = Path.Combine(Dir, "device.ps");
            // Pointing Device at a file port makes the device print write its page to that file,
            // where the media line can be read.
            SetPort(Device, sPort);
            oLink.SheetSize = "ISO_A3";
            Assert.Equal(1, oLink.printToDevices(sFile, Device, ref sErr));
            // SheetSize ISO_A3 reaches the page as the DocumentMedia comment, carrying the sheet's
            // size in millimetres, 297 by 420.
            Assert.Contains("%%DocumentMedia: ISO_A3_(297.00_x_420.00_MM)", System.IO.File.ReadAllText(sPort));
        }

        [Fact]
        public void CreateFile_ConvertsAndPrintsDrawings()
        {
            string sFile = Drawing("a.dwg", Title);
            string sPort = Path.Combine(Dir, "port.ps"), sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            Assert.Equal(1, new CreateFile().ConvertFile(sFile, Device, sPort, ref sOutput, ref sErr));
            AssertPostScript(sOutput);
            // The page's first shown line is its title, here the drawing's file name.
            Assert.Contains("(a.dwg) show", System.IO.File.ReadAllText(sOutput));
            AssertRestored();

            string sDevicePort = Path.Combine(Dir, "device.ps");
            SetPort(Device, sDevicePort);
            CreateFile oCreate = new CreateFile { SheetSize = "ANSI_B" };
            Assert.Equal(1, oCreate.PrintToDevice(sFile, Device, ref sErr));
            Assert.Contains("%%DocumentMedia: ANSI_B_", System.IO.File.ReadAllText(sDevicePort));
            // The registry Device value has the form NAME,winspool,PORT. After printing, it names
            // Other on port LPT2:, not Device.
            Assert.Equal(Other + ",winspool,LPT2:", DefaultPrinter());
        }

        [Fact]
        public void CreateFile_DrawingThatCannotBeOpened()
        {
            string sOutput = Path.Combine(Dir, "out.ps"), sErr = string.Empty;
            Assert.Equal(-1, new CreateFile().ConvertFile(Write("bad.dwg", "not a drawing"), Device, Path.Combine(Dir, "port.ps"), ref sOutput, ref sErr));
            // Only the start of sErr is checked against M_6038's text.
            Assert.StartsWith(WMsg.MsgManager.GetMessage("M_6038"), sErr);
        }
    }
}
