// Stand-in for the KSJ SDK's command base (KSJ.SDK.Command.KSJCommand): a command does all its work
// while it is installed; the civil members (Model, ActiveObjectSpace) are in CivilCommand.cs.
using KSJ.SDK.MstnNet;
using Bentley.MstnPlatformNET;

namespace KSJ.SDK.Command.KSJCommand
{
    public abstract partial class KSJGeometryCommand
    {
        bool m_exited;

        protected KSJGeometryCommand(string name) { CommandName = name; }

        protected string CommandName { get; private set; }
        protected virtual string KeyIn { get { return CommandName; } }

        protected virtual void OnBeforeRestartCommand() { }
        protected virtual void OnExit() { }
        protected virtual void ProcessInstallParams(string unparsedParams) { }
        protected virtual void MoveToNextState() { }
        protected virtual bool OnInstall() { return true; }

        /// <summary>Runs the command: its install parameters (none), then OnInstall; a refused install exits.</summary>
        public void Install()
        {
            m_exited = false;
            ProcessInstallParams(string.Empty);
            if (!OnInstall()) Exit();
        }

        /// <summary>With true the command needs an active model: when none is active, the first 3D model becomes active.</summary>
        public void SetPrerequisites(bool required)
        {
            if (required && Session.Instance.GetActiveDgnModel() == null) KSJView.MakeThreeDViewActive();
        }

        public void Exit()
        {
            if (m_exited) return;
            m_exited = true;
            OnExit();
        }
    }
}
