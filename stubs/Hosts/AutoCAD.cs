// Plain stand-in for AutoCAD, a CAD system that can't be had here: the class with
// [ProgId("AutoCAD.Application")] and the objects it hands out, with only the members that
// CreatePS calls, named as CreatePS names them. A drawing is an XML file of this stand-in's own
// (README: "The AutoCAD stand-in's drawing form"); a real .dwg is not read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Hosts
{
    [ProgId("AutoCAD.Application")]
    public class AcadApplication
    {
        private readonly AcadDocuments moDocuments;

        public AcadApplication()
        {
            moDocuments = new AcadDocuments(this);
        }

        public bool Visible { get; set; }

        public string Version
        {
            // Version gives this fixed text in this stub; AutoCAD reports the version of the
            // running application.
            get { return "18.0s"; }
        }

        public AcadDocuments Documents
        {
            get { return moDocuments; }
        }

        public AcadDocument ActiveDocument { get; internal set; }

        public AcadPreferences Preferences { get; } = new AcadPreferences();

        /// <summary>
        /// ZoomAll does nothing in this stub; AutoCAD zooms the active viewport to the drawing's
        /// extents.
        /// </summary>
        public void ZoomAll()
        {
        }

        /// <summary>
        /// Here Quit only forgets the open documents, writing none of them; AutoCAD's Quit closes
        /// its drawings and ends the application.
        /// </summary>
        public void Quit()
        {
            moDocuments.Items.Clear();
            ActiveDocument = null;
        }
    }

    public class AcadPreferences
    {
        public AcadPreferencesOutput Output { get; } = new AcadPreferencesOutput();
    }

    public class AcadPreferencesOutput
    {
        public string DefaultOutputDevice { get; set; }
    }

    public class AcadDocuments
    {
        private readonly AcadApplication moApp;
        internal readonly List<AcadDocument> Items = new List<AcadDocument>();

        internal AcadDocuments(AcadApplication voApp)
        {
            moApp = voApp;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Opens the drawing, which becomes the active document.
        /// </summary>
        public AcadDocument Open(object Name)
        {
            return Open(Name, null, null);
        }

        /// <summary>
        /// ReadOnly and Password are ignored in this stub; AutoCAD honours both.
        /// </summary>
        public AcadDocument Open(object Name, object ReadOnly = null, object Password = null)
        {
            AcadDocument oDoc = new AcadDocument(this, Path.GetFullPath((string)Name));
            Items.Add(oDoc);
            moApp.ActiveDocument = oDoc;
            return oDoc;
        }

        internal void Closed(AcadDocument voDoc)
        {
            Items.Remove(voDoc);
            if (moApp.ActiveDocument == voDoc)
                moApp.ActiveDocument = Items.LastOrDefault();
        }
    }

    public class AcadDocument
    {
        private readonly AcadDocuments moDocuments;
        private string msFullName;
        internal readonly Drawing Drawing;
        private readonly List<AcadSelectionSet> moSets = new List<AcadSelectionSet>();
        private readonly Dictionary<string, object> moVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal AcadDocument(AcadDocuments voDocuments, string sFullName)
        {
            moDocuments = voDocuments;
            msFullName = sFullName;
            Drawing = Drawing.Load(sFullName);
            ActiveLayout = Drawing.Layouts.Last();
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(msFullName); }
        }

        public string Path
        {
            get { return System.IO.Path.GetDirectoryName(msFullName); }
        }

        public string FullName
        {
            get { return msFullName; }
        }

        public AcadBlock ModelSpace
        {
            get { return new AcadBlock(Drawing, Drawing.Model); }
        }

        /// <summary>
        /// The entities of the active layout, or of the first paper-space layout while the model
        /// layout is active.
        /// </summary>
        public AcadBlock PaperSpace
        {
            get { return new AcadBlock(Drawing, ActiveLayout.Name == Drawing.Model ? Drawing.Layouts[0].Name : ActiveLayout.Name); }
        }

        public AcadLayout ActiveLayout { get; set; }

        public AcadCollection<AcadLayout> Layouts
        {
            get { return new AcadCollection<AcadLayout>(Drawing.Layouts); }
        }

        public AcadDatabase Database
        {
            get { return new AcadDatabase(Drawing); }
        }

        public AcadSelectionSets SelectionSets
        {
            get { return new AcadSelectionSets(Drawing, moSets); }
        }

        public AcadPlot Plot
        {
            get { return new AcadPlot(this); }
        }

        /// <summary>
        /// SetVariable only records the value, which nothing here reads, and accepts any name;
        /// AutoCAD applies the system variable and refuses an unknown name or a value of the wrong
        /// type.
        /// </summary>
        public void SetVariable(string Name, object Value)
        {
            moVariables[Name] = Value;
        }

        /// <summary>
        /// Regen does nothing in this stub; AutoCAD regenerates the drawing's display.
        /// </summary>
        public void Regen(object WhichViewports)
        {
        }

        public void Save()
        {
            Drawing.Save(msFullName);
        }

        public void SaveAs(string FullFileName)
        {
            msFullName = System.IO.Path.GetFullPath(FullFileName);
            Drawing.Save(msFullName);
        }

        public void Close(object SaveChanges = null)
        {
            if (SaveChanges is bool && (bool)SaveChanges)
                Save();
            moDocuments.Closed(this);
        }
    }

    /// <summary>
    /// The drawing form: &lt;drawing&gt; holding &lt;layout name&gt;, &lt;blockref&gt; (name, effectiveName,
    /// x, y, z, space) with &lt;attribute&gt; (tag, text, x, y, z), &lt;xref&gt; (name, path, x, y, z, space),
    /// &lt;raster&gt; (path, x, y, z, space), &lt;entity type space&gt; and &lt;blockdef name&gt; holding the
    /// entities of a block inserted from a file.
    /// </summary>
    internal class Drawing
    {
        public const string Model = "Model";
        public readonly string FileName;
        public readonly List<AcadEntity> Entities = new List<AcadEntity>();
        public readonly List<AcadLayout> Layouts = new List<AcadLayout>();
        public readonly Dictionary<string, XElement> Definitions = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);

        private Drawing(string sFileName)
        {
            FileName = sFileName;
        }

        public static Drawing Load(string sFileName)
        {
            Drawing oDrawing = new Drawing(sFileName);
            XElement oRoot = XDocument.Load(sFileName).Root;
            if (oRoot == null || oRoot.Name != "drawing")
                throw new COMException("The file is not a drawing: " + sFileName);
            foreach (XElement oLayout in oRoot.Elements("layout"))
                oDrawing.Layouts.Add(new AcadLayout((string)oLayout.Attribute("name")));
            if (oDrawing.Layouts.Count == 0)
                oDrawing.Layouts.Add(new AcadLayout("Layout1"));
            // The model layout comes last, after the paper-space layouts.
            oDrawing.Layouts.Add(new AcadLayout(Model));
            foreach (XElement oDef in oRoot.Elements("blockdef"))
                oDrawing.Definitions[(string)oDef.Attribute("name")] = oDef;
            foreach (XElement oElement in oRoot.Elements())
            {
                AcadEntity oEntity = AcadEntity.FromXml(oDrawing, oElement);
                if (oEntity != null)
                    oDrawing.Entities.Add(oEntity);
            }
            return oDrawing;
        }

        /// <summary>
        /// Writes the drawing. A read-only file is not written over, as on Windows, where even an
        /// administrator can't (root can here).
        /// </summary>
        public void Save(string sFileName)
        {
            if (File.Exists(sFileName) && new FileInfo(sFileName).IsReadOnly)
                throw new COMException("The file is read-only: " + sFileName);
            XElement oRoot = new XElement("drawing");
            foreach (AcadLayout oLayout in Layouts.Where(l => l.Name != Model))
                oRoot.Add(new XElement("layout", new XAttribute("name", oLayout.Name)));
            foreach (XElement oDef in Definitions.Values)
                oRoot.Add(oDef);
            foreach (AcadEntity oEntity in Entities)
                oRoot.Add(oEntity.ToXml());
            oRoot.Save(sFileName);
        }

        /// <summary>
        /// The file an external reference names, looked for as given, then relative to this
        /// drawing's folder, then by its name in this drawing's folder. Null when not found.
        /// </summary>
        public string Find(string sPath)
        {
            string sFolder = System.IO.Path.GetDirectoryName(FileName);
            foreach (string sCandidate in new[] { sPath, System.IO.Path.Combine(sFolder, sPath), System.IO.Path.Combine(sFolder, System.IO.Path.GetFileName(sPath)) })
                if (File.Exists(sCandidate))
                    return System.IO.Path.GetFullPath(sCandidate);
            return null;
        }

        /// <summary>
        /// The printable text of the drawing: its blocks with their attributes, and its other
        /// entities.
        /// </summary>
        public List<string> Text()
        {
            return Entities.Select(e => e.Describe()).ToList();
        }
    }

    public class AcadEntity
    {
        internal readonly Drawing Drawing;
        internal string Space;
        internal XElement Source;

        internal AcadEntity(Drawing voDrawing, string sObjectName, string sSpace)
        {
            Drawing = voDrawing;
            ObjectName = sObjectName;
            Space = sSpace ?? Drawing.Model;
        }

        public string ObjectName { get; }

        /// <summary>
        /// The DXF type that selection filters (group 0) name.
        /// </summary>
        internal virtual string DxfName
        {
            get { return ObjectName.StartsWith("AcDb") ? ObjectName.Substring(4).ToUpperInvariant() : ObjectName.ToUpperInvariant(); }
        }

        internal virtual string Describe()
        {
            return ObjectName;
        }

        internal virtual XElement ToXml()
        {
            return new XElement(Source ?? new XElement("entity", new XAttribute("type", ObjectName)));
        }

        internal static AcadEntity FromXml(Drawing voDrawing, XElement voElement)
        {
            string sSpace = (string)voElement.Attribute("space");
            switch (voElement.Name.LocalName)
            {
                case "blockref":
                    AcadBlockReference oBlock = new AcadBlockReference(voDrawing, (string)voElement.Attribute("name"), Point(voElement), sSpace);
                    oBlock.EffectiveName = (string)voElement.Attribute("effectiveName") ?? oBlock.Name;
                    foreach (XElement oAttribute in voElement.Elements("attribute"))
                        oBlock.Attributes.Add(new AcadAttributeReference((string)oAttribute.Attribute("tag"), (string)oAttribute.Attribute("text") ?? "", Point(oAttribute)));
                    return oBlock;
                case "xref":
                    return new AcadExternalReference(voDrawing, (string)voElement.Attribute("name"), (string)voElement.Attribute("path"), Point(voElement), sSpace);
                case "raster":
                    return new AcadRasterImage(voDrawing, (string)voElement.Attribute("path"), Point(voElement), sSpace);
                case "entity":
                    return new AcadEntity(voDrawing, (string)voElement.Attribute("type"), sSpace) { Source = voElement };
            }
            return null;
        }

        internal static double[] Point(XElement voElement)
        {
            return new[] { "x", "y", "z" }.Select(a => (double?)voElement.Attribute(a) ?? 0).ToArray();
        }

        internal static object[] PointXml(double[] vdPoint)
        {
            return new object[] { new XAttribute("x", vdPoint[0]), new XAttribute("y", vdPoint[1]), new XAttribute("z", vdPoint[2]) };
        }
    }

    public class AcadBlockReference : AcadEntity
    {
        internal readonly List<AcadAttributeReference> Attributes = new List<AcadAttributeReference>();

        internal AcadBlockReference(Drawing voDrawing, string sName, double[] vdPoint, string sSpace)
            : base(voDrawing, "AcDbBlockReference", sSpace)
        {
            Name = sName;
            EffectiveName = sName;
            InsertionPoint = vdPoint;
        }

        public string Name { get; }

        public string EffectiveName { get; internal set; }

        public double[] InsertionPoint { get; }

        public bool HasAttributes
        {
            get { return Attributes.Count > 0; }
        }

        public virtual bool IsXRef
        {
            get { return false; }
        }

        public object[] GetAttributes()
        {
            return Attributes.Cast<object>().ToArray();
        }

        internal override string DxfName
        {
            get { return "INSERT"; }
        }

        internal override string Describe()
        {
            return Name + string.Concat(Attributes.Select(a => " " + a.TagString + "=" + a.TextString));
        }

        internal override XElement ToXml()
        {
            return new XElement("blockref", new XAttribute("name", Name), new XAttribute("effectiveName", EffectiveName),
                new XAttribute("space", Space), PointXml(InsertionPoint),
                Attributes.Select(a => new XElement("attribute", new XAttribute("tag", a.TagString), new XAttribute("text", a.TextString), PointXml(a.InsertionPoint))));
        }
    }

    /// <summary>
    /// A block reference of an external reference: it has a Path, which ordinary block
    /// references do not.
    /// </summary>
    public class AcadExternalReference : AcadBlockReference
    {
        internal AcadExternalReference(Drawing voDrawing, string sName, string sPath, double[] vdPoint, string sSpace)
            : base(voDrawing, sName ?? System.IO.Path.GetFileNameWithoutExtension(sPath), vdPoint, sSpace)
        {
            Path = sPath;
        }

        public string Path { get; set; }

        public override bool IsXRef
        {
            get { return true; }
        }

        internal override string Describe()
        {
            return "XREF " + Name + " " + Path;
        }

        internal override XElement ToXml()
        {
            return new XElement("xref", new XAttribute("name", Name), new XAttribute("path", Path), new XAttribute("space", Space), PointXml(InsertionPoint));
        }
    }

    public class AcadRasterImage : AcadEntity
    {
        internal readonly string ImageFile;
        internal readonly double[] Origin;

        internal AcadRasterImage(Drawing voDrawing, string sImageFile, double[] vdOrigin, string sSpace)
            : base(voDrawing, "AcDbRasterImage", sSpace)
        {
            ImageFile = sImageFile;
            Origin = vdOrigin;
        }

        internal override string DxfName
        {
            get { return "IMAGE"; }
        }

        internal override string Describe()
        {
            return "IMAGE " + ImageFile;
        }

        internal override XElement ToXml()
        {
            return new XElement("raster", new XAttribute("path", ImageFile), new XAttribute("space", Space), PointXml(Origin));
        }
    }

    public class AcadAttributeReference
    {
        internal AcadAttributeReference(string sTag, string sText, double[] vdPoint)
        {
            TagString = sTag;
            TextString = sText;
            InsertionPoint = vdPoint;
        }

        public string TagString { get; }

        public string TextString { get; set; }

        public double[] InsertionPoint { get; }
    }

    /// <summary>
    /// Model space or a paper-space layout: the entities of one space of the drawing.
    /// </summary>
    public class AcadBlock
    {
        private readonly Drawing moDrawing;
        private readonly string msSpace;

        internal AcadBlock(Drawing voDrawing, string sSpace)
        {
            moDrawing = voDrawing;
            msSpace = sSpace;
        }

        private List<AcadEntity> Entities
        {
            get { return moDrawing.Entities.Where(e => string.Equals(e.Space, msSpace, StringComparison.OrdinalIgnoreCase)).ToList(); }
        }

        public int Count
        {
            get { return Entities.Count; }
        }

        public AcadEntity Item(int Index)
        {
            return Entities[Index];
        }

        public AcadLayout Layout
        {
            get { return moDrawing.Layouts.First(l => string.Equals(l.Name, msSpace, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// Inserts a block by its name, or from a drawing file: then the file's entities become
        /// the block's definition, named after the file.
        /// </summary>
        public AcadBlockReference InsertBlock(double[] InsertionPoint, string Name, double Xscale, double Yscale, double ZScale, double Rotation, object Password = null)
        {
            // Xscale, Yscale, ZScale, Rotation and Password are ignored here, so the reference
            // keeps no scale or rotation; AutoCAD applies them to the inserted block.
            string sBlock = Name;
            if (File.Exists(Name))
            {
                sBlock = Path.GetFileNameWithoutExtension(Name);
                if (!moDrawing.Definitions.ContainsKey(sBlock))
                {
                    Drawing oSource = Drawing.Load(Path.GetFullPath(Name));
                    moDrawing.Definitions[sBlock] = new XElement("blockdef", new XAttribute("name", sBlock), oSource.Entities.Select(e => e.ToXml()));
                }
            }
            else if (!moDrawing.Definitions.ContainsKey(sBlock) && !moDrawing.Entities.OfType<AcadBlockReference>().Any(b => string.Equals(b.Name, sBlock, StringComparison.OrdinalIgnoreCase)))
            {
                throw new COMException("Key not found: " + Name);
            }
            AcadBlockReference oReference = new AcadBlockReference(moDrawing, sBlock, InsertionPoint, msSpace);
            moDrawing.Entities.Add(oReference);
            return oReference;
        }

        /// <summary>
        /// ScaleFactor and RotationAngle are ignored in this stub; AutoCAD scales and rotates the
        /// image by them.
        /// </summary>
        public AcadRasterImage AddRaster(string imageFileName, double[] InsertionPoint, double ScaleFactor, double RotationAngle)
        {
            if (!File.Exists(imageFileName))
                throw new COMException("File error: " + imageFileName);
            AcadRasterImage oImage = new AcadRasterImage(moDrawing, imageFileName, InsertionPoint, msSpace);
            moDrawing.Entities.Add(oImage);
            return oImage;
        }
    }

    public class AcadLayout
    {
        // The media this stand-in's plotter offers.
        private static readonly string[] masMedia = { "ISO_A4_(210.00_x_297.00_MM)", "ISO_A3_(297.00_x_420.00_MM)", "ISO_A2_(420.00_x_594.00_MM)", "ISO_A1_(594.00_x_841.00_MM)", "ISO_A0_(841.00_x_1189.00_MM)", "ANSI_A_(8.50_x_11.00_Inches)", "ANSI_B_(11.00_x_17.00_Inches)" };

        internal AcadLayout(string sName)
        {
            Name = sName;
            CanonicalMediaName = masMedia[0];
        }

        public string Name { get; }

        /// <summary>
        /// PlotType, StandardScale, CenterPlot and ScaleLineweights are only stored here: plotting
        /// in this stub reads none of them, whereas AutoCAD plots the layout by them.
        /// </summary>
        public int PlotType { get; set; }

        public int StandardScale { get; set; }

        public bool CenterPlot { get; set; }

        public bool ScaleLineweights { get; set; }

        public string CanonicalMediaName { get; set; }

        /// <summary>
        /// The list is fixed in this stub; AutoCAD returns the media of the plot device configured
        /// for the layout.
        /// </summary>
        public string[] GetCanonicalMediaNames()
        {
            return (string[])masMedia.Clone();
        }
    }

    public class AcadSelectionSets
    {
        private readonly Drawing moDrawing;
        private readonly List<AcadSelectionSet> moSets;

        internal AcadSelectionSets(Drawing voDrawing, List<AcadSelectionSet> voSets)
        {
            moDrawing = voDrawing;
            moSets = voSets;
        }

        public int Count
        {
            get { return moSets.Count; }
        }

        public AcadSelectionSet Item(int Index)
        {
            return moSets[Index];
        }

        public AcadSelectionSet Add(string Name)
        {
            if (moSets.Any(s => string.Equals(s.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new COMException("Duplicate record name");
            AcadSelectionSet oSet = new AcadSelectionSet(moDrawing, moSets, Name);
            moSets.Add(oSet);
            return oSet;
        }
    }

    public class AcadSelectionSet
    {
        private readonly Drawing moDrawing;
        private readonly List<AcadSelectionSet> moOwner;
        private readonly List<AcadEntity> moItems = new List<AcadEntity>();

        internal AcadSelectionSet(Drawing voDrawing, List<AcadSelectionSet> voOwner, string sName)
        {
            moDrawing = voDrawing;
            moOwner = voOwner;
            Name = sName;
        }

        public string Name { get; }

        public int Count
        {
            get { return moItems.Count; }
        }

        public AcadEntity Item(int Index)
        {
            return moItems[Index];
        }

        public void Delete()
        {
            moOwner.Remove(this);
        }

        /// <summary>
        /// Mode 5 selects all entities. The filter pairs DXF group codes with values: 0 the entity
        /// type, 2 the block name; both compared without regard to case, with * and ? wildcards.
        /// </summary>
        public void Select(int Mode, object Point1 = null, object Point2 = null, object FilterType = null, object FilterData = null)
        {
            if (Mode != 5)
                throw new COMException("Only selecting all (mode 5) is supported.");
            short[] aiCodes = FilterType as short[] ?? new short[0];
            object[] aoValues = FilterData as object[] ?? new object[0];
            moItems.Clear();
            foreach (AcadEntity oEntity in moDrawing.Entities)
            {
                bool bMatch = true;
                // Codes other than 0 and 2 are ignored, so such a pair lets every entity through;
                // AutoCAD also filters on other DXF codes, such as 8 for the layer.
                for (int i = 0; i < aiCodes.Length && i < aoValues.Length; i++)
                {
                    if (aiCodes[i] == 0)
                        bMatch &= Like(oEntity.DxfName, aoValues[i]);
                    else if (aiCodes[i] == 2)
                        bMatch &= oEntity is AcadBlockReference && Like(((AcadBlockReference)oEntity).Name, aoValues[i]);
                }
                if (bMatch)
                    moItems.Add(oEntity);
            }
        }

        private static bool Like(string sText, object oPattern)
        {
            // Only * and ? act as wildcards here; AutoCAD's patterns also read others, such as #
            // for a digit and a comma between alternatives.
            string sPattern = "^" + Regex.Escape(Convert.ToString(oPattern)).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(sText ?? "", sPattern, RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// The drawing's database: its external references, nested ones included, and its block
    /// table.
    /// </summary>
    public class AcadDatabase
    {
        private readonly Drawing moDrawing;

        internal AcadDatabase(Drawing voDrawing)
        {
            moDrawing = voDrawing;
        }

        /// <summary>
        /// Only external references are listed, each with the feature Acad:XRef; AutoCAD's list
        /// also holds other dependencies, such as fonts and images.
        /// </summary>
        public AcadCollection<AcadFileDependency> FileDependencies
        {
            get
            {
                List<AcadFileDependency> loList = new List<AcadFileDependency>();
                Collect(moDrawing, loList, new HashSet<string>());
                return new AcadCollection<AcadFileDependency>(loList, 1);
            }
        }

        private static void Collect(Drawing voDrawing, List<AcadFileDependency> voList, HashSet<string> vsSeen)
        {
            vsSeen.Add(voDrawing.FileName);
            foreach (AcadExternalReference oXref in voDrawing.Entities.OfType<AcadExternalReference>())
            {
                string sFound = voDrawing.Find(oXref.Path);
                voList.Add(new AcadFileDependency(oXref.Path, sFound == null ? "" : Path.GetDirectoryName(sFound) + Path.DirectorySeparatorChar));
                if (sFound != null && !vsSeen.Contains(sFound))
                    Collect(Drawing.Load(sFound), voList, vsSeen);
            }
        }

        /// <summary>
        /// The table lists only blocks referenced or defined in this drawing; AutoCAD's Blocks also
        /// holds *Model_Space and the *Paper_Space blocks.
        /// </summary>
        public AcadCollection<AcadBlockRecord> Blocks
        {
            get
            {
                List<AcadBlockRecord> loBlocks = new List<AcadBlockRecord>();
                foreach (AcadBlockReference oReference in moDrawing.Entities.OfType<AcadBlockReference>())
                {
                    if (loBlocks.Any(b => string.Equals(b.Name, oReference.Name, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    AcadExternalReference oXref = oReference as AcadExternalReference;
                    loBlocks.Add(oXref == null ? new AcadBlockRecord(oReference.Name, "", null) : new AcadBlockRecord(oXref.Name, oXref.Path, moDrawing.Find(oXref.Path)));
                }
                foreach (string sName in moDrawing.Definitions.Keys.Where(d => !loBlocks.Any(b => string.Equals(b.Name, d, StringComparison.OrdinalIgnoreCase))))
                    loBlocks.Add(new AcadBlockRecord(sName, "", null));
                return new AcadCollection<AcadBlockRecord>(loBlocks);
            }
        }
    }

    /// <summary>
    /// A collection read by Count and Item(index), indexed from 0, or from 1 as
    /// FileDependencies is.
    /// </summary>
    public class AcadCollection<T>
    {
        private readonly List<T> moItems;
        private readonly int miFirst;

        internal AcadCollection(List<T> voItems, int iFirst = 0)
        {
            moItems = voItems;
            miFirst = iFirst;
        }

        public int Count
        {
            get { return moItems.Count; }
        }

        /// <summary>
        /// Item takes only an index in this stub; AutoCAD's collections also take a name, such as
        /// the name of a layout or block.
        /// </summary>
        public T Item(int Index)
        {
            return moItems[Index - miFirst];
        }
    }

    public class AcadFileDependency
    {
        internal AcadFileDependency(string sFullFileName, string sFoundPath)
        {
            FullFileName = sFullFileName;
            FoundPath = sFoundPath;
        }

        public string Feature
        {
            get { return "Acad:XRef"; }
        }

        public string FullFileName { get; }

        public string FoundPath { get; }
    }

    /// <summary>
    /// A block of the block table. For an external reference, XRefDatabase is the referenced
    /// drawing's database (null when its file is not found).
    /// </summary>
    public class AcadBlockRecord
    {
        private readonly string msFound;

        internal AcadBlockRecord(string sName, string sPath, string sFound)
        {
            Name = sName;
            Path = sPath;
            msFound = sFound;
            IsXref = sPath != "";
        }

        public string Name { get; }

        public bool IsXref { get; }

        public string Path { get; }

        // COM matches member names without regard to case; the library reads "path" too.
        public string path
        {
            get { return Path; }
        }

        public AcadDatabase XRefDatabase
        {
            get { return msFound == null ? null : new AcadDatabase(Drawing.Load(msFound)); }
        }
    }

    public class AcadPlot
    {
        private readonly AcadDocument moDoc;

        internal AcadPlot(AcadDocument voDoc)
        {
            moDoc = voDoc;
        }

        /// <summary>
        /// plotConfig is ignored and the result is always true; AutoCAD plots by the named plot
        /// configuration when one is given.
        /// </summary>
        public bool PlotToFile(string plotFile, object plotConfig = null)
        {
            Spooler.WritePage(Path.GetFullPath(plotFile), moDoc.Name, moDoc.Drawing.Text(), moDoc.ActiveLayout.CanonicalMediaName);
            return true;
        }

        public bool PlotToDevice(object plotConfig = null)
        {
            Spooler.Print(plotConfig as string, moDoc.Name, moDoc.Drawing.Text(), moDoc.ActiveLayout.CanonicalMediaName);
            return true;
        }
    }
}
