// Stand-in for the host's item-type (EC) API: an instance is a class label and a list of
// properties stored on its element and saved with the design file.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;

namespace Bentley.ECObjects
{
    public interface IECClass
    {
        string Name { get; }
        string DisplayLabel { get; }
        IEnumerable<IECProperty> Properties(bool includeBase);
    }

    public interface IECProperty
    {
        string Name { get; }
        string DisplayLabel { get; }
    }

    public interface IECPropertyValue
    {
        object NativeValue { get; set; }
        string StringValue { get; set; }
    }
}

namespace Bentley.DgnPlatformNET.DgnEC
{
    using Bentley.ECObjects;

    public interface IDgnECInstance
    {
        IECClass ClassDefinition { get; }
        Element Element { get; }
        IECPropertyValue FindPropertyValue(string accessor, bool a, bool b, bool c, bool d);
        void WriteChanges();
    }

    [Flags]
    public enum ECQueryProcessFlags
    {
        SearchAllClasses = 0,
        IncludeLevelDisplayRule = 1,
        IncludeOwnedInstances = 2,
    }

    /// <summary>One property of an item-type instance: name, display label and string value.</summary>
    public class DgnECProperty : IECProperty, IECPropertyValue
    {
        public DgnECProperty(string name, string displayLabel, string value) { Name = name; DisplayLabel = displayLabel ?? name; StringValue = value; }
        public string Name { get; private set; }
        public string DisplayLabel { get; private set; }
        public string StringValue { get; set; }
        public object NativeValue { get { return StringValue; } set { StringValue = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); } }
    }

    /// <summary>An item-type instance on an element.</summary>
    public class DgnECInstance : IDgnECInstance, IECClass
    {
        public DgnECInstance(Element element, string className, string displayLabel)
        {
            Element = element; Name = className; DisplayLabel = displayLabel ?? className;
        }

        public string Name { get; private set; }
        public string DisplayLabel { get; private set; }
        public Element Element { get; private set; }
        public List<DgnECProperty> Values { get; private set; } = new List<DgnECProperty>();

        public IECClass ClassDefinition { get { return this; } }
        public IEnumerable<IECProperty> Properties(bool includeBase) { return Values; }

        public IECPropertyValue FindPropertyValue(string accessor, bool a, bool b, bool c, bool d)
        {
            return Values.FirstOrDefault(v => v.Name == accessor);
        }

        /// <summary>Sets a property, adding it when missing.</summary>
        public void SetValue(string name, string displayLabel, string value)
        {
            var p = Values.FirstOrDefault(v => v.Name == name);
            if (p == null) Values.Add(new DgnECProperty(name, displayLabel, value));
            else p.StringValue = value;
        }

        /// <summary>Values live on the element already; writing rewrites the element in its model.</summary>
        public void WriteChanges()
        {
            if (Element != null && Element.DgnModel != null) Element.DgnModel.Touch();
        }

        public DgnECInstance CloneFor(Element e)
        {
            var copy = new DgnECInstance(e, Name, DisplayLabel);
            foreach (var v in Values) copy.Values.Add(new DgnECProperty(v.Name, v.DisplayLabel, v.StringValue));
            return copy;
        }
    }

    public class DgnECManager
    {
        public static DgnECManager Manager { get; } = new DgnECManager();

        /// <summary>The instances on the element; with IncludeOwnedInstances also those of its children.</summary>
        public IEnumerable<IDgnECInstance> GetElementProperties(Element element, ECQueryProcessFlags flags)
        {
            IEnumerable<IDgnECInstance> own = element.Instances;
            if ((flags & ECQueryProcessFlags.IncludeOwnedInstances) != 0)
                own = own.Concat(element.Children.SelectMany(c => GetElementProperties(c, flags)));
            return own;
        }
    }
}
