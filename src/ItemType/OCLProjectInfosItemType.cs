/*
 * Defines the item type that CreateCatenary reads back from the active model, where each placed
 * part carries a code, a classification, a name and a station as strings.
 */
using System.ComponentModel;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using KSJ.SDK.PlatformNET.ItemType;

namespace milavan.BIMDesign.ItemType
{
    /// <summary>Tags a placed part of the overhead contact line with its column (or section) code.</summary>
    [Description("接触网项目信息")]
    public class OCLProjectInfosItemType : KSJItemType
    {
        public OCLProjectInfosItemType(Element element) : base(element) { }
        /// <summary>
        /// Wraps an instance found by KSJItemType.FindAllInstance, as CreateCatenary does for every
        /// tagged element.
        /// </summary>
        public OCLProjectInfosItemType(IDgnECInstance instance) : base(instance) { }

        [Description("编号")] public string ID { get; set; }
        /// <summary>
        /// Holds either a column code or an anchor section code, and CreateCatenary compares it
        /// against both.
        /// </summary>
        [Description("支柱号")] public string ColumnCode { get; set; }
        [Description("分类")] public string Classification { get; set; }
        [Description("名称")] public string Name { get; set; }
        [Description("里程")] public string Station { get; set; }
    }
}
