/*
 * Reads authentication data from the device under test through the tester communication layer. It
 * then scans the collected authentication messages to verify the certificate chain and challenge
 * signature and to render digests and hashes as hex text. GetReadCertificate runs the whole
 * session: it resets plot and result state, marks the host busy, starts a service and test case,
 * has the operator re-place the coil, waits for messages, and then restores host state and DUT
 * profile. GetTBSCalculationBytes and GetCertificateChainHashBytes start no session; they scan
 * whatever the shared AuthMsgList already holds and return empty text when the needed messages are
 * absent. The remaining methods run validator test cases for a given CTS version, reset
 * DUT-specific SDF values to defaults, and pass PRMC pool data to the controller.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using QiDataResultsModel.Models;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR : iUITestConfiguration
    {
        //INFO: This method is used read certificate.
        public CertificateModel GetReadCertificate(string Dutname)
        {
            CertificateModel certificateModel = new CertificateModel();
            CertificateEngine certificateEngin = new CertificateEngine();
            // DUTName is set on the CertificateEngine type rather than on the instance, so every
            // engine instance sees this name.
            CertificateEngine.DUTName = Dutname;

            AuthMsg Certificate = null;
            AuthMsg randomNonceAuth = null;
            AuthMsg digestauth = null;
            AuthMsg chlrespauth = null;
            AppFrameWork.DecodeHelper.DecodedAppmode = QIAppMode.COIL_MAPPING_MODE;
            List<MeasurementChannels> channel = new List<MeasurementChannels>();
            // Replaces the shared per-mode test list with an empty dictionary, discarding entries
            // from earlier runs.
            QiDataResultsModel.CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<QiDataResultsModel.TestCaseDetails>>();

            // channel was created empty just above, so this branch always runs and the plot is
            // reset with exactly Channel1_GALL and Channel2_GLOW.
            if (channel == null || channel.Count <= 0)
            {
                channel = new List<MeasurementChannels>();
                channel.Add(MeasurementChannels.Channel1_GALL);
                channel.Add(MeasurementChannels.Channel2_GLOW);
            }
            QiDataResultsModel.CommonHelper.GRLplot.ResetPlot(channel);

            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            FWAppObj.FWHost.HostState = HostState.BUSY;
            // Zeroes the summary counters shown for this run.
            QiDataResultsModel.CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);
            // In custom mode the tester is switched to CTS mode before the service starts.
            if (QIHelper.EnabledCustomMode) testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();

            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("Read Certificate", null, false, 223);

            QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
            QiDataResultsModel.CommonHelper.ForceStoptestCase = false;
            // The current profile is saved so it can be put back after the read; Basic1_4 is in
            // force only while the test case runs.
            DutProfile dutProfile = QIHelper._dutProfile;
            QIHelper._dutProfile = DutProfile.Basic1_4;
            // Opens an authentication-section test case with the non-authenticating A11 coil
            // against spec V2_0; the message scan below reads what this session collects.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.StartTestCase_V_1_3(1, CoilType.NON_AUTH_A11_COIL, SectionID.Authentication, false, false, null, false, -1, true, 0, false, false, -1, QISpecVersion.V2_0);
            // Caching stays on for the whole read and is switched off again both at the end of
            // this method and in GetStopreadingCertificate.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);//Fix for QI2-72736
            // The coil is taken off the base, the operator is prompted, and the coil is placed
            // back on, so the device starts a fresh exchange that includes the certificate
            // messages.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AUTO_PLACEMENT_OUT_OF_QI_BASE, CoilType.NON_AUTH_A11_COIL, false, true, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.WaitFor(500, null, false, 0, null, false);
            FWAppObj.FWHost.ShowMessage("Please remove and place the Coil to Read Certificates.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Pol_UserInteractions(TestAction.AUTO_PLACEMENT_ON_QI_BASE, CoilType.NON_AUTH_A11_COIL, false, true, false);

            // Waits for valid messages, bounded by the five-minute timing parameter, before the
            // list is scanned.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.waitforvalidMsgs(30, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.QITimingParameters._5_MinutesDelay, ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.iFWmsupdateCount, null);

            // Scans the whole list without breaking, so when a message type occurs more than once
            // the last occurrence wins.
            for (int i = 0; i < ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList.Count; i++)
            {
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iChlRspAuth)
                {
                    Certificate = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iInitAuthenticationRequestPRU)
                {
                    randomNonceAuth = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iPRUDigest)
                {
                    digestauth = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iChlRsp)
                {
                    chlrespauth = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
            }

            // Chain verification needs only the certificate message; without it CCvalidSigned
            // keeps the model's default.
            if (Certificate != null)
            {
                certificateModel.CCvalidSigned = certificateEngin.VerifyCertificateChain(Certificate);
            }

            // The challenge signature check needs the certificate, the nonce request and the
            // digest together; if any is missing IsChallengeSigValid is left at its default.
            if (Certificate != null && randomNonceAuth != null && digestauth != null)
                certificateModel.IsChallengeSigValid = certificateEngin.VerifyChallengeAuth(Certificate, randomNonceAuth, digestauth);

            if (chlrespauth != null)
            {
                QIMsgElement element = (chlrespauth.msgElements).GetMsgElement(MsgDecodedEnum.ChlRsp);
                // The ChlRsp payload is treated as consecutive 32-byte blocks; integer division
                // drops any tail, so 64 bytes give two blocks and 70 bytes also give two, with the
                // last 6 bytes ignored.
                var digestlength = element.PayloadBytes.Count / 32;
                string finaldigest = "";
                var position = 0;
                for (int count = 0; count < digestlength; count++)
                {
                    // Each block becomes one hyphen-separated hex line, such as "0A-1B-…",
                    // followed by a newline.
                    finaldigest += BitConverter.ToString(element.PayloadBytes.GetRange(position, 32).ToArray());
                    position += 32;
                    finaldigest += "\n";
                }
                certificateModel.Digest = finaldigest;
            }

            // Teardown mirrors the setup: service stopped, caching off, host ready, and the saved
            // DUT profile restored.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("Read Certificate", null, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            FWAppObj.FWHost.HostState = HostState.READY;
            QIHelper._dutProfile = dutProfile;
            return certificateModel;
        }

        //INFO: This method is used stop the process if user clicked stop reading certificate.
        public void GetStopreadingCertificate()
        {
            // Same teardown as the end of a read, plus clearing the button-state flags; it does
            // not restore the DUT profile saved inside GetReadCertificate.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("Read Certificate", null, false);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            ModuleHelperTPR.btnClickHelper.readCertificate = false;
            ModuleHelperTPR.btnClickHelper.StartCapture = false;
            FWAppObj.FWHost.HostState = HostState.READY;
        }

        //INFO: This method is using for get TBS input value of Read certificate.
        public string GetTBSCalculationBytes()
        {
            string finaldigest = "";

            CertificateEngine certificateEngin = new CertificateEngine();

            AuthMsg Certificate = null;
            AuthMsg chlrespauth = null;
            AuthMsg digestauth = null;


            // Here digestauth holds the iInitAuthenticationRequestPRU message and chlrespauth the
            // iPRUDigest message. They are passed to CreateTBSData in the same nonce-then-digest
            // order used for VerifyChallengeAuth in GetReadCertificate.
            for (int i = 0; i < ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList.Count; i++)
            {
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iChlRspAuth)
                {
                    Certificate = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iInitAuthenticationRequestPRU)
                {
                    digestauth = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iPRUDigest)
                {
                    chlrespauth = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
            }
            if (Certificate != null && digestauth != null && chlrespauth != null)
            {
                certificateEngin.VerifyCertificateChain(Certificate);
                finaldigest = BitConverter.ToString(certificateEngin.CreateTBSData(digestauth, chlrespauth).ToArray());
                // BitConverter gives "0A-1B-2C"; replacing each hyphen gives "0A 0x1B 0x2C", so
                // only the first byte has no 0x prefix.
                finaldigest = finaldigest.Replace("-", " 0x");
            }
            return finaldigest;
        }

        //INFO: This method will get Certchainhashbytes of Read certificate.
        public string GetCertificateChainHashBytes()
        {
            string finaldigest = "";
            CertificateEngine certificateEngin = new CertificateEngine();
            AuthMsg Certificate = null;

            for (int i = 0; i < ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList.Count; i++)
            {
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.iChlRspAuth)
                {
                    Certificate = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
                }
            }
            // Without a certificate message in the list the method returns the empty string.
            if (Certificate != null)
            {
                finaldigest = BitConverter.ToString(certificateEngin.GetCertificateChainHash(Certificate));
                // Same formatting as the TBS bytes: only the first byte lacks the 0x prefix.
                finaldigest = finaldigest.Replace("-", " 0x");
            }
            return finaldigest;
        }
        //PMCA-122
        public string GetValidatorTestExecutionResult(string testName)
        {
            var status = "";
            #region Execute Generic Test Case
            // The empty status is passed in and the result of GetTestResult replaces it; this
            // overload pins the CTS 1.3 custom-mode version.
            status = GetTestResult(testName, status, CustomModeVersion.CTSVERSION_1_3);

            #endregion
            return status;
        }

        public string GetValidatorTestExecutionResult_1_2_4(string testName)
        {
            var status = "";
            #region Execute Generic Test Case
            // Identical to the method above except that it runs against CTS version 1.2.
            status = GetTestResult(testName, status, CustomModeVersion.CTSVERSION_1_2);

            #endregion
            return status;
        }
        public void PutAutomationTestResult()
        {
            // Delegates entirely to the engine, which generates the unit test cases for exerciser
            // mode.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GererateUnitTestCasesforExercisermode();
        }
        //INFO: This method is used to clear the dutspecific content in the SDf.
        public void PutClearBsutSdf()
        {
            // Reloads the three supported-property lists from the project's ESDF configuration,
            // replacing the static values held in QIHelper.
            QIHelper.supportedProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ESDF_OpList, null);
            QIHelper.supportedSRQProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ESDF_ASRList, null);
            QIHelper.supportedADCProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ESDF_ADCList, null);
            HelperMethods_TPR helper = new HelperMethods_TPR();
            // Rebuilds the capability object from the helper's default capability value rather
            // than from DUT data.
            QIHelper.objgetCap = helper.GetDutCaplFromModel(helper.GetDefaultgetCapsValue());
            // PRMC code and BDI value are reset to fixed defaults so that no earlier DUT-specific
            // values remain.
            QiDataResultsModel.CommonHelper.PRMCcode = new List<uint> { 0x010E };
            QiDataResultsModel.CommonHelper.BdiValue = 0x30313233;
        }


        //INFO: This method will be used to post PRMC data read from the test engineer's app to controller.
        public string PostPrmcPoolData(string PrmcPoolData)
        {
            
            // Returns the controller's result unchanged; parsing of the pool data happens in the
            // controller helper.
            return ModuleHelperTPR.m_controllerHelper.getDataFromCSVFileForPrmcData(PrmcPoolData);
        }
    }
}
