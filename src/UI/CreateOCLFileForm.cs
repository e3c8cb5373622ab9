/*
 * Lets the user name a new design file, checks the name, the active site and the seed file, then
 * copies the seed file to the site's folder as <name>.dgn. CreateFile is the OK handler given to
 * DialogLayout.AddButtons. On any failure it shows the message and returns false, so the dialog
 * stays open. On success it adds the one NavFileObject to milavanModels, and that object's code
 * stays unset until the file is registered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;

namespace milavan.BIMDesign.UI
{
    /// <summary>
    /// Creates a design file of kind T (a model class such as OverheadContactLineModel) in the active
    /// site's folder from the seed file. On OK, milavanModels holds the new file; the caller registers
    /// it with AddCivilItemSubObject(CivilType, milavanModels, mCreateModel).
    /// </summary>
    public class CreateOCLFileForm<T> : Form where T : new()
    {
        /// <summary>
        /// These are the characters refused in a name; the two slashes are added so that a name
        /// cannot point into a subfolder.
        /// </summary>
        private static readonly char[] BadChars = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/' }).ToArray();
        private readonly TextBox txtName = new TextBox { Name = "txtName", Width = 300 };

        public CreateOCLFileForm(CivilTypes civilType)
        {
            CivilType = civilType;
            // T's parameterless constructor supplies the model whose Name (or, failing that, its
            // class name) becomes the kind word in the title.
            mCreateModel = new T();
            Text = "新建" + NavFileObject.KindName(mCreateModel) + "文件";
            ClientSize = new Size(400, 80);
            var panel = new FlowLayoutPanel { Name = "pnlName", Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.Add(new Label { Text = "文件名", AutoSize = true, Margin = new Padding(0, 6, 6, 0) });
            panel.Controls.Add(txtName);
            Controls.Add(panel);
            AcceptButton = DialogLayout.AddButtons(this, CreateFile);
        }

        public CivilTypes CivilType { get; }
        /// <summary>The kind of file created.</summary>
        public T mCreateModel { get; }
        /// <summary>The design file created (one), empty until OK.</summary>
        public List<NavFileObject> milavanModels { get; } = new List<NavFileObject>();

        private bool CreateFile()
        {
            // A typed extension is dropped so that it is not doubled: "A1.DGN " becomes "A1" here
            // and later "A1.dgn".
            string name = txtName.Text.Trim();
            if (name.EndsWith(".dgn", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4).TrimEnd();
            var site = ProjectManager.Instance.ActiveRailPoint;
            // The checks below run in this order and stop at the first failure; path is assigned
            // only by the last test, so it is null whenever an earlier check fails.
            string seed = EBDSystem.Instance.SeedFilePath, path = null, error = null;
            if (name.Length == 0)
                error = "请输入文件名！";
            else if (name.IndexOfAny(BadChars) >= 0)
                error = "文件名不能含有字符 " + string.Join(" ", BadChars.Where(c => !char.IsControl(c)));
            else if (site == null)
                error = "当前工点为空";
            else if (!File.Exists(seed))
                error = "种子文件不存在：" + seed;
            else if (File.Exists(path = Path.Combine(site.Folder, name + ".dgn")))
                error = "文件已存在：" + path;
            else
            {
                try
                {
                    // The site's folder may not exist yet. File.Copy does not overwrite, so a file
                    // that appears after the existence check also ends up in the catch below.
                    Directory.CreateDirectory(site.Folder);
                    File.Copy(seed, path);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    error = ex.Message;
                }
            }
            if (error != null)
            {
                MessageBox.Show(error);
                return false;
            }
            milavanModels.Add(new NavFileObject(name + ".dgn", path));
            return true;
        }
    }
}
