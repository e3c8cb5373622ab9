namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 车站模型: places the masts of the active rail point as station masts; everything else is
    /// the section command's.
    /// </summary>
    class CreateOCLStationModelsCommand : CreateOCLSectionModelsCommand
    {
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLStationModels";

        public CreateOCLStationModelsCommand()
            : base("CreateOCLStationModels")
        {
        }

        protected override string KeyIn
        {
            get
            {
                return COMMAND_STRING;
            }
        }

        public static new string KeyInCommand
        {
            get
            {
                return COMMAND_STRING;
            }
        }

        protected override bool IsStation
        {
            get
            {
                return true;
            }
        }
    }
}
