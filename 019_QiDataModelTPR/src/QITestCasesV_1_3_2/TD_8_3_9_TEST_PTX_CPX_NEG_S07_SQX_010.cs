/*
 * Runs one tester session that injects a Specific Request/Prop packet during negotiation, captures
 * the message log, then grades whether a SpecificReqProp packet with request value 0xF1 followed a
 * Configuration packet and what response it drew. ExecuteTestcase builds the packet and fills
 * qIvalidationhelpers; ValidateTest must come after it and grades entry 0 only, giving Warning
 * when the list is empty. The validator produces a level 1 sub-result for the request packet and a
 * level 2 sub-result for its response, each mapped to packet index and timing. AddStatusMsgs
 * defines what the capture wait looks for.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TestCaseName : [N-PTx][CPx]NEG_S07_SQX_010
    /// Description : Verify that the tester sends CFG before the SRQ/prop packet.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_010 : iTestCase
    {
        #region Class Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ExecuteTestcase adds to this list without clearing it, so after repeated runs
        /// ValidateTest still grades the first capture at entry 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        /// <summary>
        /// TestCaseName : [N-PTx][CPx]NEG_S07_SQX_010
        /// Description : Verify that the tester sends CFG before the SRQ/prop packet.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This procedure will execute the testcase procedure.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Opens the service for this test id; Stop_Service below closes it whether or not the
            // case ran.
            ObjComm.Start_Service(testCase.TestId.ToString(), default, false, 0x00DF);
            // Unselected cases capture nothing, which leaves the list empty and yields a Warning
            // in ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> srqmsg = new List<byte>();
                // Packet starts from the bytes EnumDecodeV_1_3 returns for SRQPropflags, then gets
                // the request byte 0xF1 and one byte from getrandomData(1) appended; the validator
                // checks only the request value, so the appended byte does not affect grading.
                srqmsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQPropflags, -1);
                srqmsg.Add(0xF1);
                srqmsg.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // The built bytes go in as lstcustPkts with applySRQ set, so the tester sends them
                // during negotiation.
                ObjComm.StartTestCase_V_1_3(ID: 9, coilType: CoilType.HTX_CPX, ID: SectionID.NegCurrentLimit_Tpr, isCompliance: false, applySRQ: true, lstcustPkts: srqmsg,
                    isSpecEnhanced: false);
                ObjComm.Pol_UserInteractions(TestAction.Pause);
                ObjComm.Pol_UserInteractions(TestAction.Continue_HS, CoilType.HTX_CPX);
                // Waits for one SpecificReqProp packet or until the one-minute delay parameter
                // elapses, while prompting the operator.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, CoilType.HTX_CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        /// <summary>
        /// This will Validate the QI messages .
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        /// <summary>
        /// This will Validate the ClassTestResults(ObjTest).based on the qiMessages and PhaseControlView
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult level3_1 = null, level3_2 = null;
            try
            {
                level3_1 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                level3_2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg Actpkt = null;
                // SpecificReqProp packets in capture order; the loop keeps the first whose Request
                // field is 0xF1 and whose preceding Base message, searched from its iMsgInd, is a
                // Configuration packet.
                List<QIMsg> srqmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.SpecificReqProp);
                foreach (var item in srqmsgs)
                {
                    var RequestType = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Request);
                    // 0xF1 is the same request byte appended in ExecuteTestcase, so this picks out
                    // the injected packet.
                    if (RequestType.DecodedVal == 0xF1)
                    {
                        QIMsg previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Base, item.iMsgInd);
                        // The null-conditional lets a packet with no earlier Configuration message
                        // be skipped without an exception.
                        if (previousmsg?.msgType == MsgType.Configuration)
                        {
                            Actpkt = item;
                            break;
                        }
                    }
                }
                if (Actpkt != null)
                {
                    var RequestType = ObjComm.objhelper.GetQIdecodedElement(Actpkt.iMsgElements, MsgDecodedEnum.Request);
                    if (RequestType.DecodedVal == 0xF1)
                    {
                        level3_1.UpdateTestResult(TestResult.PASS);
                        // The description shows the Request element's ParamValue in hex followed
                        // by the packet start time.
                        level3_1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + RequestType.ParamValue.ToString("X") + " at " + Actpkt.dStartTime.FormatTime());
                    }
                    else
                    {
                        level3_1.UpdateTestResult(TestResult.Warning);
                        level3_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Links the level 1 sub-result to the packet's global index and its start and
                    // stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(level3_1, Actpkt.GlobalPktIndex, Actpkt.dStartTime, Actpkt.dStopTime);
                    QIMsg previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Base, Actpkt.iMsgInd);
                    if (previousmsg.msgType == MsgType.Configuration)
                        level3_1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        level3_1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    qITest.AddTest(level3_1);
                    if (Actpkt != null)
                    {

                        // Finds the message sent in answer to the chosen request packet.
                        QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Actpkt);
                        if (response != null)
                        {
                            // OSQISR counts as PASS; Assertion, NotSupp or SpecificNotSup as FAIL;
                            // any other type as Warning, with the actual type written to the
                            // description.
                            if (response.msgType == MsgType.OSQISR)
                                level3_2.UpdateTestResult(TestResult.PASS);
                            else if (response.msgType == MsgType.Assertion || response.msgType == MsgType.NotSupp || response.msgType == MsgType.SpecificNotSup)
                                level3_2.UpdateTestResult(TestResult.FAIL);
                            else
                                level3_2.UpdateTestResult(TestResult.Warning);
                            level3_2.UpdateTestDesc("Response for SRQ/prop packet is " + response.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(level3_2, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                        }
                        else
                        {
                            level3_2.UpdateTestResult(TestResult.Warning);
                            level3_2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        level3_2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        level3_2.UpdateTestResult(TestResult.Warning);
                    }

                    // The response sub-result is added only when a qualifying request packet was
                    // found.
                    qITest.AddTest(level3_2);
                }
                else
                {
                    // With no qualifying packet only the level 1 sub-result is reported, as a
                    // Warning.
                    level3_1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    level3_1.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(level3_1);
                }

            }
            catch (Exception er) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + er); }
            return retVal;
        }
        /// <summary>
        /// Gets the status message based on packets
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            // One element watching for a single SpecificReqProp packet decoded by
            // Request_Parameter; the two strings are the operator messages for seen and not yet
            // seen.
            StatusMessageElement litem = new StatusMessageElement(MsgType.SpecificReqProp, false, 1, MsgDecodedEnum.Request_Parameter);
            litem.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            litem.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            lst.Add(litem);
            return new StatusMessage(lst);
        }
    }
}
