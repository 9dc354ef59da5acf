/*
 * Drives one Qi tester scenario in which the tester sends an SRQ/prop data packet with request
 * field 246, then grades the capture. ExecuteTestcase starts the service and sends a packet made
 * of the enum bytes, 246 and one random byte. It then walks the operator through the coil steps,
 * waits for the SRQ/prop packet and stores the captured messages in qIvalidationhelpers.
 * ValidateTest reads the first stored capture and finds the SRQ/prop packet with request field 246
 * that a CFG execution packet precedes. It then adds two sub-results to the test's result object:
 * one for that packet and one for its response. ExecuteTestcase must run first, or validation
 * reports NA.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_015:iTestCase
    {

        #region Data Members

        /// <summary>
        /// Tester communication object fetched in the constructor; every send, wait and decode step
        /// in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set by the caller through testCase; both execution and validation read its TestId and
        /// TestResultObject, so it must be assigned before ExecuteTestcase.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one added per selected run of ExecuteTestcase; ValidateTest
        /// grades only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_015()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region iTestCase Members

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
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

        public bool ExecuteTestcase()
        {
          

            bool iRetVal = false;
            // The service starts before the selection check and Stop_Service runs either way, so
            // an unselected test opens and closes the service without sending a packet.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> Datapacket = new List<byte>();
                // EnumDecodeV_1_3 supplies the leading bytes for the enum entry passed; the two
                // bytes added below complete the payload.
                Datapacket = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_SQX_015, -1);
                // Request field value; ValidateTest looks for a captured SRQ/prop packet whose
                // decoded Request_Field is this same 246, so the two must change together.
                Datapacket.Add(246);
                // One random byte fills the last position, so the payload differs between runs.
                Datapacket.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // Hands the assembled packet to StartTestCase_V_1_3 together with the Far coil
                // type.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Far, SectionID.s9_1_6_3_5_1, false, true, Datapacket, false);
                // Operator prompts run in this order: TEST_DONE for the Near coil, then
                // COIL_PLACED for the Far coil used when the packet was started.
                ObjComm.Pol_UserInteractions(TestAction.TEST_DONE, CoilType.Near, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_PLACED, CoilType.Far);
                // Waits, bounded by the one-minute delay from QITimingParameters, for the
                // condition built by AddStatusMsgs: an SRQ/prop data packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshot of the captured messages taken after the wait; this is the data
                // ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return iRetVal;
        }

        public bool ValidateTest()
        {

            bool iRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, even if ExecuteTestcase ran more than once.
                iRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent result's own TestResult after the overload has attached
                // its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture (test not selected, or ExecuteTestcase not run), the whole test
                // is marked NA.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return iRetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iRetVal = false;
            try
            {
                // Sub-result 1 covers the sent packet and sub-result 2 covers the tester's
                // response to it.
                QITestResult qITest1 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg TestMsg = null;
                // Candidates are all captured SRQ/prop data packets in capture order. The loop
                // keeps the first one with request field 246 for which GetPrevQImessage, searching
                // from its iMsgInd, returns a CFG execution packet. Example: if packets at
                // positions 5 and 12 both carry 246 but the lookup succeeds only for 12, position
                // 12 is chosen.
                var qiMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_SRQ_PROP_DATA_PACKET);
                foreach (var item in qiMsgs) {
                    var Elements = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Request_Field);
                    if (Elements.DecodedVal == 246) {
                        var prevMsgs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_CFG_EXECUTION_PACKET, MsgCategory.IP,0,item.iMsgInd) ;
                        // The null-conditional covers a lookup that finds nothing; that candidate
                        // is skipped.
                        if(prevMsgs?.msgType == MsgType.MSG_CFG_EXECUTION_PACKET)
                        {
                            TestMsg = item;
                            break;
                        }
                    }
                }


                // A null TestMsg means no candidate met both conditions; the else branch then
                // records sub-result 1 as NA, and sub-result 2 is not added.
                if (TestMsg!=null)
                {
                    var QIMsgElement = ObjComm.objhelper.GetQIdecodedElement(TestMsg.iMsgElements, MsgDecodedEnum.Request_Field);
                    if (QIMsgElement.DecodedVal == 246)
                    {
                        qITest1.UpdateTestResult(TestResult.PASS);
                        // ToString("X") writes ParamValue in uppercase hex without padding (255
                        // gives FF). The time is the packet's dStartTime formatted in
                        // milliseconds.
                        qITest1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + QIMsgElement.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(TestMsg.dStartTime, Units.mSec));
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.NA);
                        qITest1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Links sub-result 1 to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, TestMsg.GlobalPktIndex, TestMsg.dStartTime, TestMsg.dStopTime);
                    // Repeats the preceding-packet lookup for the chosen packet to add a line
                    // describing its position after the CFG execution packet.
                    var prevMsgs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_CFG_EXECUTION_PACKET,MsgCategory.IP,0, TestMsg.iMsgInd);
                    if (prevMsgs.msgType == MsgType.MSG_CFG_EXECUTION_PACKET)
                        qITest1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    // AddTest attaches the sub-result to the parent result passed in.
                    qITest.AddTest(qITest1, true);

                    if (TestMsg != null)
                    {
                        // Finds the response to the chosen packet among all captured messages by
                        // its Message_Responses element.
                        var Narrowband_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, TestMsg, MsgDecodedEnum.Message_Responses);
                        if (Narrowband_Response != null)
                        {
                            // ACK is PASS; COIL_CHANGED_FOLLOWOPERATE, Unknown or
                            // STARTUP_STATUS_MSG is SKIPPED; any other type is NA. The description
                            // names the type in every case.
                            if (Narrowband_Response.msgType == MsgType.ACK)
                                qITest2.UpdateTestResult(TestResult.PASS);
                            else if(Narrowband_Response.msgType == MsgType.COIL_CHANGED_FOLLOWOPERATE || Narrowband_Response.msgType==MsgType.Unknown || Narrowband_Response.msgType == MsgType.STARTUP_STATUS_MSG)
                                qITest2.UpdateTestResult(TestResult.SKIPPED);
                            else 
                                qITest2.UpdateTestResult(TestResult.NA);
                            qITest2.UpdateTestDesc("Response for SRQ/prop packet is " + Narrowband_Response.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Narrowband_Response.GlobalPktIndex, Narrowband_Response.dStartTime, Narrowband_Response.dStopTime);

                        }
                        else
                        {
                            // When no response is found at all, the result is NA with a setup
                            // hint.
                            qITest2.UpdateTestResult(TestResult.NA);
                            qITest2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qITest2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        qITest2.UpdateTestResult(TestResult.NA);
                    }
                    // Sub-result 2 is attached only on the branch where a test packet was found.
                    qITest.AddTest(qITest2, true);

                }
                else
                {
                    qITest1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id. Sub-results attached before it stay on
                // the parent, and iRetVal is returned as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "  --> ValidateTest()" + ex);

            }
            return iRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Builds a one-element condition for waitforvalidMsgs: an expected SRQ/prop data
            // packet, with status texts for the received and not-yet-received cases.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.MSG_SRQ_PROP_DATA_PACKET, false, 0x1, MsgDecodedEnum.CRC, null);
            statusMessageElement.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion
    }
}
