/*
 * Drives AutoCAD through late-bound COM calls (Type.InvokeMember on plain objects) to read, check
 * and write block attribute text and document properties, insert blocks and raster images, map
 * external references into a DataSet, and plot the active drawing to a file or a device. Two
 * fields carry all state: the application object and the current document. ConnectToAutoCAD,
 * StartAutoCAD or OpenFile set them and nearly every other method reads them, so one of those must
 * run first. The row-driven batch methods take a DataSet whose first table names targets by
 * CHAR_MODE, LOCATION and CONTAINER. They send each row to the attribute or property helpers and
 * write TARGET_EXISTS, VALUE and EXCEPTION back into it. Most members catch their own exceptions
 * and report through a return code plus a ref string message.
 */
#region NameSpaces

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

namespace CreatePS
{
    /// <summary>
    /// One instance holds one application and one document at a time. Any method that opens a
    /// drawing overwrites moActiveDoc, so mixing calls for different drawings on one instance
    /// changes which drawing all the other methods act on.
    /// </summary>
    public class WrenchAutoCADLink
    {
        #region "Constants"
        /// <summary>
        /// Selection set name shared by GetBlocks, through MakeSelectionSet, and by
        /// GetListOfFirstLevelXrefs. Each deletes any set by this name before recreating it, and
        /// the set stays in the drawing after the call until the next user deletes it.
        /// </summary>
        private const string C_SSET_NAME = "W_WRENCHSSET";
        #endregion

        #region "Enumerations"
        /// <summary>
        /// Result of most public calls, compared by callers mostly against Success. NoDocuments (0)
        /// also marks not-found cases that have nothing to do with document counts: GetAttribute
        /// returns it when a block has attributes but none with the tag, and the xref methods
        /// return it when FileDependencies or Blocks can't be read. Batch callers test only for
        /// Success, so 0 and -1 behave alike there.
        /// </summary>
        public enum ReturnCodes
        {
            Success = 1,
            Failure = -1,
            NoDocuments = 0
        }
        /// <summary>
        /// Abandon closes with Close(false) and needs no file on disk. Save closes with Close(true)
        /// after a regen, and only for a document that already has a Path.
        /// </summary>
        public enum SaveMode
        {
            Save = 1,
            Abandon = 2
        }
        /// <summary>
        /// ConnectToAutoCAD acts only on Visible, setting the window visible and leaving it as
        /// found for Invisible. StartAutoCAD passes the test viShowMode == Visible as the new
        /// application's Visible value, so Invisible hides a started instance.
        /// </summary>
        public enum ShowMode
        {
            Visible = 1,
            Invisible = 0
        }
        /// <summary>
        /// Cast to int and written to the layout's StandardScale. 0 is the scale-to-fit value of
        /// AutoCAD's plot scale enumeration.
        /// </summary>
        public enum AcPlotScale
        {
            acScaleToFit = 0
        }
        /// <summary>
        /// Cast to int for the layout's PlotType. Both plot methods use only acExtents.
        /// </summary>
        public enum AcPlotType
        {
            acDisplay = 0,
            acExtents = 1,
            acLayout = 2
        }
        /// <summary>
        /// Picks ModelSpace or PaperSpace in GetAcadSpace and InsertBlock.
        /// </summary>
        public enum AcadSpace
        {
            AcadModelSpace = 0,
            AcadPaperSpace = 1
        }
        /// <summary>
        /// The value 5 is AutoCAD's select-all mode, passed as the first Select argument. The
        /// filtered selections narrow it further with DXF code arrays.
        /// </summary>
        private static class SelectionMode
        {
            public const int acSelectionSetAll = 5;
        }
        #endregion

