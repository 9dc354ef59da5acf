/*
 * Writes two parts of a device test report into a ReportModule_PDF as label/value rows in black
 * text. ValmedexPDFReportUpdate lists the notices that apply to the current application mode and
 * marks each as Included or Not Included. SDFFieldInfoTPT_PDF reads flags and codes from the ESDF
 * configuration and the tester settings and writes the profile and certification rows. It then
 * picks one of two row sets according to an MPP certification check. No state is kept here: every
 * value is read at call time from the static AppController.projectConfiguration and the QIHelper
 * classes, so these must be populated before either method runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using AppFrameWork;
using LordeLix;
using ElteNor;
using MigraDocCore.DocumentObjectModel;
using Newtonsoft.Json.Linq;
using static QiDataResultsModel.GRL_Report_Module;
using Font = MigraDocCore.DocumentObjectModel.Font;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Writes the notice-to-labs section. It writes nothing, not even the subtitle, when
        /// AnyValmedexIsApplicable reports no applicable notice.
        /// </summary>
        static void ValmedexPDFReportUpdate(ReportModule_PDF objPdfWriter)
        {
            // The first tuple element decides whether the section is written at all. The second is
            // enumerated as key/value entries, of which only Value is read.
            var (Notalfoundflag, ValmedexList) = AnyValmedexIsApplicable();
            if (Notalfoundflag)
            {
                objPdfWriter.Add_SubTitle("VALMEDEX's (Notice to all Labs)");
                foreach (var n in ValmedexList)
                {
                    // Filters on a substring match: an entry is listed when its appModeDescription
                    // text contains the description of the current LordeLix.QIHelper.QIAppmode, so
                    // one entry can name several modes. If no entry matches, the subtitle is still
                    // written with no rows beneath it.
                    if (n.Value.appModeDescription.Contains(EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode, true)))
                    {
                        // Inactive notices are not skipped; they appear with "Not Included", so
                        // every notice for the mode is shown.
                        objPdfWriter.Add_ParameterValuePairNOk9(n.Value.displayString, ((n.Value.isActive) ? "Included" : "Not Included"), Colors.Black);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the PRx configuration rows for the TPT engine. Every ESDF value is extracted up
        /// front, although each branch below prints only some of them. The row order in the PDF
        /// follows the order of the calls.
        /// </summary>
        static void SDFFieldInfoTPT_PDF(ReportModule_PDF objPdfWriter)
        {

            // The boolean result of each TryExtractEsdfValue call is discarded, so a row prints
            // whatever the call leaves in its out variable, whether or not the element was found.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.prmcCode, out string prmcCode);
            // cloakRetry_ENG is read as an int, so its row shows a number rather than True or
            // False.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_checkBox, out int cloakRetry_ENG);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_init_checkBox, out bool isPRxInit);
            // The same init-reason element is read five times; the trailing ESDFComboBoxEntries
            // argument selects which entry each flag reflects.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_initReason_checkBox, out bool genericCheck, ESDFComboBoxEntries.genericCheck);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_initReason_checkBox, out bool thermalCheck, ESDFComboBoxEntries.thermalCheck);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_initReason_checkBox, out bool InsuffPowCheck, ESDFComboBoxEntries.InsuffPowCheck);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_initReason_checkBox, out bool COEX_MitigationCheck, ESDFComboBoxEntries.COEX_MitigationCheck);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PCH_S_initReason_checkBox, out bool endCharge, ESDFComboBoxEntries.EndOfCharge);
            // authSupport is extracted twice, into isAuthoritative here and into
            // isDIDxSupported_ESDF below. The MPP branch prints the first as Auth Support, and the
            // other branch prints the second as IsAI Supported.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.authSupport, out bool isAuthoritative);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.restrictedToFullModeSupport, out bool restrictedToFullModeSupport);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.prop_DisIDPacket, out bool disable_popup);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.loopCloseGainControl_PRx, out bool supportsGainLinearizationSupport);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.supportsHighPowerModeCheckbox, out bool supportsHighPowerModeSupport, ESDFComboBoxEntries.supportsHighPowerModeSupport);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.eppSupport_Q15, out bool m_PrxDutSupportsMPPEPP_ESDF, ESDFComboBoxEntries.mppSupport);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.isPCH, out bool isPCH_ESDF);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.authSupport, out bool isDIDxSupported_ESDF);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.isOutofBand, out bool outofBand);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.simultaneousInOutSupport, out bool isSimultaneousInOut_ESDF);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.pchSupport, out bool isPCHSupported_ESDF);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.IdxSupported_TPT, out bool isIDxSupported_ESDF);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_WPIDSupport, out bool isWPIDSupported_ESDF);
            #region "Source Capability/EDS Packets"
            // The profile and certification rows are written before the branch, so they appear in
            // both layouts.
            objPdfWriter.Add_ParameterValuePairNOk9("PRx Profile", ElteNor.QIHelper._dutProfileTPT.ToString(), Colors.Black);
            string certificationString = EnumHelper.GetEnumDescription(ElteNor.QIHelper.QIAppmodeTPT, true);

            // When VerifyBPPEPPCertification holds, the regex removes a leading run of letters
            // followed by one underscore, so a description such as "Mode_Name" prints as "Name". A
            // description with no such prefix, or with a digit before the underscore, is printed
            // unchanged.
            objPdfWriter.Add_ParameterValuePairNOk9("Certification", StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, QIAppMode.Epp_Ext3, DutProfile.epp_15, QIAppMode.Epp_Ext3, MagneticCoverType.DecalRemovedSlideoff) ? System.Text.RegularExpressions.Regex.Replace(certificationString, "^[A-Za-z]+_", "") : certificationString, Colors.Black);

            // This check chooses the layout. When it holds, the MPP rows with coil estimates and
            // PRx init details follow; otherwise the general capability rows in the else block are
            // written.
            if (StaticHelpers.VerifyMPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.epp_15, QIAppMode.Epp_Ext3, CoilType.EPP3A_WLC_TX_R_A19_252, CoilType.EPP3A_WLC_TX_R_A19_252, MagneticCoverType.DecalRemovedSlideoff))
            {
                // Unlike the check above, both calls pass epp_15 as the profile, so this flag
                // depends on the current TPT application mode and not on the device profile. It
                // gates the P3 estimate row and the high-power and gain-linearization rows.
                bool isNBU0Or2QiCertificationMode = StaticHelpers.VerifyMPPCertification(DutProfile.epp_15, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.epp_15, QIAppMode.Epp_Ext1, CoilType.EPP3A_WLC_TX_R_A19_252, CoilType.EPP3A_WLC_TX_R_A19_252, MagneticCoverType.DecalRemovedSlideoff) ||
                        StaticHelpers.VerifyMPPCertification(DutProfile.epp_15, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.epp_15, QIAppMode.Epp5W_Q15, CoilType.EPP3A_WLC_TX_R_A19_252, CoilType.EPP3A_WLC_TX_R_A19_252, MagneticCoverType.DecalRemovedSlideoff);
                objPdfWriter.Add_ParameterValuePairNOk9("Battery Charge (%)", AppController.projectConfiguration.TesterConfigurationModel.batteryCharge.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Maximum Power", ElteNor.QIHelper.maxPower_MPTPT.ToString(), Colors.Black);
                // Each label joins a fixed prefix with the description of a coil position, and the
                // value is the matching kiActual field from the tester configuration.
                objPdfWriter.Add_ParameterValuePairNOk9("K-Est_P1 " + EnumHelper.GetEnumDescription(CoilPositionField.P1, true), AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("K-Est_P2 " + EnumHelper.GetEnumDescription(CoilPositionField.P2, true), AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2.ToString(), Colors.Black);
                if (isNBU0Or2QiCertificationMode) objPdfWriter.Add_ParameterValuePairNOk9("K-Est_P3 " + EnumHelper.GetEnumDescription(CoilPositionField.P3, true), AppController.projectConfiguration.TesterConfigurationModel.kiActual_P3.ToString(), Colors.Black);

                // Boolean values print through ToString as "True" or "False".
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Detect Ping", disable_popup.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Cloak Retry", cloakRetry_ENG.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init", isPRxInit.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Charge Status", ElteNor.QIHelper.prxChargeStatus_support_MPTPT.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init Reason Generic", genericCheck.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init Reason Thermally Constrained", thermalCheck.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init Reason Insufficient Power", InsuffPowCheck.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init Reason CoexMitigation", COEX_MitigationCheck.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx Init Reason EndOfharge", endCharge.ToString(), Colors.Black);
                // Enable Popup is read from CommonHelper, not from the ESDF data.
                objPdfWriter.Add_ParameterValuePairNOk9("Enable Popup", CommonHelper.Enable_Popup.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Auth Support", isAuthoritative.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Optimum Position", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Restricted to Full Mode Support", restrictedToFullModeSupport.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Enable TPT pop-up for PRx EDS packet", AppController.projectConfiguration.TesterConfigurationModel.isEDSPopUpReq.ToString(), Colors.Black);
                if (isNBU0Or2QiCertificationMode)
                {
                    objPdfWriter.Add_ParameterValuePairNOk9("PRx Supports High power Mode", supportsHighPowerModeSupport.ToString(), Colors.Black);
                    objPdfWriter.Add_ParameterValuePairNOk9("PRx Supports Gain Linearization", supportsGainLinearizationSupport.ToString(), Colors.Black);
                }
            }
            else
            {
                // This overload returns the list itself. The entries are joined with a comma and a
                // space, so ["A", "B"] prints as "A, B" and an empty list gives an empty value.
                string sRxSupportCoexSIDCode = string.Join(", ", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.RxSPackets));

                objPdfWriter.Add_ParameterValuePairNOk9("IsNeg Supported", isPCH_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("IsAI Supported", isDIDxSupported_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("IsOutofBand Supported", outofBand.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("IsSimultaneousInComing and Outgoing", isSimultaneousInOut_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PTx Supported Prop", sRxSupportCoexSIDCode, Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRMC Code", prmcCode, Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Battery Charge (%)", AppController.projectConfiguration.TesterConfigurationModel.batteryCharge.ToString(), Colors.Black);
                // The reference resonance and quality values appear only in this layout and come
                // straight from the tester configuration.
                objPdfWriter.Add_ParameterValuePairNOk9("ft'(ref)", AppController.projectConfiguration.TesterConfigurationModel.referenceResonance.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Qt'(ref)", AppController.projectConfiguration.TesterConfigurationModel.referenceQuality.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Enable Optimum Position", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Is PCH Supported", isPCHSupported_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("Is ID/x support", isIDxSupported_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("PRx supports MPP", m_PrxDutSupportsMPPEPP_ESDF.ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePairNOk9("WPID Support", isWPIDSupported_ESDF.ToString(), Colors.Black);
                // The PTMC code is a string from the tester configuration and is printed as is,
                // while the PRMC code above comes from the ESDF data.
                objPdfWriter.Add_ParameterValuePairNOk9("PTMC Code", AppController.projectConfiguration.TesterConfigurationModel.ptmcCode, Colors.Black);
            }
            #endregion "Source Capability/EDS Packets"
        }
    }

    /// <summary>
    /// The report module under its older name, which the TPR and TPT engines create.
    /// </summary>
    public class GRL_Report_Module : BRIVATRA_Report_Module
    {
    }
}
