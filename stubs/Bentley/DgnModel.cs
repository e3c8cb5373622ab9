// Stand-in for the host's design file and models (Bentley.DgnPlatformNET): a design file is an
// XML file of models, elements, alignments and reference attachments (see DgnFile.Load/Save).
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;

namespace Bentley.DgnPlatformNET
{
    public class DgnModel : DgnModelRef
    {
        readonly List<Element> m_elements = new List<Element>();

        public DgnModel(DgnFile file, string name, bool is3d) { DgnFile = file; ModelName = name; Is3d = is3d; }

        public DgnFile DgnFile { get; private set; }
        public string ModelName { get; private set; }
        public bool Is3d { get; private set; }
        public DgnModelType ModelType { get; set; }
        public ModelId ModelId { get { return (ModelId)(DgnFile == null ? 0 : DgnFile.Models.IndexOf(this)); } }

        /// <summary>The elements in the model, as a snapshot that stays valid while elements are added or deleted.</summary>
        public IEnumerable<Element> GetGraphicElements() { return m_elements.ToList(); }

        public void Add(Element e)
        {
            if (e.DgnModel != null && e.DgnModel != this) e.DgnModel.Remove(e);
            if (!m_elements.Contains(e)) m_elements.Add(e);
            e.DgnModel = this;
            Touch();
        }

        internal void Remove(Element e)
        {
            m_elements.Remove(e);
            e.DgnModel = null;
            Touch();
        }

        /// <summary>Marks the design file changed.</summary>
        public void Touch() { if (DgnFile != null) DgnFile.IsDirty = true; }
    }

    public enum ModelId { }
}
