/*
 * Finds the anchor-section record with a matching code, then locates four shared cells in the
 * active DGN model. Each cell name joins that record's CatenaryType and AdditionalTwoType with a
 * fixed suffix. Each cell origin goes into the result both as a DPoint3d and in converted form.
 * Each lookup rescans all graphic elements of the model.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using KSJ.SDK.DomainModel;
using KSJ.SDK.Tools;
using System.Collections.Generic;
using System.Linq;

namespace milavan.BIMDesign.OCL
{
    public partial class PublicFunMethods
    {
        /// <summary>
        /// 获取设备配置线各锚段线
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="anchorName">锚段</param>
        /// <returns></returns>
        public OCLAdditionalLine2Model GetOCLAdditionalLine2Symbol(List<OCLAdditionalLineModelTwo> entities, string anchorName)
        {
            // Created before the lookup so that an unknown anchor name yields an empty model
            // rather than null.
            OCLAdditionalLine2Model additionalLine2Symbol = new OCLAdditionalLine2Model();

            // Only the first record with this code is used; later duplicates are ignored.
            OCLAdditionalLineModelTwo anchorSegment = entities.FirstOrDefault(a => a.AnchorSectionCode == anchorName);   //锚段
            if (anchorSegment == null) { return additionalLine2Symbol; }

            // For example, CatenaryType "A" and AdditionalTwoType "B" give the cell name
            // "A_B_OutSymbol".
            string strAdditionalLine2Name = anchorSegment.CatenaryType + "_" + anchorSegment.AdditionalTwoType + "_OutSymbol";
            // First throws if no shared cell has this name; with several, the first one enumerated
            // wins.
            additionalLine2Symbol.BackFeder1Pt = Session.Instance.GetActiveDgnModel().GetGraphicElements().OfType<SharedCellElement>().First(x => x.CellName == strAdditionalLine2Name).Origin;
            additionalLine2Symbol.BackFeder1 = ConvertTool.DPoint3dToXYZ(ConvertTool.DPoint3dToXYZ(additionalLine2Symbol.BackFeder1Pt));

            strAdditionalLine2Name = anchorSegment.CatenaryType + "_" + anchorSegment.AdditionalTwoType + "_BackSymbol";
            // Same lookup with the "_BackSymbol" suffix, so the same throw and first-match rules
            // apply.
            additionalLine2Symbol.BackFeder2Pt = Session.Instance.GetActiveDgnModel().GetGraphicElements().OfType<SharedCellElement>().First(x => x.CellName == strAdditionalLine2Name).Origin;
            additionalLine2Symbol.BackFeder2 = ConvertTool.DPoint3dToXYZ(ConvertTool.DPoint3dToXYZ(additionalLine2Symbol.BackFeder2Pt));

            strAdditionalLine2Name = anchorSegment.CatenaryType + "_" + anchorSegment.AdditionalTwoType + "_FrontSymbol";
            // Same lookup with the "_FrontSymbol" suffix.
            additionalLine2Symbol.FrontFeederPt = Session.Instance.GetActiveDgnModel().GetGraphicElements().OfType<SharedCellElement>().First(x => x.CellName == strAdditionalLine2Name).Origin;
            additionalLine2Symbol.FrontFeeder = ConvertTool.DPoint3dToXYZ(ConvertTool.DPoint3dToXYZ(additionalLine2Symbol.FrontFeederPt));

            strAdditionalLine2Name = anchorSegment.CatenaryType + "_" + anchorSegment.AdditionalTwoType + "_TwoSymbol";
            // Same lookup with the "_TwoSymbol" suffix.
            additionalLine2Symbol.TwoFeederPt = Session.Instance.GetActiveDgnModel().GetGraphicElements().OfType<SharedCellElement>().First(x => x.CellName == strAdditionalLine2Name).Origin;
            additionalLine2Symbol.TwoFeeder = ConvertTool.DPoint3dToXYZ(ConvertTool.DPoint3dToXYZ(additionalLine2Symbol.TwoFeederPt));

            return additionalLine2Symbol;
        }
    }
}
