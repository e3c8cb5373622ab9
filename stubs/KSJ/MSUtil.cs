// Stand-in for the KSJ SDK's element transforms (KSJ.SDK.MstnNet.MSUtil, KSJ.SDK.PlatformNET.Helper):
// move, rotate about X/Y/Z through a point, plan mirror, and the named points P0, P1, ... of cells.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using KSJ.SDK.MstnNet;

namespace KSJ.SDK.MstnNet
{
    public enum RotateType { X = 0, Y = 1, Z = 2 }

    public static class MSUtil
    {
        // The rotation of each cell, turned with it by every transform here (read by KSJCell.CellExtract).
        static readonly ConditionalWeakTable<Element, StrongBox<DMatrix3d>> s_rotations = new ConditionalWeakTable<Element, StrongBox<DMatrix3d>>();

        public static void Move(this Element element, DPoint3d offset)
        {
            Apply(element, DMatrix3d.Identity, DPoint3d.Zero, offset);
        }

        /// <summary>Rotates about the axis 0 (X), 1 (Y) or 2 (Z) through origin, counter-clockwise looking down the axis.</summary>
        public static void Rotate(this Element element, int axis, DPoint3d origin, double angleRadians)
        {
            Apply(element, DMatrix3d.Rotation(axis, Angle.FromRadians(angleRadians)), origin, DPoint3d.Zero);
        }

        public static void Rotate(this Element element, RotateType axis, DPoint3d origin, double angleRadians)
        {
            Rotate(element, (int)axis, origin, angleRadians);
        }

        /// <summary>The origin of the point cell pointName inside the cell (nearest level first), or Zero when there is none.</summary>
        public static DPoint3d GetBasePointOfCellByCellName(Element cell, string pointName)
        {
            var point = FindCell(cell, pointName) as DisplayableElement;
            return point == null ? DPoint3d.Zero : point.Origin;
        }

        /// <summary>The point pointName of the nested cell childCellName, or Zero when either is missing.</summary>
        public static DPoint3d GetBasePointOfCellByCellName(Element cell, string childCellName, string pointName)
        {
            return GetBasePointOfCellByCellName(FindCell(cell, childCellName), pointName);
        }

        /// <summary>Maps every point p of the element and its children to fix + m*(p - fix) + shift.</summary>
        internal static void Apply(Element element, DMatrix3d m, DPoint3d fix, DPoint3d shift)
        {
            if (element == null) return;
            element.Transform(p => fix + m.Multiply(p - fix) + shift);
            foreach (var cell in Tree(element).Where(e => CellName(e) != null))
            {
                var box = s_rotations.GetValue(cell, _ => new StrongBox<DMatrix3d>(DMatrix3d.Identity));
                box.Value = m * box.Value;
            }
        }

        internal static DMatrix3d GetRotation(Element cell)
        {
            StrongBox<DMatrix3d> box;
            return cell != null && s_rotations.TryGetValue(cell, out box) ? box.Value : DMatrix3d.Identity;
        }

        internal static void SetRotation(Element cell, DMatrix3d rotation)
        {
            s_rotations.Remove(cell);
            s_rotations.Add(cell, new StrongBox<DMatrix3d>(rotation));
        }

        /// <summary>The element and all its descendants, level by level.</summary>
        internal static IEnumerable<Element> Tree(Element element)
        {
            var queue = new Queue<Element>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var e = queue.Dequeue();
                yield return e;
                foreach (var c in e.Children) queue.Enqueue(c);
            }
        }

        internal static string CellName(Element e)
        {
            var header = e as CellHeaderElement;
            if (header != null) return header.Name;
            var shared = e as SharedCellElement;
            return shared == null ? null : shared.CellName;
        }

        /// <summary>The first cell named name below the element (not the element itself), or null.</summary>
        static Element FindCell(Element cell, string name)
        {
            return cell == null ? null : Tree(cell).Skip(1).FirstOrDefault(e => CellName(e) == name);
        }
    }
}

namespace KSJ.SDK.PlatformNET.Helper
{
    public static class KSJElementHelper
    {
        /// <summary>Mirrors in plan (X/Y) about the line through p1 and p2; Z is kept. With copy true the
        /// original stays as it is and a mirrored copy comes back, else the element itself is mirrored.</summary>
        public static Element PlanElementMirror(Element element, DPoint3d p1, DPoint3d p2, bool copy)
        {
            if (element == null) return null;
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y, len = Math.Sqrt(dx * dx + dy * dy);
            if (len == 0) throw new ArgumentException("The mirror line needs two different points in plan.");
            dx /= len; dy /= len;
            var reflection = new DMatrix3d(new double[] { 2 * dx * dx - 1, 2 * dx * dy, 0, 2 * dx * dy, 2 * dy * dy - 1, 0, 0, 0, 1 });
            var result = copy ? element.Clone() : element;
            if (copy) MSUtil.SetRotation(result, MSUtil.GetRotation(element));
            MSUtil.Apply(result, reflection, p1, DPoint3d.Zero);
            return result;
        }
    }
}
