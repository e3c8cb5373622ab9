/*
 * Registers a MicroStation add-in under the task ID "EBDOCLCommand". The private constructor is
 * called by the platform and stores the instance in a static field. Run subscribes the reload and
 * unload handlers and returns 0.
 */
using System;
using Bentley.MicroStation.AddIn;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using KSJ.SDK.Command.KSJCommand;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// MicroStation Add-In
    /// </summary>
    [AddIn(MdlTaskID = "EBDOCLCommand")]
    sealed class AddIn : Bentley.MstnPlatformNET.AddIn
    {
        /// <summary>
        /// Assigned only by the constructor, so it stays null until the platform has created the
        /// add-in.
        /// </summary>
        public static AddIn Addin;
        private AddIn(IntPtr mdlDesc)
            : base(mdlDesc)
        {
            AddIn.Addin = this;
        }

        protected override int Run(string[] commandLine)
        {
            ReloadEvent += MSCEAddinCommand_ReloadEvent;
            UnloadedEvent += MSCEAddinCommand_UnloadedEvent;
            return 0;
        }

        void MSCEAddinCommand_ReloadEvent(Bentley.MstnPlatformNET.AddIn sender, Bentley.MstnPlatformNET.AddIn.ReloadEventArgs eventArgs)
        {

        }

        void MSCEAddinCommand_UnloadedEvent(Bentley.MstnPlatformNET.AddIn sender, AddIn.UnloadedEventArgs eventArgs)
        {

        }

        protected override void OnUnloading(UnloadingEventArgs eventArgs)
        {
            base.OnUnloading(eventArgs);
        }

        /// <summary>
        /// Gives the add-in's code access to the project's generated resource table.
        /// </summary>
        static System.Resources.ResourceManager resourceManager
        {
            get
            {
                return Properties.Resources.ResourceManager;
            }
        }
    }
}
