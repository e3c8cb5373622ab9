/*
 * Line categories, with None as the default zero value.
 */
namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 线条类型
    /// </summary>
    public enum LineType
    {
        None,
        Carrier,
        AF,
        PW,
        Feedback
    }

}
