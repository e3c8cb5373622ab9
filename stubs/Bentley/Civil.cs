// Stand-in for the host's civil API (OpenRoads, Bentley.CifNET.*): alignments, corridors and their object space.
// A design file's civil part (DgnFile.Civil, saved verbatim by the host stand-in) is:
//   <Civil>
//     <Alignment Name="R1" StationPrefix="K" StartStation="1000">   (station of the first vertex, metres)
//       <Vertex X="0" Y="0" Z="10"/>                                 (plan vertices in order, Z = elevation)
//       <Vertex X="100" Y="0" Z="12"/>
//       <Corridor Name="R1">                                          (corridors on this alignment)
//         <Drop Template="接触线01" Start="0" End="100" Interval="20"/>
//       </Corridor>
//     </Alignment>
//   </Civil>
// Metres, invariant culture. StationPrefix defaults to "", StartStation and Z to 0.
// Distances are measured in plan; elevations are interpolated linearly by distance between vertices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace Bentley.CifNET.GeometryModel
{
    public class GeometricEntity
    {
        /// <summary>The model holding the entity, or null once deleted.</summary>
        public GeometricModel Model { get; internal set; }
    }

    /// <summary>An alignment: a polyline in plan with an elevation at each vertex and a stationing.</summary>
    public class LinearEntity2dInPlan : GeometricEntity
    {
        public LinearEntity2dInPlan(string name, string stationPrefix, double startStation, IEnumerable<DPoint3d> vertices)
        {
            Name = name; StationPrefix = stationPrefix ?? ""; StartStation = startStation;
            PlanGeometry = new LinearElement(vertices);
        }

        public string Name { get; private set; }
        public string StationPrefix { get; private set; }
        public double StartStation { get; private set; }
        public LinearElement PlanGeometry { get; private set; }
        public LinearElement BaseGeometry { get { return PlanGeometry; } }
    }

    /// <summary>The drop of a template along a corridor; once processed, its element is a 3D line string along the alignment.</summary>
    public class MeshSurfaceEntity : GeometricEntity
    {
        internal MeshSurfaceEntity(Corridor corridor, string template, double start, double end, double interval)
        {
            Corridor = corridor; Template = template; Start = start; End = end; Interval = interval;
        }

        internal Corridor Corridor { get; private set; }
        internal string Template { get; private set; }
        internal double Start { get; private set; }
        internal double End { get; private set; }
        internal double Interval { get; private set; }
        public Element Element { get; private set; }

        /// <summary>Builds the element, sampled at start, end, every alignment vertex and every interval, and adds it to the active model.</summary>
        internal void Process()
        {
            var line = Corridor.Alignment.PlanGeometry;
            var dists = new List<double> { Start, End };
            dists.AddRange(line.VertexDistances.Where(d => d > Start && d < End));
            if (Interval > 0)
                for (int k = 1; Start + k * Interval < End; k++) dists.Add(Start + k * Interval);
            dists.Sort();
            var pts = new List<DPoint3d>();
            double last = double.NaN;
            foreach (double d in dists)
            {
                if (d - last < 1e-6) continue;
                pts.Add(line.GetPointAtDistanceOffset(d, 0).Point);
                last = d;
            }
            Element = new MeshHeaderElement(pts);
            Element.AddToModel();
        }
    }

    /// <summary>The alignments and corridors of one design file: read from DgnFile.Civil when first asked for, written back on every change.</summary>
    public class GeometricModel
    {
        static readonly ConditionalWeakTable<DgnFile, GeometricModel> s_models = new ConditionalWeakTable<DgnFile, GeometricModel>();
        readonly DgnFile m_file;
        readonly List<LinearEntity2dInPlan> m_alignments = new List<LinearEntity2dInPlan>();
        readonly List<Corridor> m_corridors = new List<Corridor>();

        GeometricModel(DgnFile file)
        {
            m_file = file;
            ObjectSpace = new CivilObjectSpace(this);
            if (file.Civil == null) return;
            foreach (var a in file.Civil.Elements("Alignment"))
            {
                var al = new LinearEntity2dInPlan((string)a.Attribute("Name"), (string)a.Attribute("StationPrefix"),
                    (double?)a.Attribute("StartStation") ?? 0,
                    a.Elements("Vertex").Select(v => new DPoint3d((double)v.Attribute("X"), (double)v.Attribute("Y"), (double?)v.Attribute("Z") ?? 0)));
                Attach(al);
                foreach (var c in a.Elements("Corridor"))
                {
                    var corridor = new Corridor((string)c.Attribute("Name"), al);
                    foreach (var d in c.Elements("Drop"))
                        corridor.m_drops.Add(new MeshSurfaceEntity(corridor, (string)d.Attribute("Template"), (double)d.Attribute("Start"),
                            (double)d.Attribute("End"), (double?)d.Attribute("Interval") ?? 0));
                    Attach(corridor);
                }
            }
        }

        /// <summary>The model of the active design file (one per file), or null when no file is open.</summary>
        public static GeometricModel Active
        {
            get
            {
                var file = Session.Instance.GetActiveDgnFile();
                return file == null ? null : s_models.GetValue(file, f => new GeometricModel(f));
            }
        }

        public IObjectSpace ObjectSpace { get; private set; }
        public IEnumerable<LinearEntity2dInPlan> Alignments { get { return m_alignments; } }

        /// <summary>Adds an alignment, or a corridor on an alignment of this model.</summary>
        public void Add(GeometricEntity entity)
        {
            var c = entity as Corridor;
            if (c != null && !m_alignments.Contains(c.Alignment)) throw new ArgumentException("the corridor's alignment is not in this model");
            Attach(entity);
            Changed();
        }

        /// <summary>Deletes an alignment (with its corridors) or a corridor. Elements already exported stay in their models.</summary>
        public void Remove(GeometricEntity entity)
        {
            if (entity is LinearEntity2dInPlan al && m_alignments.Remove(al))
                foreach (var c in m_corridors.Where(c => c.Alignment == al).ToList()) Remove(c);
            if (entity is Corridor corridor) m_corridors.Remove(corridor);
            entity.Model = null;
            Changed();
        }

        void Attach(GeometricEntity entity)
        {
            if (entity is LinearEntity2dInPlan al) m_alignments.Add(al);
            else if (entity is Corridor c) m_corridors.Add(c);
            else throw new ArgumentException("only alignments and corridors are held by the model");
            entity.Model = this;
        }

        internal void Changed()
        {
            if (!((CivilObjectSpace)ObjectSpace).Transient) Save();
        }

        /// <summary>Writes the alignments and corridors into the design file's civil XML.</summary>
        internal void Save()
        {
            m_file.Civil = new XElement(m_file.Civil?.Name ?? "Civil", m_alignments.Select(a => new XElement("Alignment",
                new XAttribute("Name", a.Name ?? ""), new XAttribute("StationPrefix", a.StationPrefix), new XAttribute("StartStation", a.StartStation),
                a.PlanGeometry.Vertices.Select(v => new XElement("Vertex", new XAttribute("X", v.X), new XAttribute("Y", v.Y), new XAttribute("Z", v.Z))),
                m_corridors.Where(c => c.Alignment == a).Select(c => new XElement("Corridor", new XAttribute("Name", c.Name ?? ""),
                    c.m_drops.Select(d => new XElement("Drop", new XAttribute("Template", d.Template ?? ""), new XAttribute("Start", d.Start),
                        new XAttribute("End", d.End), new XAttribute("Interval", d.Interval))))))));
            m_file.IsDirty = true;
        }
    }

    /// <summary>The object space of a model: in transient mode changes are written and drops processed only when persisted.</summary>
    class CivilObjectSpace : IObjectSpace
    {
        readonly GeometricModel m_model;
        readonly List<MeshSurfaceEntity> m_pending = new List<MeshSurfaceEntity>();

        public CivilObjectSpace(GeometricModel model) { m_model = model; }

        public bool Transient { get; private set; }

        public void StartTransientMode() { Transient = true; }

        public void PersistChanges(Corridor corridor) { m_model.Save(); }

        public void PersistTransients()
        {
            Transient = false;
            foreach (var drop in m_pending) if (drop.Corridor.Model != null) drop.Process();
            m_pending.Clear();
            m_model.Save();
        }

        public ObjectKey GetObjectKey(GeometricEntity entity) { return new ObjectKey(entity); }

        internal void Dropped(MeshSurfaceEntity drop)
        {
            if (Transient) m_pending.Add(drop);
            else drop.Process();
            m_model.Changed();
        }
    }
}

