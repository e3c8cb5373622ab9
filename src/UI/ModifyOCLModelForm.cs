/*
 * Shows the active site's masts for editing and writes back only the values that changed. The
 * constructor loads the models and turns each public instance field of ocl_mast_bracket, except
 * rail_point_code and is_modified, into a DataTable column. It then binds that table to the grid.
 * SaveEdits pairs table row i with m_OCLModels[i]; this pairing holds because the grid lets no row
 * be added or deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;

namespace milavan.BIMDesign.UI
{
    /// <summary>
    /// The active site's masts (ocl_mast_bracket rows) in a grid, one column per field. On OK each
    /// edited row is saved and flagged is_modified = 1, so its model's Created is true; m_OCLModels
    /// holds all the site's masts.
    /// </summary>
    public class ModifyOCLModelForm : Form
    {
        private static readonly FieldInfo[] Fields = typeof(ocl_mast_bracket).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(f => f.Name != nameof(ocl_mast_bracket.rail_point_code) && f.Name != nameof(ocl_mast_bracket.is_modified)).ToArray();

        private readonly DataTable table = new DataTable("ocl_mast_bracket");
        private readonly DataGridView grid = new DataGridView { Name = "grid", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };

        public ModifyOCLModelForm()
        {
            Text = "修改接触网模型";
            ClientSize = new Size(1100, 450);
            m_OCLModels = new MastAndBracketModel().GetMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode);
            foreach (var f in Fields)
                table.Columns.Add(f.Name, f.FieldType);
            table.Columns[nameof(ocl_mast_bracket.column_code)].ReadOnly = true; // the key
            foreach (var model in m_OCLModels)
                table.Rows.Add(Fields.Select(f => f.GetValue(model.OCL_Mast_Bracket) ?? DBNull.Value).ToArray());
            grid.DataSource = table;
            Controls.Add(grid);
            DialogLayout.AddButtons(this, SaveEdits);
        }

        /// <summary>The site's masts; the edited ones are Created.</summary>
        public List<MastAndBracketModel> m_OCLModels { get; }

        private bool SaveEdits()
        {
            grid.EndEdit();
            // grid.EndEdit only ends the cell edit; this line also commits the pending row edit
            // into the DataRow before it is read.
            BindingContext[table].EndCurrentEdit();
            for (int i = 0; i < m_OCLModels.Count; i++)
            {
                var row = m_OCLModels[i].OCL_Mast_Bracket;
                bool changed = false;
                foreach (var f in Fields)
                {
                    object value = table.Rows[i][f.Name];
                    if (value == DBNull.Value)
                        value = f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null;
                    // Equals compares the boxed values, so an int field left at 5 counts as
                    // unchanged and its row is not written.
                    if (!Equals(value, f.GetValue(row)))
                    {
                        f.SetValue(row, value);
                        changed = true;
                    }
                }
                if (changed)
                {
                    // Only rows with at least one differing field are flagged and saved; SaveEdits
                    // returns true either way, so OK always closes the dialog.
                    row.is_modified = 1;
                    row.Update();
                }
            }
            return true;
        }
    }
}
