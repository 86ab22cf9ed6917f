/*
 * Builds drawings as XML text and opens them through the link. It then checks the link's session
 * calls, attribute and property reads and writes, and the DataSet jobs that fill the FIELDS
 * table's TARGET_EXISTS, VALUE and EXCEPTION columns. AutoCADTest supplies the shared Title
 * drawing body and the Drawing and Open helpers to the tests here and in AutoCADDrawingTests.
 * Value and Rows shorten attribute reads and table setup.
 */
using System.Data;
using System.IO;
using Xunit;
using Link = CreatePS.WrenchAutoCADLink;

namespace CreatePS.Tests
{
    /// <summary>
    /// Drawings in the AutoCAD stand-in's form, and a link with one of them open.
    /// </summary>
    public abstract class AutoCADTest : PrinterTest
    {
        /// <summary>
        /// Title holds a TITLE block whose DWGNO is A-100 at 10,5,0 and whose REV is 1; an
        /// anonymous block *U5 whose effective name is STAMP, with DWGNO S-7 and no REV; and one
        /// line entity. The expected values in the tests come from it.
        /// </summary>
        protected const string Title =
            "<blockref name='TITLE'><attribute tag='DWGNO' text='A-100' x='10' y='5' z='0'/><attribute tag='REV' text='1'/></blockref>" +
            "<blockref name='*U5' effectiveName='STAMP'><attribute tag='DWGNO' text='S-7'/></blockref><entity type='AcDbLine'/>";

        protected string Drawing(string sName, string sBody)
        {
            // Single quotes become double quotes so the saved text matches assertions written with
            // double-quoted attributes, such as text="2".
            return Write(sName, "<drawing>" + sBody.Replace('\'', '"') + "</drawing>");
        }

        protected Link Open(string sFile)
        {
            Link oLink = new Link();
            string sErr = string.Empty;
            // Both steps are asserted here, so a test that uses Open fails at this point when the
            // session or the file does not come up.
            Assert.Equal(Link.ReturnCodes.Success, oLink.StartAutoCAD(Link.ShowMode.Invisible, ref sErr));
            Assert.Equal(Link.ReturnCodes.Success, oLink.OpenFile(sFile, ref sErr));
            return oLink;
        }

    }

    public class AutoCADTests : AutoCADTest
    {
        /// <summary>
        /// A null block uses the tag-only overload. The result is whatever the link left in oValue,
        /// and stays null if the link set nothing.
        /// </summary>
        static object Value(Link oLink, string sBlock, string sTag)
        {
            object oValue = null;
            string sErr = string.Empty;
            if (sBlock == null)
                oLink.GetAttributeValue(sTag, ref oValue, ref sErr);
            else
                oLink.GetAttributeValue(sBlock, sTag, ref oValue, ref sErr);
            return oValue;
        }

