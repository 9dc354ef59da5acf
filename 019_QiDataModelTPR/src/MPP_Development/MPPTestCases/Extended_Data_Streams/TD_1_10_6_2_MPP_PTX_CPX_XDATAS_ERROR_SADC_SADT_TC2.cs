/*
 * Runs an authenticated MPP extended-data-stream session whose sub-test id comes from the
 * test-case enum, then checks that the PTx resends an S_ADT packet unchanged after an S_DS_REQ
 * error. ExecuteTestcase must run first to store a QIvalidationhelper, and ValidateTest passes the
 * first stored helper to ValidateSubtest. ValidateSubtest follows a lookup chain: EDS phase, PTx
 * response, eS_ADT phase, load ramp and Get_Certificate. It then compares the last S_ADT before
 * the error with the first message after it, using isTwoPktByteListEqual for the payload bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
    public class TD_1_10_6_2_MPP_PTX_CPX_XDATAS_ERROR_SADC_SADT_TC2 : iTestCase
    {
        #region TestCaseParams

        /// <summary>
        /// Tester communication object, obtained from GetTesterCommCfgObject in the constructor and
        /// used for every session call and helper lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase, one entry per selected run; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        #region Ctor
        public TD_1_10_6_2_MPP_PTX_CPX_XDATAS_ERROR_SADC_SADT_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Execute Test Case functions
        /// <summary>
        /// The service is started only with PRx authentication support; otherwise the test is
        /// marked FAIL. Stop_Service follows whenever the service was started, selected or not.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            if (QIHelper.qIConfiguration.pRx_authSupport)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPP_Coil;
                    // Besides the first argument of 2, this run passes the sub-test id from
                    // GetSubTestIDFromENUM to startTestCase_MPP.
                    ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.eS_ADT, true, true, null, testCase.TestCaseEnum.GetSubTestIDFromENUM() , 0, false, true, -1);
                    ObjComm.Pol_UserInteractions(TestAction.Place_PRU_Coil_1, CoilType.CPP_Coil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_PRU_Coil_2, coilType, true, true, false);
                    // Waits for valid messages counted from the current update count, then stores
                    // the snapshot in a helper tagged with the coil type.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_RESULTS, coilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return success;
        }
        #endregion ExecuteTestCase

        #region Validate test case function
        /// <summary>
        /// Precondition: a helper was added by ExecuteTestcase. Otherwise the [0] index throws
        /// here, outside ValidateSubtest's try block.
        /// </summary>
        public bool ValidateTest()
        {
            bool otest = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return otest;
        }

        /// <summary>
        /// Entries are added to testobj only for the stages reached; resendSADC is added only when
        /// Get_Certificate validation returns a value.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool otest = false;
            try
            {
                var negPhase = new QITestResult("TD_1_10_6_2 : Verify negotiation phase", 1);
                var eds = new QITestResult("TD_1_10_6_2 : Verify EDS packet with response", 4);
                var ptPhase = new QITestResult("TD_1_10_6_2 : Verify power transfer phase", 2);
                var GCert = new QITestResult("TD_1_10_6_2 : Validate Get_Certificate ", 6);
                var resendSADC = new QITestResult("TD_1_10_6_2 : Verify PTX Re-sending SADC packet", 4);
                var ctrlstbl = new QITestResult("TD_1_10_6_2 : Verify control stability", 4);

                // Finds the eS_ADC phase containing an ExtendedDataStreamPkt; its index bounds the
                // later eS_ADT phase search.
                QIPhaseControl eds_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.eS_ADC, 0, 0, MsgType.ExtendedDataStreamPkt, 0);
                if (eds_360 != null)
                {
                    QIMsg qiMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(eds_360.qIMsgs, MsgType.ExtendedDataStreamPkt, MsgDecodedEnum.MPP_EDS_Payload, -1);
                    if (qiMsg != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_EDS(eds, qiMsg, 2);
                        QIMsg ptx_rsp = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(eds_360.qIMsgs, qiMsg);
                        // The EDS entry is added on this path only when the PTx answered the EDS
                        // message; otherwise it is marked FAIL in the else branch.
                        if (ptx_rsp != null)
                        {
                            testobj.AddTest(eds);
                            QIPhaseControl Phase_8 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.eS_ADT, eds_360.index, 0, MsgType.xDataSet, 0);
                            if (Phase_8 != null)
                            {
                                // Earliest ramp end after the phase's first message, then the
                                // earliest XCEV_Ideal assertion after that ramp end.
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > Phase_8.qIMsgs.First().iMsgInd && x.msgType == Assertion.RampEnd);
                                if (loadrampEnd != null)
                                {
                                    AssersionMsg xcevIdeal = QIPktData.FWassersionMsgs.Find(x => x.msgType == Assertion.XCEV_Ideal && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (xcevIdeal != null)
                                    {
                                        var xcepkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(Phase_8.qIMsgs, xcevIdeal);
                                        if (xcepkt != null)
                                        {
                                            double meanpower = 0;
                                            double mean_starttime = 0;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xcepkt.dStartTime, out _, out _, out meanpower, out mean_starttime, out double stable_duration);
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double mintolerance, out _);
                                            // Mean power above the minimum tolerance passes;
                                            // otherwise the entry is Info rather than FAIL.
                                            ctrlstbl.UpdateTestResult(meanpower > mintolerance ? TestResult.PASS : TestResult.Info);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ctrlstbl, xcepkt.GlobalPktIndex, mean_starttime, mean_starttime + stable_duration, $"{(ctrlstbl.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached")} at {StaticHelpers.FormatTime(mean_starttime, Units.MICRO)}");
                                        }
                                        else
                                        {
                                            ctrlstbl.UpdateTestDesc($"XCE packet was not found before Power stabilises", -1);
                                            ctrlstbl.UpdateTestResult(TestResult.Info);
                                        }
                                    }
                                    else
                                    {
                                        ctrlstbl.UpdateTestResult(TestResult.FAIL);
                                        ctrlstbl.UpdateTestDesc("Stable operating point was not found after applying target load.", -1);
                                    }
                                }
                                else
                                {
                                    ctrlstbl.UpdateTestResult(TestResult.FAIL);
                                    ctrlstbl.UpdateTestDesc("Target load was not applied.", -1);
                                }
                                // Added whichever load branch ran; a missing ramp end or
                                // XCEV_Ideal assertion is FAIL, and a missing XCE packet is Info.
                                testobj.AddTest(ctrlstbl);

                                //Authentication verification 
                                var get_certificate = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, GCert);
                                testobj.AddTest(GCert);
                                if (get_certificate != null)
                                {
                                    // Search window: every captured message after the last message
                                    // of the Get_Certificate exchange, tester and PRx messages
                                    // alike.
                                    var qimsgs = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > get_certificate.QiMsgs.Last().iMsgInd);
                                    if (qimsgs.Count > 0)
                                    {
                                        //Compare the S_ADT packets before and after the SDSR error response
                                        var unexpectedError_SDSR = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qimsgs, MsgType.S_DS_REQ, MsgDecodedEnum.Error,2);
                                        if (unexpectedError_SDSR != null)
                                        {
                                            // "Before" is the latest S_ADT-type message preceding
                                            // the error. "After" is the first message of any type
                                            // following it, so a different packet arriving first
                                            // counts as a type mismatch.
                                            var beforeResendsadt = qimsgs.FindLast(x => x.iMsgInd < unexpectedError_SDSR.iMsgInd && ObjComm.obj_MPPhelper.isS_ADT(x.msgType));
                                            var afterResendsadt = qimsgs.Find(x => x.iMsgInd > unexpectedError_SDSR.iMsgInd);
                                            // The pass path needs both packets, the same type and
                                            // equal byte lists. Example: bytes [1,2,3] before and
                                            // [1,2,3] after give PASS; [1,2,3] before and [1,2,4]
                                            // after give FAIL with the mismatch message.
                                            if (beforeResendsadt != null && afterResendsadt != null && afterResendsadt.msgType == beforeResendsadt.msgType)
                                            {
                                                if (isTwoPktByteListEqual(beforeResendsadt.PktByteList, afterResendsadt.PktByteList))
                                                {
                                                    resendSADC.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resendSADC, afterResendsadt, $"PTX retried after {unexpectedError_SDSR.msgType}.");
                                                }
                                                else
                                                {
                                                    resendSADC.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resendSADC, afterResendsadt, $"{beforeResendsadt.msgType} Payload content was not matching with {afterResendsadt.msgType} at {StaticHelpers.FormatTime(afterResendsadt.dStartTime, Units.MICRO)}.");
                                                }
                                            }
                                            else if (beforeResendsadt == null || (afterResendsadt != null && afterResendsadt.msgType != beforeResendsadt.msgType))
                                            {

                                                // Covers two cases: no S_ADT before the error, or a
                                                // following message of another type. The description
                                                // names the before type when it is known, else
                                                // S_ADT.
                                                resendSADC.UpdateTestResult(TestResult.FAIL);
                                                resendSADC.UpdateTestDesc($"{(beforeResendsadt != null ? beforeResendsadt.msgType.ToString() : "S_ADT")} packet was not found.", -1);
                                            }
                                            else
                                            {
                                                // Remaining case: the before packet exists but no
                                                // message follows the error.
                                                resendSADC.UpdateTestResult(TestResult.FAIL);
                                                resendSADC.UpdateTestDesc($"PTX failed to retry {unexpectedError_SDSR.msgType} packet.", -1);
                                            }
                                            testobj.AddTest(resendSADC);
                                        }
                                        else
                                        {
                                            // No error-type S_DS_REQ in the window is reported as
                                            // Info, since the resend cannot be judged.
                                            resendSADC.UpdateTestResult(TestResult.Info);
                                            resendSADC.UpdateTestDesc("SDSR packet with type unexpected was not found. Verify setup and rerun.", -1);
                                            testobj.AddTest(resendSADC);
                                        }
                                    }
                                    else
                                    {
                                        // An empty window after Get_Certificate is Info, not FAIL.
                                        resendSADC.UpdateTestResult(TestResult.Info);
                                        resendSADC.UpdateTestDesc("Insufficient SDSR and SADT packet was found. Verify setup and rerun.", -1);
                                        testobj.AddTest(resendSADC);
                                    }
                                }
                                
                                
                            }
                            else
                            {
                                // Without the eS_ADT phase, no control, certificate or resend
                                // entries are added, only this Info entry.
                                ptPhase.UpdateTestResult(TestResult.Info);
                                ptPhase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                testobj.AddTest(ptPhase);
                            }
                        }
                        else
                        {
                            eds.UpdateTestResult(TestResult.FAIL);
                            eds.UpdateTestDesc("PTx failed to response for Extended data stream packet", -1);
                            testobj.AddTest(eds);
                        }
                    }
                    else
                    {
                        eds.UpdateTestResult(TestResult.Info);
                        eds.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled", -1);
                        testobj.AddTest(eds);
                    }
                }
                else
                {
                    negPhase.UpdateTestResult(TestResult.Info);
                    negPhase.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(negPhase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; entries added before the
                // throw remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return otest;
        }
        /// <summary>
        /// When the first list is non-empty and the lengths differ, the result is false. Otherwise
        /// the bytes are compared position by position, and the first mismatch gives false.
        /// </summary>
        private bool isTwoPktByteListEqual(List<byte> b1, List<byte> b2)
        {
            if (b1.Count > 0 && b1.Count != b2.Count)
                return false;
            for (int i = 0; i < b1.Count; i++)
            {
                if (b1[i] != b2[i])
                    return false;
            }
            return true;
        }
        #endregion Validate test case function
    }
}
