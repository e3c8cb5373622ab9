/*
 * Shows each EBDSystem setting named in Settings as a labelled text box, read and written by
 * reflection on its property. Save writes back only those boxes whose trimmed text differs from
 * the value first shown. It then saves and reloads EBDSystem and always returns true, so OK always
 * closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using milavan.BIMDesign.Core;

namespace milavan.BIMDesign.UI
{
    /// <summary>Edits the settings of EBDSystem; OK saves them and reloads, so the next command reads the new values.</summary>
    public class OCLSettingForm : Form
    {
        // Setting (property of EBDSystem, text box "txt" + name) and its label.
        private static readonly string[,] Settings =
        {
            { nameof(EBDSystem.DgnlibTempaltePath), "模板库文件夹" },
            { nameof(EBDSystem.AppDataTemplatesPath), "AppData模板文件夹" },
            { nameof(EBDSystem.DatabasePath), "项目数据库文件" },
            { nameof(EBDSystem.SeedFilePath), "种子文件" },
            { nameof(EBDSystem.ActiveProjectCode), "当前项目编码" },
            { nameof(EBDSystem.ActiveRailPointCode), "当前工点编码" },
        };

        private readonly TableLayoutPanel table = new TableLayoutPanel { Name = "tblSettings", Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };

        public OCLSettingForm()
        {
            Text = "接触网设置";
            ClientSize = new Size(640, 250);
            // Labels take their own width and the text boxes take the rest; with two columns, each
            // label and its box fill one row.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            for (int i = 0; i < Settings.GetLength(0); i++)
            {
                // Tag keeps the value shown, so only changed settings are written (relative paths stay relative).
                string value = (string)typeof(EBDSystem).GetProperty(Settings[i, 0]).GetValue(EBDSystem.Instance);
                table.Controls.Add(new Label { Text = Settings[i, 1], AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(new TextBox { Name = "txt" + Settings[i, 0], Text = value, Tag = value, Dock = DockStyle.Fill });
            }
            Controls.Add(table);
            AcceptButton = DialogLayout.AddButtons(this, Save);
        }

        private bool Save()
        {
            var system = EBDSystem.Instance;
            for (int i = 0; i < Settings.GetLength(0); i++)
            {
                // Each box is found by its Name, "txt" plus the property name, as set in the
                // constructor.
                var box = (TextBox)table.Controls["txt" + Settings[i, 0]];
                // Whitespace typed around a value is not kept.
                string value = box.Text.Trim();
                if (value != (string)box.Tag)
                    typeof(EBDSystem).GetProperty(Settings[i, 0]).SetValue(system, value);
            }
            system.Save();
            EBDSystem.Reload();
            return true;
        }
    }
}