namespace Bentley.CifNET.GeometryModel.RoadwayDesigner
{
    using Bentley.CifNET.GeometryModel;

    public class Corridor : GeometricEntity
    {
        internal readonly List<MeshSurfaceEntity> m_drops = new List<MeshSurfaceEntity>();

        public Corridor(string name, LinearEntity2dInPlan alignment) { Name = name; Alignment = alignment; }

        public string Name { get; private set; }
        public LinearEntity2dInPlan Alignment { get; private set; }

        /// <summary>Drops a template between two distances along the alignment; the drop's mesh is made when the object space persists it.</summary>
        public MeshSurfaceEntity AddDrop(string template, double start, double end, double interval)
        {
            if (Model == null) throw new InvalidOperationException("the corridor is not in a model");
            if (!(end > start)) throw new ArgumentException("a corridor drop needs end > start");
            var drop = new MeshSurfaceEntity(this, template, start, end, interval);
            m_drops.Add(drop);
            ((CivilObjectSpace)Model.ObjectSpace).Dropped(drop);
            return drop;
        }

        /// <summary>The processed drops (one mesh entity each).</summary>
        public IEnumerable<GeometricEntity> GetGeometricEntitiesForExport()
        {
            return m_drops.Where(d => d.Element != null).ToList();
        }
    }
}

