using System.ComponentModel;
using Bentley.DgnPlatformNET.Elements;
using KSJ.SDK.PlatformNET.ItemType;

namespace milavan.BIMDesign.ItemType
{
    /// <summary>Tags a column's preconfigured cantilever assembly with the column code.</summary>
    [Description("腕臂预配编码")]
    public class OCLPreconfigurationItemType : KSJItemType
    {
        public OCLPreconfigurationItemType(Element element) : base(element) { }

        [Description("支柱号")] public string Code { get; set; }
    }
}
