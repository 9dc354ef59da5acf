/*
 * Sends one proprietary packet type that the device does not list as supported, then grades the
 * reply in the captured log. ExecuteTestcase asks the helper for proprietary bytes outside
 * QIHelper.supportedProps. If there are none, the test is marked Test_Excluded at once, nothing is
 * sent, and ValidateTest later skips all grading. Otherwise it draws one byte into RandomProp,
 * puts it first in the tester payload, runs the coil prompts and stores the log as one
 * QIvalidationhelper. ValidateTest, run afterwards on the same instance, finds the first message
 * of that type whose preceding Charge_Status report decodes SID_Type as 2 and records up to two
 * subresults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_006 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds every candidate byte returned for the unsupported-proprietary query. An empty list
        /// ends the run as excluded.
        /// </summary>
        private List<byte> unSupportedProp = new List<byte>();
        /// <summary>
        /// Holds the single drawn byte. ValidateTest and AddStatusMsgs cast it to MsgType and call
        /// First(), which throws while the list is empty.
        /// </summary>
        private List<byte> RandomProp = new List<byte>();
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_006()
        {
            // A fresh instance has no helpers, so ValidateTest() reports a failed capture unless
            // ExecuteTestcase filled one in.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the module-specific test
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is started and stopped around the run on every path, including
            // unselected and excluded ones.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Bytes listed in QIHelper.supportedProps are left out, so only unsupported
                // proprietary types can be drawn.
                unSupportedProp = ObjComm.objhelper.getUnsupportedPropPacketList(QIHelper.supportedProps);
                if(unSupportedProp.Count>0)
                {
                    // Exactly one byte is drawn from the unsupported list per run.
                    RandomProp = ObjComm.objhelper.getrandomFromListOfBytes(1, unSupportedProp);
                    List<byte> payload = new List<byte>();
                    // The payload starts with the drawn byte itself, followed by UpdatePayload's
                    // bytes for it.
                    payload.Add(RandomProp.First());
                    payload.AddRange(ObjComm.objhelper.UpdatePayload(RandomProp.First()));
                    ObjComm.StartTestCase_V_1_3(22, CoilType.RX_COMBINED, SectionID.POS_11_MS, false, true, payload);
                    ObjComm.Pol_UserInteractions(TestAction.Enable_NearField_RX_Coil_StartLogging, CoilType.TX_BPP);
                    ObjComm.Pol_UserInteractions(TestAction.Instruct_UserTo_Move_NearField_Coil, CoilType.RX_COMBINED);
                    // AddStatusMsgs reads RandomProp, so this wait must come after the draw. It
                    // uses the one-minute timing parameter.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only this branch adds a helper, and ValidateTest() reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default1, CoilType.RX_COMBINED));
                }
                else
                {
                    // With nothing to send, the result is set to Test_Excluded here, and no tester
                    // setup, wait or helper follows. ValidateTest() relies on this result to skip
                    // grading.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Test_Excluded);
                    testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
                }
                
            }
            ObjComm.Stop_Service(testCase.TestId, IOPDeatchHandle: false);
            return ret;
        }

        /// <summary>
        ///  Validating overall module results after execution
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            // Any result already at Test_Excluded on entry, such as the all-supported case above,
            // skips grading entirely and keeps its description. ret stays false.
            if (testCase.TestResultObject.TestResult != TestResult.Test_Excluded)
            {
                // A non-excluded result with no helper is turned into an exclusion with a rerun
                // hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Test_Excluded);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            return ret;
        }

        /// <summary>
        /// Validating the module specific results
        /// </summary>
        /// <param name="qITest"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            // Exceptions inside this block are only logged with the test id. Subresults added
            // before the throw remain in qITest.
            try
            {
                // Subresult 1 covers sending the proprietary packet and subresult 2 covers the
                // reply. The second is added only when a qualifying packet is found.
                QITestResult extestcase6_4_1_10 = new QITestResult("TD_8_3_22 : Verify Proprietary packet", 1);
                QITestResult extestcase6_5_9 = new QITestResult("TD_8_3_22 : Verify Response of Proprietary packet", 2);
               
                QIMsg PropPkt = null;
                // The drawn byte is cast to MsgType to match logged messages, so a byte B selects
                // every message whose msgType equals (MsgType)B, in log order.
                List<QIMsg> SrqPkts = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == (MsgType)RandomProp.First());
                foreach (QIMsg SrqPkt in SrqPkts)
                {
                    // Looks back from each candidate for the nearest RPP report; a candidate
                    // with none is skipped.
                    QIMsg prevPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.REPORT, 0, SrqPkt.iMsgInd);
                    if (prevPkt?.msgType == MsgType.Charge_Status)
                    {
                        // The SID_Type element is read from the earlier Charge_Status report.
                        QIMsgElement SID = ObjComm.objhelper.GetQIdecodedElement(prevPkt.iMsgElements, MsgDecodedEnum.SID_Type);
                        // Only a decoded value of 2 qualifies, and a missing element leaves SID
                        // null so the candidate is passed over. The break keeps the earliest
                        // qualifying packet.
                        if (SID?.DecodedVal == 2)
                        {
                            PropPkt = SrqPkt;
                            break;
                        }
                    }
                }
                if (PropPkt != null)
                {
                // Finding the packet sets subresult 1 to PASS and adds its send time to the
                // description.
                extestcase6_4_1_10.UpdateTestResult(TestResult.PASS);
                extestcase6_4_1_10.UpdateTestDesc("Tester sent Proprietary data packet at " + StaticHelpers.FormatTime(PropPkt.dStartTime, Units.SECONDS));
                   
                    QIMsg prevPkt_1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.REPORT, 0, PropPkt.iMsgInd);
                    if (prevPkt_1.msgType == MsgType.Charge_Status)
                        extestcase6_4_1_10.UpdateTestDesc("Proprietary data packet is sent next immediate to SRQ/rpr packet");
                    else
                        extestcase6_4_1_10.UpdateTestDesc("Proprietary data packet is not sent next immediate to SRQ/rpr packet");

                    // Records the packet's global index and start and stop times on subresult 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(extestcase6_4_1_10, PropPkt.GlobalPktIndex, PropPkt.dStartTime, PropPkt.dStopTime);
                    qITest.AddTest(extestcase6_4_1_10, true);

                    if (PropPkt != null)
                    {
                        // The reply type decides subresult 2. NRPP gives PASS; ACK, NINITPP or
                        // STOPPP gives Error; any other type gives Test_Excluded. For example, an
                        // NINITPP reply leaves subresult 2 at Error while subresult 1 stays PASS.
                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, PropPkt, MsgDecodedEnum.Message_Type);
                        if (response != null)
                        {
                            if (response.msgType == MsgType.NRPP)
                                extestcase6_5_9.UpdateTestResult(TestResult.PASS);
                            else if (response.msgType == MsgType.ACK || response.msgType == MsgType.NINITPP || response.msgType == MsgType.STOPPP)
                                extestcase6_5_9.UpdateTestResult(TestResult.Error);
                            else
                                extestcase6_5_9.UpdateTestResult(TestResult.Test_Excluded);

                            extestcase6_5_9.UpdateTestDesc("Response for Proprietary packet is " + response.msgType.ToString());
                            // The reply's own index and timing are recorded against subresult 2.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(extestcase6_5_9, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                        }
                        else
                        {
                            // A missing reply excludes subresult 2 and asks for a rerun.
                            extestcase6_5_9.UpdateTestResult(TestResult.Test_Excluded);
                            extestcase6_5_9.UpdateTestDesc("No response was generated for Proprietary packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        extestcase6_5_9.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun");
                        extestcase6_5_9.UpdateTestResult(TestResult.Test_Excluded);
                    }
                    qITest.AddTest(extestcase6_5_9, true);
                    
                }

                else
                {
                    // With no qualifying packet, only subresult 1 is recorded, as Test_Excluded.
                    extestcase6_4_1_10.UpdateTestDesc("Could not find Proprietary data packet next immediate to SRQ/rpr packet");
                    extestcase6_4_1_10.UpdateTestResult(TestResult.Test_Excluded);
                    qITest.AddTest(extestcase6_4_1_10, true);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);  }
            return ret;
        }

        /// <summary>
        /// COMM: To add status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single expected-message element from the drawn byte cast to MsgType, with
            // operator prompts for arrived and not yet arrived. The StatusMessage wraps just that
            // element.
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusdetails = new StatusMessageElement((MsgType)RandomProp.First(), false, 1, MsgDecodedEnum.Message_Type);
            statusdetails.strReceivedExpData = string.Format("Tester sent {0} data packet.", (MsgType)RandomProp.First());
            statusdetails.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", (MsgType)RandomProp.First());
            statusMsgElements.Add(statusdetails);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 1);
            return statusMessage;

        }
    }
}