        [Fact]
        public void Session_OpensSavesClosesAndQuits()
        {
            Link oLink = new Link();
            string sErr = string.Empty;
            // Quitting before StartAutoCAD fails with M_6450.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.QuitApplication(ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6450"), sErr);
            Assert.Equal(Link.ReturnCodes.Success, oLink.StartAutoCAD(Link.ShowMode.Visible, ref sErr));
            Assert.Equal(Link.ReturnCodes.Failure, oLink.OpenFile(Path.Combine(Dir, "none.dwg"), ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6955"), sErr);

            string sFile = Drawing("a.dwg", Title);
            Assert.Equal(Link.ReturnCodes.Success, oLink.OpenFile(sFile, ref sErr));
            // SaveDocument with an empty path writes back to the opened a.dwg; with a path, it
            // writes a copy there.
            oLink.SetAttributeValue("REV", "2", ref sErr);
            Assert.Equal(Link.ReturnCodes.Success, oLink.SaveDocument(string.Empty, ref sErr));
            Assert.Contains("text=\"2\"", File.ReadAllText(sFile));
            string sCopy = Path.Combine(Dir, "copy.dwg");
            Assert.Equal(Link.ReturnCodes.Success, oLink.SaveDocument(sCopy, ref sErr));
            Assert.True(File.Exists(sCopy));

            // REV 3 is discarded by closing with Abandon. The copy is then reopened, and REV 4
            // reaches it by closing with Save.
            oLink.SetAttributeValue("REV", "3", ref sErr);
            Assert.Equal(Link.ReturnCodes.Success, oLink.CloseDocument(Link.SaveMode.Abandon, ref sErr));
            Assert.DoesNotContain("text=\"3\"", File.ReadAllText(sCopy));
            oLink.OpenFile(sCopy, ref sErr);
            oLink.SetAttributeValue("REV", "4", ref sErr);
            Assert.Equal(Link.ReturnCodes.Success, oLink.CloseDocument(Link.SaveMode.Save, ref sErr));
            Assert.Contains("text=\"4\"", File.ReadAllText(sCopy));
            Assert.Equal(Link.ReturnCodes.Success, oLink.QuitApplication(ref sErr));
        }

        [Fact]
        public void Attributes_ReadByTagAndByBlock()
        {
            Link oLink = Open(Drawing("a.dwg", Title));
            string sErr = string.Empty;
            // By tag alone the last block that has it wins; by block the effective name counts.
            Assert.Equal("S-7", Value(oLink, null, " dwgno"));
            // Block names also match regardless of case, and STAMP finds *U5 through its effective
            // name.
            Assert.Equal("A-100", Value(oLink, "title", "DWGNO"));
            Assert.Equal("S-7", Value(oLink, "STAMP", "DWGNO"));
            object oValue = null;
            // A missing tag fails and sets the value to an empty string, not null.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.GetAttributeValue("TITLE", "NOTAG", ref oValue, ref sErr));
            Assert.Equal(string.Empty, oValue);
            Assert.Equal(Link.ReturnCodes.Success, oLink.Validate_Attribute("REV", ref sErr));
            Assert.Equal(Link.ReturnCodes.Failure, oLink.Validate_Attribute("NOTAG", ref sErr));
            Assert.Equal(Link.ReturnCodes.Success, oLink.Validate_Attribute("TITLE", "REV", ref sErr));
            // STAMP has no REV, so the block-and-tag check fails even though TITLE has one.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.Validate_Attribute("STAMP", "REV", ref sErr));
        }

        [Fact]
        public void Attributes_WrittenByTagBlockAndName()
        {
            Link oLink = Open(Drawing("a.dwg", Title));
            string sErr = string.Empty;
            // The tag-only write reaches every block with that tag, so both TITLE and STAMP read
            // ALL.
            Assert.Equal(Link.ReturnCodes.Success, oLink.SetAttributeValue("DWGNO", "ALL", ref sErr));
            Assert.Equal("ALL", Value(oLink, "STAMP", "DWGNO"));
            Assert.Equal("ALL", Value(oLink, "TITLE", "DWGNO"));
            // Through the selection set: the block name filter matches Name.
            Assert.Equal(Link.ReturnCodes.Success, oLink.SetAttributeValue("TITLE", "DWGNO", "B-200", ref sErr));
            Assert.Equal("B-200", Value(oLink, "TITLE", "DWGNO"));
            Assert.Equal("ALL", Value(oLink, "STAMP", "DWGNO"));
            // A missing tag under an existing block fails with M_5403.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.SetAttributeValue("TITLE", "NOTAG", "x", ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_5403"), sErr);
            // With true, the block is named as *U5 itself; STAMP, its effective name, then finds
            // nothing and fails.
            Assert.Equal(Link.ReturnCodes.Success, oLink.SetAttributeValue("*U5", "DWGNO", true, "C-300", ref sErr));
            Assert.Equal("C-300", Value(oLink, "STAMP", "DWGNO"));
            Assert.Equal(Link.ReturnCodes.Failure, oLink.SetAttributeValue("STAMP", "DWGNO", true, "x", ref sErr));
        }

        [Fact]
        public void Properties_ReadAndValidated()
        {
            string sFile = Drawing("a.dwg", Title);
            Link oLink = Open(sFile);
            string sErr = string.Empty;
            object oValue = null;
            Assert.Equal(Link.ReturnCodes.Success, oLink.GetPropertyValue("FullName", ref oValue, ref sErr));
            // FullName is the opened file's full path, as given to OpenFile.
            Assert.Equal(sFile, oValue);
            Assert.Equal(Link.ReturnCodes.Success, oLink.Validate_Property("Name", ref sErr));
            Assert.Equal(Link.ReturnCodes.Failure, oLink.Validate_Property("NoSuchProperty", ref sErr));
            Assert.NotEmpty(sErr);
        }

        /// <summary>
        /// Each row's values fill the columns in order from CHAR_MODE, and columns beyond the given
        /// values stay DBNull. Every column is added without a type, so every column holds strings.
        /// </summary>
        static DataSet Rows(params object[][] aoRows)
        {
            DataSet oData = new DataSet();
            DataTable oTable = oData.Tables.Add("FIELDS");
            foreach (string sColumn in new[] { "CHAR_MODE", "LOCATION", "CONTAINER", "VALUE", "TARGET_EXISTS", "EXCEPTION" })
                oTable.Columns.Add(sColumn);
            foreach (object[] aoRow in aoRows)
                oTable.Rows.Add(aoRow);
            return oData;
        }

        static string Cell(DataSet oData, int iRow, string sColumn)
        {
            // ToString turns a DBNull cell into an empty string and the codes into text, so one
            // string comparison covers both.
            return oData.Tables[0].Rows[iRow][sColumn].ToString();
        }

        [Fact]
        public void DataSetJobs_OnTheOpenDrawing()
        {
            Link oLink = Open(Drawing("a.dwg", Title));
            string sErr = string.Empty;
            // The rows are: TITLE's DWGNO attribute, the Name property, a tag TITLE lacks, and a
            // blank row. On the open drawing the property name goes in CONTAINER.
            DataSet oData = Rows(new object[] { 0, "TITLE", "DWGNO" }, new object[] { 1, "", "Name" }, new object[] { 0, "TITLE", "NOTAG" }, new object[] { 0, "", "" });
            Assert.Equal(Link.ReturnCodes.Success, oLink.AutoCad_GetValues(ref oData, ref sErr));
            Assert.Equal("1|A-100", Cell(oData, 0, "TARGET_EXISTS") + "|" + Cell(oData, 0, "VALUE"));
            Assert.Equal("1|a.dwg", Cell(oData, 1, "TARGET_EXISTS") + "|" + Cell(oData, 1, "VALUE"));
            Assert.Equal("0", Cell(oData, 2, "TARGET_EXISTS"));
            // TARGET_EXISTS is 1 when the target is found, 0 when it is absent, and -1 for the
            // blank row.
            Assert.Equal("-1", Cell(oData, 3, "TARGET_EXISTS"));

            oData = Rows(new object[] { 0, "TITLE", "REV" }, new object[] { 1, "", "Nothing" }, new object[] { 0, "", "" });
            Assert.Equal(Link.ReturnCodes.Success, oLink.AutoCad_ValidateValue(ref oData, ref sErr));
            Assert.Equal("1,0,-1", Cell(oData, 0, "TARGET_EXISTS") + "," + Cell(oData, 1, "TARGET_EXISTS") + "," + Cell(oData, 2, "TARGET_EXISTS"));
            // The unknown property gets an EXCEPTION text besides its 0.
            Assert.NotEmpty(Cell(oData, 1, "EXCEPTION"));

            oData = Rows(new object[] { 0, "TITLE", "REV", "9" }, new object[] { 1, "", "Name", "x" });
            Assert.Equal(Link.ReturnCodes.Success, oLink.AutoCad_SetValues(ref oData, ref sErr));
            // Name is not written, so its row reports 0, while TITLE's REV is set and reads back
            // as 9.
            Assert.Equal("1,0", Cell(oData, 0, "TARGET_EXISTS") + "," + Cell(oData, 1, "TARGET_EXISTS"));
            Assert.Equal("9", Value(oLink, "TITLE", "REV"));
        }

        [Fact]
        public void DataSetJobs_OnADrawingFile()
        {
            string sFile = Drawing("a.dwg", Title);
            string sErr = string.Empty;
            // On a file the property row puts Name in LOCATION, not CONTAINER as on the open
            // drawing, and it yields the same a.dwg.
            DataSet oData = Rows(new object[] { 0, "TITLE", "DWGNO" }, new object[] { 1, "Name", "" }, new object[] { 0, "TITLE", "NOTAG" }, new object[] { 0, "", "" });
            // Each file job gets a fresh link that was never started, and the job opens the file
            // itself. sErr is shown when the code is not 1.
            Assert.True(new Link().AutoCAD_GetValues(sFile, ref oData, ref sErr) == 1, sErr);
            Assert.Equal("1|A-100", Cell(oData, 0, "TARGET_EXISTS") + "|" + Cell(oData, 0, "VALUE"));
            Assert.Equal("1|a.dwg", Cell(oData, 1, "TARGET_EXISTS") + "|" + Cell(oData, 1, "VALUE"));
            Assert.Equal("0,-1", Cell(oData, 2, "TARGET_EXISTS") + "," + Cell(oData, 3, "TARGET_EXISTS"));

            oData = Rows(new object[] { 0, "TITLE", "REV" }, new object[] { 0, "TITLE", "NOTAG" }, new object[] { 0, "", "" });
            Assert.True(new Link().AutoCAD_ValidateFields(sFile, ref oData, ref sErr) == 1, sErr);
            Assert.Equal("1,0,-1", Cell(oData, 0, "TARGET_EXISTS") + "," + Cell(oData, 1, "TARGET_EXISTS") + "," + Cell(oData, 2, "TARGET_EXISTS"));

            oData = Rows(new object[] { 0, "TITLE", "REV", "7" }, new object[] { 0, "STAMP", "DWGNO", "x" }, new object[] { 0, "", "" });
            Assert.True(new Link().AutoCAD_SetValues(sFile, ref oData, ref sErr) == 1, sErr);
            // The STAMP row gets 0 here, although STAMP finds DWGNO when read on the open drawing.
            Assert.Equal("1,0,-1", Cell(oData, 0, "TARGET_EXISTS") + "," + Cell(oData, 1, "TARGET_EXISTS") + "," + Cell(oData, 2, "TARGET_EXISTS"));
            // The new REV, 7, is saved into the file.
            Assert.Contains("text=\"7\"", File.ReadAllText(sFile));
        }

        [Fact]
        public void DataSetJobs_FailedOpenOrSave_KeepsTheFileAndQuits()
        {
            string sBad = Write("bad.dwg", "not a drawing"), sErr = string.Empty;
            DataSet oData = Rows(new object[] { 0, "TITLE", "REV", "7" });
            // The drawing that the link has open is not saved over the file that failed to open.
            Assert.Equal(-1, Open(Drawing("a.dwg", Title)).AutoCAD_GetValues(sBad, ref oData, ref sErr));
            // The unreadable file keeps its original content.
            Assert.Equal("not a drawing", File.ReadAllText(sBad));
            Link oLink = new Link();
            Assert.Equal(-1, oLink.AutoCAD_SetValues(sBad, ref oData, ref sErr));
            // The failed job has already quit, so quitting again fails.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.QuitApplication(ref sErr));
            // A read-only drawing can't be saved: the values were not written. Its values can
            // still be read, and AutoCAD is quit all the same.
            string sReadOnly = Drawing("readonly.dwg", Title);
            File.SetAttributes(sReadOnly, FileAttributes.ReadOnly);
            sErr = string.Empty;
            // Saving the read-only file fails, so SetValues returns -1 with an error message.
            Assert.Equal(-1, new Link().AutoCAD_SetValues(sReadOnly, ref oData, ref sErr));
            Assert.NotEmpty(sErr);
            oLink = new Link();
            // Reading needs no save, so it returns 1; the failed QuitApplication afterwards shows
            // that the job quit.
            Assert.Equal(1, oLink.AutoCAD_GetValues(sReadOnly, ref oData, ref sErr));
            Assert.Equal(Link.ReturnCodes.Failure, oLink.QuitApplication(ref sErr));
        }

        [Fact]
        public void DataSetJobs_RejectMissingFilesOtherTypesAndEmptyData()
        {
            string sErr = string.Empty;
            DataSet oData = Rows();
            // FIELDS has no rows here, yet the missing file still gives M_6941, and the .dxf name
            // gives M_6945 even though its content is a valid drawing.
            Assert.Equal(-1, new Link().AutoCAD_GetValues(Path.Combine(Dir, "none.dwg"), ref oData, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6941"), sErr);
            Assert.Equal(-1, new Link().AutoCAD_SetValues(Drawing("a.dxf", Title), ref oData, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6945"), sErr);
            // A DataSet with no tables at all gives M_6293.
            oData = new DataSet();
            Assert.Equal(-1, new Link().AutoCAD_ValidateFields(Drawing("a.dwg", Title), ref oData, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6293"), sErr);
        }

        [Fact]
        public void SelectionSetJobs_ReturnWhatTheirCodeReturns()
        {
            // The reference to base.dwg points at a file the test never writes.
            Link oLink = Open(Drawing("a.dwg", Title + "<xref name='base' path='base.dwg'/>"));
            string sErr = string.Empty;
            object oValue = null;
            // SelectionSet on DWGNO fails, and TestSelectionSet returns -1.
            Assert.Equal(Link.ReturnCodes.Failure, oLink.SelectionSet("DWGNO", ref oValue, ref sErr));
            Assert.Equal(-1, oLink.TestSelectionSet());
        }
    }
}
