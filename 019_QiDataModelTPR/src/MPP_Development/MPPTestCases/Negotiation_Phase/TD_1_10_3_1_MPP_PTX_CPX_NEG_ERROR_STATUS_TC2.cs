/*
 * Runs one MPP negotiation test and grades the captured traffic in a second pass. ExecuteTestcase
 * starts the tester service and, if the test is selected, runs the MPP phase sequence with the
 * coil off, prompts for the receiver to be removed and placed again, then stores one snapshot of
 * captured messages in the helper list. ValidateTest reads the first stored snapshot and passes it
 * to ValidateSubtest, which walks the captured phases in a fixed order: a signal strength packet,
 * a configuration packet carrying an error, its response, a Get[Error Status] request, then the
 * power transfer packet and detach timing. Each missing step records EXECUTED with a "verify
 * setup" description instead of FAIL. ExecuteTestcase must run before ValidateTest, because
 * validation only reads what execution added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Implements iTestCase through three properties over private fields; the constructor sets two
    /// of them, and the test framework is expected to assign testCase before either method runs.
    /// </summary>
    public class TD_1_10_3_1_MPP_PTX_CPX_NEG_ERROR_STATUS_TC2:iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }

        }

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #region Constructor/Destructor
        /// <summary>
        /// The helper list starts empty, so if ExecuteTestcase adds nothing, ValidateTest sees a
        /// count of 0 and takes its "could not capture" branch.
        /// </summary>
        public TD_1_10_3_1_MPP_PTX_CPX_NEG_ERROR_STATUS_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // Start_Service is called whether or not the test is selected, and the Stop_Service
            // call at the end closes it on the normal path in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, no snapshot is added, and ValidateTest later reports
            // EXECUTED instead of grading anything.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType_off = CoilType.Coil_Off;
                // The subtest ID comes from the test case enum and goes to the tester with the
                // MPP_SL_AND_NEGO_360KHZ_PHASE sequence and the coil off.
                ObjComm.startTestCase_MPP(1, coilType_off,
                    MPP_TestCase_Phase.MPP_SL_AND_NEGO_360KHZ_PHASE, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, false);
                // The receiver is removed and placed again before the wait starts. The removal
                // uses Coil_2, while the placement uses the same coil-off value that is stored
                // with the snapshot.
                ObjComm.Pol_UserInteractions(TestAction.RemoveRec, CoilType.Coil_2, true,true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceRec, coilType_off, true,true);
                // The current iFWmsupdateCount is the starting point for the wait, and an empty
                // StatusMessage is passed along with it.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages collected so far become one helper tagged COMPLAINCE and coil-off.
                // ValidateTest reads only index 0, so this must be the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLAINCE, coilType_off));
                

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }
                
      

        public bool ValidateTest()
        {
            bool ret = false;

            if (_qivalidation.Count > 0)
            {
                // ValidateSubtest adds its subtests to TestResultObject. The object's own
                // TestResult is then passed back into UpdateTestResult so the overall result is
                // applied after those additions.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a snapshot, the test ends as EXECUTED with a setup hint rather than as
                // FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");

            }
            return ret;
        }

        /// <summary>
        /// Uses nested null checks, so each later lookup runs only if every earlier item was found.
        /// A failure branch records its message on the subtest for that step. An exception thrown
        /// anywhere is logged, and subtests already added remain in testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;

            QITestResult newTest1, newTest2, newTest3, newTest4, newTest5;
            try
            {
                // Five subtests are created up front, but each is added only on the paths that
                // reach it. On the normal path, newTest1 is never added; it is recorded only when
                // the signal strength lookup fails.
                newTest1 = new QITestResult("TD_1_10_3_1 : Verify identification phase", 2);
                newTest2 = new QITestResult("TD_1_10_3_1 : Verify response after CFG packet", 3);
                newTest3 = new QITestResult("TD_1_10_3_1 : Verify  GET[Error Status] response", 4);
                newTest4 = new QITestResult("TD_1_10_3_1 : Verify  EPT/rst", 4);
                newTest5 = new QITestResult("TD_1_10_3_1 : Verify Tterminate", 6);

              

                // Searches the captured phases from the start for a Selection_Phase containing a
                // Signal_Strength message.
                QIPhaseControl qIPhaseControl_Identification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase, 0, 0, MsgType.Signal_Strength, 0);

                if(qIPhaseControl_Identification!=null)
                {
                    QIMsg signal_Stength_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhaseControl_Identification, MsgType.Signal_Strength, 1);
                    if(signal_Stength_Pkt!=null)
                    {
                        // This lookup also starts from the beginning and looks for an
                        // Identification_And_Configuration_Phase that holds a
                        // Config_PktFromMsP_128KHz message.
                        QIPhaseControl qIPhaseControl_Nego = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Config_PktFromMsP_128KHz, 0);
                        if(qIPhaseControl_Nego!=null)
                        {
                            // Inside that phase it looks for the Configuration_PacketwithError1
                            // message; the response to it is found next, matched by message type.
                            QIMsg cfg_pkt_With_Error1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhaseControl_Nego, MsgType.Configuration_PacketwithError1, 1);
                            if(cfg_pkt_With_Error1 !=null)
                            {
                                QIMsg res_for_inv_cfg_pkt_with_Error1 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_Nego.qIMsgs, cfg_pkt_With_Error1, MsgDecodedEnum.MessageType);
                                if(res_for_inv_cfg_pkt_with_Error1!=null)
                                {
                                    // Only ND, MPP_Packet or ACK count as PASS, and any other
                                    // response type is a FAIL. For example, an ND reply gives
                                    // PASS, and a Data_Pkt reply gives FAIL.
                                    newTest2.UpdateTestResult((res_for_inv_cfg_pkt_with_Error1.msgType != MsgType.ND) && (res_for_inv_cfg_pkt_with_Error1.msgType != MsgType.MPP_Packet) && (res_for_inv_cfg_pkt_with_Error1.msgType != MsgType.ACK) ? TestResult.FAIL : TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest2, res_for_inv_cfg_pkt_with_Error1, string.Format("{0} Response for configuration packet at {1}, Expected response: {2} or MPP or ACK.", res_for_inv_cfg_pkt_with_Error1.msgType, StaticHelpers.FormatTime(res_for_inv_cfg_pkt_with_Error1.dStartTime, Units.MICRO), MsgType.ND));
                                    testobj.AddTest(newTest2);
                                    // Only an ND reply goes on to the Get[Error Status] check. An
                                    // MPP_Packet or ACK reply, or a FAIL, ends validation with
                                    // newTest2 as the only recorded result.
                                    if(res_for_inv_cfg_pkt_with_Error1.msgType == MsgType.ND)
                                    {
                                        // The search for the Negotiation_phase holding a
                                        // Get_Request is anchored at the configuration phase's
                                        // index.
                                        QIPhaseControl qIPhaseControl_Get = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControl_Nego.index, 0, MsgType.Get_Request, 0);
                                        if(qIPhaseControl_Get!=null)
                                        {
                                            // Selects the Get_Request whose decoded address value
                                            // is 9, which the result messages call Get[Error
                                            // Status].
                                            QIMsg get_error_status = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseControl_Get.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.AddressVal, 9);

                                            if(get_error_status!=null)
                                            {
                                                // The reply to the request is matched on its DataVal
                                                // element. Only a Data_Pkt reply is graded; any
                                                // other reply is treated like a missing one.
                                                QIMsg res_for_get_pkt = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_Get.qIMsgs, get_error_status, MsgDecodedEnum.DataVal);
                                                if(res_for_get_pkt !=null)
                                                {
                                                    if(res_for_get_pkt.msgType== MsgType.Data_Pkt)
                                                    {
                                                        double actual_status = res_for_get_pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.DataVal).DecodedVal;
                                                        // The decoded value is truncated to an integer
                                                        // before the comparison. A value of 1.0 or 1.7
                                                        // becomes 1 and passes, while 0 or 2 fails.
                                                        if((int)actual_status==1)
                                                        {
                                                            newTest3.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest3, res_for_get_pkt, string.Format("{0} response for Get[Error Status] at {1}.", res_for_get_pkt.msgType, StaticHelpers.FormatTime(res_for_get_pkt.dStartTime, Units.MICRO)));
                                                        }
                                                        else
                                                        {
                                                            newTest3.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest3, res_for_get_pkt, string.Format("{0} response for Get[Error Status] at {1}.", res_for_get_pkt.msgType, StaticHelpers.FormatTime(res_for_get_pkt.dStartTime, Units.MICRO)));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A reply of the wrong type gets the same EXECUTED
                                                        // result and text as no reply at all (next branch).
                                                        newTest3.UpdateTestDesc(string.Format("Expected response {0} for Get[Error Status] was not found. Verify setup and rerun.", MsgType.Data_Pkt), -1);
                                                        newTest3.UpdateTestResult(TestResult.EXECUTED);
                                                    }
                                                }
                                                else
                                                {
                                                    newTest3.UpdateTestDesc(string.Format("Expected response {0} for Get[Error Status] was not found. Verify setup and rerun.", MsgType.Data_Pkt), -1);
                                                    newTest3.UpdateTestResult(TestResult.EXECUTED);
                                                }
                                            }
                                            else
                                            {
                                                newTest3.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.", -1);
                                                newTest3.UpdateTestResult(TestResult.EXECUTED);
                                            }

                                            // newTest3 is added on every branch that found the
                                            // negotiation phase, so it always appears before the
                                            // newTest4 and newTest5 checks.
                                            testobj.AddTest(newTest3);


                                            // Within the same negotiation phase messages, it looks
                                            // for a Power_Transfer message whose PT element
                                            // decodes as 11. If none is found, the result is
                                            // EXECUTED, not FAIL, and the phase's last message is
                                            // used for the mapping.
                                            QIMsg pwr_Transfer = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseControl_Get.qIMsgs, MsgType.Power_Transfer, MsgDecodedEnum.PT, 11);
                                            newTest4.UpdateTestResult(pwr_Transfer!=null ? TestResult.PASS : TestResult.EXECUTED);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(newTest4, pwr_Transfer==null? qIPhaseControl_Get.qIMsgs.Last(): pwr_Transfer, newTest4.TestResult == TestResult.PASS ? "" : "EPT/rst was not found");
                                            testobj.AddTest(newTest4);
                                            // newTest5 is evaluated and added only when that
                                            // Power_Transfer message exists. Otherwise validation
                                            // ends after newTest4.
                                            if (pwr_Transfer!=null)
                                            {
                                                // The search for a Detach phase containing a
                                                // Detach_packet is anchored at the negotiation
                                                // phase's index.
                                                QIPhaseControl qIPhaseControl_Detach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, qIPhaseControl_Get.index, 0, MsgType.Detach_packet, 0);

                                                if (qIPhaseControl_Detach != null)
                                                {
                                                    // The first Detach_packet in that phase supplies the
                                                    // time window. Coil channel data is logged for that
                                                    // span, then GetT_terminate grades newTest5 from the
                                                    // Power_Transfer message to the detach packet, with
                                                    // isFail set.
                                                    QIMsg detach_pkt = qIPhaseControl_Detach.qIMsgs.Find(x => x.msgType == MsgType.Detach_packet);
                                                    ObjComm.obj_MPPhelper.LogCoilChnlData(detach_pkt.dStartTime, detach_pkt.dStopTime);
                                                    ObjComm.obj_MPPhelper.GetT_terminate(newTest5, detach_pkt, pwr_Transfer, isFail: true);
                                                }
                                                else
                                                {
                                                    newTest5.UpdateTestDesc("Detach was not found. Verify setup and rerun.", -1);
                                                    newTest5.UpdateTestResult(TestResult.EXECUTED);
                                                }
                                                testobj.AddTest(newTest5);
                                            }
                                        }
                                        else
                                        {
                                            // With no negotiation phase found, newTest3 carries
                                            // the setup hint, and neither newTest4 nor newTest5 is
                                            // added.
                                            newTest3.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.", -1);
                                            newTest3.UpdateTestResult(TestResult.EXECUTED);
                                            testobj.AddTest(newTest3);
                                        }
                                    }
                                }
                                else
                                {
                                    // All three failure branches at this level (reply,
                                    // configuration packet, configuration phase) report on
                                    // newTest2, each with its own description.
                                    newTest2.UpdateTestDesc("Response for configuration packet was not found. Verify setup and rerun.", -1);
                                    newTest2.UpdateTestResult(TestResult.EXECUTED);
                                    testobj.AddTest(newTest2);
                                }
                            }
                            else
                            {
                                newTest2.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.", -1);
                                newTest2.UpdateTestResult(TestResult.EXECUTED);
                                testobj.AddTest(newTest2);
                            }
                        }
                        else
                        {
                            newTest2.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.", -1);
                            newTest2.UpdateTestResult(TestResult.EXECUTED);
                            testobj.AddTest(newTest2);
                        }
                    }
                    else
                    {
                        // The two outermost failures are reported on newTest1, the only subtest
                        // that uses it.
                        newTest1.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.", -1);
                        newTest1.UpdateTestResult(TestResult.EXECUTED);
                        testobj.AddTest(newTest1);
                    }
                }
                else
                {
                    newTest1.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.", -1);
                    newTest1.UpdateTestResult(TestResult.EXECUTED);
                    testobj.AddTest(newTest1);
                }

            }
            catch (Exception ex)
            {
                // The log entry carries the test ID and the full exception text. No result is
                // added here, so the outcome rests on the subtests recorded before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GUI, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
