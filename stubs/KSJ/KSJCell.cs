// Stand-in for the KSJ SDK's cell library access (KSJ.SDK.MstnNet.KSJCell), reading cell libraries
// (*.dgnlib) in this stand-in XML format. Coordinates are metres in cell coordinates, "x,y,z":
//
// <CellLibrary>
//   <Cell name="GH240 12">                              top-level cells are found by name
//     <Point name="P0" at="0.135,0,6.2"/>               a named point cell (a cell with only an origin)
//     <Line points="0,0,0 0,0,7.5"/>                    2 points: line; more: line string
//     <Circle centre="0,0,0" radius="0.15" normal="0,0,1"/>   normal optional (default Z)
//     <Text at="0,0,7.6" height="0.2">GH240</Text>
//     <Cell name="套管座" origin="1.2,0,6.4" shared="true">   nested cell (origin and shared optional)
//       <Point name="P0" at="1.2,0,6.4"/>              nested coordinates are cell coordinates too
//       <Line points="1.1,0,6.4 1.3,0,6.4">
//         <Instance class="OCLPart" label="腕臂预配">   item-type instance on any element
//           <Property name="Spec" label="规格" value="套管座 70"/>   name defaults to label
//         </Instance>
//       </Line>
//     </Cell>
//   </Cell>
// </CellLibrary>
//
// Library paths may use backslashes; they are read with '/' separators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace KSJ.SDK.MstnNet
{
    public static class KSJCell
    {
        // Loaded libraries by path, reloaded when the file changes.
        static readonly Dictionary<string, Tuple<DateTime, XElement>> s_libraries = new Dictionary<string, Tuple<DateTime, XElement>>();

        /// <summary>Loads the library so that its cells can be placed; a missing file is left for CreateCellFromLib to report as null.</summary>
        public static void AttachLibrary(string libPath) { Load(libPath); }

        /// <summary>A new cell copied from the library's cell cellName, scaled, rotated and moved to origin: a
        /// shared cell when isShared, else a cell header. Null when the library or the cell is missing.</summary>
        public static Element CreateCellFromLib(string cellName, DPoint3d origin, DMatrix3d rotation, DPoint3d scale, bool isShared, string libPath)
        {
            var library = Load(libPath);
            var source = library == null ? null : library.Elements("Cell").FirstOrDefault(c => (string)c.Attribute("name") == cellName);
            if (source == null) return null;
            var cell = ReadCell(source, cellName, isShared, DPoint3d.Zero);
            var scaling = new DMatrix3d(new double[] { scale.X, 0, 0, 0, scale.Y, 0, 0, 0, scale.Z });
            MSUtil.Apply(cell, rotation * scaling, DPoint3d.Zero, origin);
            MSUtil.SetRotation(cell, rotation);
            return cell;
        }

        /// <summary>A cell holding the given elements (taken out of their model); shared when isShared. Null without elements.</summary>
        public static Element CreateCellElement1(string name, List<Element> children, DPoint3d origin, bool isShared)
        {
            var parts = children == null ? new List<Element>() : children.Where(c => c != null).ToList();
            if (parts.Count == 0) return null;
            DisplayableElement cell = isShared ? (DisplayableElement)new SharedCellElement(name) : new CellHeaderElement(name);
            cell.Origin = origin;
            foreach (var part in parts)
            {
                if (part.DgnModel != null) part.DeleteFromModel();
                cell.Children.Add(part);
            }
            return cell;
        }

        /// <summary>Reads the cell's origin (into point and origin) and its rotation.</summary>
        public static void CellExtract(Element cell, ref DPoint3d point, ref DMatrix3d rotation, ref DPoint3d origin)
        {
            var placed = cell as DisplayableElement;
            if (placed == null) return;
            point = origin = placed.Origin;
            rotation = MSUtil.GetRotation(cell);
        }

        static XElement Load(string libPath)
        {
            if (string.IsNullOrEmpty(libPath)) return null;
            string path = libPath.Replace('\\', '/');
            if (!File.Exists(path)) return null;
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            Tuple<DateTime, XElement> entry;
            if (!s_libraries.TryGetValue(path, out entry) || entry.Item1 != stamp)
                s_libraries[path] = entry = Tuple.Create(stamp, XElement.Load(path));
            return entry.Item2;
        }

        static Element ReadCell(XElement x, string name, bool isShared, DPoint3d origin)
        {
            DisplayableElement cell = isShared ? (DisplayableElement)new SharedCellElement(name) : new CellHeaderElement(name);
            cell.Origin = origin;
            foreach (var child in x.Elements())
            {
                var e = ReadElement(child);
                if (e != null) cell.Children.Add(e);
            }
            ReadInstances(x, cell);
            return cell;
        }

        static Element ReadElement(XElement x)
        {
            Element e;
            switch (x.Name.LocalName)
            {
                case "Cell":
                    return ReadCell(x, (string)x.Attribute("name"), (bool?)x.Attribute("shared") ?? false, Point((string)x.Attribute("origin")));
                case "Point":
                    e = new CellHeaderElement((string)x.Attribute("name")) { Origin = Point((string)x.Attribute("at")) };
                    break;
                case "Line":
                    var pts = ((string)x.Attribute("points") ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToList();
                    e = pts.Count == 2 ? KSJApplication.CreateLineElement2(pts[0], pts[1]) : KSJApplication.CreateLineElement1(pts);
                    break;
                case "Circle":
                    e = KSJApplication.CreateCircleElement1(Point((string)x.Attribute("centre")), (double)x.Attribute("radius"), Frame(Point((string)x.Attribute("normal") ?? "0,0,1")));
                    break;
                case "Text":
                    e = new TextElement(x.Value, Point((string)x.Attribute("at")), (double?)x.Attribute("height") ?? 0.1);
                    break;
                default:
                    return null;
            }
            if (e != null) ReadInstances(x, e);
            return e;
        }

        static void ReadInstances(XElement x, Element e)
        {
            foreach (var ix in x.Elements("Instance"))
            {
                string label = (string)ix.Attribute("label");
                var instance = new DgnECInstance(e, (string)ix.Attribute("class") ?? label, label);
                foreach (var px in ix.Elements("Property"))
                    instance.SetValue((string)px.Attribute("name") ?? (string)px.Attribute("label"), (string)px.Attribute("label"), (string)px.Attribute("value"));
                e.Instances.Add(instance);
            }
        }

        static DPoint3d Point(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return DPoint3d.Zero;
            var v = text.Split(',').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            return new DPoint3d(v[0], v.Length > 1 ? v[1] : 0, v.Length > 2 ? v[2] : 0);
        }

        /// <summary>A rotation whose third column is the given normal.</summary>
        static DMatrix3d Frame(DPoint3d n)
        {
            var normal = new DVector3d(n.X, n.Y, n.Z);
            normal.NormalizeInPlace();
            var x = (Math.Abs(normal.Z) < 0.9 ? DVector3d.UnitZ : DVector3d.UnitX).CrossProduct(normal);
            x.NormalizeInPlace();
            return DMatrix3d.FromColumns(x, normal.CrossProduct(x), normal);
        }
    }
}
