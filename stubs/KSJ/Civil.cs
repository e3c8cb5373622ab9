// Replacement for the KSJ SDK's civil tools: stations, points along alignments, temporary alignments and corridors.
// Station strings are "<prefix><km>+<metres>" (e.g. "K1+234.500"); distance = station - the alignment's start station.
// A malformed station string (or one with another prefix than the alignment's) throws FormatException: the commands'
// try/catch shows its message. The corridor template file (.itl) is not read: a drop's shape comes from
// the alignment alone, the template name is only recorded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace KSJ.SDK.CivilCorridor
{
    public static class StationEquationTools
    {
        static readonly Regex s_station = new Regex(@"^(?<prefix>[^\d+\-.]*)(?<sign>-?)(?<km>\d+)\+(?<m>\d+(\.\d*)?)$");

        public static double GetDistanceFromStationString(LinearEntity2dInPlan alignment, string station)
        {
            var m = s_station.Match((station ?? "").Trim());
            if (!m.Success)
                throw new FormatException(string.Format("里程 \"{0}\" 格式错误，应为 <冠号><公里>+<米>，如 {1}1+234.500", station, alignment.StationPrefix));
            string prefix = m.Groups["prefix"].Value.Trim();
            if (prefix.Length > 0 && alignment.StationPrefix.Length > 0 && !prefix.Equals(alignment.StationPrefix, StringComparison.OrdinalIgnoreCase))
                throw new FormatException(string.Format("里程 \"{0}\" 的冠号与线路 {1} 的冠号 \"{2}\" 不符", station, alignment.Name, alignment.StationPrefix));
            double value = double.Parse(m.Groups["km"].Value, CultureInfo.InvariantCulture) * 1000
                + double.Parse(m.Groups["m"].Value, CultureInfo.InvariantCulture);
            return (m.Groups["sign"].Value == "-" ? -value : value) - alignment.StartStation;
        }

        public static string GetStationStringFromDistance(LinearEntity2dInPlan alignment, double distance)
        {
            long mm = (long)Math.Round((alignment.StartStation + distance) * 1000);
            long abs = Math.Abs(mm);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}+{3:000.000}", alignment.StationPrefix,
                mm < 0 ? "-" : "", abs / 1000000, (abs % 1000000) / 1000.0);
        }
    }

    public static class CorridorTools
    {
        /// <summary>A corridor along the alignment, added to the model (kept unwritten while the object space is transient).</summary>
        public static Corridor NewCorridor(LinearEntity2dInPlan alignment, string name, IObjectSpace objectSpace, GeometricModel model)
        {
            var corridor = new Corridor(name, alignment);
            model.Add(corridor);
            return corridor;
        }

        /// <summary>Drops the template from start to end: one mesh entity, a 3D line string along the alignment sampled at every vertex and every interval.</summary>
        public static void AddCorridorDrop(Corridor corridor, string itlPath, string templateName, double start, double end, double interval,
            IObjectSpace objectSpace, GeometricModel model)
        {
            corridor.AddDrop(templateName, start, end, interval);
        }
    }
}

namespace KSJ.SDK.CivilNet
{
    public static class KSJPresentationEnabler
    {
        /// <summary>The element presenting the keyed entity (a processed corridor drop's mesh), or null.</summary>
        public static Element GetElementByObjectKey(ObjectKey key)
        {
            return (key?.Entity as MeshSurfaceEntity)?.Element;
        }
    }
}

namespace KSJ.SDK.DomainModel
{
    public static class KSJDomainModelManager
    {
        /// <summary>Deletes the corridor; the mesh elements exported from it stay in their model.</summary>
        public static void DeleteKSJObject(IObjectSpace objectSpace, Corridor corridor)
        {
            corridor.Model?.Remove(corridor);
        }

        /// <summary>Deletes the alignment (and any corridor still on it) from its model.</summary>
        public static void DeleteKSJObject(IObjectSpace objectSpace, LinearEntity2dInPlan alignment)
        {
            alignment.Model?.Remove(alignment);
        }
    }
}

namespace KSJ.SDK.MstnNet
{
    public static class LinearEntityTools
    {
        /// <summary>The first alignment of the model with that name, or null.</summary>
        public static LinearEntity2dInPlan GetLinearEntityFromName(string name, GeometricModel model)
        {
            return model?.Alignments.FirstOrDefault(a => a.Name == name);
        }
    }

    public static class AlignmentUtil
    {
        /// <summary>The point at a distance and offset (positive right), with the elevation interpolated from the vertices.</summary>
        public static DPoint3d GetPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset)
        {
            return alignment.PlanGeometry.GetPointAtDistanceOffset(distance, offset).Point;
        }

        /// <summary>As GetPointAtThreeDSpace, giving the whole linear point; z receives the elevation.</summary>
        public static LinearPoint GetLinearPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset, ref double z)
        {
            var p = alignment.PlanGeometry.GetPointAtDistanceOffset(distance, offset);
            z = p.Point.Z;
            return p;
        }

        /// <summary>An alignment through the 3D points (elevations kept, station prefix "K", start station 0), added to the model.</summary>
        public static LinearEntity2dInPlan CreateAlignmentByPointsAndElements(IObjectSpace objectSpace, GeometricModel model, List<DPoint3d> points,
            string name, string featureDefinition)
        {
            var alignment = new LinearEntity2dInPlan(name, "K", 0, points);
            model.Add(alignment);
            return alignment;
        }
    }
}
