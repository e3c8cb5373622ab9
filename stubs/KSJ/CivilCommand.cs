// Replacement for the KSJ SDK's geometry command base, civil part: the active file's civil model and object space.
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.Objects;

namespace KSJ.SDK.Command.KSJCommand
{
    public abstract partial class KSJGeometryCommand
    {
        public GeometricModel Model => GeometricModel.Active;
        public IObjectSpace ActiveObjectSpace => Model?.ObjectSpace;
    }
}
