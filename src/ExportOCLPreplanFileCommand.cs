/*
 * Exports one PNG screenshot per column of the overhead-line model: installing the command runs
 * the whole export at once and then exits, with no interactive states. The export needs an active
 * rail point and an overhead-line navigation file with a non-empty code, then asks for a folder.
 * It loads the preconfiguration records for the active rail point code and matches each record's
 * column code against the model names of the active DGN file. For each match it activates the
 * model, fits the view and saves a 1440×900 image named after the column code.
 */
using Bentley.DgnPlatformNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.PublicFunc.MstnNet;
using KSJ.SDK.Command.KSJCommand;
using KSJ.SDK.MstnNet;
using KSJ.SDK.MstnNet.Helper;
using KSJ.SDK.PlatformNET.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 预配文件导出命令
    /// </summary>
    internal class ExportOCLPreplanFileCommand : KSJGeometryCommand
    {
        /// <summary>
        /// Single key-in string returned both by the instance KeyIn override and the static
        /// KeyInCommand.
        /// </summary>
        private const string COMMAND_STRING = "EBDOCLCmd ExportOCLPreplanFile";
        private string mAnchorCode = string.Empty;
        public ExportOCLPreplanFileCommand() : base("ExportOCLPreplanFile")
        {

        }

        protected override void OnBeforeRestartCommand()
        {

        }

        protected override string KeyIn
        {
            get
            {
                return COMMAND_STRING;
            }
        }

        public static string KeyInCommand
        {
            get
            {
                return COMMAND_STRING;
            }
        }
        protected override void OnExit()
        {

        }

        protected override void ProcessInstallParams(string unparsedParams)
        {
        }

        protected override void MoveToNextState()
        {
            
        }

        /// <summary>
        /// The export runs synchronously here and Exit follows at once, which is why the
        /// state-handling overrides stay empty.
        /// </summary>
        protected override bool OnInstall()
        {
            SetPrerequisites(true);
            PersistForState();
            Exit();
            return true;
        }

        /// <summary>
        /// Any exception is shown in a message box instead of propagating; PNG files written before
        /// the failure stay on disk.
        /// </summary>
        private void PersistForState()
        {
            try
            {
                ExportFile();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        private bool ExportFile()
        {
            NavRailPointObject ptNav = ProjectManager.Instance.ActiveRailPoint;
            // Missing prerequisites end the export silently with false, and PersistForState
            // ignores that result.
            if (ptNav == null)
            {
                return false;
            }
            //获取当前正线
            NavFileObject fileNav = ptNav.GetNavFileObjectFromActiveDgnFile(Core.EBDEnum.CivilTypes.OverheadLine);
            if (fileNav == null || string.IsNullOrEmpty(fileNav.milavanCode))
            {
                return false;
            }
            using (FolderBrowserDialog dialog = new FolderBrowserDialog() { Description = "请选择文件路径" })
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string strPath = dialog.SelectedPath;
                List<PreconfigurationInfosModel> models = new PreconfigurationInfosModel().GetOCLPreconfigurationInfosModel(ProjectManager.Instance.ActiveRailPointCode);
                List<DgnModel> modelList = DgnFileUtil.GetFileAllModel(GeneralUtil.ActiveFile);
                foreach (var model in models)
                {
                    string fileName = model.ColumnCode + ".png";
                    // The file name comes from the column code, so a folder D:\out and column Z12
                    // give D:\out\Z12.png; two records with the same column code overwrite the
                    // same file.
                    string filepath = strPath + "\\" + fileName;
                    // Takes the first model whose name equals the column code exactly; records
                    // without such a model are skipped with no message.
                    DgnModel findModel = modelList.Find(p => p.ModelName == model.ColumnCode);
                    if (findModel != null)
                    {
                        KSJModel.ActivateAndDisplay(findModel.ModelName);
                        // The view is fitted after activation and before capture, so the image
                        // shows the whole newly displayed model.
                        KSJ.SDK.MstnNet.KSJKeyIn.SynchronizedKeyIn("EBDCmd FitAllView");
                        KSJViewHelper.PrintViewScreen(filepath, new Size(1440, 900));
                    }
                }
            }
            return true;
        }
    }
}
