// Stand-in for the host's add-in API: the AddIn base class the host creates and runs, its
// attribute, and the message center (messages go to the console).
using System;
using System.Windows.Forms;

namespace Bentley.MicroStation.AddIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }
}

namespace Bentley.MstnPlatformNET
{
    public abstract class AddIn
    {
        public class ReloadEventArgs : EventArgs { }
        public class UnloadedEventArgs : EventArgs { }
        public class UnloadingEventArgs : EventArgs { }
        public delegate void ReloadEventHandler(AddIn sender, ReloadEventArgs eventArgs);
        public delegate void UnloadedEventHandler(AddIn sender, UnloadedEventArgs eventArgs);

        /// <summary>The stand-in host never reloads an add-in, so this event is not raised.</summary>
        public event ReloadEventHandler ReloadEvent;
        public event UnloadedEventHandler UnloadedEvent;

        /// <summary>The stand-in host has no native descriptor and passes IntPtr.Zero.</summary>
        protected AddIn(IntPtr mdlDesc) { }

        protected abstract int Run(string[] commandLine);

        protected virtual void OnUnloading(UnloadingEventArgs eventArgs) { }

        internal int Start(string[] commandLine) { return Run(commandLine); }

        internal void Unload()
        {
            OnUnloading(new UnloadingEventArgs());
            UnloadedEvent?.Invoke(this, new UnloadedEventArgs());
        }
    }

    public class MessageCenter
    {
        public static MessageCenter Instance { get; } = new MessageCenter();

        /// <summary>Writes the message to the console; with openAlert also shows it in an alert box.</summary>
        public void ShowErrorMessage(string brief, string detail, bool openAlert)
        {
            Console.WriteLine("Error: {0}: {1}", brief, detail);
            if (openAlert) MessageBox.Show(detail, brief, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
