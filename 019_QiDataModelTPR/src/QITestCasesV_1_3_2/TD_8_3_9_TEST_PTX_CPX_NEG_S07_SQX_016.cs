/*
 * Runs the Qi tester scenario in which an SRQ/prop data packet with request field 247 is sent,
 * then grades what was captured. ExecuteTestcase opens the service and sends enum bytes followed
 * by 247 and a random byte. It then prompts the coil steps, waits for the SRQ/prop packet and
 * stores the capture in qIvalidationhelpers. ValidateTest takes the first capture, picks the
 * SRQ/prop packet with request field 247 preceded by a CFG execution packet, and adds two
 * sub-results: one for that packet and one for its response. Without a prior ExecuteTestcase,
 * validation reports NA.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_016:iTestCase
    {

        #region Data Members

        /// <summary>
        /// Tester communication object fetched in the constructor; all sending, waiting and
        /// decoding here goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned by the caller through testCase; its TestId and TestResultObject are read during
        /// both execution and validation, so it must be set first.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One captured message set per selected ExecuteTestcase run; only the first is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_016()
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
            // The service starts before the selection check and is stopped unconditionally, so an
            // unselected test sends nothing but still opens and closes the service.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> Datapacket = new List<byte>();
                // Leading payload bytes come from EnumDecodeV_1_3 for the enum entry passed; the
                // two additions below finish the payload.
                Datapacket = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_SQX_015, -1);
                // Request field value; the validator searches for a captured SRQ/prop packet whose
                // decoded Request_Field equals 247, so both places must change together.
                Datapacket.Add(247);
                // One random byte is appended last, so each run's payload varies.
                Datapacket.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // Passes the assembled packet to StartTestCase_V_1_3 along with the Far coil type.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Far, SectionID.s9_1_6_3_5_1, false, true, Datapacket, false);
                // The prompts run in sequence: TEST_DONE for the Near coil, then COIL_PLACED for
                // the Far coil the packet was started with.
                ObjComm.Pol_UserInteractions(TestAction.TEST_DONE, CoilType.Near, true, true);
                ObjComm.Pol_UserInteractions(TestAction.COIL_PLACED, CoilType.Far);
                // Waits, capped by the one-minute delay from QITimingParameters, for the SRQ/prop
                // data packet condition from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages captured after the wait are stored for ValidateTest.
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
                // Only the first stored capture is graded.
                iRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current TestResult once its sub-results are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture (unselected, or ExecuteTestcase not called) marks the whole test NA.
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
                // Two sub-results: number 1 for the sent packet, number 2 for the response.
                QITestResult qITest1 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg TestMsg = null;
                // Candidates are every captured SRQ/prop data packet, in capture order. The first
                // one whose Request_Field decodes to 247 and for which GetPrevQImessage, from its
                // iMsgInd, returns a CFG execution packet is kept. Example: if positions 3 and 9
                // both carry 247 and only 9 passes the lookup, 9 is chosen.
                var qiMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_SRQ_PROP_DATA_PACKET);
                foreach (var item in qiMsgs) {
                    var Elements = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Request_Field);
                    if (Elements.DecodedVal == 247) {
                        var prevMsgs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_CFG_EXECUTION_PACKET, MsgCategory.IP,0,item.iMsgInd) ;
                        // A lookup that returns nothing gives null here and the candidate is
                        // passed over.
                        if(prevMsgs?.msgType == MsgType.MSG_CFG_EXECUTION_PACKET)
                        {
                            TestMsg = item;
                            break;
                        }
                    }
                }


                // Null means no candidate matched; sub-result 1 then becomes NA in the else branch
                // and sub-result 2 is not attached.
                if (TestMsg!=null)
                {
                    var QIMsgElement = ObjComm.objhelper.GetQIdecodedElement(TestMsg.iMsgElements, MsgDecodedEnum.Request_Field);
                    if (QIMsgElement.DecodedVal == 247)
                    {
                        qITest1.UpdateTestResult(TestResult.PASS);
                        // ParamValue is written in uppercase hex with no padding (255 gives FF),
                        // with the packet's dStartTime formatted in milliseconds.
                        qITest1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + QIMsgElement.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(TestMsg.dStartTime, Units.mSec));
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.NA);
                        qITest1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Ties sub-result 1 to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, TestMsg.GlobalPktIndex, TestMsg.dStartTime, TestMsg.dStopTime);
                    // The lookup is repeated for the chosen packet to add a description line about
                    // whether it follows the CFG execution packet.
                    var prevMsgs = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MSG_CFG_EXECUTION_PACKET,MsgCategory.IP,0, TestMsg.iMsgInd);
                    if (prevMsgs.msgType == MsgType.MSG_CFG_EXECUTION_PACKET)
                        qITest1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    // Attaches sub-result 1 to the parent result.
                    qITest.AddTest(qITest1, true);

                    if (TestMsg != null)
                    {
                        // Searches all captured messages for the response to the chosen packet via
                        // its Message_Responses element.
                        var Narrowband_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, TestMsg, MsgDecodedEnum.Message_Responses);
                        if (Narrowband_Response != null)
                        {
                            // ACK gives PASS; COIL_CHANGED_FOLLOWOPERATE, Unknown or
                            // STARTUP_STATUS_MSG gives SKIPPED; anything else gives NA. The
                            // description records the type either way.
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
                            // A missing response is NA with a hint to check the setup.
                            qITest2.UpdateTestResult(TestResult.NA);
                            qITest2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qITest2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        qITest2.UpdateTestResult(TestResult.NA);
                    }
                    // Sub-result 2 is attached only when a test packet was found.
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
                // Logs the exception with the test id. Sub-results already attached remain, and
                // iRetVal is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "  --> ValidateTest()" + ex);

            }
            return iRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Builds the single-element wait condition: one SRQ/prop data packet expected, with
            // texts for the received and not-yet-received states.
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
