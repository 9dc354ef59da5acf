using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PTX_CPX_XDATAS_ILL_DATA_STREAM : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Executes the testcase
        /// </summary>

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
                    ObjComm.startTestCase_MPP(5, Pinned);
#if EP
                    ObjComm.Pol_UserInteractions(TestAction.Start,CoilType.Rx_TPR_m4, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Stop, Pinned,  true,true);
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
                QITestResult EDS_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS packet with response", 4);
                QITestResult PTphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 2);
                QITestResult GET_CERTIFICATE_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate ", 6);
                QITestResult CERTIFICATE_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Certificate ", 6);
                QITestResult Challenge_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate CHALLENGE ", 6);
                QITestResult Challenge_AUTH_Research_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate CHALLENGE_AUTH ", 6);
                QITestResult EDS_Res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 4);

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
                                            EDS_Res.UpdateTestResult(avg_power > Target_Power_min ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EDS_Res, XCE.GlobalPktIndex, tLogStart_ms, tLogStart_ms + tDuration_ms, (EDS_Res.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(tLogStart_ms, Units.MILLI));
                                        }
                                        else
                                        {
                                            EDS_Res.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            EDS_Res.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        EDS_Res.UpdateTestResult(TestResult.Undefined);
                                        EDS_Res.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    EDS_Res.UpdateTestResult(TestResult.Undefined);
                                    EDS_Res.UpdateTestDesc("Target load was not applied.");
                                }
                                testobj.AddTest(EDS_Res, true);
                                AuthMsg GETCERTIFICATE = ObjComm.obj_MPPhelper.validateGet_Certificate(FinalRefinedMessages, GET_CERTIFICATE_Research_1);
                                testobj.AddTest(GET_CERTIFICATE_Research_1, true);

                                AuthMsg CERTIFICATE = ObjComm.obj_MPPhelper.validate_Certificate(FinalRefinedMessages, CERTIFICATE_Research_1);
                                testobj.AddTest(CERTIFICATE_Research_1, true);

                                AuthMsg CHALLENGE = ObjComm.obj_MPPhelper.validate_Challenge(FinalRefinedMessages, Challenge_Research_1);
                                testobj.AddTest(Challenge_Research_1, true);

                                AuthMsg CHALLENGE_AUTH = ObjComm.obj_MPPhelper.validate_Auth_Challenge(FinalRefinedMessages, Challenge_AUTH_Research_1);
                                testobj.AddTest(Challenge_AUTH_Research_1, true);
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
