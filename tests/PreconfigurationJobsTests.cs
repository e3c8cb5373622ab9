/*
 * Drives the add-in through key-ins in a fresh sample folder and then checks what it wrote: the
 * saved design file read back as XML, the part-list workbook beside it, and exported PNGs. Each
 * test builds a Sample, which prepares the folder, opens OCL.dgn and loads the add-in. Keyin runs
 * a command, closes any message boxes and saves, so XML loaded after it reflects that command.
 * Answer polls on a timer, so it must be registered before the key-in that opens its dialog.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using Xunit;

namespace milavan.BIMDesign.OCL.Tests
{
    public class PreconfigurationJobsTests
    {
        /// <summary>
        /// Maps each cell reference of the workbook's only worksheet to the cell element's inner
        /// text. Single throws if there is more than one sheet. The text is the raw stored value,
        /// so the assertions match only inline strings and numbers, not shared-string indices.
        /// </summary>
        static Dictionary<string, string> Cells(string xlsx)
        {
            using (var document = SpreadsheetDocument.Open(xlsx, false))
                return document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value, c => c.InnerText);
        }

        [Fact]
        public void PreconfigurationBuildsAssembliesPartListAndDrawings()
        {
            using (var sample = new Sample())
            {
                // On a preconfiguration file of the site, made as the user does.
                sample.Answer<CreateOCLFileForm<PreconfigurationModel>>(f =>
                {
                    f.Controls.Find("txtName", true).Single().Text = "腕臂预配";
                    Sample.Click(f, "btnOK");
                });
                sample.Keyin("EBDOCLCmd CreateOCLPreconfigurationFile");
                // The typed name becomes the file name, in the sample folder.
                string file = Path.Combine(sample.Dir, "腕臂预配.dgn");
                // The next key-in acts on the active file, so the new file must be opened first.
                Host.OpenDesignFile(file);
                sample.Keyin("EBDOCLCmd CreateOCLPreconfiguration");
                // No message box was shown by either key-in.
                Assert.Empty(sample.Messages);

                // Keyin saved the file, so this reads the command's output; models[0] is the
                // Default model.
                var models = XDocument.Load(file).Root.Elements("Model").ToList();
                // Codes are taken in element order, and elements without a Code property are
                // dropped.
                Assert.Equal(new[] { "1", "3", "5", "7" }, models[0].Elements("Element").Select(e => Sample.Property(e, "Code")).Where(c => c != null));
                // The wires pass the masts (50 m apart) at the scene's heights, 6.0 and 7.4 m, staggered 300 mm
                // either side of 3.1 m.
                var atMasts = models[0].Elements("Element").Where(e => (string)e.Attribute("Type") == "MeshHeader")
                    .SelectMany(Sample.Points)
                    .Where(p => System.Math.Abs(p[0] % 50) < 1e-6).Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0.00} {2:0.00}", p[0], p[1], p[2]));
                // Only vertices whose x is a multiple of 50 are kept. Ordinal order compares
                // characters, so "100…" and "150…" sort before "50…".
                Assert.Equal(new[] { "0 -3.40 6.00", "0 -3.40 7.40", "100 -3.40 6.00", "100 -3.40 7.40", "150 -2.80 6.00", "150 -2.80 7.40", "50 -2.80 6.00", "50 -2.80 7.40" },
                    atMasts.OrderBy(t => t, System.StringComparer.Ordinal));

                // One drawing per pole: the assembly, its dimensions (X6 only on the braced 反 poles) and its values.
                Assert.Equal(new[] { "Default", "1", "3", "5", "7" }, models.Select(m => (string)m.Attribute("Name")));
                // Each pole's drawing is a model named by its code.
                var drawing = models.Single(m => (string)m.Attribute("Name") == "3");
                Assert.Equal(new[] { "Drawing", "3" }, new[] { (string)drawing.Attribute("Type"), (string)drawing.Element("Element").Attribute("Name") });
                var texts = drawing.Elements("Element").Select(e => (string)e.Attribute("Text")).Where(t => t != null).ToList();
                Assert.Contains("支柱号: 3", texts);
                // The text 1750 appears on pole 3's drawing but not on pole 1's.
                Assert.Contains("1750", texts);
                Assert.DoesNotContain("1750", models.Single(m => (string)m.Attribute("Name") == "1").Elements("Element").Select(e => (string)e.Attribute("Text")));

                // The part list beside the file: per 规格, the parts placed as cells (both bases, the carrier seat,
                // and the two hanger thimbles of the poles without X6).
                var cells = Cells(Path.Combine(sample.Dir, "YP1.xlsx"));
                // The first three rows hold header values in column B.
                Assert.Equal(new[] { "示例铁路", "示例区间", "YP1" }, new[] { cells["B1"], cells["B2"], cells["B3"] });
                Assert.Equal(new[] { "心形环 XH-3", "4", "承力索座 CZ-70", "4", "腕臂底座 TDZ-18", "8" },
                    new[] { "A5", "B5", "A6", "B6", "A7", "B7" }.Select(c => cells[c]));
                // There is no row after the three part rows.
                Assert.False(cells.ContainsKey("A8"));
            }
        }

        [Fact]
        public void PreconfigurationTakesTheLowerSeatTypeAndACarrierAtOrBelowTheUpperSeat()
        {
            using (var sample = new Sample())
            {
                // The lower bases of another make; the 正 poles 1 and 5 and the 反 pole 7 carry the cable at and below the
                // upper base (7.2 m).
                DbHelper.Execute("UPDATE ocl_cantilever_preconfiguration_arc SET lower_wrist_seat_type = @p0", "下腕臂底座");
                DbHelper.Execute("UPDATE ocl_preconfiguration_size SET type4 = @p0", "下腕臂底座");
                // hc is in millimetres: 7200 is checked below as 7.2 m at x = 0, and 7100 as 7.1 m
                // at x = 100 and 150.
                DbHelper.Execute("UPDATE ocl_scene_infos SET hc = 7200 WHERE column_code = '1'");
                DbHelper.Execute("UPDATE ocl_scene_infos SET hc = 7100 WHERE column_code IN ('5', '7')");
                // No new file is created here, so the command runs on the sample's OCL.dgn.
                sample.Keyin("EBDOCLCmd CreateOCLPreconfiguration");

                var cells = Cells(Path.Combine(sample.Dir, "YP1.xlsx"));
                // The bases now split into two types of 4 each, the same 8 as in the first test.
                Assert.Equal(new[] { "腕臂底座 TDZ-18", "4", "腕臂底座 TDZ-25", "4" }, new[] { "A7", "B7", "A8", "B8" }.Select(c => cells[c]));
                // The carrier cable passes the poles (0, 100 and 150 m) at their heights.
                var wires = sample.Elements().Where(e => (string)e.Attribute("Type") == "MeshHeader").SelectMany(Sample.Points).ToList();
                // Each pair is x and expected height. The height tolerance is 5 mm.
                foreach (var pole in new[] { new[] { 0, 7.2 }, new[] { 100, 7.1 }, new[] { 150, 7.1 } })
                    Assert.Contains(wires, p => System.Math.Abs(p[0] - pole[0]) < 1e-6 && System.Math.Abs(p[2] - pole[1]) < 0.005);
            }
        }

        [Fact]
        public void ExportWritesOnePngPerPoleDrawing()
        {
            using (var sample = new Sample())
            {
                sample.Keyin("EBDOCLCmd CreateOCLPreconfiguration");
                // A pole whose drawing is gone is skipped.
                Session.Instance.ActiveFile.Models.RemoveAll(m => m.ModelName == "5");
                string folder = Directory.CreateDirectory(Path.Combine(sample.Dir, "预配图")).FullName;
                // Mono's FolderBrowserDialog is a form whose owner field is the dialog.
                sample.Answer<Form>(f =>
                {
                    // Reads the private owner field to reach the dialog, then sets its path and
                    // presses its private OK button.
                    var dialog = (FolderBrowserDialog)f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                    dialog.SelectedPath = folder;
                    ((Button)typeof(FolderBrowserDialog).GetField("okButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
                });
                sample.Keyin("EBDOCLCmd ExportOCLPreplanFile");

                // Pole 5's PNG is absent because its drawing model was removed.
                Assert.Equal(new[] { "1.png", "3.png", "7.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
                using (var png = new Bitmap(Path.Combine(folder, "3.png")))
                {
                    Assert.Equal(new Size(1440, 900), png.Size);
                    int dark = 0;
                    // Every second pixel in both directions is sampled: 720 × 450 = 324000 samples
                    // at 1440 × 900. The range requires a drawing that is neither blank nor mostly
                    // dark.
                    for (int x = 0; x < png.Width; x += 2)
                        for (int y = 0; y < png.Height; y += 2)
                            if (png.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
                    Assert.InRange(dark, 1000, 100000);
                }
            }
        }

        [Fact]
        public void AdditionalLine2SymbolsAreFoundInTheActiveModel()
        {
            using (var sample = new Sample())
            {
                string[] suffixes = { "OutSymbol", "BackSymbol", "FrontSymbol", "TwoSymbol" };
                // Each suffix gets its own x: OutSymbol at 0, BackSymbol at 10, FrontSymbol at 20,
                // TwoSymbol at 30, all at y 4 and z 8.
                for (int i = 0; i < suffixes.Length; i++)
                    new SharedCellElement("简单链形_AF_" + suffixes[i]) { Origin = new DPoint3d(10 * i, 4, 8) }.AddToModel();
                // The single entity's section, catenary type and AF type match the cell names
                // placed above.
                var entities = new List<OCLAdditionalLineModelTwo> { new OCLAdditionalLineModelTwo { AnchorSectionCode = "M1", CatenaryType = "简单链形", AdditionalTwoType = "AF" } };

                var symbols = new PublicFunMethods().GetOCLAdditionalLine2Symbol(entities, "M1");
                // The four point fields come back in the order of the x values 0, 10, 20 and 30.
                Assert.Equal(new[] { 0.0, 10, 20, 30 }, new[] { symbols.BackFeder1Pt, symbols.BackFeder2Pt, symbols.FrontFeederPt, symbols.TwoFeederPt }.Select(p => p.X));
                Assert.Equal(20, symbols.FrontFeeder.X);
                Assert.Equal(8, symbols.TwoFeeder.Z);
                // Another section finds nothing.
                Assert.Equal(0, new PublicFunMethods().GetOCLAdditionalLine2Symbol(entities, "M2").TwoFeederPt.Z);
            }
        }

        [Fact]
        public void CreateAttachAttachesTheReferenceAndKeepsItOnSave()
        {
            using (var sample = new Sample())
            {
                // The reference sits in a subfolder, so the stored path below is relative.
                string reference = Path.Combine(Directory.CreateDirectory(Path.Combine(sample.Dir, "参考")).FullName, "隧道.dgn");
                // A minimal design file with one 3D model is enough to attach.
                File.WriteAllText(reference, "<DesignFile><Model Name=\"Default-3D\" Is3d=\"true\" /></DesignFile>");
                // CreateAttach is looked up by reflection and invoked as static, with the path and
                // the arguments 1 and 0.
                var createAttach = typeof(PublicFunMethods).Assembly.GetType("milavan.BIMDesign.OCL.CreateOCLTunnelSectionModelsCommand").GetMethod("CreateAttach");

                // A path to a file that does not exist returns false.
                Assert.False((bool)createAttach.Invoke(null, new object[] { reference + ".missing", 1, 0 }));
                Assert.True((bool)createAttach.Invoke(null, new object[] { reference, 1, 0 }));
                Host.SaveDesignFile();

                // The sample's design file has a single model, which carries the saved attachment.
                var attachment = XDocument.Load(sample.DesignFile).Root.Elements("Model").Single().Element("Attachment");
                Assert.Equal(new[] { Path.Combine("参考", "隧道.dgn"), "Default-3D", "true" },
                    new[] { "File", "Model", "LocateLock" }.Select(a => (string)attachment.Attribute(a)));
                Host.OpenDesignFile(sample.DesignFile);
                // Reopening the file resolves the relative path back to the full one.
                Assert.Equal(reference, Session.Instance.ActiveModel.Attachments.Single().Moniker.FullPath);
            }
        }
    }
}
