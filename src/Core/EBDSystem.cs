using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    /// The add-in's settings, read from EBDSettings.xml beside the add-in, or from the file that
    /// the environment variable EBD_SETTINGS names. Relative paths resolve from the settings
    /// file's folder; the file keeps them as written.
    /// </summary>
    public class EBDSystem
    {
        private static EBDSystem instance;
        public static EBDSystem Instance => instance ?? (instance = new EBDSystem());

        /// <summary>Drops the loaded settings, so the next use of Instance reads the file again.</summary>
        public static void Reload() => instance = null;

        // The folder the add-in was loaded from (CodeBase, so a shadow copy still finds its files).
        internal static string AddInFolder => Path.GetDirectoryName(new Uri(typeof(EBDSystem).Assembly.CodeBase).LocalPath);

        private readonly string file;
        private readonly XElement xml;

        private EBDSystem()
        {
            string env = Environment.GetEnvironmentVariable("EBD_SETTINGS");
            file = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(AddInFolder, "EBDSettings.xml") : env);
            xml = File.Exists(file) ? XElement.Load(file) : new XElement("EBDSettings");
        }

        public string DgnlibTempaltePath { get => Full(Get()); set => Set(value); }
        public string AppDataTemplatesPath { get => Full(Get()); set => Set(value); }
        public string DatabasePath { get => Full(Get()); set => Set(value); }
        public string SeedFilePath { get => Full(Get()); set => Set(value); }
        public string ActiveProjectCode { get => Get(); set => Set(value); }
        public string ActiveRailPointCode { get => Get(); set => Set(value); }

        public void Save() => xml.Save(file);

        private string Get([CallerMemberName] string name = null) => (string)xml.Element(name) ?? string.Empty;
        private void Set(string value, [CallerMemberName] string name = null) => xml.SetElementValue(name, value ?? string.Empty);
        private string Full(string path) => path.Length == 0 ? path : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), path));
    }
}
