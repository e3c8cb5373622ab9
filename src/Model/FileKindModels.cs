namespace milavan.BIMDesign.Model
{
    /// <summary>The design file of a site's overhead contact line (CreateOCLFileForm's kind of file).</summary>
    public class OverheadContactLineModel
    {
        public string Name => "接触网";
    }

    /// <summary>The design file of a site's cantilever preconfiguration drawings.</summary>
    public class PreconfigurationModel
    {
        public string Name => "腕臂预配";
    }
}
