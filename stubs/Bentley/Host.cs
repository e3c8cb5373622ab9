// Stand-in for the host's own plumbing (Bentley.MstnPlatformNET): opens and saves the active design
// file, loads add-ins through their private (IntPtr) constructor and runs key-ins through their tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;
using Bentley.MicroStation.AddIn;

namespace Bentley.MstnPlatformNET
{
    public static class Host
    {
        static readonly List<AddIn> s_addIns = new List<AddIn>();
        static readonly List<KeyValuePair<string, MethodInfo>> s_keyins = new List<KeyValuePair<string, MethodInfo>>();

        /// <summary>Loads the design file and makes it active; the active model is its first 3D model, else its first model.</summary>
        public static DgnFile OpenDesignFile(string path)
        {
            var file = DgnFile.Load(path);
            Session.Instance.ActiveFile = file;
            Session.Instance.ActiveModel = file.Models.FirstOrDefault(m => m.Is3d) ?? file.Models.FirstOrDefault();
            return file;
        }

        public static void SaveDesignFile()
        {
            var file = Session.Instance.ActiveFile;
            if (file != null) file.Save();
        }

        /// <summary>Creates the assembly's AddIn (once), calls Run, and registers the handlers of its embedded key-in table
        /// (&lt;KeyinHandler Keyin=".." Function="Namespace.Class.StaticMethod"/&gt;, resource name ending in commands.xml).</summary>
        public static AddIn LoadAddIn(string dllPath)
        {
            var asm = Assembly.LoadFrom(Path.GetFullPath(dllPath));
            var type = asm.GetTypes().First(t => t.IsSubclassOf(typeof(AddIn)) && !t.IsAbstract);
            var loaded = s_addIns.FirstOrDefault(a => a.GetType() == type);
            if (loaded != null) return loaded;
            var addIn = (AddIn)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, new object[] { IntPtr.Zero }, null);
            string taskId = type.GetCustomAttribute<AddInAttribute>()?.MdlTaskID ?? type.FullName;
            int rc = addIn.Start(new string[0]);
            if (rc != 0) throw new InvalidOperationException(taskId + ": Run returned " + rc);
            s_addIns.Add(addIn);
            int count = 0;
            var res = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("commands.xml", StringComparison.OrdinalIgnoreCase));
            if (res != null)
                using (var stream = asm.GetManifestResourceStream(res))
                    foreach (var h in XDocument.Load(stream).Descendants().Where(x => x.Name.LocalName == "KeyinHandler"))
                    {
                        string fn = (string)h.Attribute("Function");
                        int dot = fn.LastIndexOf('.');
                        var method = asm.GetType(fn.Substring(0, dot), true).GetMethod(fn.Substring(dot + 1),
                            BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        if (method == null) throw new MissingMethodException(fn);
                        s_keyins.Add(new KeyValuePair<string, MethodInfo>(((string)h.Attribute("Keyin")).Trim(), method));
                        count++;
                    }
            Console.WriteLine("Loaded add-in {0} from {1} ({2} key-ins)", taskId, dllPath, count);
            return addIn;
        }

        /// <summary>Runs the handler whose key-in is the longest (case-insensitive, whole words) prefix of the line,
        /// passing the rest of the line; reports an unknown key-in and returns false.</summary>
        public static bool Keyin(string line)
        {
            line = (line ?? "").Trim();
            var hit = s_keyins.Where(k => line.StartsWith(k.Key, StringComparison.OrdinalIgnoreCase)
                    && (line.Length == k.Key.Length || char.IsWhiteSpace(line[k.Key.Length])))
                .OrderByDescending(k => k.Key.Length).FirstOrDefault();
            if (hit.Value == null)
            {
                Console.WriteLine("Unknown key-in (no loaded key-in table holds it): " + line);
                return false;
            }
            try { hit.Value.Invoke(null, new object[] { line.Substring(hit.Key.Length).Trim() }); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            return true;
        }

        /// <summary>Unloads every add-in (OnUnloading, then UnloadedEvent) and forgets their key-ins.</summary>
        public static void UnloadAddIns()
        {
            foreach (var addIn in s_addIns) addIn.Unload();
            s_addIns.Clear();
            s_keyins.Clear();
        }
    }
}
