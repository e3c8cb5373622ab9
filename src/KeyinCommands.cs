/*
 * Static key-in handlers for overhead contact line work; each takes an unparsed argument string it
 * never reads. Each handler runs guards in a fixed order: the active project check, in some
 * handlers a null check on the active rail point, CheckActiveOpenFileVaild for the OverheadLine
 * civil type, and for drawing commands a 3D model check. Any failed guard shows a message box or
 * returns silently, so no command is installed. The two file-creation handlers open a modal form
 * and, only on OK, register the form's models with the active rail point.
 */
using System.Windows.Forms;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.Enum;

namespace milavan.BIMDesign.OCL
{
    class KeyinCommands
    {
        /// <summary>
        /// Returns true only when an active rail point exists and its FileExist reports the active
        /// design file's name under civilType; every other path shows a message box and returns
        /// false. Callers can therefore rely on it for the null rail point check as well.
        /// </summary>
        public static bool CheckActiveOpenFileVaild(CivilTypes civilType, string prompt = "")
        {
            // This is the full name of the file open in the platform session, which FileExist
            // compares against the rail point's files for the given civil type.
            var activeFileName = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile().GetFileName();

            var activeRailPoint = ProjectManager.Instance.ActiveRailPoint;
            if (null == activeRailPoint)
            {
                MessageBox.Show("当前工点为空");
                return false;
            }
            if (activeRailPoint.FileExist(civilType, activeFileName))
            {
                return true;
            }

            // An omitted or empty prompt is replaced by a built-in message with both {0} slots
            // filled by the civil type's description from KSJEnum.GetDescrption, so the same name
            // appears twice.
            if (string.IsNullOrEmpty(prompt))
                prompt = string.Format("当前文件不是【{0}】文件，请先打开【{0}】文件再继续操作！！！", KSJEnum.GetDescrption(civilType));
            MessageBox.Show(prompt);
            return false;
        }

        /// <summary>
        ///测试命令
        /// </summary>
        public static void TestKeyin(string unparsed)
        {
            MessageBox.Show("milavanBIMDesignOHL TestKeyin");
        }

        /// <summary>
        /// 接触网设置
        /// </summary>
        public static void OCLSettingCmd(string unparsed)
        {
            // Shown modally, and its dialog result is ignored, so this command has no follow-up
            // step.
            var setting = new OCLSettingForm();
            setting.ShowDialog();
        }

        /// <summary>
        /// 创建接触网dgn文件
        /// </summary>
        public static void CreateOCLFileCmd(string unparsed)
        {
            // The project check runs first, so no rail point lookup or form happens when it fails.
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            var activeRailPoint = ProjectManager.Instance.ActiveRailPoint;
            if (null == activeRailPoint)
            {
                MessageBox.Show("当前工点为空");
                return;
            }

            // The generic argument chooses the model type the form creates; the civil type is
            // fixed to OverheadLine here and in CreateOCLPreconfigurationFileCMD.
            var form = new CreateOCLFileForm<OverheadContactLineModel>(CivilTypes.OverheadLine);

            if (form.ShowDialog() == DialogResult.OK)
            {
                // Reached only on OK, so cancelling or closing the form leaves the rail point
                // unchanged.
                activeRailPoint.AddCivilItemSubObject(form.CivilType, form.milavanModels, form.mCreateModel);
            }
        }

        /// <summary>
        /// 创建接触网高效预配dgn文件
        /// </summary>
        public static void CreateOCLPreconfigurationFileCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            var activeRailPoint = ProjectManager.Instance.ActiveRailPoint;
            if (null == activeRailPoint)
            {
                MessageBox.Show("当前工点为空");
                return;
            }
            // Same flow as CreateOCLFileCmd; only the form's model type differs.
            var form = new CreateOCLFileForm<PreconfigurationModel>(CivilTypes.OverheadLine);

            if (form.ShowDialog() == DialogResult.OK)
            {
                activeRailPoint.AddCivilItemSubObject(form.CivilType, form.milavanModels, form.mCreateModel);
            }
        }


        /// <summary>
        ///区间模型
        /// </summary>
        public static void CreateOCLSectionModelsCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            // No separate rail point null check is needed here because CheckActiveOpenFileVaild
            // shows its own message and returns false in that case.
            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                // This call comes before the Is3d test, so the test reads the active model as it
                // is after the call rather than before it.
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }
                // The interactive command is installed only after the project, file and 3D checks
                // have all passed.
                new CreateOCLSectionModelsCommand().Install();
            }
        }

        /// <summary>
        /// 区间接触线
        /// </summary>
        public static void CreateOCLSectionCatenaryCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }
                // Same guard sequence as the section model command, ending with the catenary
                // command instead.
                new CreateOCLSectionCatenaryCommand().Install();
            }
        }

        /// <summary>
        /// 隧道区间模型
        /// </summary>
        public static void CreateOCLTunnelSectionModelsCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }
                new CreateOCLTunnelSectionModelsCommand().Install();
            }
        }

        /// <summary>
        /// 创建OCL预配
        /// </summary>
        public static void CreateOCLPreconfigurationCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            // This handler checks the rail point directly before also calling
            // CheckActiveOpenFileVaild, so an empty rail point shows the same message either way.
            var activeRailPoint = ProjectManager.Instance.ActiveRailPoint;
            if (null == activeRailPoint)
            {
                MessageBox.Show("当前工点为空");
                return;
            }
            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }

                // Installed only when the open file belongs to the rail point and the active model
                // is 3D.
                new CreateOCLPreconfigurationCommand().Install();
                

            }
        }

        /// <summary>
        /// 导出预计算文件
        /// </summary>
        public static void ExportOCLPreplanFileCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            var activeRailPoint = ProjectManager.Instance.ActiveRailPoint;
            if (null == activeRailPoint)
            {
                MessageBox.Show("当前工点为空");
                return;
            }
            
            // Unlike the drawing commands, the export has no 3D model check, so it can be
            // installed from a 2D active model.
            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                new ExportOCLPreplanFileCommand().Install();
            }
        }

        /// <summary>
        /// 车站模型
        /// </summary>
        public static void CreateOCLStationModelsCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }
                // Station model command, guarded the same way as the section commands.
                new CreateOCLStationModelsCommand().Install();
            }
        }

        /// <summary>
        /// 车站接触线
        /// </summary>
        public static void CreateOCLStationCatenaryCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }

                // Station catenary command, installed after the same three checks.
                new CreateOCLStationCatenaryCommand().Install();

            }
        }

        /// <summary>
        /// 修改模型
        /// </summary>
        public static void ModifyOCLModelCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }

                // Modification works on the overhead line file and, like creation, requires a 3D
                // active model.
                new ModifyOCLModelCommand().Install();
            }
        }

        /// <summary>
        /// 快捷录入参数 --- OCL
        /// </summary>
        public static void QuickEnterDatasCMD(string unparsed)
        {
            if (!ProjectManager.Instance.CheckActiveProject(true))
                return;

            if (CheckActiveOpenFileVaild(CivilTypes.OverheadLine))
            {
                KSJView.MakeThreeDViewActive();
                if (!Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel().Is3d)
                {
                    MessageBox.Show("请先激活三维模型在进行操作");
                    return;
                }

                // Quick data entry uses the same guard order as the modelling commands before
                // installing its command.
                new QuickEnterDatasCommand().Install();
            }
        }
    }

}
