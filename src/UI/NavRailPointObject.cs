using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.DB;

namespace milavan.BIMDesign.UI
{
    /// <summary>A site (table rail_point) and the design files registered under it (table nav_file).</summary>
    public class NavRailPointObject
    {
        internal NavRailPointObject(DataRow row)
        {
            RailPointCode = row["rail_point_code"] as string;
            RailPointName = row["rail_point_name"] as string;
            Folder = ProjectManager.ResolvePath(row["folder"] as string);
        }

        public string RailPointCode { get; }
        public string RailPointName { get; }
        /// <summary>Where the site's new design files go: rail_point.folder, relative to the database file's folder (empty: that folder).</summary>
        public string Folder { get; }

        /// <summary>True when the file is registered under this site as this civil type.</summary>
        public bool FileExist(CivilTypes civilType, string fileName) => FindFile(civilType, fileName) != null;

        /// <summary>The registration of the active design file as this civil type, or null.</summary>
        public NavFileObject GetNavFileObjectFromActiveDgnFile(CivilTypes civilType)
        {
            var file = Session.Instance.GetActiveDgnFile();
            return file == null ? null : FindFile(civilType, file.GetFileName());
        }

        /// <summary>
        /// Registers the files under this site as the civil type. The code of each is
        /// "&lt;site&gt;-&lt;kind&gt;-&lt;file name&gt;", the kind being the created model's Name (e.g. 接触网),
        /// so that registering the same file again replaces its row.
        /// </summary>
        public void AddCivilItemSubObject(CivilTypes civilType, List<NavFileObject> milavanModels, object mCreateModel)
        {
            string kind = NavFileObject.KindName(mCreateModel);
            foreach (var file in milavanModels)
            {
                file.milavanCode = string.Join("-", RailPointCode, kind, Path.GetFileNameWithoutExtension(file.FileName));
                DbHelper.Execute("INSERT OR REPLACE INTO nav_file(file_code, rail_point_code, civil_type, file_name, full_path) VALUES(@p0, @p1, @p2, @p3, @p4)",
                    file.milavanCode, RailPointCode, civilType.ToString(), file.FileName, file.GetFullPath());
            }
        }

        private NavFileObject FindFile(CivilTypes civilType, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            return DbHelper.Query("SELECT * FROM nav_file WHERE rail_point_code = @p0 AND civil_type = @p1", RailPointCode, civilType.ToString())
                .Rows.Cast<DataRow>().Select(r => new NavFileObject(r)).FirstOrDefault(f => ProjectManager.SamePath(f.GetFullPath(), fileName));
        }
    }
}
