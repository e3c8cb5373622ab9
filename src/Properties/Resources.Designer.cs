namespace milavan.BIMDesign.OCL.Properties
{
    /// <summary>The add-in's resources (Resources.resx).</summary>
    internal class Resources
    {
        static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("milavan.BIMDesign.OCL.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }
    }
}
