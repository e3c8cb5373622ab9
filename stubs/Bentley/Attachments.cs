// Stand-in for the host's reference attachments (Bentley.DgnPlatformNET): a model of another
// design file attached to a model; written to the model, it is saved with the design file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bentley.DgnPlatformNET
{
    public enum RelativePathPreference { Preferred }

    /// <summary>A model that can hold reference attachments (DgnModel derives from it).</summary>
    public class DgnModelRef
    {
        public List<DgnAttachment> Attachments { get; } = new List<DgnAttachment>();

        /// <summary>A new attachment of the named model of the moniker's file, or null when the file or model is missing.
        /// It is kept by the model only after WriteToModel.</summary>
        public DgnAttachment CreateDgnAttachment(DgnDocumentMoniker moniker, string modelName)
        {
            if (!File.Exists(moniker.FullPath)) return null;
            if (!DgnFile.Load(moniker.FullPath).Models.Any(m => m.ModelName == modelName)) return null;
            return new DgnAttachment(this, moniker, modelName);
        }
    }

    public class DgnAttachment
    {
        internal DgnAttachment(DgnModelRef parent, DgnDocumentMoniker moniker, string modelName)
        {
            Parent = parent; Moniker = moniker; ModelName = modelName;
        }

        public DgnModelRef Parent { get; private set; }
        public DgnDocumentMoniker Moniker { get; private set; }
        /// <summary>The attached model's name in the referenced file.</summary>
        public string ModelName { get; private set; }
        public bool LocateLock { get; private set; }

        public void SetLocateLock(bool locked) { LocateLock = locked; }

        /// <summary>Records the attachment in its model, so that it is saved with the design file.</summary>
        public StatusInt WriteToModel(bool saveInUndo)
        {
            if (!Parent.Attachments.Contains(this)) Parent.Attachments.Add(this);
            var model = Parent as DgnModel;
            if (model != null) model.Touch();
            return StatusInt.Success;
        }
    }

    /// <summary>Names a design file: its full path and the portable (relative) name saved in the file.</summary>
    public class DgnDocumentMoniker
    {
        internal DgnDocumentMoniker(string fullPath, string portableName) { FullPath = fullPath; PortableName = portableName; }

        public string FullPath { get; private set; }
        public string PortableName { get; private set; }

        /// <summary>A moniker for fullPath whose portable name is relative to the folder of basePath
        /// (the file that will hold the attachment); the full path is kept, so no search path is needed.</summary>
        public static DgnDocumentMoniker CreatePortableMoniker(string portableName, string fullPath, string basePath, string defaultDirectory, string searchPath, RelativePathPreference pref)
        {
            fullPath = Path.GetFullPath(fullPath);
            return new DgnDocumentMoniker(fullPath, portableName ?? RelativePath(Path.GetDirectoryName(Path.GetFullPath(basePath)), fullPath));
        }

        static string RelativePath(string fromDir, string to)
        {
            char[] seps = { '/', '\\' };
            var a = fromDir.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            var b = to.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            int n = 0;
            while (n < a.Length && n < b.Length - 1 && string.Equals(a[n], b[n], StringComparison.OrdinalIgnoreCase)) n++;
            if (n == 0) return to; // different roots: keep the full path
            return string.Join(Path.DirectorySeparatorChar.ToString(), Enumerable.Repeat("..", a.Length - n).Concat(b.Skip(n)));
        }
    }
}
