using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace milavan.BIMDesign.OCL.Tests
{
    /// <summary>
    /// A fresh copy of the sample (sample/prepare.sh) in a temporary folder, opened in the host
    /// stand-in with the add-in loaded, as the README's start does.
    /// </summary>
    public sealed class Sample : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Dir;
        public readonly List<string> Messages = new List<string>();

        public Sample()
        {
            Dir = Path.Combine(Path.GetTempPath(), "ocl-test-" + Guid.NewGuid().ToString("N"));
            var prepare = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "sample", "prepare.sh") + "\" \"" + Dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            prepare.StandardOutput.ReadToEnd();
            prepare.WaitForExit();
            Assert.Equal(0, prepare.ExitCode);
            Environment.SetEnvironmentVariable("EBD_SETTINGS", Path.Combine(Dir, "EBDSettings.xml"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            EBDSystem.Reload();
            Host.OpenDesignFile(DesignFile);
            Host.LoadAddIn(typeof(PublicFunMethods).Assembly.Location);
        }

        public string DesignFile => Path.Combine(Dir, "OCL.dgn");

        /// <summary>Types the key-in; message boxes it shows are closed and their text kept in Messages.</summary>
        public void Keyin(string line)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    // Mono's message box draws its text itself and keeps it in a private field.
                    Messages.Add(string.Join(" ", box.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)).Concat(new[] { box.Text })));
                    box.Close();
                }
            };
            timer.Start();
            try { Assert.True(Host.Keyin(line)); }
            finally { timer.Dispose(); }
            Host.SaveDesignFile();
        }

        /// <summary>Answers the next dialog of type T that the key-in opens.</summary>
        public void Answer<T>(Action<T> answer) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        public static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

        /// <summary>The elements of the saved design file's model, with their item-type properties.</summary>
        public List<XElement> Elements(string model = "Default")
        {
            return XDocument.Load(DesignFile).Root.Elements("Model").Single(m => (string)m.Attribute("Name") == model).Elements("Element").ToList();
        }

        /// <summary>The element's origin, x y z.</summary>
        public static double[] Origin(XElement element) => Coordinates((string)element.Attribute("Origin"));

        /// <summary>The element's vertices, x y z each.</summary>
        public static double[][] Points(XElement element) => ((string)element.Attribute("Points")).Split(';').Select(Coordinates).ToArray();

        static double[] Coordinates(string xyz) => xyz.Split(' ').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        public static string Property(XElement element, string name)
        {
            return element.Elements("Instance").Elements("Property").Where(p => (string)p.Attribute("Name") == name).Select(p => (string)p.Attribute("Value")).FirstOrDefault();
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "sample", "prepare.sh"))) dir = dir.Parent;
            return dir.FullName;
        }
    }
}