namespace Bentley.CifNET.LinearGeometry
{
    public class LinearPoint
    {
        public DPoint3d Point { get; internal set; }
        public double DistanceAlong { get; internal set; }
        /// <summary>Positive to the right of the direction of travel.</summary>
        public double Offset { get; internal set; }
        /// <summary>Radians from +X of the direction of travel.</summary>
        public double TangentDirection { get; internal set; }
        /// <summary>Horizontal unit vector pointing to the right of travel (the side of positive offsets).</summary>
        public DVector3d NormalVector { get; internal set; }
    }

    /// <summary>A polyline measured in plan; the first and last segments extend beyond the ends.</summary>
    public class LinearElement
    {
        readonly DPoint3d[] m_v;
        readonly double[] m_s;

        internal LinearElement(IEnumerable<DPoint3d> vertices)
        {
            var v = new List<DPoint3d>();
            foreach (var p in vertices)
                if (v.Count == 0 || PlanDistance(v[v.Count - 1], p) > 1e-9) v.Add(p);
            if (v.Count < 2) throw new ArgumentException("an alignment needs at least two distinct plan points");
            m_v = v.ToArray();
            m_s = new double[m_v.Length];
            for (int i = 1; i < m_v.Length; i++) m_s[i] = m_s[i - 1] + PlanDistance(m_v[i - 1], m_v[i]);
        }

        internal IReadOnlyList<DPoint3d> Vertices { get { return m_v; } }
        internal IReadOnlyList<double> VertexDistances { get { return m_s; } }

        public double Length { get { return m_s[m_s.Length - 1]; } }

        public LinearPoint GetPointAtDistanceOffset(double distance, double offset)
        {
            int i = 0;
            while (i < m_v.Length - 2 && distance > m_s[i + 1]) i++;
            return At(i, (distance - m_s[i]) / (m_s[i + 1] - m_s[i]), offset);
        }

        /// <summary>The nearest point of the polyline in plan; Offset is the signed plan distance to it.</summary>
        public LinearPoint ProjectPointOnPerpendicular(DPoint3d p)
        {
            int best = 0; double bestT = 0, bestD = double.MaxValue;
            for (int i = 0; i < m_v.Length - 1; i++)
            {
                double dx = m_v[i + 1].X - m_v[i].X, dy = m_v[i + 1].Y - m_v[i].Y;
                double t = ((p.X - m_v[i].X) * dx + (p.Y - m_v[i].Y) * dy) / (dx * dx + dy * dy);
                if (i > 0) t = Math.Max(t, 0);
                if (i < m_v.Length - 2) t = Math.Min(t, 1);
                double d = Math.Pow(m_v[i].X + t * dx - p.X, 2) + Math.Pow(m_v[i].Y + t * dy - p.Y, 2);
                if (d < bestD) { best = i; bestT = t; bestD = d; }
            }
            var foot = At(best, bestT, 0);
            double side = (p.X - foot.Point.X) * foot.NormalVector.X + (p.Y - foot.Point.Y) * foot.NormalVector.Y;
            foot.Offset = side >= 0 ? Math.Sqrt(bestD) : -Math.Sqrt(bestD);
            return foot;
        }

        LinearPoint At(int i, double t, double offset)
        {
            DPoint3d a = m_v[i], b = m_v[i + 1];
            double len = m_s[i + 1] - m_s[i], ux = (b.X - a.X) / len, uy = (b.Y - a.Y) / len;
            var normal = new DVector3d(uy, -ux, 0);
            return new LinearPoint
            {
                Point = new DPoint3d(a.X + t * (b.X - a.X) + offset * normal.X, a.Y + t * (b.Y - a.Y) + offset * normal.Y, a.Z + t * (b.Z - a.Z)),
                DistanceAlong = m_s[i] + t * len,
                Offset = offset,
                TangentDirection = Math.Atan2(uy, ux),
                NormalVector = normal,
            };
        }

        static double PlanDistance(DPoint3d a, DPoint3d b) { return Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)); }
    }
}

namespace Bentley.CifNET.Model
{
    using Bentley.CifNET.GeometryModel;

    /// <summary>The key of an entity in an object space.</summary>
    public class ObjectKey
    {
        internal ObjectKey(GeometricEntity entity) { Entity = entity; }
        public GeometricEntity Entity { get; private set; }
    }
}

namespace Bentley.CifNET.Objects
{
    using Bentley.CifNET.GeometryModel;

    public interface IObjectSpace
    {
        void StartTransientMode();
        void PersistChanges(Corridor corridor);
        void PersistTransients();
        ObjectKey GetObjectKey(GeometricEntity entity);
    }
}
