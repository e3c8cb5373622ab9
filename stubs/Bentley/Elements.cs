// Stand-in for the host's element API (Bentley.DgnPlatformNET.Elements): elements are plain
// objects holding their geometry in metres; a model keeps them and the design file saves them.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.GeometryNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.MstnPlatformNET;

namespace Bentley.DgnPlatformNET
{
    public enum MSElementType
    {
        CellHeader = 2,
        Line = 3,
        LineString = 4,
        Ellipse = 15,
        Text = 17,
        Surface = 18,
        Solid = 19,
        SharedCell = 35,
        MeshHeader = 105,
        Dimension = 33,
    }

    public enum StatusInt { Success = 0, Error = 1 }
}

namespace Bentley.DgnPlatformNET.Elements
{
    public class Element
    {
        protected Element(MSElementType type) { ElementType = type; }

        public MSElementType ElementType { get; private set; }
        /// <summary>The model that holds the element, or null before AddToModel.</summary>
        public DgnModel DgnModel { get; internal set; }
        /// <summary>Vertices in metres (line, line string, mesh path, circle centre, ...).</summary>
        public List<DPoint3d> Points { get; private set; } = new List<DPoint3d>();
        /// <summary>Sub-elements (cell children, the profile and path of a swept solid).</summary>
        public List<Element> Children { get; private set; } = new List<Element>();
        /// <summary>Item-type instances attached to the element.</summary>
        public List<DgnECInstance> Instances { get; private set; } = new List<DgnECInstance>();
        /// <summary>Circle radius, or text height.</summary>
        public double Radius { get; set; }
        /// <summary>Text of a text element.</summary>
        public string Text { get; set; }

        /// <summary>Adds the element to the active model; an element already in a model is rewritten there.</summary>
        public StatusInt AddToModel()
        {
            var model = DgnModel ?? Session.Instance.GetActiveDgnModel();
            if (model == null) return StatusInt.Error;
            model.Add(this);
            return StatusInt.Success;
        }

        public StatusInt DeleteFromModel()
        {
            if (DgnModel == null) return StatusInt.Error;
            DgnModel.Remove(this);
            return StatusInt.Success;
        }

        /// <summary>Applies a point mapping to every vertex, origin and child; radius and text height are kept.</summary>
        public virtual void Transform(Func<DPoint3d, DPoint3d> map)
        {
            for (int i = 0; i < Points.Count; i++) Points[i] = map(Points[i]);
            foreach (var c in Children) c.Transform(map);
        }

        /// <summary>A deep copy that is in no model.</summary>
        public virtual Element Clone()
        {
            var e = (Element)MemberwiseClone();
            e.DgnModel = null;
            e.Points = new List<DPoint3d>(Points);
            e.Children = Children.Select(c => c.Clone()).ToList();
            e.Instances = Instances.Select(i => i.CloneFor(e)).ToList();
            return e;
        }
    }

    public class DisplayableElement : Element
    {
        protected DisplayableElement(MSElementType type) : base(type) { }

        /// <summary>Placement origin in metres; transformed with the element.</summary>
        public DPoint3d Origin { get; set; }

        /// <summary>The origin in UORs, as the host gives snap points.</summary>
        public void GetSnapOrigin(out DPoint3d origin)
        {
            origin = Origin * Units.UORsPerMeter;
        }

        public override void Transform(Func<DPoint3d, DPoint3d> map)
        {
            Origin = map(Origin);
            base.Transform(map);
        }
    }

    /// <summary>The design files' working units: UORs (units of resolution) per metre.</summary>
    public static class Units
    {
        public const double UORsPerMeter = 10000;
    }

    /// <summary>A named cell: its children are the geometry and the named point cells P0, P1, ...</summary>
    public class CellHeaderElement : DisplayableElement
    {
        public CellHeaderElement(string name) : base(MSElementType.CellHeader) { Name = name; }
        public string Name { get; set; }
        public IEnumerable<Element> GetChildren() { return Children; }
    }

    /// <summary>An instance of a shared cell definition: like a cell, named by its definition.</summary>
    public class SharedCellElement : DisplayableElement
    {
        public SharedCellElement(string cellName) : base(MSElementType.SharedCell) { CellName = cellName; Name = cellName; }
        public string CellName { get; set; }
        public string Name { get; set; }
    }

    public class LineElement : DisplayableElement
    {
        public LineElement(DPoint3d a, DPoint3d b) : base(MSElementType.Line) { Points.Add(a); Points.Add(b); Origin = a; }
    }

    public class LineStringElement : DisplayableElement
    {
        public LineStringElement(IEnumerable<DPoint3d> pts) : base(MSElementType.LineString) { Points.AddRange(pts); if (Points.Count > 0) Origin = Points[0]; }
    }

    /// <summary>A circle: Points[0] is the centre, Points[1] a point on the rim (so a rotation turns its plane).</summary>
    public class EllipseElement : DisplayableElement
    {
        public EllipseElement(DPoint3d centre, DPoint3d rim, double radius) : base(MSElementType.Ellipse)
        {
            Points.Add(centre); Points.Add(rim); Radius = radius; Origin = centre;
        }
    }

    /// <summary>A solid made by sweeping Children[0] (profile) along Children[1] (path).</summary>
    public class SurfaceOrSolidElement : DisplayableElement
    {
        public SurfaceOrSolidElement(Element profile, Element path) : base(MSElementType.Solid)
        {
            Children.Add(profile); Children.Add(path); Origin = path.Points.FirstOrDefault();
        }
    }

    /// <summary>A mesh; its Points are the vertices along its length.</summary>
    public class MeshHeaderElement : DisplayableElement
    {
        public MeshHeaderElement(IEnumerable<DPoint3d> pts) : base(MSElementType.MeshHeader) { Points.AddRange(pts); if (Points.Count > 0) Origin = Points[0]; }
    }

    public class TextElement : DisplayableElement
    {
        public TextElement(string text, DPoint3d origin, double height) : base(MSElementType.Text)
        {
            Text = text; Origin = origin; Points.Add(origin); Radius = height;
        }
    }
}
