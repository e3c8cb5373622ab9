using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using KSJ.SDK.PlatformNET.ItemType;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.DB;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class KeyinCommandsTests
    {
        [Fact]
        public void TestKeyinReachesItsMethodThroughTheTable()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd TestKeyin");
                Assert.Contains(sample.Messages, m => m.Contains("milavanBIMDesignOHL TestKeyin"));
                Assert.False(Host.Keyin("EBDCmd FitAllView"));
            }
        }

        [Fact]
        public void SectionModelsPlacesEveryMastTurnedToItsTrack()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                var elements = sample.Elements();
                // Masts 1-7 of 正线1 (left) and 2-6 of 正线2 (right): base, mast, cantilever, an additional-line
                // bracket, anchors at 1, 7, 2, 6.
                Assert.Equal(32, elements.Count);
                var wb3 = elements.Single(e => Sample.Property(e, "ID") == "WB-3");
                Assert.Equal("K10+100.000", Sample.Property(wb3, "Station"));
                // 3.1 left of the track at x = 100, the cantilever 0.135 towards the track, 6.7 above
                // the mast base, which is 0.3 below the track (elevation 100.25 at x = 100).
                var origin = Sample.Origin(wb3);
                Assert.Equal(100, origin[0], 3);
                Assert.Equal(3.1 - 0.135, origin[1], 3);
                Assert.Equal(100.25 - 0.3 + 6.7, origin[2], 3);
                // On 正线2 (right-hand track, 5 m to the right) the cantilever turns the other way.
                Assert.Equal(-5 - 3.1 + 0.135, Sample.Origin(elements.Single(e => Sample.Property(e, "ID") == "WB-4"))[1], 3);
                // The anchor of the first mast hangs from it; the mirrored one of mast 7 too.
                Assert.Equal(new[] { "XM-1", "XM-2", "XM-6", "XM-7" }, elements.Select(e => Sample.Property(e, "ID")).Where(id => id.StartsWith("XM")).OrderBy(id => id));

                // Saved, reopened: the tagged masts are found and replaced, not doubled.
                Host.OpenDesignFile(sample.DesignFile);
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Equal(32, sample.Elements().Count);
            }
        }

        [Fact]
        public void AnchorPointsFollowTheirTurnsAndMirrors()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                var model = Session.Instance.GetActiveDgnModel();
                var tags = KSJItemType.FindAllInstance<OCLProjectInfosItemType>(model).Select(i => new OCLProjectInfosItemType(i)).ToList();
                var catenary = new OCLCatenaryModel().GetOCLCatenaryModel("S01");
                var texts = new List<string>();
                Func<string, DPoint3d> anchor = code => PublicFunMethods.GetMBInfos(tags.Where(t => t.ColumnCode == code).Select(t => t.ItemTypeElement).ToList(),
                    catenary.Single(c => c.ColumnCode == code), ref texts).ptAnchorContact1;
                // Anchor cell point P0 (0.2, 0.8, 0): turned down about X, raised 6.0, then set on the mast.
                // Mast 1 (left, 起锚) is turned, then mirrored along the track: P0 stays 0.2 towards the track.
                var p1 = anchor("1");
                Assert.Equal(new[] { 50, 2.9, 99.825 + 5.2 }, new[] { p1.X, p1.Y, p1.Z }.Select(v => Math.Round(v, 3)));
                // Mast 6 (right, not 起锚) is mirrored across first: P0 lies 0.2 away from the track.
                var p6 = anchor("6");
                Assert.Equal(new[] { 150, -8.3, 100.075 + 5.2 }, new[] { p6.X, p6.Y, p6.Z }.Select(v => Math.Round(v, 3)));
                Assert.Empty(texts);
            }
        }

        [Fact]
        public void TunnelSectionModelsPlacesTheTunnelMasts()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLTunnelSectionModels");
                var elements = sample.Elements();
                Assert.Equal(new[] { "DZ-T301", "DZ-T303", "WB-T301", "WB-T303", "XM-T303" }, elements.Select(e => Sample.Property(e, "ID")).OrderBy(id => id));
                var post = Sample.Origin(elements.Single(e => Sample.Property(e, "ID") == "DZ-T303"));
                // 2.8 right of 正线1 at K10+360, the drop post 9.8 above the track.
                Assert.Equal(new[] { 360, -2.8, 100.9 + 9.8 }, post.Select(v => System.Math.Round(v, 3)));
            }
        }

        [Fact]
        public void MissingCellsAndBadStationsAreReported()
        {
            using (var sample = new Sample())
            {
                DbHelper.Execute("UPDATE ocl_mast_bracket SET carpal_arm_type = @p0 WHERE column_code = '3'", @"隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB9");
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                string report = File.ReadAllText(Path.ChangeExtension(sample.DesignFile, "txt"), System.Text.Encoding.Default);
                Assert.Contains("3号支柱", report);
                Assert.Contains("无腕臂model名称WB9", report);
                Assert.DoesNotContain(sample.Elements(), e => Sample.Property(e, "ID") == "WB-3");

                DbHelper.Execute("UPDATE ocl_mast_bracket SET station = 'K10-100' WHERE column_code = '5'");
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Contains(sample.Messages, m => m.Contains("创建接触网模型失败"));
            }
        }

        [Fact]
        public void CommandsRefuseAnUnregisteredFileAndAMissingProject()
        {
            using (var sample = new Sample())
            {
                string other = Path.Combine(sample.Dir, "other.dgn");
                File.Copy(sample.DesignFile, other);
                Host.OpenDesignFile(other);
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Contains(sample.Messages, m => m.Contains("当前文件不是【接触网】文件"));
                Assert.Empty(Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().GetGraphicElements());

                Host.OpenDesignFile(sample.DesignFile);
                EBDSystem.Instance.ActiveProjectCode = "";
                sample.Messages.Clear();
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.NotEmpty(sample.Messages);
                Assert.Empty(sample.Elements());
            }
        }
    }
}
