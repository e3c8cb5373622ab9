/*
 * Registers a key-in command that builds station catenary wires in a single install pass and then
 * exits. PersistForState gives PublicFunMethods.CreateCatenary four things: the active object
 * space, the model, a lookup from route code to route name backed by the route table, and every
 * cell header in the active model. GetCableInfos is a standalone formula for a cable's vertical
 * offset within a span.
 */
using Bentley.CifNET.Model;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.Command.KSJCommand;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET;
using KSJ.SDK.PlatformNET.Helper;
using KSJ.SDK.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using milavan.BIMDesign.ItemType;

namespace milavan.BIMDesign.OCL
{
    partial class CreateOCLStationCatenaryCommand : KSJGeometryCommand
    {
        #region Fields
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLStationCatenary";
        #endregion
        /// <summary>
        /// Selects the load and tension pair used by GetCableInfos; None matches no case, so it
        /// keeps the Carrier defaults set before the switch.
        /// </summary>
        public enum LineType
        {
            None = 0,
            Carrier = 1,
            AF = 2,
            PW = 3,
            Feedback = 4
        }

        #region Constructor
        public CreateOCLStationCatenaryCommand() : base("CreateOCLStationCatenary") { }
        #region Properties
        protected override void OnBeforeRestartCommand()
        {
        }

        protected override string KeyIn { get { return COMMAND_STRING; } }
        public static string KeyInCommand { get { return COMMAND_STRING; } }

        protected override void OnExit()
        {
        }

        /// <summary>
        /// Both branches return without reading the parameters, so install arguments have no
        /// effect.
        /// </summary>
        protected override void ProcessInstallParams(string unparsedParams)
        {
            if (String.IsNullOrEmpty(unparsedParams))
            {
                return;
            }
        }
        #endregion

        /// <summary>
        /// Returns the route's name for a code, or null when the route table has no such code.
        /// </summary>
        private string GetRoute(string route_code, bool isDaoCha)
        {
            route route_db = new route();
            if (!route_db.Exists(route_code))
            {
                return null;
            }
            route_db.GetModel(route_code);
            return route_db.route_name;
        }

        #endregion

        #region Override Method
        protected override void MoveToNextState()
        {
        }

        protected override bool OnInstall()
        {
            SetPrerequisites(true);

            PersistForState();

            //退出
            Exit();
            return true;
        }

        /// <summary>
        /// Builds the wires of every anchor section of the active site as station wires, then each
        /// route's additional lines from the cells in the model (PublicFunMethods.CreateCatenary).
        /// </summary>
        private void PersistForState()
        {
            try
            {
                // The lambda makes CreateCatenary receive route names, or null for unknown codes.
                // The cell list is gathered once, before the call.
                PublicFunMethods.CreateCatenary(ActiveObjectSpace, Model, code => GetRoute(code, false), true, GetCells());
                KSJKeyIn.KeyIn("EBDCmd FitAllView");
            }
            catch (Exception ex)
            {
                MessageCenter.Instance.ShowErrorMessage("创建车站接触网导线失败", ex.Message, true);
            }
        }

        #region Percise
        /// <summary>
        /// Collects the cell headers among the active model's graphic elements, in enumeration
        /// order. A model without cells yields an empty list.
        /// </summary>
        public List<CellHeaderElement> GetCells()
        {

            IEnumerable<Element> elementEnumerator = Session.Instance.GetActiveDgnModel().GetGraphicElements();
            List<Element> eles = elementEnumerator.ToList();
            List<CellHeaderElement> cells = new List<CellHeaderElement>();

            if (eles == null)
            {
                return cells;
            }
            for (int i = 0; i < eles.Count; i++)
            {
                Element elem = eles[i];
                if (elem.ElementType == Bentley.DgnPlatformNET.MSElementType.CellHeader)
                {
                    CellHeaderElement cell = elem as CellHeaderElement;
                    if (cell != null)
                    {
                        cells.Add(cell);
                    }
                }
            }
            return cells;
        }
        /// <summary>
        /// Returns the cable's offset at distance x into a span of length L between supports at
        /// heights H1 and H2. It is the parabolic sag qx/(2t)·x·(L−x) plus the chord term
        /// (H1−H2)·x/L. For example, with Carrier, x=25, L=50, H1=7 and H2=6, the sag is
        /// 2.4/4000·25·25 = 0.375 and the chord term is 1·25/50 = 0.5, giving 0.875. L of zero
        /// gives infinity or NaN rather than an exception, since all values are doubles.
        /// </summary>
        public double GetCableInfos(double x, double L, double H1, double H2, LineType lineType)
        {
            double qx = 2.4;
            double t = 2000;
            switch (lineType)
            {
                case LineType.Carrier:
                    {
                        qx = 2.4;
                        t = 2000;
                        break;
                    }
                case LineType.AF:
                    {
                        qx = 1.2;
                        t = 1200;
                        break;
                    }
                case LineType.PW:
                    {
                        qx = 0.5;
                        t = 1000;
                        break;
                    }
                case LineType.Feedback:
                    {
                        qx = 0.7;
                        t = 1000;
                        break;
                    }
            }
            return qx / (2 * t) * x * (L - x) + (H1 - H2) * x / L;
        }
        #endregion
        #endregion
    }
}
