using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PTX_CPX_XDATAS_CLOAK_COMPATIBILITY : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;
            bool ispresecnt = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.QI_AUTHENTICATION_SUPPORT);
            if (ispresecnt)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType Pinned = CoilType.tx_d42mm;
                    ObjComm.startTestCase_MPP(4, Pinned);
#if EP
                    ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Rx_TPR_m4, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Stop, Pinned, true, true);
#else
                    ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Rx_TPR_m5, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Stop, Pinned, true, true);
#endif
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MaximMinimumLightLoad, Pinned));

                }
                ObjComm.Stop_Service(testCase.TestId);

            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
            }
            return result;

        }
        /// <summary>
        /// Performs ValidateTest of the selected case
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return result;

        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                QITestResult Negotiation_Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify negotiation phase", 1);
                QITestResult EDS_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS packet with response", 2);
                QITestResult PTphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 3);
                QITestResult GET_CERTIFICATE_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate ", 4);
                QITestResult EDS_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 5);
                QITestResult ATN_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ATN and its DRS/poll response", 6);
                QITestResult SADC_OPEN_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SADC/OPEN after SDR/ACK ", 7);
                QITestResult Cloak_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak Phase ", 8);
                QITestResult GETCERTIFICATE_RESEARCH_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx restart stream open, payload transfer and close sequence ", 8);

                List<AuthMsg> FinalRefinedMessages = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                QIPhaseControl Negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NCAF);
                if (Negotiation != null)
                {
                    QIMsg EDS = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation.qIMsgs, MsgType.NCAF, MsgDecodedEnum.TemplateId2013, -1);

                    if (EDS != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_EDS(EDS_Response, EDS, 2);
                        QIMsg EDS_Response_Msg = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(Negotiation.qIMsgs, EDS);

                        if (EDS_Response_Msg != null)
                        {
                            testobj.AddTest(EDS_Response, true);
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Negotiation.index, 0, MsgType.NCAE);
                            if (MPP_PT_Phase != null)
                            {
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                if (loadrampEnd != null)
                                {
                                    AssersionMsg xlost = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.xlost && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (xlost != null)
                                    {
                                        QIMsg XCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, xlost);
                                        if (XCE != null)
                                        {
                                            double avg_vrect, avg_irect, avg_power = 0, tLogStart_ms = 0, tDuration_ms;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCE.dStartTime, out avg_vrect, out avg_irect, out avg_power, out tLogStart_ms, out tDuration_ms);

                                            double Target_Power_min = 0, Target_Power_max = 0;
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5.0, 5, out Target_Power_min, out Target_Power_max);

                                            EDS_Research_1.UpdateTestResult(avg_power > Target_Power_min ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EDS_Research_1, XCE.GlobalPktIndex, tLogStart_ms, tLogStart_ms + tDuration_ms, (EDS_Research_1.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(tLogStart_ms, Units.MILLI));
                                        }
                                        else
                                        {
                                            EDS_Research_1.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            EDS_Research_1.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        EDS_Research_1.UpdateTestResult(TestResult.Undefined);
                                        EDS_Research_1.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    EDS_Research_1.UpdateTestResult(TestResult.Undefined);
                                    EDS_Research_1.UpdateTestDesc("Target load was not applied.");
                                }
                                testobj.AddTest(EDS_Research_1, true);
                                AuthMsg GETCERTIFICATE = ObjComm.obj_MPPhelper.validateGet_Certificate(FinalRefinedMessages, GET_CERTIFICATE_Research_1);
                                testobj.AddTest(GET_CERTIFICATE_Research_1, true);
                                if (GETCERTIFICATE != null)
                                {
                                    List<QIMsg> ATN_Messages = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.ATN_POLL && x.IsTesterMsg == true && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PollType).DecodedVal == 51);
                                    if (ATN_Messages.Count > 0)
                                    {
                                        ATN_Research_1.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ATN_Research_1, ATN_Messages[0]);
                                    }
                                    else
                                    {
                                        QIMsg Atn_STart = QIPktData.qIMsgs.Find(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.RESPONSE && x.IsTesterMsg == false);
                                        if (Atn_STart == null)
                                            ATN_Research_1.UpdateTestDesc("ATN response from PTx was not found, verify setup and rerun");
                                        else
                                            ATN_Research_1.UpdateTestDesc("DSR/poll packet of TPR not found, verify setup and rerun");
                                        ATN_Research_1.UpdateTestResult(TestResult.FAIL);
                                    }
                                    testobj.AddTest(ATN_Research_1, true);
                                    QIMsg SADC_START = null;
                                    QIMsg SADC_OPEN = QIPktData.qIMsgs.Find(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.Simultaneous_Auxilory_Data_Control && x.iMsgElements.GetMsgElement(MsgDecodedEnum.AttachmentType).DecodedVal == 4);
                                    if (SADC_OPEN != null)
                                    {
                                        SADC_START = QIPktData.qIMsgs.Find(x => x.iMsgInd > SADC_OPEN.iMsgInd && x.IsTesterMsg && x.msgType == MsgType.ACK && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PollType).DecodedVal == 0);
                                        if (SADC_START != null)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SADC_OPEN_1, SADC_OPEN);
                                            SADC_OPEN_1.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            SADC_OPEN_1.UpdateTestDesc("SDR/ACK packet was not found, verify setup and rerun");
                                            SADC_OPEN_1.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        SADC_OPEN_1.UpdateTestDesc("SADC/open packet was not found, verify setup and rerun");
                                        SADC_OPEN_1.UpdateTestResult(TestResult.FAIL);
                                    }
                                    testobj.AddTest(SADC_OPEN_1, true);
                                    QIPhaseControl cloakphase = null;
                                    List<QIPhaseControl> CloakPhase = QIPktData.QIPhaseControl.FindAll(x => x.qIMsgs.First().iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.PhaseType == Phase_Type.Cloak_Phase);
                                    if (CloakPhase.Count >= 2)
                                    {
                                        QIMsg cloakinit = null;
                                        foreach (QIPhaseControl Sadc in CloakPhase)
                                        {
                                            cloakinit = Sadc.qIMsgs.Find(x => x.msgType == MsgType.RPTH && x.IsTesterMsg == true );
                                            if (cloakinit != null)
                                            {
                                                cloakphase = Sadc;
                                                QIMsg Cloakauto = Sadc.qIMsgs.Find(x => x.msgType == MsgType.SVC && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ServiceCode).DecodedVal == 0);
                                                if (Cloakauto != null)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Cloak_Research_1, Sadc.qIMsgs.First().GlobalPktIndex, Sadc.qIMsgs.First().dStartTime, Sadc.qIMsgs.Last().dStopTime);
                                                    Cloak_Research_1.UpdateTestResult(TestResult.PASS);
                                                    break;
                                                }
                                                else
                                                {
                                                    Cloak_Research_1.UpdateTestDesc(" GET[PTx XID] packet was not found, verify setup & rerun");
                                                    Cloak_Research_1.UpdateTestResult(TestResult.FAIL);
                                                    break;
                                                }
                                            }
                                        }
                                        if (cloakinit == null)
                                        {
                                            Cloak_Research_1.UpdateTestDesc(" Report packet was not found, verify setup & rerun");
                                            Cloak_Research_1.UpdateTestResult(TestResult.FAIL);
                                        }
                                        testobj.AddTest(Cloak_Research_1, true);
                                    }
                                    else
                                    {
                                        Cloak_Research_1.UpdateTestDesc(" 2 cloak phase sequence was not found, verify setup and rerun");
                                        Cloak_Research_1.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(Cloak_Research_1, true);
                                    }

                                    if (SADC_OPEN != null && cloakphase != null)
                                    {
                                        List<AuthMsg> Filteredauthmsgs = FinalRefinedMessages.FindAll(x => x.QiMsgs.Find(y => y.iMsgInd > CloakPhase.Last().qIMsgs.Last().iMsgInd) != null);
                                        AuthMsg GET_CERT = ObjComm.obj_MPPhelper.validate_Certificate(Filteredauthmsgs, GETCERTIFICATE_RESEARCH_1);
                                        if (GET_CERT != null)
                                        {
                                            GETCERTIFICATE_RESEARCH_1.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GETCERTIFICATE_RESEARCH_1, GET_CERT.QiMsgs.First().GlobalPktIndex, GET_CERT.QiMsgs.First().dStartTime, GET_CERT.QiMsgs.Last().dStopTime, "Certificate chain was re-initiated after cloak interrupt");
                                        }
                                        else
                                        {
                                            GETCERTIFICATE_RESEARCH_1.UpdateTestResult(TestResult.Undefined);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GETCERTIFICATE_RESEARCH_1, cloakphase.qIMsgs.Last(), "Certificate chain was not re-initiated after cloak interrupt");
                                        }
                                        testobj.AddTest(GETCERTIFICATE_RESEARCH_1, true);
                                    }

                                }

                            }
                            else
                            {
                                PTphase.UpdateTestResult(TestResult.FAIL);
                                PTphase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(PTphase, true);
                            }
                        }
                        else
                        {
                            EDS_Response.UpdateTestResult(TestResult.Undefined);
                            EDS_Response.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(EDS_Response, true);
                        }

                    }
                    else
                    {
                        EDS_Response.UpdateTestResult(TestResult.FAIL);
                        EDS_Response.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(EDS_Response, true);
                    }
                }
                else
                {
                    Negotiation_Phase.UpdateTestResult(TestResult.FAIL);
                    Negotiation_Phase.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(Negotiation_Phase, true);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }

            return result;
        }
    }
}
