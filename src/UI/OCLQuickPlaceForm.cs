/*
 * Edits a site's anchor sections in a grid and stores them in ocl_quick_place. The Columns table
 * drives everything: Props, the grid columns and the SQL column names all follow its row order, so
 * index i means the same field in each. The constructor fills the grid from the saved rows. Accept
 * reads the cells back, drops blank rows, checks the required fields and that anchor codes are
 * unique, then replaces the site's saved rows and sets mModels.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;

namespace milavan.BIMDesign.UI
{
    /// <summary>
    /// Quick entry of a site's mast layout: one row per anchor section (OCLQuickPlaceModel). The rows
    /// start from the site's saved ones (table ocl_quick_place); OK saves them and gives them in mModels.
    /// </summary>
    public class OCLQuickPlaceForm : Form
    {
        // Grid columns: the model property (also the column's Name) and its header.
        private static readonly string[,] Columns =
        {
            { nameof(OCLQuickPlaceModel.CorrespondingRoute), "线路" },
            { nameof(OCLQuickPlaceModel.AnchorCode), "锚段编号" },
            { nameof(OCLQuickPlaceModel.StartStation), "起点里程" },
            { nameof(OCLQuickPlaceModel.EndStation), "终点里程" },
            { nameof(OCLQuickPlaceModel.StartAnchorDrawNo), "起点锚段关节图号(隧外)" },
            { nameof(OCLQuickPlaceModel.MidtAnchorDrawNo), "中间柱图号(隧外)" },
            { nameof(OCLQuickPlaceModel.EndAnchorDrawNo), "终点锚段关节图号(隧外)" },
            { nameof(OCLQuickPlaceModel.StartAnchorDrawnoTunnel), "起点锚段关节图号(隧内)" },
            { nameof(OCLQuickPlaceModel.MidAnchorDrawnoTunnel), "中间柱图号(隧内)" },
            { nameof(OCLQuickPlaceModel.EndAnchorDrawnoTunnel), "终点锚段关节图号(隧内)" },
        };

        /// <summary>
        /// Each name in Columns is looked up as a property of OCLQuickPlaceModel; Accept sets these
        /// properties with string values.
        /// </summary>
        private static readonly PropertyInfo[] Props = Enumerable.Range(0, Columns.GetLength(0))
            .Select(i => typeof(OCLQuickPlaceModel).GetProperty(Columns[i, 0])).ToArray();

        private readonly string railPointCode;
        private readonly DataGridView grid = new DataGridView { Name = "grid", Dock = DockStyle.Fill };

        public OCLQuickPlaceForm(string railPointCode)
        {
            this.railPointCode = railPointCode;
            Text = "快捷录入接触网参数";
            ClientSize = new Size(1100, 400);
            // The saved rows are loaded first because their routes are added to the drop-down's
            // items below.
            var saved = new OCLQuickPlaceModel().GetModelBases(railPointCode).Cast<OCLQuickPlaceModel>().ToList();
            // The route is picked from the site's routes (by name, as the alignments are named).
            var routes = new RouteModel().GetModelBases(railPointCode).Cast<RouteModel>().Select(r => r.Name)
                .Concat(saved.Select(r => r.CorrespondingRoute)).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToArray();
            for (int i = 0; i < Props.Length; i++)
            {
                // Only column 0, the route, is a drop-down. Its items include the saved rows'
                // routes, so a saved route missing from the site's route list can still be shown.
                DataGridViewColumn column = i == 0 ? new DataGridViewComboBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                (column as DataGridViewComboBoxColumn)?.Items.AddRange(routes);
                column.Name = Columns[i, 0];
                column.HeaderText = Columns[i, 1];
                column.Width = i == 0 ? 100 : 130;
                grid.Columns.Add(column);
            }
            foreach (var model in saved)
                grid.Rows.Add(Props.Select(p => p.GetValue(model)).ToArray());
            Controls.Add(grid);
            DialogLayout.AddButtons(this, Accept);
        }

        /// <summary>The anchor sections entered, in grid order; empty until OK.</summary>
        public List<OCLQuickPlaceModel> mModels { get; private set; } = new List<OCLQuickPlaceModel>();

        private bool Accept()
        {
            grid.EndEdit();
            var models = new List<OCLQuickPlaceModel>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Cells are read as trimmed text, with null read as "". A row whose cells are all
                // blank or whitespace is skipped, just like the grid's new-row line.
                var values = Props.Select((p, i) => (row.Cells[i].Value?.ToString() ?? "").Trim()).ToArray();
                if (row.IsNewRow || values.All(v => v.Length == 0))
                    continue;
                var model = new OCLQuickPlaceModel { RailPointCode = railPointCode };
                for (int i = 0; i < Props.Length; i++)
                    Props[i].SetValue(model, values[i]);
                models.Add(model);
            }
            // The checks run on the kept rows: each needs a route, an anchor code and both
            // stations. Anchor codes must differ under exact comparison, so "M1" and "m1" count as
            // two codes.
            string error = models.Any(m => new[] { m.CorrespondingRoute, m.AnchorCode, m.StartStation, m.EndStation }.Any(v => v.Length == 0))
                ? "每行须填写线路、锚段编号、起点里程和终点里程！"
                : models.GroupBy(m => m.AnchorCode).Any(g => g.Count() > 1) ? "锚段编号不能重复！" : null;
            if (error != null)
            {
                MessageBox.Show(error);
                return false;
            }
            // Saved for the site (replacing its old rows), so the dialog starts from them next time.
            var props = Props.Concat(new[] { typeof(OCLQuickPlaceModel).GetProperty(nameof(OCLQuickPlaceModel.RailPointCode)) }).ToList();
            // A property name becomes a column name by putting an underscore before each inner
            // capital and lowering the case, so RailPointCode gives rail_point_code. With the ten
            // grid fields plus RailPointCode last, the parameters run from @p0 to @p10.
            string sql = string.Format("INSERT INTO ocl_quick_place({0}) VALUES({1})",
                string.Join(", ", props.Select(p => Regex.Replace(p.Name, "(?<!^)([A-Z])", "_$1").ToLowerInvariant())),
                string.Join(", ", props.Select((p, i) => "@p" + i)));
            // The site's old rows are deleted before the inserts, so saving twice still leaves a
            // single set of rows.
            DbHelper.Execute("DELETE FROM ocl_quick_place WHERE rail_point_code = @p0", railPointCode);
            foreach (var model in models)
                DbHelper.Execute(sql, props.Select(p => p.GetValue(model)).ToArray());
            // mModels is set only after saving; on a validation error it keeps its previous value.
            mModels = models;
            return true;
        }
    }
}
