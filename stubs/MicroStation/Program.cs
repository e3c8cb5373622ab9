// Stand-in for the CAD host program: opens a design file, loads an add-in and runs key-ins typed on
// standard input (one a line) on this UI thread, saving the design file after each.
using System;
using System.IO;
using System.Text;
using Bentley.MstnPlatformNET;

static class Program
{
    const string DefaultAddIn = "milavan.BIMDesign.OCL.dll";

    [STAThread]
    static int Main(string[] args)
    {
        Console.OutputEncoding = Console.InputEncoding = new UTF8Encoding(false);
        if (args.Length < 1 || args.Length > 2)
        {
            Console.WriteLine("Usage: MicroStation.exe <design file> [add-in dll]");
            Console.WriteLine("  Opens the design file (a new one if it does not exist), loads the add-in");
            Console.WriteLine("  (default: " + DefaultAddIn + " beside MicroStation.exe), then reads key-ins from");
            Console.WriteLine("  standard input, one a line, until 'exit' or end of input. The design file is");
            Console.WriteLine("  saved after each key-in.");
            return 2;
        }
        string addIn = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultAddIn);
        try
        {
            var file = Host.OpenDesignFile(args[0]);
            Console.WriteLine("Opened {0} (active model: {1})", file.FullName, Session.Instance.ActiveModel?.ModelName);
            Host.LoadAddIn(addIn);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Start failed: " + ex);
            return 1;
        }
        while (true)
        {
            Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null) { Console.WriteLine(); break; }
            if (Console.IsInputRedirected) Console.WriteLine(line);
            line = line.Trim();
            if (line.Equals("exit", StringComparison.OrdinalIgnoreCase)) break;
            if (line.Length == 0) continue;
            try { Host.Keyin(line); }
            catch (Exception ex) { Console.WriteLine("Key-in failed: " + ex); }
            try { Host.SaveDesignFile(); }
            catch (Exception ex) { Console.WriteLine("Saving the design file failed: " + ex.Message); }
        }
        Host.UnloadAddIns();
        return 0;
    }
}
