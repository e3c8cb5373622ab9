using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.UI;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class CatenaryJobsTests
    {
        static List<string> Ids(IEnumerable<XElement> elements, string code)
        {
            return elements.Where(e => Sample.Property(e, "ColumnCode") == code).Select(e => Sample.Property(e, "ID")).OrderBy(id => id, System.StringComparer.Ordinal).ToList();
        }

        static XElement Element(IEnumerable<XElement> elements, string id)
        {
            return elements.Single(e => Sample.Property(e, "ID") == id);
        }

        /// <summary>Where along x the drops of section MD01's centre anchorage stand.</summary>
        static IEnumerable<double> CentreAnchorDrops(IEnumerable<XElement> elements)
        {
            return Element(elements, "ZXMJ-MD01-4").Elements("Element").Where(e => (string)e.Attribute("Name") == "中心锚结下锚").Select(e => System.Math.Round(Sample.Origin(e)[0], 3));
        }

        [Fact]
        public void StationModelsPlacesTheStationMasts()
        {
            using (var sample = new Sample())
            {
                EBDSystem.Instance.ActiveRailPointCode = "S02";
                sample.Keyin("EBDOCLCmd CreateOCLStationModels");
                var elements = sample.Elements();
                // A station mast's type …\GH240.dgnlib\9 is the cell 9 of GH240.dgnlib (the section rule would look for "GH240.dgnlib 9").
                Assert.Equal(new[] { "FJDX1-Z3", "JC-Z3", "WB-Z3", "ZZ-Z3" }, Ids(elements, "Z3"));
                Assert.Equal("9", (string)Element(elements, "ZZ-Z3").Attribute("CellName"));
                Assert.Equal(14, elements.Count);
                Assert.False(File.Exists(Path.ChangeExtension(sample.DesignFile, "txt")));
            }
        }

        [Fact]
        public void StationCatenaryBuildsTheStationsSectionAndAdditionalLine()
        {
            using (var sample = new Sample())
            {
                EBDSystem.Instance.ActiveRailPointCode = "S02";
                sample.Keyin("EBDOCLCmd CreateOCLStationModels");
                // The station's additional lines hang from each column's assembly, a cell named by the
                // column code (as the preconfiguration builds them): group each mast's parts into one.
                var model = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel();
                foreach (var column in KSJ.SDK.PlatformNET.ItemType.KSJItemType.FindAllInstance<ItemType.OCLProjectInfosItemType>(model).GroupBy(i => new ItemType.OCLProjectInfosItemType(i).ColumnCode).ToList())
                {
                    var parts = column.Select(i => i.Element).ToList();
                    parts.ForEach(p => p.DeleteFromModel());
                    KSJ.SDK.MstnNet.KSJCell.CreateCellElement1(column.Key, parts, Bentley.GeometryNET.DPoint3d.Zero, false).AddToModel();
                }
                // A PW section over the same masts comes before ZAF01.
                DbHelper.Execute("INSERT INTO ocl_additional_line_one SELECT rail_point_code, route_code, 'ZPW01', column_code, additionalline_type FROM ocl_additional_line_one WHERE anchor_section_code = 'ZAF01'");
                DbHelper.Execute("UPDATE ocl_additional_line_one SET rowid = -rowid WHERE anchor_section_code = 'ZPW01'");
                sample.Keyin("EBDOCLCmd CreateOCLStationCatenary");
                var elements = sample.Elements();
                // Two spans of 50 with 5 droppers each.
                Assert.Equal(new[] { "CLS-ZMD01", "JCX-ZMD01" }.Concat(Enumerable.Repeat(Enumerable.Range(1, 5), 2).SelectMany(r => r).Select(j => "DX-ZMD01-" + j)).OrderBy(id => id, System.StringComparer.Ordinal), Ids(elements, "ZMD01"));
                Assert.Equal(new[] { "FJDX1-PWZPW01" }, Ids(elements, "ZPW01"));
                Assert.Equal(new[] { "FJDX1-AFZAF01" }, Ids(elements, "ZAF01"));
                Assert.Empty(sample.Messages);

                // A hardbeam column whose first column is Z3 hangs from Z3's cantilever WB1 (its own WB2 is placed nowhere).
                DbHelper.Execute("INSERT INTO ocl_hardbeam VALUES('S02', 'YG1', 'Z3')");
                DbHelper.Execute("INSERT INTO ocl_hardbeam_mast_bracket VALUES('S02', 'H1', 'YG1', 'WB2', NULL)");
                var z3 = KSJ.SDK.PlatformNET.ItemType.KSJItemType.FindAllInstance<ItemType.OCLProjectInfosItemType>(model).Select(i => new ItemType.OCLProjectInfosItemType(i)).Where(i => i.ColumnCode == "Z3").Select(i => i.ItemTypeElement).ToList();
                var errors = new List<string>();
                var h1 = PublicFunMethods.GetMBInfos(z3, new Model.OCLCatenaryModel { ColumnCode = "H1" }, ref errors, true);
                Assert.Empty(errors);
                Assert.NotEqual(0, h1.ptContact1.Z);
            }
        }

        [Fact]
        public void SectionCatenaryBuildsEverySectionAndARerunReplacesIt()
        {
            using (var sample = new Sample())
            {
                // MD03's rows are entered from its far end: masts 6, 4, 2.
                DbHelper.Execute("UPDATE ocl_catenary SET rowid = -rowid WHERE anchor_section_code = 'MD03'");
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                sample.Keyin("EBDOCLCmd CreateOCLSectionCatenary");
                var elements = sample.Elements();
                var md01 = Ids(elements, "MD01");
                // Three spans of 5 droppers, the centre anchorage at mast 3 and the sling of the elastic support at mast 5.
                Assert.Equal(new[] { "CLS-MD01", "JCX-MD01", "TXDS-MD01-0", "ZXMJ-MD01-4" }, md01.Where(id => !id.StartsWith("DX")));
                Assert.Equal(15, md01.Count(id => id.StartsWith("DX-MD01-")));
                // The droppers of a span are as many as the row of its first mast says: 6 from mast 2, 4 from mast 4.
                Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4, 4, 5, 6 }, Ids(elements, "MD03").Where(id => id.StartsWith("DX")).Select(id => int.Parse(id.Substring("DX-MD03-".Length))).OrderBy(j => j));
                var md03 = Sample.Points(Element(elements, "JCX-MD03")).Select(p => p[0]).ToList();
                Assert.Equal(md03.OrderBy(x => x), md03);
                Assert.Equal(new[] { "FJDX1-AF-AF01" }, Ids(elements, "AF01"));
                Assert.Equal(new[] { "FJDX1-HL-HL01" }, Ids(elements, "HL01"));
                // The centre anchorage hangs from the neighbouring masts 1 and 5 (x = 50 and 150).
                Assert.Equal(new[] { 50.0, 150.0 }, CentreAnchorDrops(elements));

                // The wires' temporary alignments and corridors are gone; the routes stay.
                var alignments = XDocument.Load(sample.DesignFile).Root.Element("Civil").Elements("Alignment").Select(a => (string)a.Attribute("Name"));
                Assert.Equal(new[] { "正线1", "正线2" }, alignments);

                sample.Keyin("EBDOCLCmd CreateOCLSectionCatenary");
                var again = sample.Elements();
                Assert.Equal(elements.Count, again.Count);
                Assert.Equal(md01, Ids(again, "MD01"));
                Assert.Empty(sample.Messages);
            }
        }

        [Fact]
        public void AColumnWhoseCantileverHasNoPointsIsReported()
        {
            using (var sample = new Sample())
            {
                DbHelper.Execute("UPDATE ocl_mast_bracket SET carpal_arm_type = @p0 WHERE column_code = '4'", @"隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB2");
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                sample.Keyin("EBDOCLCmd CreateOCLSectionCatenary");
                Assert.Equal("腕臂图号WB2无定位点", File.ReadAllText(Path.ChangeExtension(sample.DesignFile, "txt"), Encoding.Default).Trim());
                // The section's wire runs past the column, from mast 2 to mast 6.
                var wire = Sample.Points(Element(sample.Elements(), "JCX-MD03"));
                Assert.Equal(new[] { 50.0, 150.0 }, new[] { wire.First()[0], wire.Last()[0] }.Select(x => System.Math.Round(x, 3)));
                Assert.DoesNotContain(wire, p => System.Math.Abs(p[0] - 100) < 0.01);
            }
        }

        [Fact]
        public void ModifyMovesTheEditedMastAndRebuildsOnlyItsSections()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                sample.Keyin("EBDOCLCmd CreateOCLSectionCatenary");
                var before = sample.Elements();
                void Modify(string column, string field, string value)
                {
                    sample.Answer<ModifyOCLModelForm>(f =>
                    {
                        var grid = (DataGridView)f.Controls.Find("grid", true).Single();
                        var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["column_code"].Value == column);
                        grid.CurrentCell = row.Cells[field];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = value;
                        Sample.Click(f, "btnOK");
                    });
                    sample.Keyin("EBDOCLCmd ModifyOCLModel");
                }
                Modify("4", "cx", "3.5");
                var after = sample.Elements();
                Assert.Empty(sample.Messages);

                // Mast 4 stands 0.4 farther right of 正线2, and its sections' wires follow it.
                System.Func<IEnumerable<XElement>, string, double> yAt100 = (els, id) => Sample.Points(Element(els, id)).Single(p => System.Math.Abs(p[0] - 100) < 0.01)[1];
                Assert.Equal(Sample.Origin(Element(before, "WB-4"))[1] - 0.4, Sample.Origin(Element(after, "WB-4"))[1], 3);
                Assert.Equal(yAt100(before, "JCX-MD03") - 0.4, yAt100(after, "JCX-MD03"), 3);
                Assert.Equal(yAt100(before, "FJDX1-HL-HL01") - 0.4, yAt100(after, "FJDX1-HL-HL01"), 3);
                Assert.Equal(Ids(before, "MD03"), Ids(after, "MD03"));
                // The sections of 正线1 are left as they were.
                foreach (var code in new[] { "MD01", "AF01", "1", "3" })
                    Assert.Equal(before.Where(e => Sample.Property(e, "ColumnCode") == code).Select(e => e.ToString()), after.Where(e => Sample.Property(e, "ColumnCode") == code).Select(e => e.ToString()));
                Assert.Equal(3.5, (double)DbHelper.Query("SELECT cx FROM ocl_mast_bracket WHERE column_code = '4'").Rows[0][0]);
                Assert.Equal(0L, System.Convert.ToInt64(DbHelper.Query("SELECT is_modified FROM ocl_mast_bracket WHERE column_code = '4'").Rows[0][0]));

                // Mast 3 moved along 正线1: MD01's centre anchorage is rebuilt at it, still hung from masts 1 and 5.
                Modify("3", "station", "K10+110.000");
                Assert.Equal(110.0, System.Math.Round(Sample.Origin(Element(sample.Elements(), "WB-3"))[0], 3));
                Assert.Equal(new[] { 50.0, 150.0 }, CentreAnchorDrops(sample.Elements()));
            }
        }
    }
}