        #region "Variables"
        /// <summary>
        /// Late-bound AutoCAD application object. Every call on it goes through
        /// GetType().InvokeMember, so a misspelled member name fails only at run time, as an
        /// exception that most calling methods catch and turn into a failure code.
        /// </summary>
        private object moAcadApp = null;
        /// <summary>
        /// Document that the attribute, property, selection, xref and plot methods act on. OpenFile
        /// clears it before opening, the batch methods replace it with the drawing they open, and
        /// QuitApplication and the batch quit steps set it to null.
        /// </summary>
        private object moActiveDoc = null;
        /// <summary>
        /// True while moAcadApp is an AutoCAD that was already running and that ConnectToAutoCAD
        /// attached to: the batch methods leave it running.
        /// </summary>
        private bool mbAttached = false;
        /// <summary>
        /// Receives progress and error entries. Only StartAutoCAD, OpenFile, CloseDocument and
        /// printtofile write to it; every other member reports through rsErr alone.
        /// </summary>
        private clsErrorLogs oErrLog = new clsErrorLogs();        
        #endregion
        /// <summary>
        /// Substring that printToDevices looks for among the active layout's canonical media names.
        /// The empty default leaves the layout's paper size alone.
        /// </summary>
        private string sSheetSizeDesc = string.Empty;
        /// <summary>
        /// Set before calling printToDevices to choose a paper size. The value stays until it is
        /// changed, so it also applies to later plots on the same instance.
        /// </summary>
        public string  SheetSize
        {
            get { return sSheetSizeDesc; }
            set { sSheetSizeDesc = value; }
        }
        #region "Public Functions"
        /// <summary>
        /// Values compared with each row's CHAR_MODE after Convert.ToInt32. The batch methods act
        /// on AttributeValue and, except when setting, on FileProperties. CustomFileProperties
        /// reaches only empty case labels, so such rows end with TARGET_EXISTS 0.
        /// </summary>
        public static class FieldType
        {
            public const int AttributeValue = 0;
            public const int FileProperties = 1;
            public const int CustomFileProperties = 2;
        }
        /// <summary>
        /// Attaches to an AutoCAD already registered as running, through Marshal.GetActiveObject.
        /// When none is running that call throws, so the result is Failure with the exception text
        /// in rsErr. Success needs at least one open document and a non-null ActiveDocument. A
        /// running application with no documents gives NoDocuments, yet moAcadApp is still set and
        /// mbAttached is true.
        /// </summary>
        public ReturnCodes ConnectToAutoCAD(ShowMode viShowMode, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object oDocs = null;
            object lCount = null;

            try
            {
                //get existing address of AcadApplication
                this.moAcadApp = Marshal.GetActiveObject("AutoCAD.Application");
                // Set as soon as the attach succeeds, before the document checks. A NoDocuments
                // result or a later exception still marks the application as one the batch methods
                // must not quit.
                this.mbAttached = true;
                //If declared type is visible then show AutoCAD window else hide.               
                if (viShowMode == ShowMode.Visible)
                {
                    // Invisible mode sets nothing, so an attached AutoCAD keeps whatever
                    // visibility it already had.
                    lsParameter = new object[1];
                    lsParameter[0] = true;
                    this.moAcadApp.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, this.moAcadApp, lsParameter);
                }
                //Get number of AutoCAD documents open.               
                oDocs = this.moAcadApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, this.moAcadApp, null);
                if (oDocs != null)
                {
                    // Documents.Count is read before ActiveDocument is touched. A running AutoCAD
                    // with zero documents therefore reports NoDocuments from the count test.
                    lCount = oDocs.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oDocs, null);
                    if (lCount != null)
                    {
                        // Count arrives boxed from COM. Convert.ToInt32 accepts whichever numeric
                        // type the box holds.
                        if (Convert.ToInt32(lCount) > 0)
                        {
                            // get Active docment address if there are more than one document. 
                            this.moActiveDoc = this.moAcadApp.GetType().InvokeMember("ActiveDocument", BindingFlags.GetProperty, null, this.moAcadApp, null);
                            if (this.moActiveDoc != null)
                            {
                                lRet = ReturnCodes.Success;
                            }
                            else
                            {
                                lRet = ReturnCodes.NoDocuments;
                            }
                        }
                        else
                        {
                            lRet = ReturnCodes.NoDocuments;
                        }
                    }
                    else
                    {
                        lRet = ReturnCodes.NoDocuments;
                    }
                }
                else
                {
                    lRet = ReturnCodes.NoDocuments;
                }
            }
            catch (Exception e)
            {
                lRet = ReturnCodes.Failure;
                // rsErr is written only here. The NoDocuments outcomes leave it as the caller
                // passed it.
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Creates a new AutoCAD only when moAcadApp is still null. When an application is already
        /// held, from an earlier attach or start, the method returns Success without touching it or
        /// mbAttached. The batch methods depend on this: after ConnectToAutoCAD returns
        /// NoDocuments, this call keeps the attached instance, and their quit step later skips it.
        /// </summary>
        public ReturnCodes StartAutoCAD(ShowMode viShowMode, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;

            try
            {
                //Start AutoCAD application in the specified mode if it is not already open.
                if (this.moAcadApp == null)
                {
                    object[] lsParameter = new object[1];
                    // true for Visible and false for Invisible. The one value is applied to the
                    // freshly created application below.
                    lsParameter[0] = viShowMode == ShowMode.Visible;
                    // The numbered log entries record each step reached. The last one written
                    // shows which call a failure or hang followed.
                    oErrLog.WriteErrorLogs("Entered(StartAutoCAD-0)", "ok", "WrenchAutoCadLinks.cs");
                    oErrLog.WriteErrorLogs("Entered(StartAutoCAD-1)", "ok", "WrenchAutoCadLinks.cs");
                    // Visual Basic's CreateObject starts AutoCAD through its registered ProgID and
                    // returns the application object.
                    this.moAcadApp = Microsoft.VisualBasic.Interaction.CreateObject("AutoCAD.Application");
                    // A started instance belongs to this object, so the batch methods quit it when
                    // they finish.
                    this.mbAttached = false;
                    oErrLog.WriteErrorLogs("Entered(StartAutoCAD-2)", "ok", "WrenchAutoCadLinks.cs");
                    this.moAcadApp.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, this.moAcadApp, lsParameter);
                    oErrLog.WriteErrorLogs("Entered(StartAutoCAD-3)", "ok", "WrenchAutoCadLinks.cs");
                }
                // Success also covers the case where nothing was started because moAcadApp was
                // already set.
                lRet = ReturnCodes.Success;
            }
            catch (Exception e)
            {
                rsErr = e.Message;
                // The exception goes both to rsErr and, with its full text and stack, to the error
                // log.
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "WrenchAutoCadLinks.cs");

            }
            return lRet;

        }
        /// <summary>
        /// Opens a drawing from disk in the held application and makes it the current document.
        /// moActiveDoc is cleared first, so any failure, an exception included, leaves no current
        /// document rather than the previous one. Each failed check puts a message looked up by key
        /// into rsErr and the error log, and the call returns Failure.
        /// </summary>
        public ReturnCodes OpenFile(string vsPath, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object oDocs = null;
            try
            {
                this.moActiveDoc = null;
                if (this.moAcadApp != null)
                {
                    // Existence is checked locally first, so a missing file fails without any COM
                    // call.
                    if (File.Exists(vsPath))
                    {
                        oDocs = this.moAcadApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        if (oDocs != null)
                        {
                            object[] lsParameter = new object[3];
                            lsParameter[0] = vsPath;
                            // Missing.Value fills the two optional Open arguments, so AutoCAD
                            // applies its own defaults to them.
                            lsParameter[1] = Missing.Value;
                            lsParameter[2] = Missing.Value;
                            this.moActiveDoc = oDocs.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oDocs, lsParameter);
                            if (this.moActiveDoc != null)
                            {
                                lRet = ReturnCodes.Success;
                            }
                            else
                            {
                                // Messages come from WMsg.MsgManager by key, so the text users see
                                // is kept outside this class.
                                rsErr = WMsg.MsgManager.GetMessage("M_6037");
                                oErrLog.WriteErrorLogs(rsErr, rsErr, "WrenchAutoCadLinks");
                            }
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5895");
                            oErrLog.WriteErrorLogs(rsErr, rsErr, "WrenchAutoCadLinks");
                        }
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6955");
                        oErrLog.WriteErrorLogs(rsErr, rsErr, "WrenchAutoCadLinks");
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5405");
                    oErrLog.WriteErrorLogs(rsErr, rsErr, "WrenchAutoCadLinks");
                }
            }
            catch (Exception e)
            {
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "WrenchAutoCadLinks");
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Reads the text of an attribute, by tag, from any block reference in model space. It
        /// walks ModelSpace by index from 0 to Count - 1, keeps only attributed entities whose
        /// ObjectName is exactly AcDbBlockReference, and compares each tag with vsAttrib after
        /// trimming and upper-casing both. The loops don't stop at a match, so when several
        /// references carry the tag, the last one in ModelSpace order supplies the value.
        /// </summary>
        public ReturnCodes GetAttributeValue(string vsAttrib, ref object rsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object Item = null;
            object ltemp = null;
            object oBlocks = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            // Cleared before the try, so every failure path, the catch included, hands back an
            // empty value.
            rsValue = string.Empty;
            try
            {
                // Both objects must be set. A call before ConnectToAutoCAD (or StartAutoCAD plus
                // OpenFile), or after QuitApplication, returns Failure with no message.
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oBlocks = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oBlocks != null)
                    {
                        // Count covers every entity in model space, not only blocks, so the scan
                        // grows with the whole drawing and costs one COM round trip per entity.
                        ltemp = oBlocks.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oBlocks, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            // An empty model space returns Failure without a message.
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    Item = oBlocks.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oBlocks, lsParameter);
                                    if (Item != null)
                                    {
                                        ltemp = Item.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, Item, null);
                                        // Equals on the boxed string compares text exactly and
                                        // case-sensitively. Only block references pass; lines,
                                        // text and every other entity are skipped.
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            ltemp = Item.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, Item, null);
                                            if (Convert.ToBoolean(ltemp))
                                            {
                                                // GetAttributes returns a COM array that arrives as
                                                // object[], one element per attribute reference on
                                                // the block.
                                                object[] lsAttribs = (object[])Item.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, Item, null);
                                                if (lsAttribs != null)
                                                {
                                                    ltemp = lsAttribs.Length;
                                                    if (ltemp != null)
                                                    {
                                                        lAttribCount = Convert.ToInt32(ltemp);
                                                        for (j = 0; j < lAttribCount; j++)
                                                        {
                                                            ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                            if (ltemp != null)
                                                            {
                                                                // Example: a stored tag 'dwg_no ' matches vsAttrib
                                                                // 'DWG_NO', because both become 'DWG_NO'.
                                                                if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                {
                                                                    ltemp = lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                    if (ltemp != null)
                                                                    {
                                                                        // A null TextString is returned as an empty string
                                                                        // but still counts as found.
                                                                        rsValue = ltemp.ToString();
                                                                    }
                                                                    else
                                                                    {
                                                                        rsValue = string.Empty;
                                                                    }
                                                                    lRet = ReturnCodes.Success;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Only exceptions write rsErr. A tag that simply isn't present leaves it as the
                // caller passed it.
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Same scan as the tag-only overload, narrowed to block references whose EffectiveName
        /// equals vsBlock, ignoring case. vsBlock is upper-cased but not trimmed, unlike the tag.
        /// Validate_Attribute and the bool SetAttributeValue overload match Name instead, so a
        /// reference whose Name differs from its EffectiveName is found here by one name and there
        /// only by the other.
        /// </summary>
        public ReturnCodes GetAttributeValue(string vsBlock, string vsAttrib, ref object rsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object oModelspace = null;
            object lblock = null;
            object ltemp = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            rsValue = string.Empty;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oModelspace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oModelspace != null)
                    {
                        ltemp = oModelspace.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oModelspace, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    // EffectiveName is read only after ObjectName has confirmed a
                                    // block reference.
                                    lblock = oModelspace.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oModelspace, lsParameter);
                                    if (lblock != null)
                                    {
                                        ltemp = lblock.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, lblock, null);
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            ltemp = lblock.GetType().InvokeMember("EffectiveName", BindingFlags.GetProperty, null, lblock, null);
                                            // Example: EffectiveName 'TitleBlock' matches vsBlock
                                            // 'TITLEBLOCK', but ' TitleBlock' with a leading space
                                            // does not.
                                            if (ltemp.ToString().ToUpper().Equals(vsBlock.ToUpper()))
                                            {
                                                ltemp = lblock.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, lblock, null);
                                                if (Convert.ToBoolean(ltemp))
                                                {
                                                    object[] lsAttribs = (object[])lblock.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, lblock, null);
                                                    if (lsAttribs != null)
                                                    {
                                                        ltemp = lsAttribs.Length;
                                                        if (ltemp != null)
                                                        {
                                                            lAttribCount = Convert.ToInt32(ltemp);
                                                            for (j = 0; j < lAttribCount; j++)
                                                            {
                                                                ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                if (ltemp != null)
                                                                {
                                                                    if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                    {
                                                                        ltemp = lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                        if (ltemp != null)
                                                                        {
                                                                            rsValue = ltemp.ToString();
                                                                        }
                                                                        else
                                                                        {
                                                                            rsValue = string.Empty;
                                                                        }
                                                                        // Later matches overwrite rsValue, so the last
                                                                        // matching reference and attribute in scan order
                                                                        // decide the value.
                                                                        lRet = ReturnCodes.Success;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Writes rsValue into every attribute with the given tag on every attributed block
        /// reference in model space. Returns Success if at least one was written. The new text is
        /// captured into lsSetParameter before rsValue is cleared. The clearing only changes the
        /// method's own copy, since the string is passed by value.
        /// </summary>
        public ReturnCodes SetAttributeValue(string vsAttrib, string rsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object[] lsSetParameter = new object[1];
            // Runs outside the try, so a null value is not caught by this method.
            lsSetParameter[0] = rsValue.ToString();
            object ltemp = null;
            object oBlocks = null;
            object Item = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            rsValue = string.Empty;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oBlocks = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oBlocks != null)
                    {
                        ltemp = oBlocks.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oBlocks, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    Item = oBlocks.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oBlocks, lsParameter);
                                    if (Item != null)
                                    {
                                        ltemp = Item.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, Item, null);
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            ltemp = Item.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, Item, null);
                                            if (Convert.ToBoolean(ltemp))
                                            {
                                                object[] lsAttribs = (object[])Item.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, Item, null);
                                                if (lsAttribs != null)
                                                {
                                                    ltemp = lsAttribs.Length;
                                                    if (ltemp != null)
                                                    {
                                                        lAttribCount = Convert.ToInt32(ltemp);
                                                        for (j = 0; j < lAttribCount; j++)
                                                        {
                                                            ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                            if (ltemp != null)
                                                            {
                                                                if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                {
                                                                    // The loops keep going after a hit, so every
                                                                    // reference carrying the tag gets the same text.
                                                                    lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.SetProperty, null, lsAttribs[j], lsSetParameter);
                                                                    lRet = ReturnCodes.Success;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // As in the readers, a tag that isn't present leaves rsErr unchanged.
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Sets an attribute on the block references found through a DXF-filtered selection set,
        /// rather than by a ModelSpace scan. GetBlocks returns every INSERT whose name matches
        /// lsBlockName; for each one, GetAttribute looks up the tag and the text is written.
        /// Success means at least one reference had the tag. References without it are passed over,
        /// but their not-found message stays in rsErr even on Success.
        /// </summary>
        public ReturnCodes SetAttributeValue(string vsBlockName, string vsAttribName, string vsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            string lsBlockName = string.Empty;
            object[] loBlocks = null;
            object oAttrib = null;
            int i;
            object[] param = new object[1];
            try
            {
                // An empty name becomes the wildcard '*', which the name filter in GetBlocks
                // matches against every block name.
                if (vsBlockName == "*" || vsBlockName == string.Empty)
                {
                    lsBlockName = "*";
                }
                else
                {
                    lsBlockName = vsBlockName;
                }

                // When GetBlocks fails it writes its own message into rsErr, and that is what the
                // caller sees.
                if (this.GetBlocks(lsBlockName, ref loBlocks, ref  rsErr) == ReturnCodes.Success)
                {
                    // loBlocks can be empty: GetBlocks returns Success with zero items when
                    // nothing matches, and the result then stays Failure.
                    for (i = 0; i < loBlocks.Length; i++)
                    {

                        if (this.GetAttribute(vsAttribName, loBlocks[i], ref  oAttrib, ref  rsErr) == ReturnCodes.Success)
                        {
                            param[0] = vsValue;
                            oAttrib.GetType().InvokeMember("TextString", BindingFlags.SetProperty, null, oAttrib, param);
                            lRet = ReturnCodes.Success;
                        }
                    }

                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            // The locals are nulled before returning. The COM objects behind them are released
            // only when their runtime wrappers are collected.
            loBlocks = null;
            oAttrib = null;
            param = null;
            return lRet;
        }
        /// <summary>
        /// Reads any document property by name through a late-bound get, for example Name or Path.
        /// Success means only that the get did not throw, so a null value is still Success, unlike
        /// in Validate_Property. An unknown name throws inside InvokeMember and comes back as
        /// Failure with the exception message.
        /// </summary>
        public ReturnCodes GetPropertyValue(string vsProperty, ref object roValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    roValue = this.moActiveDoc.GetType().InvokeMember(vsProperty, BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    lRet = ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Reports whether a block reference whose Name equals vsBlock, ignoring case, carries an
        /// attribute with tag vsAttrib. It repeats the GetAttributeValue scan but compares Name,
        /// not EffectiveName, and keeps no value. Nothing is written to rsErr when the tag isn't
        /// found; only exceptions fill it.
        /// </summary>
        public ReturnCodes Validate_Attribute(string vsBlock, string vsAttrib, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object ltemp = null;
            object Item = null;
            object oModelspace = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oModelspace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oModelspace != null)
                    {
                        ltemp = oModelspace.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oModelspace, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    Item = oModelspace.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oModelspace, lsParameter);
                                    if (Item != null)
                                    {
                                        ltemp = Item.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, Item, null);
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            // A reference whose Name differs from its
                                            // EffectiveName must be named here by its Name.
                                            ltemp = Item.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, Item, null);
                                            if (ltemp.ToString().ToUpper().Equals(vsBlock.ToUpper()))
                                            {
                                                ltemp = Item.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, Item, null);
                                                if (Convert.ToBoolean(ltemp))
                                                {
                                                    object[] lsAttribs = (object[])Item.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, Item, null);
                                                    if (lsAttribs != null)
                                                    {
                                                        ltemp = lsAttribs.Length;
                                                        if (ltemp != null)
                                                        {
                                                            lAttribCount = Convert.ToInt32(ltemp);
                                                            for (j = 0; j < lAttribCount; j++)
                                                            {
                                                                ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                if (ltemp != null)
                                                                {
                                                                    if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                    {
                                                                        ltemp = lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                        lRet = ReturnCodes.Success;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Succeeds when at least one block reference in model space, whatever its name, has an
        /// attribute with tag vsAttrib. The tag compare trims and ignores case, and the scan runs
        /// to the end even after a match.
        /// </summary>
        public ReturnCodes Validate_Attribute(string vsAttrib, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object ltemp = null;
            object Item = null;
            object oModelspace = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oModelspace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oModelspace != null)
                    {
                        ltemp = oModelspace.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oModelspace, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    Item = oModelspace.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oModelspace, lsParameter);
                                    if (Item != null)
                                    {
                                        ltemp = Item.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, Item, null);
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            ltemp = Item.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, Item, null);
                                            if (Convert.ToBoolean(ltemp))
                                            {
                                                object[] lsAttribs = (object[])Item.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, Item, null);
                                                if (lsAttribs != null)
                                                {
                                                    ltemp = lsAttribs.Length;
                                                    if (ltemp != null)
                                                    {
                                                        lAttribCount = Convert.ToInt32(ltemp);
                                                        for (j = 0; j < lAttribCount; j++)
                                                        {
                                                            ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                            if (ltemp != null)
                                                            {
                                                                if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                {
                                                                    ltemp = lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                    lRet = ReturnCodes.Success;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }


                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;

        }
        /// <summary>
        /// Succeeds only when the named property can be read and is non-null. A property returning
        /// null gives Failure with rsErr untouched; an unknown name throws and gives Failure with
        /// the exception text.
        /// </summary>
        public ReturnCodes Validate_Property(string vsProperty, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object ltemp = null;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    // The value itself is discarded; only whether the read produced something
                    // matters.
                    ltemp = this.moActiveDoc.GetType().InvokeMember(vsProperty, BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (ltemp != null)
                    {
                        lRet = ReturnCodes.Success;
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Saves the current document in place when vsPath is empty, or under vsPath otherwise. An
        /// in-place save needs the document to already have a Path. A drawing without one fails
        /// here with a message and has to be saved through a non-empty vsPath first.
        /// </summary>
        public ReturnCodes SaveDocument(string vsPath, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            try
            {
                object ltemp = null;
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    // Only an exactly empty string means an in-place save. Whitespace counts as a
                    // path and goes to SaveAs.
                    if (vsPath == string.Empty)
                    {
                        ltemp = this.moActiveDoc.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                        // An empty or null Path is treated as a drawing with no file behind it.
                        if (ltemp != null && ltemp.ToString() != string.Empty)
                        {
                            this.moActiveDoc.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, this.moActiveDoc, null);
                            lRet = ReturnCodes.Success;
                        }
                        else
                        {
                            // Same message key as CloseDocument's no-path case.
                            rsErr = WMsg.MsgManager.GetMessage("M_7048");
                        }
                    }
                    else
                    {
                        object[] lsParameter = new object[1];
                        lsParameter[0] = vsPath;
                        // SaveAs gets only the file name, so format and other options take
                        // AutoCAD's defaults.
                        this.moActiveDoc.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                        lRet = ReturnCodes.Success;

                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6444");
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Closes the current document, discarding changes for Abandon and saving them otherwise.
        /// The saving close, like SaveDocument, needs a non-empty Path; without one it fails with a
        /// message and the document stays open. moActiveDoc still refers to the document after it
        /// is closed, until OpenFile, QuitApplication or a batch method replaces or clears it.
        /// </summary>
        public ReturnCodes CloseDocument(SaveMode vSavemode, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            try
            {
                if (this.moActiveDoc != null)
                {
                    object[] lsParameter;
                    object ltemp;
                    // Abandon needs no path, so even a drawing that was never saved can be closed
                    // this way.
                    if (vSavemode == SaveMode.Abandon)
                    {
                        lsParameter = new object[1];
                        lsParameter[0] = false;
                        this.moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                        lRet = ReturnCodes.Success;
                    }
                    else
                    {
                        ltemp = this.moActiveDoc.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                        if (ltemp != null && ltemp.ToString() != string.Empty)
                        {
                            lsParameter = new object[1];
                            lsParameter[0] = "1";
                            // Regen runs with the argument "1" before the saving close, so the
                            // drawing is regenerated before it is written.
                            this.moActiveDoc.GetType().InvokeMember("Regen", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                            lsParameter = new object[1];
                            lsParameter[0] = true;
                            // Close(true) saves to the existing file before closing.
                            this.moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                            lRet = ReturnCodes.Success;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_7048");
                        }
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6445");
                }

            }
            catch (Exception e)
            {
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "WrenchAutoCadLinks");
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Quits whatever application is held, whether this object started it or attached to it,
        /// then drops both references. mbAttached is not consulted, unlike in the batch methods, so
        /// calling this after ConnectToAutoCAD closes an AutoCAD that was already running.
        /// </summary>
        public ReturnCodes QuitApplication(ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            try
            {
                if (this.moAcadApp != null)
                {
                    this.moAcadApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                    lRet = ReturnCodes.Success;
                    this.moAcadApp = null;
                    this.moActiveDoc = null;
                    // Collecting and waiting for finalizers lets the runtime wrappers of the
                    // dropped COM objects release them now, rather than at some later collection.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6450");
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;

        }
        #endregion

        #region "Private Functions"

        #region "Selection Set"
        /// <summary>
        /// Looks up a selection set by name in the current document, comparing trimmed and
        /// case-insensitively. The result is -1 when there is no document or application or when an
        /// exception occurs, 0 when no set has that name, and 1 when one was found. Every caller
        /// here passes viRemove 1, which deletes a found set, so any result other than -1 means the
        /// name is now free for SelectionSets.Add.
        /// </summary>
        private int IsSelectionSetFound(string vsName, int viRemove, ref string rsErr)
        {
            object[] lsParameter;
            object oSelectionSets = null;       //Acad object containing selection sets
            int liRet = -1;
            int i;
            int liFound = 0;                    //Flag for found 0 - not found 1 - Found
            int liSelectionSetCount = 0;        //Count of the selection sets
            object loTemp = null;               //Temporary object
            object oSelectionSet = null;        //Selection set object

            try
            {
                if (this.moActiveDoc != null && this.moAcadApp != null)
                {
                    // SelectionSets belongs to the document, so names are looked up per drawing.
                    oSelectionSets = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oSelectionSets != null)
                    {
                        loTemp = oSelectionSets.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oSelectionSets, null);
                        if (loTemp != null)
                        {
                            liSelectionSetCount = Convert.ToInt32(loTemp);
                            lsParameter = new object[1];
                            // Item is indexed from 0 up to Count - 1.
                            for (i = 0; i < liSelectionSetCount; i++)
                            {
                                lsParameter[0] = i;
                                oSelectionSet = oSelectionSets.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                                // Example: a set called 'w_wrenchsset ' is found when W_WRENCHSSET
                                // is asked for.
                                loTemp = oSelectionSet.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, oSelectionSet, null);
                                if (loTemp.ToString().Trim().ToUpper() == vsName.Trim().ToUpper())
                                {
                                    if (viRemove == 1)
                                    {
                                        liFound = 1;
                                        // Delete removes the selection set object itself, not the
                                        // entities it held.
                                        oSelectionSet.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, oSelectionSet, null);
                                        // A successful delete still writes a message into rsErr,
                                        // so callers that pass their own rsErr get this text even
                                        // when nothing failed.
                                        rsErr = WMsg.MsgManager.GetMessage("M_5595");
                                        liRet = 1;
                                        break;

                                    }
                                    else
                                    {
                                        liRet = 1;
                                        break;
                                    }
                                }
                            }
                            if (liFound == 0)
                            {
                                liRet = 0;
                            }
                        }
                        else
                        {
                            liRet = 0;
                        }
                    }
                    else
                    {
                        liRet = 0;
                    }
                }
                else
                {
                    // With no document, the -1 result comes with a message.
                    rsErr = WMsg.MsgManager.GetMessage("M_6449");
                }
            }
            catch (Exception e)
            {
                // An exception also yields -1. GetBlocks, MakeSelectionSet and the first-level and
                // reset-path methods treat -1 as a reason to stop.
                rsErr = e.Message;
            }
            return liRet;
        }
        #endregion
        #region "Fusionwrench Functions"
        /// <summary>
        /// Fills VALUE for each row of the first table from the current document, without opening
        /// or closing anything. Rows whose LOCATION and CONTAINER are both empty are marked
        /// TARGET_EXISTS '-1' and skipped. Attribute rows read the block named by LOCATION and the
        /// tag named by CONTAINER; property rows read the property named by CONTAINER. A found
        /// target sets TARGET_EXISTS 1 and VALUE; any other outcome sets 0 and EXCEPTION.
        /// </summary>
        public ReturnCodes AutoCad_GetValues(ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            string lsLocation = "";
            string lsContainer = "";
            object loValue = null;
            string lsException = "";
            int liTargetExists = -1;
            try
            {
                // Only Tables[0] is read. A DataSet with no tables throws here and the method
                // returns Failure.
                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                for (i = 0; i < rowcount; i++)
                {
                    // CHAR_MODE goes through ToString and Convert.ToInt32, so both '1' and 1 work.
                    // DBNull becomes an empty string and throws, which stops the whole loop with
                    // Failure and skips AcceptChanges for the rows already written.
                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();
                    // Skipped rows get the string '-1' in TARGET_EXISTS, while processed rows get
                    // the ints 0 or 1.
                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                        continue;
                    }
                    // Reset for each row so one row's success doesn't carry over to the next.
                    liTargetExists = -1;
                    // Only the two FieldType cases are handled. Any other CHAR_MODE leaves
                    // liTargetExists at -1, and the row gets TARGET_EXISTS 0.
                    switch (liFieldType)
                    {
                        case FieldType.AttributeValue:
                            // LOCATION names the block, matched by EffectiveName, and CONTAINER
                            // names the attribute tag.
                            if (GetAttributeValue(lsLocation, lsContainer, ref loValue, ref lsException) == ReturnCodes.Success)
                            {
                                liTargetExists = 1;
                            }
                            break;
                        case FieldType.FileProperties:
                            // Here the property name comes from CONTAINER. The path-taking
                            // AutoCAD_GetValues takes it from LOCATION instead.
                            if (GetPropertyValue(lsContainer, ref loValue, ref lsException) == ReturnCodes.Success)
                            {
                                liTargetExists = 1;
                            }
                            break;
                    }
                    if (liTargetExists != 1)
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 0;
                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = lsException;

                    }
                    else
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 1;
                        roDsAutoCADFileData.Tables[0].Rows[i]["VALUE"] = loValue;
                    }
                }
                // AcceptChanges marks every edited row as unchanged, so a caller checking RowState
                // or GetChanges sees none of these writes as pending.
                roDsAutoCADFileData.AcceptChanges();
                lRet = ReturnCodes.Success;

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Same row handling as AutoCad_GetValues, on the current document, but it only tests
        /// existence. Attribute rows go to Validate_Attribute and property rows to
        /// Validate_Property, with CONTAINER as the property name. VALUE is never written.
        /// </summary>
        public ReturnCodes AutoCad_ValidateValue(ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            string lsLocation = "";
            string lsContainer = "";
            string lsException = "";
            int liTargetExists = -1;
            try
            {
                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                for (i = 0; i < rowcount; i++)
                {
                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();
                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                        continue;
                    }
                    liTargetExists = -1;
                    switch (liFieldType)
                    {
                        case FieldType.AttributeValue:
                            // Block matching here goes by Name. A row that the get methods find
                            // through EffectiveName is reported as missing here when the
                            // reference's Name differs.
                            if (Validate_Attribute(lsLocation, lsContainer, ref lsException) == ReturnCodes.Success)
                            {
                                liTargetExists = 1;
                            }
                            break;
                        case FieldType.FileProperties:
                            if (Validate_Property(lsContainer, ref lsException) == ReturnCodes.Success)
                            {
                                liTargetExists = 1;
                            }
                            break;
                    }
                    if (liTargetExists != 1)
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 0;
                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = lsException;
                    }
                    else
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 1;
                    }
                }
                roDsAutoCADFileData.AcceptChanges();
                lRet = ReturnCodes.Success;
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Writes each row's VALUE into the current document. Only attribute rows are acted on,
        /// through the selection-set overload of SetAttributeValue, so LOCATION may be '*' or empty
        /// to reach every block. Property rows and any other CHAR_MODE end with TARGET_EXISTS 0.
        /// Nothing is saved here; the caller must save or close the document to keep the changes.
        /// </summary>
        public ReturnCodes AutoCad_SetValues(ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            string lsLocation = "";
            string lsContainer = "";
            string lsException = "";
            int liTargetExists = -1;
            string lsValue = "";
            try
            {
                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                for (i = 0; i < rowcount; i++)
                {
                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();
                    // VALUE is read as text for every row. DBNull becomes an empty string, and a
                    // number is written in its ToString form.
                    lsValue = roDsAutoCADFileData.Tables[0].Rows[i]["VALUE"].ToString();
                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                        continue;
                    }
                    liTargetExists = -1;
                    switch (liFieldType)
                    {
                        case FieldType.AttributeValue:
                            // LOCATION '*' or empty reaches every block reference; any other name
                            // is matched by the selection filter in GetBlocks.
                            if (this.SetAttributeValue(lsLocation, lsContainer, lsValue, ref lsException) == ReturnCodes.Success)
                            {
                                liTargetExists = 1;
                            }
                            break;
                    }
                    if (liTargetExists != 1)
                    {
                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 0;
                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = lsException;
                    }
                    else
                    {

                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = 1;

                    }
                }
                roDsAutoCADFileData.AcceptChanges();
                lRet = ReturnCodes.Success;
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }

            return lRet;
        }

        /// <summary>
        /// Works on a selection set named DELWRENCH. IsSelectionSetFound deletes an existing one
        /// and then reports 1, so the Add and select-all below run only when no such set existed
        /// beforehand.
        /// </summary>
        public ReturnCodes SelectionSet(string vsAttrib, ref object rsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object oSelectionSets = null;
            rsValue = string.Empty;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oSelectionSets = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oSelectionSets != null)
                    {
                        lsParameter = new object[1];
                        lsParameter[0] = "DELWRENCH";
                        if (this.IsSelectionSetFound("DELWRENCH", 1, ref rsErr) == 0)
                        {
                            oSelectionSets.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                            lsParameter = new object[5];
                            lsParameter[0] = SelectionMode.acSelectionSetAll;
                            lsParameter[1] = Type.Missing;
                            lsParameter[2] = Type.Missing;
                            lsParameter[3] = Type.Missing;
                            lsParameter[4] = Type.Missing;
                            oSelectionSets.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            return lRet;
        } 
        #endregion

        #region "Insert Block and Image.."

        #region "Block Related Methods"
        /// <summary>
        /// Returns ModelSpace, or PaperSpace read with iSpaceIndex as a property argument, for the
        /// current document. Success needs a non-null result. InsertImage is the only caller, and
        /// it asks for model space.
        /// </summary>
        private ReturnCodes GetAcadSpace(AcadSpace iSpace, int iSpaceIndex, ref Object roAcadSpace, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameters;
            object oAcadSpace = null;

            try
            {
                //Get Acad Space( model or paper space)
                if (iSpace == AcadSpace.AcadModelSpace)
                {
                    // moActiveDoc isn't checked here. A null document throws, and the catch turns
                    // that into Failure with the message.
                    oAcadSpace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                }
                else if (iSpace == AcadSpace.AcadPaperSpace)
                {
                    lsParameters = new object[1];
                    lsParameters[0] = iSpaceIndex;
                    oAcadSpace = this.moActiveDoc.GetType().InvokeMember("PaperSpace", BindingFlags.GetProperty, null, this.moActiveDoc, lsParameters);
                }
                if (oAcadSpace != null)
                {
                    roAcadSpace = oAcadSpace;
                    lRet = ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            lsParameters = null;
            oAcadSpace = null;
            return lRet;
        }
        /// <summary>
        /// Collects every block reference whose name matches vsBlockName into roBlocks, using a
        /// selection set filtered by DXF group codes. Code 0 limits the selection to INSERT
        /// entities and code 2 to the block name, which may hold AutoCAD wildcards such as '*'.
        /// Example: 'FRAME' gives codes {0, 2} and values {'INSERT', 'FRAME'}, so only references
        /// to FRAME are returned. When nothing matches the result is Success with a zero-length
        /// array.
        /// </summary>
        private ReturnCodes GetBlocks(string vsBlockName, ref object[] roBlocks, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            short[] aliDxfCodes = new short[2];
            object[] alsFilter = new object[2];
            object[] filter = new object[5];
            object oSet = null;
            object oCount = null;
            try
            {
                //for block
                aliDxfCodes[0] = 0; alsFilter[0] = "INSERT";
                aliDxfCodes[1] = 2; alsFilter[1] = vsBlockName;

                //Combine the selection sets into a single array to be used as a filter for focussing on only the blocks

                filter[0] = SelectionMode.acSelectionSetAll;
                // Type.Missing fills the two corner points, which the select-all mode does not
                // use.
                filter[1] = Type.Missing;
                filter[2] = Type.Missing;
                // The codes go in as short[] and the values as object[], the array types Select
                // expects for its filter arguments.
                filter[3] = aliDxfCodes;
                filter[4] = alsFilter;
                //Get the selection sets
                if (this.IsSelectionSetFound(C_SSET_NAME, 1, ref rsErr) != -1)
                {
                    // MakeSelectionSet deletes and re-adds the shared name itself. The check just
                    // before stops here only when the document can't be reached.
                    if (this.MakeSelectionSet(C_SSET_NAME, filter, ref oSet, ref rsErr) == ReturnCodes.Success)
                    {
                        // Count of the filled set, zero when nothing matched.
                        oCount = oSet.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oSet, null);
                        if (oCount != null)
                        {
                            int iCount = Convert.ToInt32(oCount.ToString());
                            // The items are copied out so the caller holds the block references
                            // themselves. The selection set is deleted and rebuilt by the next
                            // GetBlocks call.
                            roBlocks = new object[iCount];
                            // filter is reused as the one-element Item argument once its contents
                            // have gone to Select.
                            filter = new object[1];
                            for (int i = 0; i < iCount; i++)
                            {
                                filter[0] = i;
                                roBlocks[i] = oSet.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oSet, filter);
                            }
                            lRet = ReturnCodes.Success;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5930");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            aliDxfCodes = null;
            alsFilter = null;
            filter = null;
            oSet = null;
            oCount = null;
            return lRet;
        }
        /// <summary>
        /// Creates a selection set named vsName and fills it by calling Select with voParams as the
        /// whole argument list: mode, two points, filter codes and filter values. A set of the same
        /// name is deleted first so that Add can take the name again. roSelSet is set only on
        /// Success.
        /// </summary>
        private ReturnCodes MakeSelectionSet(string vsName, object[] voParams, ref object roSelSet, ref string rsErr)
        {
            object oSelectionSets = null;
            object loSelSet = null;
            object[] lsParameter = null;
            ReturnCodes lRet = ReturnCodes.Failure;

            try
            {
                if (this.IsSelectionSetFound(vsName, 1, ref rsErr) != -1)
                {
                    oSelectionSets = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oSelectionSets != null)
                    {
                        //Declaring  a new Selection set
                        lsParameter = new object[1];
                        lsParameter[0] = vsName;
                        // Add returns the new, empty set; Select then fills it according to
                        // voParams.
                        loSelSet = oSelectionSets.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                        if (loSelSet != null)
                        {
                            // Select's own failures, such as a malformed filter, throw into the
                            // catch and leave roSelSet unchanged.
                            loSelSet.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, loSelSet, voParams);
                            roSelSet = loSelSet;
                            lRet = ReturnCodes.Success;
                        }
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6027");
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5991");
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            oSelectionSets = null;
            loSelSet = null;
            lsParameter = null;

            return lRet;
        }
        /// <summary>
        /// Returns the attribute references of oBlock when it is an attributed AcDbBlockReference.
        /// Anything else, including a reference without attributes, returns Failure without a
        /// message.
        /// </summary>
        private ReturnCodes GetAttributes(Object oBlock, ref object[] roAttribs, ref string rsErr)
        {
            object loTemp = null;
            ReturnCodes lret = ReturnCodes.Failure;

            try
            {
                //Get the name of the block and test if it is correct            
                loTemp = oBlock.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, oBlock, null);
                if (loTemp.Equals("AcDbBlockReference"))
                {
                    loTemp = oBlock.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, oBlock, null);
                    if (Convert.ToBoolean(loTemp))
                    {
                        // The COM array arrives as object[], so element access stays late-bound.
                        roAttribs = (object[])oBlock.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, oBlock, null);
                        if (roAttribs != null)
                        {
                            lret = ReturnCodes.Success;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            loTemp = null;
            return lret;
        }
        /// <summary>
        /// Finds the attribute with tag vsAttribName on oBlock, comparing trimmed and upper-cased.
        /// There are three outcomes: Success with roAttrib set; NoDocuments with a not-found
        /// message when the block has attributes but none with that tag; Failure when GetAttributes
        /// fails or an exception occurs. The loop doesn't stop at a match, so with duplicate tags
        /// roAttrib ends as the last one.
        /// </summary>
        private ReturnCodes GetAttribute(string vsAttribName, Object oBlock, ref Object roAttrib, ref string rsErr)
        {
            object[] Atts = null;
            int i, j;
            object loTemp = null;
            ReturnCodes lRet = ReturnCodes.Failure;
            int liFound = 0;
            try
            {
                if (this.GetAttributes(oBlock, ref Atts, ref rsErr) == ReturnCodes.Success)
                {
                    loTemp = Atts.Length;
                    if (loTemp != null)
                    {
                        i = Convert.ToInt32(loTemp);
                        for (j = 0; j < i; j++)
                        {
                            loTemp = Atts[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, Atts[j], null);
                            if (loTemp != null)
                            {
                                if (loTemp.ToString().Trim().ToUpper() == vsAttribName.Trim().ToUpper())
                                {
                                    liFound = 1;
                                    roAttrib = Atts[j];
                                    lRet = ReturnCodes.Success;
                                }
                            }
                        }
                        // liFound separates "has attributes but no such tag" from success. It is
                        // the only path that gives NoDocuments.
                        if (liFound == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5403");
                            lRet = ReturnCodes.NoDocuments;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;

            }
            Atts = null;
            loTemp = null;
            return lRet;
        }
        #endregion

        /// <summary>
        /// Adds a raster image at the insertion point of a given attribute on each matching block
        /// reference. Every reference from GetBlocks that has the tag gets its own image in model
        /// space, with scale 1 and rotation 0. Example: three references to block 'LOGO', each with
        /// tag 'IMG', give three images of vsPath. Success means at least one image was added.
        /// </summary>
        public ReturnCodes InsertImage(string vsBlockName, string vsAttribName, string vsPath, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            string lsBlockName = string.Empty;
            object[] loBlocks = null;
            object oAttrib = null;
            int i;
            object[] param = new object[4];
            double[] loPoint = new double[3];
            object oTemp = null;
            object oAcadSpace = null;

            try
            {
                // As in SetAttributeValue, an empty name means every block.
                if (vsBlockName == "*" || vsBlockName == string.Empty)
                {
                    lsBlockName = "*";
                }
                else
                {
                    lsBlockName = vsBlockName;
                }

                if (this.GetBlocks(lsBlockName, ref loBlocks, ref rsErr) == ReturnCodes.Success)
                {
                    for (i = 0; i < loBlocks.Length; i++)
                    {

                        // References without the tag are skipped. GetAttribute's not-found message
                        // then stays in rsErr even if a later reference succeeds.
                        if (this.GetAttribute(vsAttribName, loBlocks[i], ref oAttrib, ref rsErr) == ReturnCodes.Success)
                        {
                            oTemp = oAttrib.GetType().InvokeMember("InsertionPoint", BindingFlags.GetProperty, null, oAttrib, null);
                            if (oTemp != null)
                            {
                                // InsertionPoint comes back as a double array of x, y and z, which
                                // AddRaster takes directly as its point.
                                loPoint = (double[])oTemp;
                                param[0] = vsPath;
                                param[1] = loPoint;
                                param[2] = 1;
                                param[3] = 0;
                                // ModelSpace is fetched again for every match. The index 0 is
                                // ignored for model space.
                                if (this.GetAcadSpace(AcadSpace.AcadModelSpace, 0, ref oAcadSpace, ref rsErr) == ReturnCodes.Success)
                                {
                                    // AddRaster takes file, point, scale factor and rotation. The
                                    // new image it returns is not kept.
                                    oTemp = oAcadSpace.GetType().InvokeMember("AddRaster", BindingFlags.InvokeMethod, null, oAcadSpace, param);
                                    lRet = ReturnCodes.Success;
                                }
                            }
                            else
                            {
                                rsErr = WMsg.MsgManager.GetMessage("M_5852");
                            }
                        }
                    }

                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            loBlocks = null;
            oAttrib = null;
            param = null;
            loPoint = null;
            oTemp = null;
            oAcadSpace = null;
            return lRet;
        }

        /// <summary>
        /// Inserts the drawing at vsBlockPath as a block, into model space or into the paper space
        /// of a chosen layout. Inputs that are missing or malformed get defaults: a point without
        /// exactly three values becomes the origin, a scale without three values becomes 1,1,1, and
        /// a rotation outside 0 to 360 becomes 0. When references named after the file already
        /// exist, the block name is passed so the definition in the drawing is used; otherwise the
        /// full path is passed so AutoCAD reads the file.
        /// </summary>
        public ReturnCodes InsertBlock(AcadSpace viSpace, int viSpaceIndex, string vsBlockPath, double[] vdInsPoint, double[] vdScale, double vdRotation, string vsPassword, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            int liTotalLayout = 0;
            string lsFileName = string.Empty;
            object[] loBlocks = null;
            object[] args = new object[7];
            object[] lsParameters = new object[1];
            object loTemp = null;
            object loObject = null;

            try
            {
                // The file must exist on disk even when a block of that name is already in the
                // drawing and the path itself won't be passed.
                if (!File.Exists(vsBlockPath))
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6937");
                }
                else
                {
                    if (this.moActiveDoc != null)
                    {
                        // Example: {10, 20} has two values and is replaced by {0, 0, 0}; {10, 20,
                        // 0} is used as given.
                        if (vdInsPoint == null || vdInsPoint.Length != 3)
                        {
                            vdInsPoint = new double[3];
                            vdInsPoint[0] = 0;
                            vdInsPoint[1] = 0;
                            vdInsPoint[2] = 0;
                        }
                        if (vdScale == null || vdScale.Length != 3)
                        {
                            vdScale = new double[3];
                            vdScale[0] = 1;
                            vdScale[1] = 1;
                            vdScale[2] = 1;
                        }
                        // Example: 400 and -15 both become 0, while 90 and 360 pass unchanged.
                        if (vdRotation > 360 || vdRotation < 0)
                        {
                            vdRotation = 0;
                        }
                        // args follows InsertBlock's parameter order: point, name or path (set
                        // below), X, Y and Z scale, rotation, password.
                        args[0] = vdInsPoint;
                        args[2] = vdScale[0];
                        args[3] = vdScale[1];
                        args[4] = vdScale[2];
                        args[5] = vdRotation;
                        args[6] = vsPassword;
                        lsFileName = Path.GetFileName(vsBlockPath);
                        // Example: 'Frame.dwg' has the extension '.dwg' at index 5, so the name
                        // becomes 'Frame'. A file with no extension has an empty extension, found
                        // at index 0, which yields an empty name.
                        lsFileName = lsFileName.Substring(0, lsFileName.IndexOf(Path.GetExtension(lsFileName)));
                        //check if the file is already inserted
                        if (this.GetBlocks(lsFileName, ref loBlocks, ref rsErr) == ReturnCodes.Success)
                        {
                            // GetBlocks succeeds with an empty array when no reference exists yet,
                            // which selects the path branch. If GetBlocks fails, for example with
                            // no document, nothing is inserted and its error is appended to a
                            // message.
                            if (loBlocks != null && loBlocks.Length > 0)
                            {
                                args[1] = lsFileName;
                            }
                            else
                            {
                                // With the full path, AutoCAD loads the drawing file as the block
                                // definition.
                                args[1] = vsBlockPath;
                            }
                            //check if it has to be inserted in model space or paper space
                            if (viSpace == AcadSpace.AcadModelSpace)
                            {
                                loObject = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                                // The new reference that InsertBlock returns is kept only in a
                                // local.
                                loObject = loObject.GetType().InvokeMember("InsertBlock", BindingFlags.InvokeMethod, null, loObject, args);
                                lRet = ReturnCodes.Success;
                            }
                            else
                            {
                                //get layouts in the document
                                object loLayouts = this.moActiveDoc.GetType().InvokeMember("Layouts", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                                loTemp = loLayouts.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, loLayouts, null);
                                if (loTemp != null)
                                {
                                    liTotalLayout = Convert.ToInt32(loTemp);
                                }
                                else
                                {
                                    liTotalLayout = 0;
                                }
                                // Example: with a Layouts Count of 3, the test allows viSpaceIndex
                                // up to 1; an index of 2 or more fails with a message.
                                if (viSpaceIndex <= liTotalLayout - 2)
                                {
                                    lsParameters[0] = viSpaceIndex;
                                    loTemp = loLayouts.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, loLayouts, lsParameters);
                                    lsParameters[0] = loTemp;
                                    // Setting ActiveLayout to the chosen layout makes the next
                                    // PaperSpace read refer to that layout's paper space.
                                    loTemp = this.moActiveDoc.GetType().InvokeMember("ActiveLayout", BindingFlags.SetProperty, null, this.moActiveDoc, lsParameters);
                                    loTemp = this.moActiveDoc.GetType().InvokeMember("PaperSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                                    loObject = loTemp.GetType().InvokeMember("InsertBlock", BindingFlags.InvokeMethod, null, loTemp, args);
                                    lRet = ReturnCodes.Success;
                                }
                                else
                                {
                                    rsErr = WMsg.MsgManager.GetMessage("M_6953");
                                }
                            }
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5956") + rsErr;
                        }
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6447");
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }

            loBlocks = null;
            args = null;
            lsParameters = null;
            loTemp = null;
            loObject = null;

            return lRet;
        }
        /// <summary>
        /// Builds a select-all selection set named W_TESTSET_, deleting any earlier one first, and
        /// walks it. For each block reference it reads IsXRef and appends it to a local list
        /// separated by newlines.
        /// </summary>
        public int TestSelectionSet()
        {
            int liret = -1;
            object[] lsParameter;
            object oSelectionSets = null;
            object oCount = null;
            object oBlock = null;
            int i, liFound;
            string lsAuditList = string.Empty;

            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    lsParameter = new object[1];
                    lsParameter[0] = "W_TESTSET_";
                    // Any W_TESTSET_ left from an earlier run is deleted first so that Add can
                    // take the name.
                    liFound = this.IsSelectionSetFound("W_TESTSET_", 1, ref lsAuditList);
                    if (liFound != -1)
                    {
                        oSelectionSets = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                        if (oSelectionSets != null)
                        {
                            // oSelectionSets now holds the newly added set, so the Select, Count
                            // and Item calls below act on the set rather than on the collection.
                            oSelectionSets = oSelectionSets.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                            lsParameter = new object[5];
                            lsParameter[0] = SelectionMode.acSelectionSetAll;
                            lsParameter[1] = Type.Missing;
                            lsParameter[2] = Type.Missing;
                            lsParameter[3] = Type.Missing;
                            lsParameter[4] = Type.Missing;

                            //Selecting all the objects in the current document.
                            oSelectionSets.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                            if (oSelectionSets != null)
                            {
                                oCount = oSelectionSets.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oSelectionSets, null);
                                if (oCount != null)
                                {
                                    int licnt = Convert.ToInt32(oCount.ToString());
                                    for (i = 0; i < licnt; i++)
                                    {
                                        lsParameter = new object[1];
                                        lsParameter[0] = i;
                                        oBlock = oSelectionSets.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oSelectionSets, lsParameter);
                                        oCount = oBlock.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, oBlock, null);
                                        // Only block references add an entry.
                                        if (oCount.Equals("AcDbBlockReference"))
                                        {
                                            oCount = oBlock.GetType().InvokeMember("IsXRef", BindingFlags.GetProperty, null, oBlock, null);
                                            if (oCount != null)
                                            {
                                                lsAuditList = lsAuditList + '\n' + oCount.ToString();
                                            }
                                        }


                                    }

                                }
                            }

                        }
                        else
                        {
                            lsAuditList = WMsg.MsgManager.GetMessage("M_5914");
                        }
                    }

                }
            }
            catch (Exception e)
            {
                lsAuditList = e.ToString();
            }

            return liret;
        }

        #region "Refereces"
        /// <summary>
        /// Builds a two-table DataSet describing the current drawing and its external references.
        /// The steps run in a fixed order: create the schema (replacing whatever rDSXrefs held),
        /// fill FILES from the file dependencies, flag first-level references, then add GENEALOGY
        /// parent-child pairs by walking each reference's own database. Later steps look files up
        /// by FILE_NAME, so each needs the rows of the one before. The chain stops at the first
        /// step that doesn't return Success.
        /// </summary>
        public ReturnCodes GetXrefs(ref DataSet rDSXrefs, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            string lsRootName = string.Empty;
            object oDB;
            if (this.moAcadApp != null && this.moActiveDoc != null)
            {
                // MakeXrefDataSet assigns a new DataSet to rDSXrefs, so the caller's reference is
                // replaced even if a later step fails.
                if (this.MakeXrefDataSet(ref rDSXrefs, ref rsErr) == ReturnCodes.Success)
                {
                    if (this.GetListOfAllXrefs(ref rDSXrefs, ref rsErr) == ReturnCodes.Success)
                    {
                        if (this.GetListOfFirstLevelXrefs(ref rDSXrefs, ref rsErr) == ReturnCodes.Success)
                        {
                            // The Database and Name reads here are not inside a try, so exceptions
                            // from them reach the caller.
                            oDB = this.moActiveDoc.GetType().InvokeMember("Database", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                            if (oDB != null)
                            {
                                //Get Root name
                                object oPath = this.moActiveDoc.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                                if (oPath != null)
                                {
                                    lsRootName = oPath.ToString();
                                    //set parent child relation
                                    if (this.GetXrefRelation(ref rDSXrefs, ref rsErr) == ReturnCodes.Success)
                                    {
                                        lRet = ReturnCodes.Success;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lRet;
        }
        /// <summary>
        /// Adds the root drawing as SL_NO 1 with IS_ROOT 1, then one row per distinct
        /// external-reference file named in the database's FileDependencies. Files are keyed by
        /// file name alone: a second dependency with the same name, even from another folder, adds
        /// no row. SL_NO counts up only for rows actually added. Example: root 'site.dwg' with
        /// dependencies 'grid.dwg', 'grid.dwg' and 'walls.dwg' gives rows 1, 2 and 3.
        /// </summary>
        private ReturnCodes GetListOfAllXrefs(ref DataSet rDSXrefs, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            string lsXrefPath = string.Empty;
            object oDB=null;
            object loValue = null;
            object oFileDependencies = null;
            object oTemp=null;
            string lsFullName = string.Empty;
            string lsRootName = string.Empty;
            string lsRootpath = string.Empty;
            object[] lsParameter;
            int checkFlag = 0;
            int i;
            DataRow rDr;
            String SourceFileName;
            int licount = -1;
            int liSlNo = 1;
            DataRow[] lrTemp=null; 
            try
            {
                // Name is the drawing's file name and Path its folder; the root row needs both.
                oTemp = this.moActiveDoc.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oTemp != null)
                {
                    lsRootName =oTemp.ToString();
                }
                oTemp = this.moActiveDoc.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oTemp != null)
                {
                    lsRootpath = oTemp.ToString();
                }
                //Get the database of the root file
                oDB = this.moActiveDoc.GetType().InvokeMember("Database", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                // A document with an empty Name or Path stops here with a message, before any row
                // is added.
                if (oDB != null && lsRootName != string.Empty && lsRootpath != string.Empty)
                {
                    //Get the File Dependecies
                    oFileDependencies = oDB.GetType().InvokeMember("FileDependencies", BindingFlags.GetProperty, null, oDB, null);
                    if (oFileDependencies != null)
                    {
                        oTemp = oFileDependencies.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oFileDependencies, null);
                        if (oTemp != null)
                        {
                            licount = Convert.ToInt32(oTemp.ToString());
                            lsParameter = new object[1];
                            // The root row is added before any dependency, so it takes SL_NO 1 and
                            // wins any name clash with a dependency of the same file name.
                            rDr = rDSXrefs.Tables["FILES"].NewRow();
                            rDr["SL_NO"] = liSlNo++;
                            rDr["FILE_NAME"] = lsRootName;
                            // Example: Path 'C:\work' and Name 'site.dwg' give 'C:\work\site.dwg'.
                            // GetFullPath also normalises separators and relative parts.
                            rDr["FILE_PATH"] = Path.GetFullPath(lsRootpath + @"\" + lsRootName);
                            rDr["IS_ROOT"] = 1;
                            rDr["WRENCH_STATUS"] = 0;
                            rDr["IS_FIRST_LEVEL"] = 0;
                            rDr["MESSAGE"] = "";
                            rDr["READ_STATUS"] = 1;
                            rDr["HAS_CHILD"] = 0;
                            rDr["IDOC_ID"] = 0;
                            rDr["REVISION_NO"] = 0;
                            rDr["REQUIRED"] = 1;
                            rDSXrefs.Tables["FILES"].Rows.Add(rDr);
                            // The loop runs from 1 to Count inclusive, unlike the 0-based loops
                            // over model space.
                            for (i = 1; i <= licount; i++)
                            {
                                lsParameter[0] = i;
                                oTemp = oFileDependencies.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oFileDependencies, lsParameter);
                                if (oTemp != null)
                                {
                                    loValue = oTemp.GetType().InvokeMember("Feature", BindingFlags.GetProperty, null, oTemp, null);
                                    // Only dependencies whose Feature is exactly 'Acad:XRef' are
                                    // taken; every other kind of dependency is skipped.
                                    if (loValue != null && loValue.ToString().Equals("Acad:XRef"))
                                    {
                                        loValue = oTemp.GetType().InvokeMember("FullFileName", BindingFlags.GetProperty, null, oTemp, null);
                                        if (loValue != null)
                                        {
                                            lsXrefPath = oTemp.GetType().InvokeMember("FoundPath", BindingFlags.GetProperty, null, oTemp, null).ToString().Trim();
                                            lsFullName = loValue.ToString().Trim();
                                            // FoundPath is used only when it names an existing
                                            // folder. It is joined to the file name without adding
                                            // a separator, so it has to end in one: 'D:\refs\'
                                            // plus 'grid.dwg' gives 'D:\refs\grid.dwg'. Otherwise
                                            // the stored FullFileName is used as is.
                                            if (lsXrefPath == string.Empty || !Directory.Exists(lsXrefPath))
                                            {
                                                lsXrefPath = lsFullName;
                                            }
                                            else
                                            {
                                                lsXrefPath = Path.GetFullPath(lsXrefPath + Path.GetFileName(lsFullName));
                                            }
                                            // SourceFileName is the key for every later lookup in
                                            // FILES, both by GetIndex and by the first-level
                                            // flagging.
                                            SourceFileName = Path.GetFileName(lsFullName);
                                            if (rDSXrefs.Tables["FILES"].Rows.Count > 0)
                                            {
                                                // Single quotes are doubled so that a name like
                                                // plan's.dwg forms the valid expression FILE_NAME
                                                // ='plan''s.dwg'. The compare follows the table's
                                                // CaseSensitive setting, which is off by default.
                                                lrTemp = rDSXrefs.Tables["FILES"].Select("FILE_NAME ='" + SourceFileName.Replace("'", "''") + "'");
                                                if (lrTemp.Length > 0)
                                                {
                                                    // A file first recorded as missing gets its path
                                                    // replaced when this later dependency points to a
                                                    // file that exists.
                                                    if (Convert.ToInt32(lrTemp[0]["READ_STATUS"].ToString()) == 0 && File.Exists(lsXrefPath))
                                                    {
                                                        lrTemp[0]["FILE_PATH"] = lsXrefPath;
                                                        rDSXrefs.Tables["FILES"].AcceptChanges();
                                                    }
                                                    // continue skips adding a row; it doesn't stop the
                                                    // scan.
                                                    continue;
                                                }
                                            }
                                            rDr = rDSXrefs.Tables["FILES"].NewRow();

                                            rDr["SL_NO"] = liSlNo++;
                                            rDr["FILE_NAME"] = SourceFileName;
                                            rDr["FILE_PATH"] = lsXrefPath;
                                            rDr["IS_ROOT"] = 0;
                                            rDr["WRENCH_STATUS"] = 0;
                                            rDr["IS_FIRST_LEVEL"] = 0;
                                            // A path that doesn't exist still gets a row, with
                                            // READ_STATUS 0 and a message, so callers can list
                                            // missing references.
                                            if (!File.Exists(lsXrefPath))
                                            {
                                                rDr["MESSAGE"] = "The XREF file is not existing in the path";
                                                rDr["READ_STATUS"] = 0;
                                            }
                                            else
                                            {
                                                rDr["MESSAGE"] = "";
                                                rDr["READ_STATUS"] = 1;
                                            }
                                            rDr["HAS_CHILD"] = 0;
                                            rDr["IDOC_ID"] = 0;
                                            rDr["REVISION_NO"] = 0;
                                            rDr["REQUIRED"] = 1;
                                            rDSXrefs.Tables["FILES"].Rows.Add(rDr);
                                        }
                                        else
                                        {
                                            // A reference without FullFileName stops the scan. The
                                            // rows added so far are kept and committed, but the
                                            // result is Failure.
                                            rsErr = WMsg.MsgManager.GetMessage("M_6066");
                                            checkFlag = 1;
                                            break;
                                        }
                                    }
                                }
                            }
                            rDSXrefs.AcceptChanges();
                            if (checkFlag == 0)
                            {
                                lRet = ReturnCodes.Success;
                            }
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5967");
                        }
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6532");
                        lRet = ReturnCodes.NoDocuments;
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5818");
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Creates FILES, one row per drawing, keyed by the SL_NO that GetListOfAllXrefs assigns,
        /// and GENEALOGY, where each row pairs a parent SL_NO with a child SL_NO. No keys or
        /// relations are declared, so unique SL_NO values and unique GENEALOGY pairs depend
        /// entirely on the code that adds rows.
        /// </summary>
        private ReturnCodes MakeXrefDataSet(ref DataSet rDSXrefs, ref string rsErr)
        {
            DataTable rDt;
            DataTable rDtGene;

            ReturnCodes lRet = ReturnCodes.Failure;
            try
            {
                rDSXrefs = new DataSet();
                // Every other xref method and the callers index these table and column names by
                // string, so renaming one here breaks them at run time.
                rDt = rDSXrefs.Tables.Add("FILES");
                rDt.Columns.Add("SL_NO", typeof(Int32));
                rDt.Columns.Add("READ_STATUS", typeof(Int32));
                rDt.Columns.Add("FILE_NAME", typeof(String));
                rDt.Columns.Add("FILE_PATH", typeof(String));
                rDt.Columns.Add("IS_ROOT", typeof(Int32));
                rDt.Columns.Add("WRENCH_STATUS", typeof(Int32));
                rDt.Columns.Add("IS_FIRST_LEVEL", typeof(Int32));
                rDt.Columns.Add("MESSAGE", typeof(String));
                rDt.Columns.Add("HAS_CHILD", typeof(Int32));
                rDt.Columns.Add("IDOC_ID", typeof(Int32));
                rDt.Columns.Add("REVISION_NO", typeof(Int32));
                rDt.Columns.Add("REQUIRED", typeof(Int32));


                rDtGene = rDSXrefs.Tables.Add("GENEALOGY");
                rDtGene.Columns.Add("PARENT_SL_NO", typeof(Int32));
                rDtGene.Columns.Add("CHILD_SL_NO", typeof(Int32));
                rDSXrefs.AcceptChanges();
                lRet = ReturnCodes.Success;
            }
            catch (Exception e)
            {
                // The message found by key is put in front of the exception text.
                rsErr = WMsg.MsgManager.GetMessage("M_5901") + e.Message;
            }
            return lRet;
        }
        /// <summary>
        /// Sets IS_FIRST_LEVEL to 1 on FILES rows whose file name matches the Path of an INSERT
        /// entity in the current drawing, that is, references placed directly in it. It builds the
        /// shared C_SSET_NAME selection set with a type filter on 'insert'. Entities that have no
        /// Path, plain block references among them, throw on the read and are skipped by the inner
        /// catch. All other exceptions are swallowed and give Failure.
        /// </summary>
        private ReturnCodes GetListOfFirstLevelXrefs(ref DataSet rdsXrefs, ref string rsErr)
        {
            object[] lsParameter;
            object oSet=null,oTemp=null,oEnt=null;
            object oValue = null;
            short[] SetFilter = new short[1];
            object[] SetFilterKey = new object[1];
            int licount;
            int i;
            string SourceFileName;
            DataRow[] lrTemp;
            ReturnCodes lRet = ReturnCodes.Failure;
            // Group code 0 with the value 'insert' limits the select-all to block inserts,
            // external references included.
            SetFilter[0] = 0;
            SetFilterKey[0] = "insert";

            try 
	        {
                // Any leftover set under the shared name, for example from GetBlocks, is deleted
                // first.
                if (this.IsSelectionSetFound(C_SSET_NAME, 1, ref rsErr) != -1)
                {
                    oSet = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oSet != null)
                    {
                        //Create a Selection Set
                        lsParameter = new object[1];
                        lsParameter[0] = C_SSET_NAME;
                        // oTemp holds the new set, which the Select below fills.
                        oTemp = oSet.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oSet, lsParameter);


                        //Select all online blocks in model space and make it a Selection Set
                        lsParameter = new object[5];
                        lsParameter[0] = SelectionMode.acSelectionSetAll;
                        lsParameter[1] = Type.Missing;
                        lsParameter[2] = Type.Missing;
                        lsParameter[3] = SetFilter;
                        lsParameter[4] = SetFilterKey;
                        // Select is called on the set just added, not on the collection, so the
                        // selection fills C_SSET_NAME.
                        oTemp.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, oTemp, lsParameter);

                        if (oTemp != null)
                        {
                            oEnt = oTemp.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oTemp, null);
                            if (oEnt != null)
                            {
                                licount = Convert.ToInt32(oEnt.ToString());
                                for (i = 0; i < licount; i++)
                                {

                                    lsParameter = new object[1];
                                    lsParameter[0] = i;
                                    oEnt = oTemp.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTemp, lsParameter);
                                    if (oEnt != null)
                                    {
                                        try
                                        {
                                            // Path is read late-bound; entity types without it
                                            // throw and land in the empty catch.
                                            oValue = oEnt.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, oEnt, null);
                                            if (oValue != null)
                                            {
                                                // rsErr serves as scratch for each path, so after a
                                                // run it holds the last path read rather than an
                                                // error.
                                                rsErr = oValue.ToString();
                                                SourceFileName = Path.GetFileName(rsErr);
                                                lrTemp = rdsXrefs.Tables["FILES"].Select("FILE_NAME = '" + SourceFileName.Replace("'", "''") + "'");
                                                if (lrTemp.Length > 0)
                                                {
                                                    lrTemp[0]["IS_FIRST_LEVEL"] = 1;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                // Success is reached once every entity has been visited, whether
                                // or not any row matched.
                                lRet = ReturnCodes.Success;
                                rdsXrefs.AcceptChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return lRet;
        }

        /// <summary>
        /// Walks the root database's Blocks collection. For each block definition that is an
        /// external reference, it works out the file name and passes that reference's own database
        /// to GetXrefRelationNested, which records the references it contains. No GENEALOGY row
        /// links the root to its direct references; IS_FIRST_LEVEL marks those, so pairs start one
        /// level down. The first failure stops the walk with Failure, and exceptions, nested ones
        /// included, are swallowed with the same result.
        /// </summary>
        private ReturnCodes GetXrefRelation(ref DataSet rdsXrefs, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object oDB=null;
            object oBlocks = null;
            object oTemp=null;
            object[] lsParameter;
            string SourceFileName;
            int check = 1;
            int numBlocks = -1;
            int i;
            string versionsubst = string.Empty;
            try
            {
                //Get the database of the root file
                oDB = this.moActiveDoc.GetType().InvokeMember("Database", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oDB != null)
                {
                    oBlocks = oDB.GetType().InvokeMember("Blocks", BindingFlags.GetProperty, null, oDB, null);
                    if (oBlocks != null)
                    {
                        oTemp = oBlocks.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oBlocks, null);
                        if (oTemp != null)
                        {
                            numBlocks = Convert.ToInt32(oTemp.ToString());
                            lsParameter = new object[1];
                            for (i = 0; i < numBlocks; i++)
                            {
                                lsParameter[0] = i;
                                // oDB is reused for each block and then for its XRefDatabase. The
                                // collection stays in oBlocks, so the loop is unaffected.
                                oDB = oBlocks.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oBlocks, lsParameter);
                                if (oDB != null)
                                {
                                    oTemp = oDB.GetType().InvokeMember("IsXref", BindingFlags.GetProperty, null, oDB, null);
                                    // IsXref arrives as a boxed bool whose ToString is 'True' or
                                    // 'False', so this tests for true.
                                    if (oTemp.ToString().Equals("True"))
                                    {
                                        // The application version is read again for each external
                                        // reference.
                                        oTemp = this.moAcadApp.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, this.moAcadApp, null);
                                        if (oTemp != null)
                                        {
                                            versionsubst = oTemp.ToString();
                                            // The major version is the text before the first dot:
                                            // '17.2s' gives 17 and takes the Path branch, while
                                            // '16.1s' gives 16 and takes the Name branch.
                                            if (Convert.ToInt32(versionsubst.Substring(0, versionsubst.IndexOf("."))) < 17)
                                            {
                                                oTemp = oDB.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, oDB, null);
                                                if (oTemp != null)
                                                {
                                                    SourceFileName = oTemp.ToString();
                                                    if (SourceFileName != "")
                                                    {
                                                        // Example: block 'grid' becomes 'grid.dwg' and is
                                                        // looked up in FILES by that name. If no row
                                                        // matches, the nested call fails and the walk ends.
                                                        SourceFileName = SourceFileName + ".dwg";
                                                        // A null XRefDatabase skips the nested walk for that
                                                        // reference without failing.
                                                        oDB = oDB.GetType().InvokeMember("XRefDatabase", BindingFlags.GetProperty, null, oDB, null);
                                                        if (oDB != null)
                                                        {
                                                            if (this.GetXrefRelationNested(SourceFileName, oDB, ref rdsXrefs, ref rsErr) == ReturnCodes.Failure)
                                                            {
                                                                check = 0;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        rsErr = WMsg.MsgManager.GetMessage("M_6066");
                                                        check = 0;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    rsErr = WMsg.MsgManager.GetMessage("M_6066");
                                                    check = 0;
                                                    break;
                                                }
                                            }
                                            else
                                            {

                                                // Only the file name of the reference's path is
                                                // kept, matching how FILES rows are named.
                                                oTemp = oDB.GetType().InvokeMember("path", BindingFlags.GetProperty, null, oDB, null);
                                                if (oTemp != null)
                                                {
                                                    SourceFileName = Path.GetFileName(oTemp.ToString());
                                                    oDB = oDB.GetType().InvokeMember("XRefDatabase", BindingFlags.GetProperty, null, oDB, null);
                                                    if (oDB != null)
                                                    {
                                                        if (this.GetXrefRelationNested(SourceFileName, oDB, ref rdsXrefs, ref rsErr) == ReturnCodes.Failure)
                                                        {
                                                            check = 0;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    rsErr = WMsg.MsgManager.GetMessage("M_6066");
                                                    check = 0;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if(check==1)
                            {
                                lRet=ReturnCodes.Success;
                            }
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5967");
                        }
                    }
                    else
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6532");
                        lRet = ReturnCodes.NoDocuments;
                    }
                }
                else
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5818");
                }
            }
            catch (Exception)
            {
            }
            return lRet;
        }
        /// <summary>
        /// For the drawing named vsParentName, records a GENEALOGY row to each external reference
        /// inside voAcadDB, then recurses into that reference's database with the child as the new
        /// parent. Both names must already be FILES rows: a missing parent gives Failure with no
        /// message, a missing child gives Failure with a message. Example: FILES holds root 1,
        /// 'a.dwg' 2 and 'b.dwg' 3; if a.dwg contains b.dwg, the call for 'a.dwg' adds (2, 3) and
        /// then walks b.dwg with parent 3.
        /// </summary>
        private ReturnCodes GetXrefRelationNested(string vsParentName, object voAcadDB, ref DataSet rdsXrefs, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object oDB = null;
            object oBlocks = null;
            object oTemp = null;
            string lsPath = string.Empty;
            object[] lsParameter;
            string SourceFileName;
            int check = 1;
            int liParentSLno, liChildSlNO;
            int numBlocks = -1;
            int i;
            string versionsubst = string.Empty;
            DataRow rDr;
            DataRow[] lrTemp=null;
            if (voAcadDB != null)
            {
                // When the parent isn't in FILES, the call returns Failure before reading any
                // block.
                liParentSLno = this.GetIndex(vsParentName, ref rdsXrefs);
                if (liParentSLno != -1)
                {
                    oBlocks = voAcadDB.GetType().InvokeMember("Blocks", BindingFlags.GetProperty, null, voAcadDB, null);
                    if (oBlocks != null)
                    {
                        oTemp = oBlocks.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oBlocks, null);
                        if (oTemp != null)
                        {
                            numBlocks = Convert.ToInt32(oTemp.ToString());
                            lsParameter = new object[1];
                            for (i = 0; i < numBlocks; i++)
                            {
                                lsParameter[0] = i;
                                oDB = oBlocks.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oBlocks, lsParameter);
                                if (oDB != null)
                                {
                                    oTemp = oDB.GetType().InvokeMember("IsXref", BindingFlags.GetProperty, null, oDB, null);
                                    // A null IsXref is treated as not being a reference.
                                    if (oTemp != null && oTemp.ToString().Equals("True"))
                                    {
                                        oTemp = this.moAcadApp.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, this.moAcadApp, null);
                                        if (oTemp != null)
                                        {
                                            versionsubst = oTemp.ToString();
                                            if (Convert.ToInt32(versionsubst.Substring(0, versionsubst.IndexOf("."))) < 17)
                                            {
                                                oTemp = oDB.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, oDB, null);
                                                if (oTemp != null)
                                                {
                                                    SourceFileName = oTemp.ToString();
                                                    if (SourceFileName != "")
                                                    {
                                                        SourceFileName = SourceFileName + ".dwg";
                                                        liChildSlNO = this.GetIndex(SourceFileName, ref rdsXrefs);
                                                        if (liChildSlNO != -1)
                                                        {
                                                            // A pair already present is not added again, so a
                                                            // file referenced twice under the same parent
                                                            // appears once. The recursion still runs for it.
                                                            lrTemp = rdsXrefs.Tables["GENEALOGY"].Select("PARENT_SL_NO =" + liParentSLno + " AND CHILD_SL_NO =" + liChildSlNO);
                                                            if (lrTemp.Length == 0)
                                                            {
                                                                rDr = rdsXrefs.Tables["GENEALOGY"].NewRow();
                                                                rDr["PARENT_SL_NO"] = liParentSLno;
                                                                rDr["CHILD_SL_NO"] = liChildSlNO;
                                                                rdsXrefs.Tables["GENEALOGY"].Rows.Add(rDr);
                                                                // AcceptChanges after each added pair commits
                                                                // GENEALOGY as it grows.
                                                                rdsXrefs.AcceptChanges();
                                                            }
                                                            oDB = oDB.GetType().InvokeMember("XRefDatabase", BindingFlags.GetProperty, null, oDB, null);
                                                            if (oDB != null)
                                                            {
                                                                // The child's name goes down as the next parent. A
                                                                // failure at any depth unwinds through every level
                                                                // above it.
                                                                if (this.GetXrefRelationNested(SourceFileName, oDB, ref rdsXrefs, ref rsErr) == ReturnCodes.Failure)
                                                                {
                                                                    check = 0;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            rsErr = WMsg.MsgManager.GetMessage("M_5955");
                                                            check = 0;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        rsErr = WMsg.MsgManager.GetMessage("M_6020");
                                                        check = 0;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    rsErr = WMsg.MsgManager.GetMessage("M_6020");
                                                    check = 0;
                                                    break;
                                                }

                                            }
                                            else
                                            {

                                                oTemp = oDB.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, oDB, null);
                                                if (oTemp != null)
                                                {
                                                    lsPath = Path.GetFileName(oTemp.ToString());
                                                    SourceFileName = Path.GetFileName(lsPath);

                                                    liChildSlNO = this.GetIndex(SourceFileName, ref rdsXrefs);
                                                    if (liChildSlNO != -1)
                                                    {
                                                        lrTemp = rdsXrefs.Tables["GENEALOGY"].Select("PARENT_SL_NO =" + liParentSLno + " AND CHILD_SL_NO =" + liChildSlNO);
                                                        if (lrTemp.Length == 0)
                                                        {
                                                            rDr = rdsXrefs.Tables["GENEALOGY"].NewRow();
                                                            rDr["PARENT_SL_NO"] = liParentSLno;
                                                            rDr["CHILD_SL_NO"] = liChildSlNO;
                                                            rdsXrefs.Tables["GENEALOGY"].Rows.Add(rDr);
                                                            rdsXrefs.AcceptChanges();
                                                        }
                                                        oDB = oDB.GetType().InvokeMember("XRefDatabase", BindingFlags.GetProperty, null, oDB, null);
                                                        if (oDB != null)
                                                        {
                                                            if (this.GetXrefRelationNested(SourceFileName, oDB, ref rdsXrefs, ref rsErr) == ReturnCodes.Failure)
                                                            {
                                                                check = 0;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        rsErr = WMsg.MsgManager.GetMessage("M_5955");
                                                        check = 0;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    rsErr = WMsg.MsgManager.GetMessage("M_6020");
                                                    check = 0;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A block that can't be read stops this walk with a message.
                                    // The root-level walk in GetXrefRelation skips such a block
                                    // instead.
                                    rsErr = WMsg.MsgManager.GetMessage("M_5937");
                                    check = 0;
                                    break;
                                }

                            }
                            if (check == 1)
                            {
                                lRet = ReturnCodes.Success;
                            }
                        }
                    }
                }
            }
            return lRet;
        }
        /// <summary>
        /// Returns the SL_NO of the first FILES row with this FILE_NAME, or -1 when there is none.
        /// Quotes are doubled for the filter expression, as elsewhere.
        /// </summary>
        private int GetIndex(string vsFileName, ref DataSet rdsXrefs)
        {
            int liSlno = -1;
            // GetListOfAllXrefs adds each file name once, so the first row is the only one.
            DataRow[] lrTemp = rdsXrefs.Tables["FILES"].Select("FILE_NAME = '" + vsFileName.Replace("'", "''") + "'");
            if (lrTemp.Length > 0)
            {
                liSlno = Convert.ToInt32(lrTemp[0]["SL_NO"].ToString());
            }
            return liSlno;
        }
        /// <summary>
        /// Reports Success as soon as one file dependency of the current document has the
        /// 'Acad:XRef' feature, and Failure otherwise, including for a document with an empty Name
        /// or Path. Every exception is swallowed and rsErr is never written, so a Failure can mean
        /// either "no references" or "couldn't check".
        /// </summary>
        public ReturnCodes HasXrefs(ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object oDB = null;
            object loValue = null;
            object oFileDependencies = null;
            object oTemp = null;
            string lsRootName = string.Empty;
            string lsRootpath = string.Empty;
            object[] lsParameter;
            int i;
            int licount = -1;
            try
            {
                // moActiveDoc isn't checked for null; the resulting exception is swallowed and the
                // call returns Failure.
                oTemp = this.moActiveDoc.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oTemp != null)
                {
                    lsRootName = oTemp.ToString();
                }
                oTemp = this.moActiveDoc.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oTemp != null)
                {
                    lsRootpath = oTemp.ToString();
                }
                oDB = this.moActiveDoc.GetType().InvokeMember("Database", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                if (oDB != null && lsRootName != string.Empty && lsRootpath != string.Empty)
                {
                    oFileDependencies = oDB.GetType().InvokeMember("FileDependencies", BindingFlags.GetProperty, null, oDB, null);
                    if (oFileDependencies != null)
                    {
                        oTemp = oFileDependencies.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oFileDependencies, null);
                        if (oTemp != null)
                        {
                            licount = Convert.ToInt32(oTemp.ToString());
                            lsParameter = new object[1];
                            // Same 1-to-Count walk as GetListOfAllXrefs.
                            for (i = 1; i <= licount; i++)
                            {
                                lsParameter[0] = i;
                                oTemp = oFileDependencies.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oFileDependencies, lsParameter);
                                if (oTemp != null)
                                {
                                    loValue = oTemp.GetType().InvokeMember("Feature", BindingFlags.GetProperty, null, oTemp, null);
                                    if (loValue != null && loValue.ToString().Equals("Acad:XRef"))
                                    {
                                        // The first reference found ends the scan.
                                        return ReturnCodes.Success;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return lRet;
        }
        /// <summary>
        /// Strips the folder from the Path of every INSERT entity that has one, leaving just the
        /// file name. Example: a reference with Path 'C:\proj\xr\base.dwg' gets 'base.dwg'.
        /// Entities without a Path, or whose Path can't be set, are skipped through the inner
        /// catch. The drawing isn't saved here, and the method uses its own selection set name, so
        /// C_SSET_NAME is left alone.
        /// </summary>
        public ReturnCodes ResetPath(ref string rsErr)
        {
            object[] lsParameter;
            object oSet = null, oTemp, oEnt;
            short[] SetFilter = new short[1];
            object[] SetFilterKey = new object[1];
            int licount;
            int i;
            string SourceFileName;
            object oValue;
            ReturnCodes lRet = ReturnCodes.Failure;
            SetFilter[0] = 0;
            SetFilterKey[0] = "insert";

            try
            {
                if (this.IsSelectionSetFound("W_WRENCHSSETRESETPATH", 1, ref rsErr) != -1)
                {
                    oSet = this.moActiveDoc.GetType().InvokeMember("SelectionSets", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oSet != null)
                    {
                        //Create a Selection Set
                        lsParameter = new object[1];
                        lsParameter[0] = "W_WRENCHSSETRESETPATH";
                        // The set is added fresh under a name that no other method here uses.
                        oTemp = oSet.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oSet, lsParameter);


                        //Select all online blocks in model space and make it a Selection Set
                        lsParameter = new object[5];
                        lsParameter[0] = SelectionMode.acSelectionSetAll;
                        lsParameter[1] = Type.Missing;
                        lsParameter[2] = Type.Missing;
                        lsParameter[3] = SetFilter;
                        lsParameter[4] = SetFilterKey;
                        oTemp.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, oTemp, lsParameter);

                        if (oTemp != null)
                        {
                           
                            oEnt = oTemp.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oTemp, null);
                            if (oEnt != null)
                            {
                                licount = Convert.ToInt32(oEnt.ToString());
                                for (i = 0; i < licount; i++)
                                {

                                    lsParameter = new object[1];
                                    lsParameter[0] = i;
                                    oEnt = oTemp.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oTemp, lsParameter);
                                    if (oEnt != null)
                                    {
                                        try
                                        {
                                            oValue = oEnt.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, oEnt, null);
                                            if (oValue != null)
                                            {
                                                // rsErr serves as scratch, so after the loop it
                                                // holds the last original path read.
                                                rsErr = oValue.ToString();
                                                SourceFileName = Path.GetFileName(rsErr);
                                                lsParameter = new object[1];
                                                lsParameter[0] = SourceFileName;
                                                // Only the open drawing changes; the file on disk
                                                // keeps its old paths until the drawing is saved.
                                                oEnt.GetType().InvokeMember("Path", BindingFlags.SetProperty, null, oEnt, lsParameter);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // Success once the loop finishes, however many entities were
                                // changed or skipped.
                                lRet = ReturnCodes.Success;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return lRet;
        }
        /// <summary>
        /// Asks Win32API.GetShortPathName for the short form of vsFullPath and uses the input
        /// itself when the builder comes back empty. The builder has room for 256 characters, but
        /// 128 is the buffer length passed. Returns 1 unless the call throws; then rsShortPath is
        /// left unchanged and -1 comes back with the message.
        /// </summary>
        public int GetShortPath(string vsFullPath, ref string rsShortPath, ref string rsErr)
        {
            int retval = -1;
            StringBuilder lsShortPath = new StringBuilder(256);
            try
            {
                Win32API.GetShortPathName(vsFullPath, lsShortPath, 128);
                // An empty builder, whatever made the call produce nothing, falls back to the full
                // path, so rsShortPath is always set when the call returns without throwing.
                if (lsShortPath.ToString() != "")
                {
                    rsShortPath = lsShortPath.ToString();
                }
                else
                {
                    rsShortPath = vsFullPath;
                }
                retval = 1;
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return retval;
        }
        #endregion

        #region "Funtions for Direct AutoCAD Application..."

        #region "Fusionwrench Functions"
        /// <summary>
        /// Checks, for each row of the first table, whether the target named by LOCATION and
        /// CONTAINER exists in the drawing at vsSourceFilePath, and writes TARGET_EXISTS and, on
        /// failure, EXCEPTION. It validates its inputs, gets an application, opens the drawing by
        /// its short path, runs the rows, then closes the drawing without saving. Returns 1 when
        /// the row loop finished and -1 otherwise.
        /// </summary>
        public int AutoCAD_ValidateFields(string vsSourceFilePath, ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            string lsConnectErr = "";
            string errMsg = "";

            int liret = -1;
            int liResult = -1;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            int liTargetExists = 0;
            int liDocumentopenFlag = 0;
            int liAutoCADAppFlag = 0;
            object oDocs;
            object[] lsParameter;
            string lsLocation = "";
            string lsContainer = "";
            string sShortPath = string.Empty;

            // These checks return -1 before any COM work, each with its own message.
            if (System.IO.File.Exists(vsSourceFilePath) == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6941");
                return liResult;
            }
            // The extension test trims and upper-cases, so '.dwg', '.DWG' and '.Dwg' all pass and
            // any other extension is refused.
            if (System.IO.Path.GetExtension(vsSourceFilePath).Trim().ToUpper().Equals(".DWG") == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6945");
                return liResult;
            }

            // A null DataSet and one with no tables give the same message.
            if (roDsAutoCADFileData == null)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }

            if (roDsAutoCADFileData.Tables.Count == 0)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }
            try
            {
                // The && runs StartAutoCAD only when attaching didn't give Success. If attaching
                // found AutoCAD with no documents, StartAutoCAD sees moAcadApp already set and
                // returns Success, so that instance is used and mbAttached stays true.
                if (this.ConnectToAutoCAD(ShowMode.Invisible, ref lsConnectErr) != ReturnCodes.Success && this.StartAutoCAD(ShowMode.Invisible, ref lsConnectErr) != ReturnCodes.Success)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_4191");
                    liret = -1;
                }
                else if (moAcadApp == null)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5404");
                }
                else
                {
                    liAutoCADAppFlag = 1;

                    // The short path is what Open gets here and, in the get and set methods, what
                    // SaveAs writes back to.
                    liret = this.GetShortPath(vsSourceFilePath, ref sShortPath, ref errMsg);
                    if (liret != 1)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_5608");
                    }
                    else
                    {
                        // From here on the short path replaces the caller's path, for the open and
                        // for the clean-up.
                        vsSourceFilePath = sShortPath;

                        oDocs = this.moAcadApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        if (oDocs == null)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5606");
                        }
                        else
                        {
                            lsParameter = new object[1];
                            lsParameter[0] = vsSourceFilePath;

                            // Open gets only the file name. The opened drawing replaces any
                            // document held from the attach.
                            this.moActiveDoc = oDocs.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oDocs, lsParameter);
                            if (this.moActiveDoc == null)
                            {
                                rsErr = WMsg.MsgManager.GetMessage("M_6037");
                            }
                            else
                            {
                                liret = 1;
                                liDocumentopenFlag = 1;

                                // Only Tables[0] is processed.
                                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                                for (i = 0; i < rowcount; i++)
                                {
                                    // Reset for each row so a failure reports 0 instead of a value
                                    // left from an earlier row.
                                    liTargetExists = 0;
                                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();
                                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                                        continue;
                                    }
                                    // TARGET_EXISTS gets 1 when the target is found, otherwise the 0
                                    // it was reset to.
                                    liret = AutoCAD_ValidateValue(liFieldType, lsLocation, lsContainer, ref liTargetExists, ref errMsg);
                                    if (liret != 1)
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = liTargetExists.ToString();
                                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = errMsg;

                                    }
                                    else
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = liTargetExists.ToString();
                                    }


                                }
                                roDsAutoCADFileData.AcceptChanges();
                                liResult = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception in the loop skips AcceptChanges and leaves liResult at -1, but the
                // clean-up below still runs.
                rsErr = e.Message;
            }

            try
            {
                // The flag is set only after Open returned a document, so a failed open isn't
                // closed here.
                if (liDocumentopenFlag == 1)
                {
                    lsParameter = new object[1];
                    lsParameter[0] = false;
                    // Close(false) closes the drawing without saving: validating only reads it.
                    this.moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                }
                // liAutoCADAppFlag is set only once an application object was in hand, so a failed
                // start skips the quit.
                if (liAutoCADAppFlag == 1 && !this.mbAttached)
                {
                    // Quit runs for an application that this object started, not for one that
                    // was already running and attached to.
                    this.moAcadApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                    this.moAcadApp = null;
                    this.moActiveDoc = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

            }
            catch
            {
            }

            return liResult;
        }
        /// <summary>
        /// Handles one row's existence check. Attribute rows go to Validate_Attribute, with
        /// LOCATION as the block Name and CONTAINER as the tag. Property rows go to
        /// Validate_Property, with LOCATION as the property name. On success it returns 1 and sets
        /// riTargetExists to 1. Every other case, CustomFileProperties and unknown types included,
        /// returns -1 and leaves riTargetExists as the caller set it.
        /// </summary>
        private int AutoCAD_ValidateValue(int viFieldType, string vsLocation, string vsContainer, ref int riTargetExists, ref string rsErr)
        {
            int liRet = -1;
            switch (viFieldType)
            {
                case FieldType.AttributeValue:
                    if (this.Validate_Attribute(vsLocation, vsContainer, ref rsErr) != ReturnCodes.Success)
                    {
                        liRet = -1;
                    }
                    else
                    {
                        liRet = 1;
                        riTargetExists = 1;
                    }
                    break;

                case FieldType.FileProperties:
                    if (this.Validate_Property(vsLocation, ref rsErr) != ReturnCodes.Success)
                    {
                        liRet = -1;
                    }
                    else
                    {
                        liRet = 1;
                        riTargetExists = 1;
                    }
                    break;
                // CustomFileProperties reaches a case with no work, so it returns -1 like an
                // unknown type.
                case FieldType.CustomFileProperties:
                    break;

            }
            return liRet;
        }
        /// <summary>
        /// Reads VALUE for each row from the drawing at vsSourceFilePath, with the same input
        /// checks, attach-or-start and short-path open as AutoCAD_ValidateFields. Attribute rows
        /// match the block by EffectiveName, and property rows use LOCATION as the property name.
        /// Afterwards the drawing is saved back to its short path and closed, and the application
        /// is quit only if this object started it. Failures in that clean-up are swallowed and
        /// don't change the result.
        /// </summary>
        public int AutoCAD_GetValues(string vsSourceFilePath, ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            string errMsg = "";
            int liret = -1;
            int liResult = -1;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            int liTargetExists = 0;
            int liDocumentopenFlag = 0;
            int liAutoCADAppFlag = 0;
            object oDocs;
            object[] lsParameter;
            string lsLocation = "";
            string lsContainer = "";
            string lsException = "";
            object liResultValue = null;
            string sShortPath = string.Empty;
            if (System.IO.File.Exists(vsSourceFilePath) == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6941");
                return liResult;
            }
            if (System.IO.Path.GetExtension(vsSourceFilePath).Trim().ToUpper().Equals(".DWG") == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6945");
                return liResult;
            }

            if (roDsAutoCADFileData == null)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }

            if (roDsAutoCADFileData.Tables.Count == 0)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }
            try
            {
                if (this.ConnectToAutoCAD(ShowMode.Invisible, ref errMsg) != ReturnCodes.Success && this.StartAutoCAD(ShowMode.Invisible, ref errMsg) != ReturnCodes.Success)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_4191");
                    liret = -1;
                }
                else if (moAcadApp == null)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5404");
                }
                else
                {
                    liAutoCADAppFlag = 1;

                    liret = this.GetShortPath(vsSourceFilePath, ref sShortPath, ref errMsg);
                    if (liret != 1)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_5608");
                    }
                    else
                    {
                        vsSourceFilePath = sShortPath;

                        oDocs = this.moAcadApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        if (oDocs == null)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5606");
                        }
                        else
                        {
                            lsParameter = new object[1];
                            lsParameter[0] = vsSourceFilePath;

                            this.moActiveDoc = oDocs.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oDocs, lsParameter);
                            if (this.moActiveDoc == null)
                            {
                                rsErr = WMsg.MsgManager.GetMessage("M_6037");
                            }
                            else
                            {
                                liret = 1;
                                liDocumentopenFlag = 1;

                                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                                for (i = 0; i < rowcount; i++)
                                {

                                    liTargetExists = 0;
                                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();

                                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                                        continue;
                                    }
                                    // Each successful read sets liResultValue afresh, and VALUE is
                                    // written only on success.
                                    liret = AutoCAD_GetValue(liFieldType, lsLocation, lsContainer, ref liResultValue, ref liTargetExists, ref lsException);
                                    if (liret != 1)
                                    {
                                        // TARGET_EXISTS gets the strings '0' and '1' here; the
                                        // column's type decides how they are stored.
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "0";
                                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = lsException;

                                    }
                                    else
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "1";
                                        roDsAutoCADFileData.Tables[0].Rows[i]["VALUE"] = liResultValue;
                                    }
                                }
                                roDsAutoCADFileData.AcceptChanges();
                                liResult = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }

            try
            {
                if (liDocumentopenFlag == 1)
                {
                    lsParameter = new object[1];
                    lsParameter[0] = vsSourceFilePath;
                    // The drawing is written back to the short path it was opened from before
                    // being closed. A drawing that can't be written still gives its values.
                    this.moActiveDoc.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                    lsParameter = new object[1];
                    lsParameter[0] = true;
                    this.moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                }
            }
            catch
            {
            }
            try
            {
                // The quit has its own try, so a failed save or close above still lets a started
                // application be quit.
                if (liAutoCADAppFlag == 1 && !this.mbAttached)
                {
                    this.moAcadApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                    this.moAcadApp = null;
                    this.moActiveDoc = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

            }
            catch
            {
            }

            return liResult;
        }
        /// <summary>
        /// Handles one row's read. Attribute rows go to the block-and-tag GetAttributeValue;
        /// property rows go to GetPropertyValue, with LOCATION as the name. Returns 1 on success
        /// and -1 otherwise. The caller writes TARGET_EXISTS from this return value alone.
        /// </summary>
        private int AutoCAD_GetValue(int viFieldType, string vsLocation, string vsContainer, ref object rsValue, ref int riTargetExists, ref string rsErr)
        {
            int liRet = -1;
            switch (viFieldType)
            {
                case FieldType.AttributeValue:
                    if (this.GetAttributeValue(vsLocation, vsContainer, ref rsValue, ref rsErr) != ReturnCodes.Success)
                    {
                        liRet = -1;
                    }
                    else
                    {
                        liRet = 1;
                    }
                    break;

                case FieldType.FileProperties:
                    // On this path the property name is LOCATION, not CONTAINER.
                    if (this.GetPropertyValue(vsLocation, ref rsValue, ref rsErr) != ReturnCodes.Success)
                    {
                        liRet = -1;
                    }
                    else
                    {
                        liRet = 1;
                    }
                    break;

                case FieldType.CustomFileProperties:
                    break;

            }
            return liRet;
        }
        /// <summary>
        /// Writes each row's VALUE into the drawing at vsSourceFilePath and saves it. The input
        /// checks, attach-or-start and short-path open match AutoCAD_GetValues. Only attribute rows
        /// are written, through the bool overload of SetAttributeValue, which scans model space and
        /// matches the block by Name; property rows come back with TARGET_EXISTS 0. A failed save
        /// or close turns the result into -1.
        /// </summary>
        public int AutoCAD_SetValues(string vsSourceFilePath, ref DataSet roDsAutoCADFileData, ref string rsErr)
        {
            string errMsg = "";
            int liret = -1, liTargetExists = 0, liDocumentopenFlag = 0, liAutoCADAppFlag = 0;
            int liResult = -1;
            int i = 0;
            int rowcount = 0;
            int liFieldType = 0;
            object oDocs = null;
            object[] lsParameter;
            string lsLocation = "";
            string lsContainer = "";
            string lsException = "";
            string lsValue = "";
            string sShortPath = string.Empty;
            if (System.IO.File.Exists(vsSourceFilePath) == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6941");
                return liResult;
            }
            if (System.IO.Path.GetExtension(vsSourceFilePath).Trim().ToUpper().Equals(".DWG") == false)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6945");
                return liResult;
            }

            if (roDsAutoCADFileData == null)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }

            if (roDsAutoCADFileData.Tables.Count == 0)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6293");
                return liResult;
            }
            try
            {
                if (this.ConnectToAutoCAD(ShowMode.Invisible, ref errMsg) != ReturnCodes.Success && this.StartAutoCAD(ShowMode.Invisible, ref errMsg) != ReturnCodes.Success)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_4191");
                    liret = -1;
                }
                else
                {
                    // Unlike the get and validate methods, there is no separate null check of
                    // moAcadApp here. The flag is set after any successful attach or start.
                    liAutoCADAppFlag = 1;

                    liret = this.GetShortPath(vsSourceFilePath, ref sShortPath, ref errMsg);
                    if (liret != 1)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_5608");
                    }
                    else
                    {
                        vsSourceFilePath = sShortPath;

                        oDocs = this.moAcadApp.GetType().InvokeMember("Documents", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        if (oDocs == null)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5606");
                        }
                        else
                        {
                            lsParameter = new object[1];
                            lsParameter[0] = vsSourceFilePath;

                            this.moActiveDoc = oDocs.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, oDocs, lsParameter);
                            if (this.moActiveDoc == null)
                            {
                                rsErr = WMsg.MsgManager.GetMessage("M_6037");
                            }
                            else
                            {
                                liret = 1;
                                liDocumentopenFlag = 1;

                                rowcount = roDsAutoCADFileData.Tables[0].Rows.Count;
                                for (i = 0; i < rowcount; i++)
                                {
                                    liTargetExists = 0;
                                    liFieldType = Convert.ToInt32(roDsAutoCADFileData.Tables[0].Rows[i]["CHAR_MODE"].ToString());
                                    lsLocation = roDsAutoCADFileData.Tables[0].Rows[i]["LOCATION"].ToString();
                                    lsContainer = roDsAutoCADFileData.Tables[0].Rows[i]["CONTAINER"].ToString();
                                    // VALUE is read as text; DBNull becomes an empty string and is
                                    // written as an empty attribute.
                                    lsValue = roDsAutoCADFileData.Tables[0].Rows[i]["VALUE"].ToString();
                                    if (lsLocation.Equals("") && lsContainer.Equals(""))
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "-1";
                                        continue;
                                    }

                                    liret = AutoCAD_SetValue(liFieldType, lsLocation, lsContainer, lsValue, ref liTargetExists, ref lsException);
                                    if (liret != 1)
                                    {
                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "0";
                                        roDsAutoCADFileData.Tables[0].Rows[i]["EXCEPTION"] = lsException;
                                    }
                                    else
                                    {

                                        roDsAutoCADFileData.Tables[0].Rows[i]["TARGET_EXISTS"] = "1";

                                    }
                                }
                                roDsAutoCADFileData.AcceptChanges();
                                liResult = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }

            try
            {
                if (liDocumentopenFlag == 1)
                {
                    lsParameter = new object[1];
                    lsParameter[0] = vsSourceFilePath;
                    this.moActiveDoc.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                    lsParameter = new object[1];
                    lsParameter[0] = true;
                    this.moActiveDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, this.moActiveDoc, lsParameter);
                }
            }
            catch (Exception e)
            {
                // The values were not written to the file.
                rsErr = e.Message;
                liResult = -1;
            }
            try
            {
                if (liAutoCADAppFlag == 1 && !this.mbAttached)
                {
                    this.moAcadApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                    this.moAcadApp = null;
                    this.moActiveDoc = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch
            {
            }

            return liResult;
        }
        /// <summary>
        /// Handles one row's write. Only AttributeValue does anything: it returns 1, with
        /// riTargetExists set to 1, when at least one attribute was written. FileProperties,
        /// CustomFileProperties and unknown types return -1.
        /// </summary>
        private int AutoCAD_SetValue(int viFieldType, string vsLocation, string vsContainer, string vsValue, ref int riTargetExists, ref string rsErr)
        {
            int liRet = -1;
            switch (viFieldType)
            {
                case FieldType.AttributeValue:
                    // The bool argument picks the overload that scans model space, rather than the
                    // selection-set one; true is what it receives.
                    if (this.SetAttributeValue(vsLocation, vsContainer, true, vsValue, ref rsErr) != ReturnCodes.Success)
                    {
                        liRet = -1;

                    }
                    else
                    {

                        liRet = 1;
                        riTargetExists = 1;
                    }
                    break;

                case FieldType.FileProperties:
                    break;

                case FieldType.CustomFileProperties:
                    break;

            }

            return liRet;

        }
        /// <summary>
        /// Writes rsValue into every attribute with tag vsAttrib on every model-space block
        /// reference whose Name equals vsBlock, ignoring case. Returns Success if at least one was
        /// written. As in the tag-only overload, the text is captured before rsValue is cleared.
        /// </summary>
        public ReturnCodes SetAttributeValue(string vsBlock, string vsAttrib, bool value, string rsValue, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;
            object[] lsParameter;
            object[] lsSetParameter = new object[1];
            // Captured before rsValue is cleared below. A null value throws here, outside the try.
            lsSetParameter[0] = rsValue.ToString();
            object ltemp = null;
            object oModelSpace = null;
            object Item = null;
            int i, j;
            int lBlockCount = 0;
            int lAttribCount = 0;
            rsValue = string.Empty;
            try
            {
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oModelSpace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    if (oModelSpace != null)
                    {
                        ltemp = oModelSpace.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, oModelSpace, null);
                        if (ltemp != null)
                        {
                            lBlockCount = Convert.ToInt32(ltemp);
                            if (lBlockCount > 0)
                            {
                                lsParameter = new object[1];
                                for (i = 0; i < lBlockCount; i++)
                                {
                                    lsParameter[0] = i;
                                    Item = oModelSpace.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, oModelSpace, lsParameter);
                                    if (Item != null)
                                    {
                                        ltemp = Item.GetType().InvokeMember("ObjectName", BindingFlags.GetProperty, null, Item, null);
                                        if (ltemp.Equals("AcDbBlockReference"))
                                        {
                                            ltemp = Item.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, Item, null);
                                            // Name is upper-cased but not trimmed before the
                                            // compare.
                                            if (ltemp.ToString().ToUpper().Equals(vsBlock.ToUpper()))
                                            {
                                                ltemp = Item.GetType().InvokeMember("HasAttributes", BindingFlags.GetProperty, null, Item, null);
                                                if (Convert.ToBoolean(ltemp))
                                                {
                                                    object[] lsAttribs = (object[])Item.GetType().InvokeMember("GetAttributes", BindingFlags.InvokeMethod, null, Item, null);
                                                    if (lsAttribs != null)
                                                    {
                                                        ltemp = lsAttribs.Length;
                                                        if (ltemp != null)
                                                        {
                                                            lAttribCount = Convert.ToInt32(ltemp);
                                                            for (j = 0; j < lAttribCount; j++)
                                                            {
                                                                ltemp = lsAttribs[j].GetType().InvokeMember("TagString", BindingFlags.GetProperty, null, lsAttribs[j], null);
                                                                if (ltemp != null)
                                                                {
                                                                    if (ltemp.ToString().Trim().ToUpper() == vsAttrib.Trim().ToUpper())
                                                                    {
                                                                        lsAttribs[j].GetType().InvokeMember("TextString", BindingFlags.SetProperty, null, lsAttribs[j], lsSetParameter);
                                                                        lRet = ReturnCodes.Success;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
            }
            return lRet;
        }
        #endregion
        #endregion
        #region "Print to file"
        /// <summary>
        /// Plots the current document's active layout to a file through the document's Plot object.
        /// The layout is set to plot its extents, scaled to fit and centred, with lineweights not
        /// scaled, and the application's default output device is set to sDevicename. Returns 1
        /// only when PlotToFile returns true. It returns -1 for empty arguments, a missing document
        /// (with no message), a false or non-boolean result, or an exception.
        /// </summary>
        public int printtofile(string vsPath,string sDevicename,string sport,ref string soutputFileName, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;

            // An empty argument returns -1 with a logged message before any COM call.
            if (vsPath == string.Empty || sport==string.Empty || sDevicename==string.Empty)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6234");
                oErrLog.WriteErrorLogs(rsErr, rsErr, "WrenchAutoCadLinks-1");
                lRet = ReturnCodes.Failure;
                return (int)lRet;
            }
            object[] lsParameter = new object[2];
            object oPlot = new object();        //Plot is the getproperty for returning the plot method of the document
            // oRet starts as a plain object, not a bool. If Plot can't be read, the result check
            // below therefore ends in Failure.
            object oRet = new object();         //Final return code for the plot to file whether success or failure.
            object oModelSpace = new object();  //ModelSpace is the getproperty for modelspace of the document
            object oPreferences = new object(); //Preferences is the getproperty for preferences of the AcadApplication
            object oToDevice = new object();    //The ToDefault is the getproperty of the acaddataplotinfo for specifying the Default device to plot.
            object oActiveLayout = new object();//Getting the activelayout method from the document
            object oLayout = new object();      //Getting the layout method from the Model Space.
            object[] argument = null;
            object oTemp = null;
            string lsVersion = string.Empty;
            try
            {
                // The order matches PlotToFile's parameters: output file first, plot configuration
                // second.
                lsParameter[0] = sport;
                lsParameter[1] = sDevicename;

                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    // Plot, ModelSpace, its Layout and ActiveLayout are read up front. Any of
                    // these failing throws into the outer catch and gives Failure with a logged
                    // message.
                    oPlot = this.moActiveDoc.GetType().InvokeMember("Plot", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    oModelSpace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    oLayout = oModelSpace.GetType().InvokeMember("Layout", BindingFlags.GetProperty, null, oModelSpace, null);
                    oActiveLayout = this.moActiveDoc.GetType().InvokeMember("ActiveLayout", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    // The zoom has its own try, so a version text without a dot, or a failing
                    // zoom, is only logged and plotting continues.
                    try
                    {
                        //To fit all the objects in the drawing area if the AutoCAD Version is more than 16
                        oTemp = this.moAcadApp.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        lsVersion = oTemp.ToString();
                        // Example: Version '17.0s' gives 17, which is more than 16, so ZoomAll
                        // runs; '16.2s' gives 16 and skips it.
                        if (Convert.ToInt32(lsVersion.Substring(0, lsVersion.IndexOf("."))) > 16)
                        {
                            this.moAcadApp.GetType().InvokeMember("ZoomAll", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                        }
                    }
                    catch (Exception e)
                    {
                        oErrLog.WriteErrorLogs(e.Message, e.ToString(), "WrenchAutoCadLinks-2");
                    }
                    // The guard reads the model-space Layout while the settings go to
                    // ActiveLayout. A null model-space layout skips all of them, the device
                    // preference included.
                    if (oLayout != null)
                    {
                        argument = new object[1];
                        argument[0] = (int)AcPlotType.acExtents;
                        // Extents plots everything drawn, whatever the current view shows.
                        oActiveLayout.GetType().InvokeMember("PlotType", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = (int)AcPlotScale.acScaleToFit;
                        oActiveLayout.GetType().InvokeMember("StandardScale", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = true;// Forcing to Plot at the center
                        oActiveLayout.GetType().InvokeMember("CenterPlot", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = false;
                        // false keeps lineweights at their set widths when the drawing is scaled
                        // to fit.
                        oActiveLayout.GetType().InvokeMember("ScaleLineweights", BindingFlags.SetProperty, null, oActiveLayout, argument);

                        oPreferences = this.moAcadApp.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        oToDevice = oPreferences.GetType().InvokeMember("Output", BindingFlags.GetProperty, null, oPreferences, null);
                        argument = new object[1];
                        argument[0] = sDevicename;
                        // DefaultOutputDevice is an application preference, so it stays set after
                        // this call.
                        oToDevice = oToDevice.GetType().InvokeMember("DefaultOutputDevice", BindingFlags.SetProperty, null, oToDevice, argument);

                    }
                    if (oPlot != null)
                    {
                      
                            try
                            {
                                oTemp = this.moAcadApp.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, this.moAcadApp, null);
                                lsVersion = oTemp.ToString();
                                // Setting the BACKGROUNDPLOT system variable to 0 turns background
                                // plotting off. It is set for every Version text except the one
                                // literal compared here, and a failure is logged while plotting
                                // goes on.
                                if (lsVersion.Trim() != "16.0s (LMS Tech)")
                                {
                                    object[] param = new object[2];
                                    param[0] = "BACKGROUNDPLOT";
                                    param[1] = 0;
                                    this.moActiveDoc.GetType().InvokeMember("SetVariable", BindingFlags.InvokeMethod, null, this.moActiveDoc, param);
                                }
                            }
                            catch (Exception ex)
                            {
                                oErrLog.WriteErrorLogs(ex.Message, ex.ToString(), "WrenchAutoCadLinks-3");
                            }
                        

                        // Plotting happens only when the Plot object was read.
                        oRet = oPlot.GetType().InvokeMember("PlotToFile", BindingFlags.InvokeMethod, null, oPlot, lsParameter);
                    }
                    if (oRet != null)
                    {
                        // The result counts only when it arrives as a bool. Anything else,
                        // including null or the initial plain object, gives Failure.
                        if (oRet.GetType() == typeof(bool))
                        {
                            if ((bool)oRet)
                            {
                                lRet = ReturnCodes.Success;
                            }
                            else
                            {
                                lRet = ReturnCodes.Failure;
                            }

                        }
                        else
                        {
                            lRet = ReturnCodes.Failure;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rsErr = e.Message;
                lRet = ReturnCodes.Failure;
                oErrLog.WriteErrorLogs(e.Message, e.ToString(), "WrenchAutoCadLinks-4");
            }
            return (int)lRet;

        }
        /// <summary>
        /// Plots the active layout to the device named sDevicename through PlotToDevice, with the
        /// same extents, fit, centring and lineweight settings as printtofile. When SheetSize is
        /// set, the first canonical media name of the layout that contains it becomes the paper
        /// size. If none matches, the paper size is left unchanged. Returns 1 only when
        /// PlotToDevice returns true.
        /// </summary>
        public int printToDevices(string vsPath,string sDevicename, ref string rsErr)
        {
            ReturnCodes lRet = ReturnCodes.Failure;

            // Unlike printtofile, empty arguments are reported without a log entry.
            if (vsPath == string.Empty || sDevicename == string.Empty)
            {
                rsErr = WMsg.MsgManager.GetMessage("M_6234");
                lRet = ReturnCodes.Failure;
                return (int)lRet;
            }
            object[] lsParameter = new object[1];
            object oPlot = new object();        //Plot is the getproperty for returning the plot method of the document
            object oRet = new object();         //Final return code for the plot to file whether success or failure.
            object oModelSpace = new object();  //ModelSpace is the getproperty for modelspace of the document
            object oPreferences = new object(); //Preferences is the getproperty for preferences of the AcadApplication
            object oToDevice = new object();    //The ToDefault is the getproperty of the acaddataplotinfo for specifying the Default device to plot.
            object oActiveLayout = new object();//Getting the activelayout method from the document
            object oLayout = new object();      //Getting the layout method from the Model Space.
            object[] argument = null;
            string[] lsSheetSize;
            object oTemp;
            string lsVersion;
            try
            {
                lsParameter[0] = sDevicename;
                if (this.moAcadApp != null && this.moActiveDoc != null)
                {
                    oPlot = this.moActiveDoc.GetType().InvokeMember("Plot", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    oModelSpace = this.moActiveDoc.GetType().InvokeMember("ModelSpace", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    oLayout = oModelSpace.GetType().InvokeMember("Layout", BindingFlags.GetProperty, null, oModelSpace, null);
                    oActiveLayout = this.moActiveDoc.GetType().InvokeMember("ActiveLayout", BindingFlags.GetProperty, null, this.moActiveDoc, null);
                    // ZoomAll runs here with no version test and outside any inner try, so a
                    // failing zoom ends the call as Failure.
                    this.moAcadApp.GetType().InvokeMember("ZoomAll", BindingFlags.InvokeMethod, null, this.moAcadApp, null);
                    //To Fit the Sheetsize for current print
                    if (oLayout != null)
                    {
                        argument = new object[1];
                        argument[0] = (int)AcPlotType.acExtents;
                        oActiveLayout.GetType().InvokeMember("PlotType", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = (int)AcPlotScale.acScaleToFit;
                        oActiveLayout.GetType().InvokeMember("StandardScale", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = true;// Forcing to Plot at the center
                        oActiveLayout.GetType().InvokeMember("CenterPlot", BindingFlags.SetProperty, null, oActiveLayout, argument);
                        argument = new object[1];
                        argument[0] = false;
                        oActiveLayout.GetType().InvokeMember("ScaleLineweights", BindingFlags.SetProperty, null, oActiveLayout, argument);

                        oPreferences = this.moAcadApp.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, this.moAcadApp, null);
                        oToDevice = oPreferences.GetType().InvokeMember("Output", BindingFlags.GetProperty, null, oPreferences, null);
                        argument = new object[1];
                        argument[0] = sDevicename;
                        oToDevice = oToDevice.GetType().InvokeMember("DefaultOutputDevice", BindingFlags.SetProperty, null, oToDevice, argument);
                        // Example: SheetSize 'A3' picks the first listed media name containing
                        // 'A3'. IndexOf compares case-sensitively here, so 'a3' would not match
                        // it.
                        if (this.sSheetSizeDesc != string.Empty)
                        {
                            oToDevice = oActiveLayout.GetType().InvokeMember("GetCanonicalMediaNames", BindingFlags.InvokeMethod, null, oActiveLayout, null);
                            // The names are cast to string[]; a result of any other array type
                            // throws and ends in Failure.
                            lsSheetSize = (string[])oToDevice;
                            foreach (string s in lsSheetSize)
                            {
                                if (s.IndexOf(this.sSheetSizeDesc) >= 0)
                                {
                                    argument = new object[1];
                                    argument[0] = s;
                                    oActiveLayout.GetType().InvokeMember("CanonicalMediaName", BindingFlags.SetProperty, null, oActiveLayout, argument);
                                    // break keeps the first match, so the order of the returned
                                    // names decides between several that contain the text.
                                    break;
                                }
                            }
                        }
                    }
                    if (oPlot != null)
                    {
                        try
                        {
                            oTemp = this.moAcadApp.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, this.moAcadApp, null);
                            lsVersion = oTemp.ToString();
                            // Same BACKGROUNDPLOT step as in printtofile, but a failure here is
                            // dropped without logging.
                            if (lsVersion.Trim() != "16.0s (LMS Tech)")
                            {
                                object[] param = new object[2];
                                param[0] = "BACKGROUNDPLOT";
                                param[1] = 0;
                                this.moActiveDoc.GetType().InvokeMember("SetVariable", BindingFlags.InvokeMethod, null, this.moActiveDoc, param);
                            }
                        }
                        catch
                        {
                        }
                        // PlotToDevice gets sDevicename as its plot configuration argument.
                        oRet = oPlot.GetType().InvokeMember("PlotToDevice", BindingFlags.InvokeMethod, null, oPlot, lsParameter);
                    }
                    if (oRet != null)
                    {
                        // As in printtofile, only a true bool counts as Success.
                        if (oRet.GetType() == typeof(bool))
                        {
                            if ((bool)oRet)
                            {
                                lRet = ReturnCodes.Success;
                            }
                            else
                            {
                                lRet = ReturnCodes.Failure;
                            }

                        }
                        else
                        {
                            lRet = ReturnCodes.Failure;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                rsErr = e.Message;
                lRet = ReturnCodes.Failure;
            }
            return (int)lRet;

        }
        #endregion
        #endregion
        #endregion
    }

}
