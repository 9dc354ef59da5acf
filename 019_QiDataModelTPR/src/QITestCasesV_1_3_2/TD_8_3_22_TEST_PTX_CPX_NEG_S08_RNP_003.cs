/*
 * Runs one reserved-packet scenario against the device under test and grades the captured message
 * log. ExecuteTestcase draws one random reserved message type into the reserved field and sends it
 * as the first payload byte when the tester is configured. It then walks the operator through the
 * coil steps, waits for traffic and stores the captured messages as a single QIvalidationhelper.
 * ValidateTest reads that stored type and helper, so it must run after ExecuteTestcase on the same
 * instance. It adds up to two subresults: one for finding the reserved packet after a
 * Charge_Status report whose SID_Type decodes to 2, and one for the message type that answered it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starts empty and is filled only by ExecuteTestcase. ValidateTest and AddStatusMsgs call
        /// First() on it, and that throws InvalidOperationException while the list is still empty.
        /// </summary>
        private List<MsgType> reserved = new List<MsgType>();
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
        public TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_003()
        {
            // Each instance gets its comm object from the factory and an empty helper list, so
            // ValidateTest sees zero helpers until ExecuteTestcase adds one.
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
            // Start_Service and Stop_Service bracket the run. Stop_Service is reached whether or
            // not the test is selected, so an unselected test still starts and stops the service
            // but captures nothing.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One random reserved type is drawn per run. AddStatusMsgs and ValidateTest reuse
                // this same value, so the field must not change between execution and validation.
                reserved = ObjComm.objhelper.getRandomReservedPacket(1);
                List<byte> payload = new List<byte>();
                // The payload starts with the drawn type cast to a byte, followed by the bytes
                // UpdatePayload builds for that same byte. A drawn type X gives [byte(X),
                // UpdatePayload(byte(X))...].
                payload.Add((byte)reserved.First());
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)reserved.First()));
                ObjComm.StartTestCase_V_1_3(22, CoilType.RX_COMBINED, SectionID.POS_11_MS, false, true, payload);
                ObjComm.Pol_UserInteractions(TestAction.Enable_NearField_RX_Coil_StartLogging, CoilType.TX_BPP);
                ObjComm.Pol_UserInteractions(TestAction.Instruct_UserTo_Move_NearField_Coil, CoilType.RX_COMBINED);
                // The wait uses the one-minute timing parameter and the status message from
                // AddStatusMsgs. That message reads reserved, so this call has to come after the
                // draw above.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, and ValidateTest() reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default1, CoilType.RX_COMBINED));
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
            // With no helper (test unselected or ExecuteTestcase never run), the whole test is
            // excluded and the overload is never called. This keeps reserved.First() from being
            // reached on an empty list.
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
            // An exception inside this block is only logged with the test id. Subresults already
            // added stay in qITest, the rest are skipped, and ret stays false.
            try
            {
                // Subresult 1 grades the reserved packet itself and subresult 2 the reply to it.
                // Both are created up front, but subresult 2 is added only when a qualifying
                // packet is found.
                QITestResult extestcase6_4_1_10 = new QITestResult("TD_8_3_22 : Verify Reserved packet", 1);
                QITestResult extestcase6_5_9 = new QITestResult("TD_8_3_22 : Verify Response of Reserved packet", 2);
                QIMsg pkt = null;
                // FindAll keeps log order, so the loop below settles on the earliest reserved
                // packet that qualifies.
                List<QIMsg> ReservedPkts = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == reserved.First());
                foreach (QIMsg pkt1 in ReservedPkts)
                {
                    // For each candidate, this looks back from its message index for a
                    // Charge_Status report. The null-conditional checks let a candidate with no
                    // such report, or with no SID_Type element, fall through instead of throwing.
                    // The first candidate whose report decodes SID_Type as 2 is chosen.
                    QIMsg prevPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.REPORT, 0, pkt1.iMsgInd);
                    if (prevPkt?.msgType == MsgType.Charge_Status)
                    {
                        QIMsgElement SID = ObjComm.objhelper.GetQIdecodedElement(prevPkt.iMsgElements, MsgDecodedEnum.SID_Type);
                        if (SID?.DecodedVal == 2)
                        {
                            pkt = pkt1;
                            break;
                        }
                    }
                }
                if (pkt != null)
                {
                    extestcase6_4_1_10.UpdateTestResult(TestResult.PASS);
                    extestcase6_4_1_10.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(pkt.dStartTime, Units.SECONDS));
                    QIMsg prevPkt_1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.REPORT, 0, pkt.iMsgInd);
                    if (prevPkt_1.msgType == MsgType.Charge_Status)
                        extestcase6_4_1_10.UpdateTestDesc("Reserved data packet is sent next immediate to SRQ/rpr packet");
                    else
                        extestcase6_4_1_10.UpdateTestDesc("Reserved data packet is not sent next immediate to SRQ/rpr packet");

                    // Ties the subresult to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(extestcase6_4_1_10, pkt.GlobalPktIndex, pkt.dStartTime, pkt.dStopTime);
                    qITest.AddTest(extestcase6_4_1_10, true);

                    // The response is graded by type. NRPP passes; ACK, NINITPP or STOPPP gives
                    // Error; any other type, or no response at all, gives Test_Excluded. For
                    // example, an ACK reply leaves subresult 2 at Error while subresult 1 stays
                    // PASS.
                    QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, pkt, MsgDecodedEnum.Message_Type);
                    if (response != null)
                    {
                        if (response.msgType == MsgType.NRPP)
                            extestcase6_5_9.UpdateTestResult(TestResult.PASS);
                        else if (response.msgType == MsgType.ACK || response.msgType == MsgType.NINITPP || response.msgType == MsgType.STOPPP)
                            extestcase6_5_9.UpdateTestResult(TestResult.Error);
                        else
                            extestcase6_5_9.UpdateTestResult(TestResult.Test_Excluded);

                        extestcase6_5_9.UpdateTestDesc("Response for Reserved packet is " + response.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(extestcase6_5_9, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                    }
                    else
                    {
                        extestcase6_5_9.UpdateTestResult(TestResult.Test_Excluded);
                        extestcase6_5_9.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                    }
                    qITest.AddTest(extestcase6_5_9, true);
                }

                else
                {
                    // When no candidate qualifies, only subresult 1 is recorded, as Test_Excluded.
                    extestcase6_4_1_10.UpdateTestDesc("Could not find Reserved data packet next immediate to SRQ/rpr packet");
                    extestcase6_4_1_10.UpdateTestResult(TestResult.Test_Excluded);
                    qITest.AddTest(extestcase6_4_1_10, true);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex); }
            return ret;

        }

        /// <summary>
        /// COMM: To add status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds one expected-message element for the drawn reserved type, holding the
            // operator texts for when it has and has not arrived. The StatusMessage wraps just
            // that element.
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusdetails = new StatusMessageElement(reserved.First(), false, 1, MsgDecodedEnum.Message_Type);
            statusdetails.strReceivedExpData = string.Format("Tester sent {0} data packet.", reserved.First());
            statusdetails.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", reserved.First());
            statusMsgElements.Add(statusdetails);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 1);
            return statusMessage;
        }
    }
}
