using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.DB;

namespace milavan.BIMDesign.UI
{
    /// <summary>The active project and site (rail point): their codes from the settings, their rows from the database.</summary>
    public class ProjectManager
    {
        public static ProjectManager Instance { get; } = new ProjectManager();
        private ProjectManager() { }

        public string ActiveProjectCode => EBDSystem.Instance.ActiveProjectCode;
        public string ActiveRailPointCode => EBDSystem.Instance.ActiveRailPointCode;

        /// <summary>The active project's row; null when none is set or the database lacks it.</summary>
        public NavProjectObject ActiveProject => FirstRow("project", "project_code", ActiveProjectCode, r => new NavProjectObject(r));

        /// <summary>The active site's row; null when none is set or the database lacks it.</summary>
        public NavRailPointObject ActiveRailPoint => FirstRow("rail_point", "rail_point_code", ActiveRailPointCode, r => new NavRailPointObject(r));

        /// <summary>True when an active project is set and is in the database; else false, told to the user if showMessage.</summary>
        public bool CheckActiveProject(bool showMessage)
        {
            string message;
            try
            {
                message = string.IsNullOrEmpty(ActiveProjectCode) ? "当前项目为空，请先在接触网设置中指定当前项目！"
                    : ActiveProject == null ? string.Format("当前项目【{0}】不在项目数据库中！", ActiveProjectCode) : null;
            }
            catch (Exception ex) // no database set, or it cannot be opened
            {
                message = ex.Message;
            }
            if (message != null && showMessage)
                MessageBox.Show(message);
            return message == null;
        }

        private static T FirstRow<T>(string table, string keyColumn, string code, Func<DataRow, T> make) where T : class
        {
            if (string.IsNullOrEmpty(code))
                return null;
            var rows = DbHelper.Query("SELECT * FROM " + table + " WHERE " + keyColumn + " = @p0", code).Rows;
            return rows.Count == 0 ? null : make(rows[0]);
        }

        private static string Separators(string path) => path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);

        /// <summary>Paths stored in the database (site folders, file paths) are relative to the database file's folder.</summary>
        internal static string ResolvePath(string path) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(EBDSystem.Instance.DatabasePath), Separators(path ?? "")));

        /// <summary>Whether two paths name the same file (either kind of slash, case ignored as on the host).</summary>
        internal static bool SamePath(string a, string b) =>
            string.Equals(Path.GetFullPath(Separators(a)), Path.GetFullPath(Separators(b)), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A project (table project).</summary>
    public class NavProjectObject
    {
        internal NavProjectObject(DataRow row)
        {
            ProjectCode = row["project_code"] as string;
            ProjectName = row["project_name"] as string;
        }

        public string ProjectCode { get; }
        public string ProjectName { get; }
    }
}
