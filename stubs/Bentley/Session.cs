// Stand-in for the host session (Bentley.MstnPlatformNET): the active design file and model.
using Bentley.DgnPlatformNET;

namespace Bentley.MstnPlatformNET
{
    public class Session
    {
        public static Session Instance { get; } = new Session();

        public DgnFile ActiveFile { get; set; }
        public DgnModel ActiveModel { get; set; }

        public DgnFile GetActiveDgnFile() { return ActiveFile; }
        public DgnModel GetActiveDgnModel() { return ActiveModel; }
        public DgnModelRef GetActiveDgnModelRef() { return ActiveModel; }

        /// <summary>Runs a key-in through the loaded add-ins' key-in tables; an unknown one is reported and skipped.</summary>
        public void Keyin(string keyin) { Host.Keyin(keyin); }
    }
}
