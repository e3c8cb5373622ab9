using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class DialogJobsTests
    {
        static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void SettingsAreSavedAndReadByTheNextCommand()
        {
            using (var sample = new Sample())
            {
                string shown = null;
                sample.Answer<OCLSettingForm>(f =>
                {
                    var project = Control<TextBox>(f, "txtActiveProjectCode");
                    shown = project.Text;
                    project.Text = "P02";
                    Sample.Click(f, "btnOK");
                });
                sample.Keyin("EBDOCLCmd OCLSetting");
                Assert.Equal("P01", shown);
                var settings = XElement.Load(Path.Combine(sample.Dir, "EBDSettings.xml"));
                Assert.Equal("P02", (string)settings.Element("ActiveProjectCode"));
                // Settings not changed keep their text (a relative path stays relative).
                Assert.Equal("EBD.db", (string)settings.Element("DatabasePath"));

                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Contains(sample.Messages, m => m.Contains("当前项目【P02】不在项目数据库中"));
                Assert.Empty(sample.Elements());
            }
        }

        [Fact]
        public void NewDesignFilesAreMadeFromTheSeedAndRegistered()
        {
            using (var sample = new Sample())
            {
                object registered = DbHelper.Query("SELECT COUNT(*) FROM nav_file").Rows[0][0];
                sample.Answer<CreateOCLFileForm<OverheadContactLineModel>>(f =>
                {
                    Control<TextBox>(f, "txtName").Text = "区间2";
                    Sample.Click(f, "btnCancel");
                });
                sample.Keyin("EBDOCLCmd CreateOCLFile");
                Assert.False(File.Exists(Path.Combine(sample.Dir, "区间2.dgn")));
                Assert.Equal(registered, DbHelper.Query("SELECT COUNT(*) FROM nav_file").Rows[0][0]);

                // An empty name is refused with a message and the dialog stays open.
                bool refused = false;
                sample.Answer<CreateOCLFileForm<OverheadContactLineModel>>(f =>
                {
                    Sample.Click(f, "btnOK");
                    refused = f.Visible && f.DialogResult == DialogResult.None && sample.Messages.Any(m => m.Contains("请输入文件名"));
                    Control<TextBox>(f, "txtName").Text = "区间2";
                    Sample.Click(f, "btnOK");
                });
                sample.Keyin("EBDOCLCmd CreateOCLFile");
                Assert.True(refused);
                sample.Answer<CreateOCLFileForm<PreconfigurationModel>>(f =>
                {
                    Control<TextBox>(f, "txtName").Text = "预配.dgn";
                    Sample.Click(f, "btnOK");
                });
                sample.Keyin("EBDOCLCmd CreateOCLPreconfigurationFile");

                var rows = DbHelper.Query("SELECT file_code, civil_type, full_path FROM nav_file WHERE file_name <> 'OCL.dgn' ORDER BY file_code").Rows.Cast<DataRow>().ToList();
                Assert.Equal(new[] { "S01-接触网-区间2", "S01-腕臂预配-预配" }, rows.Select(r => (string)r[0]));
                Assert.All(rows, r => Assert.Equal("OverheadLine", r[1]));
                string created = Path.Combine(sample.Dir, "区间2.dgn");
                Assert.Equal(created, rows[0][2]);
                Assert.Equal(File.ReadAllText(Path.Combine(Sample.Root, "sample", "Templates", "seed.dgn")), File.ReadAllText(created));

                // The new file passes the file check: the site's masts are placed in it.
                Host.OpenDesignFile(created);
                sample.Messages.Clear();
                sample.Keyin("EBDOCLCmd CreateOCLSectionModels");
                Assert.Empty(sample.Messages);
                Assert.NotEmpty(XDocument.Load(created).Root.Elements("Model").Single(m => (string)m.Attribute("Name") == "Default").Elements("Element"));
            }
        }

        [Fact]
        public void QuickEnterDatasWritesTheSectionsMastsAndPlacesThem()
        {
            using (var sample = new Sample())
            {
                // Opens with the site's anchor sections; the last one of 正线2 is shortened.
                object[] shown = null;
                sample.Answer<OCLQuickPlaceForm>(f =>
                {
                    var grid = Control<DataGridView>(f, "grid");
                    shown = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["AnchorCode"].Value).ToArray();
                    grid.Rows[3].Cells["EndStation"].Value = "K10+850.000";
                    Sample.Click(f, "btnOK");
                });
                sample.Keyin("EBDOCLCmd QuickEnterDatas");
                Assert.Equal(new[] { "MD1-1", "MD1-2", "MD2-1", "MD2-2" }, shown);
                Assert.Empty(sample.Messages);
                Assert.Equal("K10+850.000", DbHelper.Query("SELECT end_station FROM ocl_quick_place WHERE anchor_code = 'MD2-2'").Rows[0][0]);

                var masts = DbHelper.Query("SELECT * FROM ocl_mast_bracket WHERE rail_point_code = 'S01'").Rows.Cast<DataRow>().ToDictionary(r => (string)r["column_code"]);
                string Arm(string code) => Path.GetFileName((string)masts[code]["carpal_arm_type"]);
                // 正线1 (left track, odd codes) and 正线2 (right track, even codes) on their own sides.
                Assert.All(masts.Values, m => Assert.Equal((string)m["corresponding_route"] == "正线1" ? -3.1 : 3.1, (double)m["cx"]));
                // One span (370 m / 7) from mast to mast; a ".2" row's cantilever shares the mast before it.
                Assert.Equal(new[] { "K10+000.000", "K10+052.857", "K10+105.714", "K10+158.571", "K10+211.429", "K10+264.286" },
                    new[] { "1", "3", "5", "7", "9", "11" }.Select(c => masts[c]["station"]));
                Assert.Equal(masts["27"]["station"], masts["29"]["station"]);
                // On the left-hand curve 正线1 is on the inner side, 正线2 on the outer; straight track before it.
                Assert.Equal("K10+475.714", masts["15"]["station"]);
                Assert.Equal(new[] { "WB1", "WBQN1", "WBQW1" }, new[] { Arm("11"), Arm("15"), Arm("16") });

                // The last mast of 正线1's first section stands in the tunnel, from the tunnel tables.
                var tunnel = DbHelper.Query("SELECT * FROM ocl_tunnel_mast_bracket WHERE column_code = 'T13'").Rows[0];
                Assert.Equal("K10+317.143", tunnel["station"]);
                Assert.Equal(2.8, (double)tunnel["cx"]);
                Assert.Equal(new[] { "SD1", "SWB1", "SXM1" }, new[] { "column_type", "carpal_arm_type", "anchor_type" }.Select(c => Path.GetFileName((string)tunnel[c])));
                Assert.False(masts.ContainsKey("13"));

                // Each mast of a section gets its catenary row under the section's code.
                var catenary = DbHelper.Query("SELECT column_code, carrier_type FROM ocl_catenary WHERE anchor_section_code = 'MD1-2' ORDER BY column_code").Rows.Cast<DataRow>().ToList();
                Assert.Equal(Enumerable.Range(0, 9).Select(n => (15 + 2 * n).ToString()), catenary.Select(r => (string)r[0]));
                Assert.All(catenary, r => Assert.Equal("JTMH120+CTMH150", r[1]));

                // Then every mast is placed, the tunnel's too.
                var ids = sample.Elements().Select(e => Sample.Property(e, "ID")).ToList();
                Assert.All(masts.Keys, code => Assert.Contains("ZZ-" + code, ids));
                Assert.Contains("WB-15", ids);
                Assert.Contains("DZ-T13", ids);
            }
        }

        [Fact]
        public void QuickEnterDatasTakesEveryTunnelMastFromTheTunnelTables()
        {
            using (var sample = new Sample())
            {
                // Two more short tunnels: over the last start-joint mast of 正线1 (T5, after an outside
                // one), over an intermediate mast of 正线1's second section (T23) and over the first
                // end-joint mast of 正线2's second section (T26, after an outside intermediate one).
                DbHelper.Execute("INSERT INTO tunnel VALUES('TN2', 'S01', 'R01', 'K10+090.000', 'K10+120.000'), ('TN3', 'S01', 'R01', 'K10+650.000', 'K10+700.000')");
                sample.Answer<OCLQuickPlaceForm>(f => Sample.Click(f, "btnOK"));
                sample.Keyin("EBDOCLCmd QuickEnterDatas");

                var tunnel = DbHelper.Query("SELECT * FROM ocl_tunnel_mast_bracket WHERE column_code IN ('T5', 'T23', 'T26')").Rows.Cast<DataRow>().ToList();
                Assert.Equal(3, tunnel.Count);
                Assert.All(tunnel, m =>
                {
                    Assert.Equal((string)m["corresponding_route"] == "正线1" ? 2.8 : -2.8, (double)m["cx"]);
                    Assert.Equal(@"隧内区间接触网族库文件\2、支吊柱\隧内吊柱.dgnlib\SD1", m["column_type"]);
                    Assert.Equal(@"隧内区间接触网族库文件\3、腕臂\隧内腕臂.dgnlib\SWB1", m["carpal_arm_type"]);
                });
            }
        }
    }
}
