using System.ComponentModel;

namespace milavan.BIMDesign.Core.EBDEnum
{
    /// <summary>Kinds of design file registered under a site.</summary>
    public enum CivilTypes
    {
        [Description("接触网")]
        OverheadLine,
    }
}
