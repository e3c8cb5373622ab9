using System.Data;

namespace milavan.BIMDesign.UI
{
    /// <summary>A design file registered under a site (table nav_file).</summary>
    public class NavFileObject
    {
        private readonly string fullPath;

        internal NavFileObject(DataRow row)
        {
            milavanCode = row["file_code"] as string;
            FileName = row["file_name"] as string;
            fullPath = row["full_path"] as string;
        }

        /// <summary>A new file, not registered yet (its code comes with the registration).</summary>
        internal NavFileObject(string fileName, string fullPath)
        {
            FileName = fileName;
            this.fullPath = fullPath;
        }

        public string milavanCode { get; internal set; }
        public string FileName { get; }

        /// <summary>The file's full path; a stored relative path is taken from the database file's folder.</summary>
        public string GetFullPath() => ProjectManager.ResolvePath(fullPath);

        /// <summary>The kind of file a model class stands for: its Name (e.g. 接触网), else its class name.</summary>
        internal static string KindName(object model) =>
            model.GetType().GetProperty("Name")?.GetValue(model) as string ?? model.GetType().Name;
    }
}
