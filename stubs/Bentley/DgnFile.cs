// Stand-in for the host's design file (Bentley.DgnPlatformNET.DgnFile), stored as XML:
//   <DesignFile>
//     <Model Name="Default" Is3d="true" Type="Normal|Drawing">
//       <Element Type="CellHeader|SharedCell|Line|LineString|Ellipse|Solid|MeshHeader|Text"
//                Name=".." CellName=".." Origin="x y z" Points="x y z;x y z;.." Radius=".." Text="..">
//         <Instance Class="class name" Label="display label">
//           <Property Name=".." Label=".." Value=".."/>     (Value absent = null)
//         </Instance>
//         <Element .../>                                    (children, in order)
//       </Element>
//       <Attachment File="path relative to this file" Model="referenced model" LocateLock="true"/>
//     </Model>
//     <Civil>...</Civil>                                    (kept verbatim for the civil stand-in)
//   </DesignFile>
// Coordinates are metres, invariant culture. A missing or empty file loads as one 3D model "Default".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET
{
    public enum DgnModelType { Normal, Drawing }

    public enum DgnModelStatus { Success = 0, DuplicateModelName = 1 }

    /// <summary>One entry of the file's model index.</summary>
    public class ModelIndexItem
    {
        public int Id { get; internal set; }
        public string Name { get; internal set; }
    }

    public class DgnFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public string FullName { get; set; }
        public List<DgnModel> Models { get; } = new List<DgnModel>();
        public bool IsDirty { get; set; }
        /// <summary>The civil part of the file (alignments), kept and saved as XML by the civil stand-in.</summary>
        public XElement Civil { get; set; }
        public string GetFileName() { return FullName; }

        public IEnumerable<ModelIndexItem> GetModelIndexCollection()
        {
            // Ids in this stub are the models' positions in Models, so the same model can get a
            // different id if the list changes; the host assigns each model its own id, which is
            // stored in the file.
            return Models.Select((m, i) => new ModelIndexItem { Id = i, Name = m.ModelName }).ToList();
        }

        public DgnModel LoadRootModelById(out StatusInt status, ModelId id)
        {
            int i = (int)id;
            bool ok = i >= 0 && i < Models.Count;
            status = ok ? StatusInt.Success : StatusInt.Error;
            return ok ? Models[i] : null;
        }

        /// <summary>Adds an empty model; the stand-in's models carry no settings, so the seed gives nothing to copy.</summary>
        public DgnModel CreateNewModel(out DgnModelStatus status, string name, DgnModelType type, bool is3D, DgnModel seed)
        {
            if (Models.Any(m => m.ModelName == name)) { status = DgnModelStatus.DuplicateModelName; return null; }
            var model = new DgnModel(this, name, is3D) { ModelType = type };
            Models.Add(model);
            IsDirty = true;
            status = DgnModelStatus.Success;
            return model;
        }

        public static DgnFile Load(string path)
        {
            var file = new DgnFile { FullName = Path.GetFullPath(path) };
            if (!File.Exists(path) || File.ReadAllText(path).Trim().Length == 0)
            {
                file.Models.Add(new DgnModel(file, "Default", true));
                return file;
            }
            var root = XDocument.Load(path).Root;
            string dir = Path.GetDirectoryName(file.FullName);
            foreach (var xm in root.Elements("Model"))
            {
                var model = new DgnModel(file, (string)xm.Attribute("Name"), (bool?)xm.Attribute("Is3d") ?? true);
                model.ModelType = (DgnModelType)Enum.Parse(typeof(DgnModelType), (string)xm.Attribute("Type") ?? "Normal");
                file.Models.Add(model);
                foreach (var xe in xm.Elements("Element")) model.Add(ReadElement(xe));
                foreach (var xa in xm.Elements("Attachment"))
                {
                    string rel = (string)xa.Attribute("File");
                    var moniker = new DgnDocumentMoniker(Path.GetFullPath(Path.Combine(dir, rel)), rel);
                    var att = new DgnAttachment(model, moniker, (string)xa.Attribute("Model"));
                    att.SetLocateLock((bool?)xa.Attribute("LocateLock") ?? false);
                    model.Attachments.Add(att);
                }
            }
            var civil = root.Element("Civil");
            if (civil != null) file.Civil = new XElement(civil);
            file.IsDirty = false;
            return file;
        }

        public void Save()
        {
            var root = new XElement("DesignFile", Models.Select(m => new XElement("Model",
                new XAttribute("Name", m.ModelName), new XAttribute("Is3d", m.Is3d), new XAttribute("Type", m.ModelType),
                m.GetGraphicElements().Select(WriteElement),
                m.Attachments.Select(a => new XElement("Attachment", new XAttribute("File", a.Moniker.PortableName),
                    new XAttribute("Model", a.ModelName), new XAttribute("LocateLock", a.LocateLock))))));
            if (Civil != null) root.Add(new XElement(Civil));
            new XDocument(root).Save(FullName);
            IsDirty = false;
        }

        /// <summary>An element and its children as XML (the format above); also usable for other XML stand-in files.</summary>
        public static XElement WriteElement(Element e)
        {
            var x = new XElement("Element", new XAttribute("Type", e.ElementType));
            var cell = e as CellHeaderElement;
            var shared = e as SharedCellElement;
            if (cell != null && cell.Name != null) x.SetAttributeValue("Name", cell.Name);
            if (shared != null) { x.SetAttributeValue("CellName", shared.CellName); x.SetAttributeValue("Name", shared.Name); }
            var disp = e as DisplayableElement;
            if (disp != null) x.SetAttributeValue("Origin", FormatPoint(disp.Origin));
            if (e.Points.Count > 0) x.SetAttributeValue("Points", string.Join(";", e.Points.Select(FormatPoint)));
            if (e.Radius != 0) x.SetAttributeValue("Radius", e.Radius.ToString("R", Inv));
            if (e.Text != null) x.SetAttributeValue("Text", e.Text);
            foreach (var inst in e.Instances)
                x.Add(new XElement("Instance", new XAttribute("Class", inst.Name), new XAttribute("Label", inst.DisplayLabel),
                    inst.Values.Select(v => new XElement("Property", new XAttribute("Name", v.Name), new XAttribute("Label", v.DisplayLabel),
                        v.StringValue == null ? null : new XAttribute("Value", v.StringValue)))));
            x.Add(e.Children.Select(WriteElement));
            return x;
        }

        /// <summary>Reads an element written by WriteElement, children included.</summary>
        public static Element ReadElement(XElement x)
        {
            var pts = ((string)x.Attribute("Points") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToList();
            var kids = x.Elements("Element").Select(ReadElement).ToList();
            string name = (string)x.Attribute("Name");
            var type = (MSElementType)Enum.Parse(typeof(MSElementType), (string)x.Attribute("Type"));
            Element e;
            switch (type)
            {
                case MSElementType.CellHeader: e = new CellHeaderElement(name); break;
                case MSElementType.SharedCell: e = new SharedCellElement((string)x.Attribute("CellName")); if (name != null) ((SharedCellElement)e).Name = name; break;
                case MSElementType.Line: e = new LineElement(pts[0], pts[1]); break;
                case MSElementType.LineString: e = new LineStringElement(pts); break;
                case MSElementType.Ellipse: e = new EllipseElement(pts[0], pts[1], 0); break;
                case MSElementType.Solid: e = new SurfaceOrSolidElement(kids[0], kids[1]); break;
                case MSElementType.MeshHeader: e = new MeshHeaderElement(pts); break;
                case MSElementType.Text: e = new TextElement(null, pts[0], 0); break;
                default: throw new InvalidDataException("No element class for type " + type);
            }
            e.Points.Clear(); e.Points.AddRange(pts);
            e.Children.Clear(); e.Children.AddRange(kids);
            e.Radius = (double?)x.Attribute("Radius") ?? 0;
            e.Text = (string)x.Attribute("Text");
            var disp = e as DisplayableElement;
            if (disp != null && x.Attribute("Origin") != null) disp.Origin = ParsePoint((string)x.Attribute("Origin"));
            foreach (var xi in x.Elements("Instance"))
            {
                var inst = new DgnECInstance(e, (string)xi.Attribute("Class"), (string)xi.Attribute("Label"));
                foreach (var xp in xi.Elements("Property"))
                    inst.Values.Add(new DgnECProperty((string)xp.Attribute("Name"), (string)xp.Attribute("Label"), (string)xp.Attribute("Value")));
                e.Instances.Add(inst);
            }
            return e;
        }

        static string FormatPoint(DPoint3d p)
        {
            return string.Format(Inv, "{0:R} {1:R} {2:R}", p.X, p.Y, p.Z);
        }

        static DPoint3d ParsePoint(string s)
        {
            var v = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => double.Parse(t, Inv)).ToArray();
            return new DPoint3d(v[0], v[1], v[2]);
        }
    }
}
