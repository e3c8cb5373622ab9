/*
 * A MicroStation key-in command that builds the overhead catenary wires in one step as soon as it
 * is installed. OnInstall sets the prerequisites, runs PersistForState, then exits, so the command
 * keeps no interactive state between runs. PersistForState passes the object space, the model and
 * a route-name lookup built on GetRoute to PublicFunMethods.CreateCatenary, and then fits the
 * view. GetCells separately gathers the cell header elements of the active model.
 */
using milavan.BIMDesign.DB;
using milavan.BIMDesign.UI;
using KSJ.SDK.PlatformNET.ItemType;
using KSJ.SDK.Command.KSJCommand;
using Bentley.DgnPlatformNET.Elements;
using System.Collections.Generic;
using Bentley.GeometryNET;
using System.Linq;
using Bentley.CifNET.GeometryModel;
using Bentley.MstnPlatformNET;
using KSJ.SDK.MstnNet;
using Bentley.Interop.MicroStationDGN;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Core;
using KSJ.SDK.CivilCorridor;
using Element = Bentley.DgnPlatformNET.Elements.Element;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 根据剖面布置模型建立接触网
    /// </summary>
    partial class CreateOCLSectionCatenaryCommand : KSJGeometryCommand
    {
        /// <summary>
        /// The same key-in string is returned by KeyIn and by KeyInCommand, so the registered
        /// key-in and the public name cannot drift apart.
        /// </summary>
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLSectionCatenary";

        public CreateOCLSectionCatenaryCommand()
            : base("CreateOCLSectionCatenary")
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
            if (string.IsNullOrEmpty(unparsedParams))
            {
            }
        }

        /// <summary>
        /// Checks that the route exists before loading its model, and returns null for an unknown
        /// code rather than an empty route.
        /// </summary>
        private route GetRoute(string route_code)
        {
            route r = new route();
            if (!r.Exists(route_code))
            {
                return null;
            }
            r.GetModel(route_code);
            return r;
        }

        protected override void MoveToNextState()
        {
        }

        protected override bool OnInstall()
        {
            // The work runs synchronously inside OnInstall, and Exit comes only after
            // PersistForState has returned or caught its error.
            this.SetPrerequisites(true);
            this.PersistForState();
            this.Exit();
            return true;
        }

        /// <summary>
        /// Scans the graphic elements of the active model and keeps only CellHeader elements that
        /// also cast to CellHeaderElement. Shared cells are not included, and the list is empty
        /// when the model has no cells.
        /// </summary>
        public List<CellHeaderElement> GetCells()
        {
            List<CellHeaderElement> cells = new List<CellHeaderElement>();
            List<Element> eleList = Session.Instance.GetActiveDgnModel().GetGraphicElements().ToList();
            if (eleList == null)
            {
                return cells;
            }
            for (int i = 0; i < eleList.Count; i++)
            {
                Element ele = eleList[i];
                if (ele.ElementType == Bentley.DgnPlatformNET.MSElementType.CellHeader)
                {
                    CellHeaderElement cell = ele as CellHeaderElement;
                    if (cell != null)
                    {
                        cells.Add(cell);
                    }
                }
            }
            return cells;
        }

        /// <summary>
        /// Builds the wires of every anchor section of the active site, then its additional lines
        /// of kinds one and two (PublicFunMethods.CreateCatenary).
        /// </summary>
        private void PersistForState()
        {
            try
            {
                // The lambda turns a route code into its route_name, or into null when GetRoute
                // finds no such route.
                PublicFunMethods.CreateCatenary(ActiveObjectSpace, Model, code => GetRoute(code)?.route_name, false);
                // Runs only when creation succeeds, so the view is not refitted after a failure.
                KSJKeyIn.KeyIn("EBDCmd FitAllView");
            }
            catch (System.Exception ex)
            {
                // Exceptions are shown to the user with their message instead of being rethrown.
                MessageCenter.Instance.ShowErrorMessage("创建接触网导线失败", ex.Message, true);
            }
        }
    }
}
