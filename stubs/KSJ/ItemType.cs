// Stand-in for the KSJ SDK's item types (KSJ.SDK.PlatformNET.ItemType): a subclass's public string
// properties are written to / read from an item-type instance on an element.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using KSJ.SDK.MstnNet;

namespace KSJ.SDK.PlatformNET.ItemType
{
    /// <summary>Base of the item types: the instance's class is the subclass's type name (display label: its
    /// [Description] or the name); each public settable string property is one property of the instance.</summary>
    public abstract class KSJItemType
    {
        protected KSJItemType(Element element) { ItemTypeElement = element; }

        /// <summary>Reads the property values back from an instance; the element is the instance's element.</summary>
        protected KSJItemType(IDgnECInstance instance)
        {
            m_instance = instance;
            ItemTypeElement = instance.Element;
            foreach (var p in Properties(GetType()))
            {
                var value = instance.FindPropertyValue(p.Name, false, false, false, false);
                if (value != null) p.SetValue(this, value.StringValue);
            }
        }

        IDgnECInstance m_instance;

        public Element ItemTypeElement { get; private set; }

        /// <summary>Writes the instance onto the element, replacing one of the same class.</summary>
        public void Attach()
        {
            var type = GetType();
            ItemTypeElement.Instances.RemoveAll(i => i.Name == type.Name);
            var instance = new DgnECInstance(ItemTypeElement, type.Name, Label(type));
            foreach (var p in Properties(type)) instance.SetValue(p.Name, Label(p), (string)p.GetValue(this));
            ItemTypeElement.Instances.Add(instance);
            instance.WriteChanges();
        }

        /// <summary>Lets go of the instance the values were read from, so the wrapper (values and element)
        /// stays usable after the element is deleted; the element keeps its instance.</summary>
        public void Detach()
        {
            m_instance = null;
        }

        /// <summary>The instances of class T on the model's elements and their children.</summary>
        public static List<IDgnECInstance> FindAllInstance<T>(DgnModel model) where T : KSJItemType
        {
            if (model == null) return new List<IDgnECInstance>();
            string name = typeof(T).Name;
            return model.GetGraphicElements().SelectMany(MSUtil.Tree).SelectMany(e => e.Instances)
                .Where(i => i.Name == name).Cast<IDgnECInstance>().ToList();
        }

        static IEnumerable<PropertyInfo> Properties(System.Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string) && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                            && p.DeclaringType != typeof(KSJItemType));
        }

        static string Label(MemberInfo member)
        {
            var description = member.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : member.Name;
        }
    }

    public static class ItemTypeTools
    {
        /// <summary>The value of the property with this display label, or null.</summary>
        public static object GetValue(IDgnECInstance instance, string propertyDisplayLabel)
        {
            var property = instance.ClassDefinition.Properties(true).FirstOrDefault(p => p.DisplayLabel == propertyDisplayLabel);
            var value = property == null ? null : instance.FindPropertyValue(property.Name, false, false, false, false);
            return value == null ? null : value.NativeValue;
        }
    }
}
