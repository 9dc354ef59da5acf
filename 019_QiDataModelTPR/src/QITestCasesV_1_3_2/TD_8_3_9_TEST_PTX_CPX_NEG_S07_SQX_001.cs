/*
 * Runs one tester session that injects a custom packet during negotiation, captures the resulting
 * message log, and then grades whether a FOD_Status packet carrying the expected support byte came
 * right after a Configuration packet and how the other side answered it. ExecuteTestcase must run
 * before ValidateTest, because it fills qIvalidationhelpers and the validator reads only entry 0;
 * an empty list becomes a top-level Warning. The validator builds two sub-results: level 1 grades
 * the FOD packet itself and level 2 grades the response to it, each tied to its packet index and
 * start and stop times through ModuleHelperTPR. AddStatusMsgs tells the wait loop which packet to
 * watch for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
	/// TestCaseName : [N-PTx][CPx]NEG_S07_SQX_001
	/// Description :  Verify that the tester sends CFG before the FOD}/{qf packet.
	/// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_001 : iTestCase
    {
        #region Class Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Support byte that ExecuteTestcase places as the third byte of the injected packet and
        /// that the validator compares with the decoded F_2 field of the captured FOD packet, so
        /// what is sent and what is checked share one value.
        /// </summary>
        private byte fodSupport = 0x9c;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        /// <summary>
        /// TestCaseName : [N-PTx][CPx]NEG_S07_SQX_001
        /// Description :  Verify that the tester sends CFG before the FOD}/{qf packet.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_001()
        {
            // The list must exist before ExecuteTestcase adds to it and before ValidateTest reads
            // its Count.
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
            // Opens the service under this test id; the matching Stop_Service further down runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), default, false, 0x00DF);
            // When the case is not selected nothing is captured, so qIvalidationhelpers stays
            // empty and ValidateTest reports Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Resets the field so every run sends the same support byte.
                fodSupport = 0x9c;
                // Packet bytes in order: 0x22, 0x00, then fodSupport; the list goes to
                // StartTestCase_V_1_3 as lstcustPkts with applySRQ set.
                List<byte> fodmsg = new List<byte>();
                fodmsg.Add((byte)0x22);
                fodmsg.Add(0x00);
                fodmsg.Add(fodSupport);
                ObjComm.StartTestCase_V_1_3(ID: 9, coilType: CoilType.HTX_CPX, ID: SectionID.NegCurrentLimit_Tpr, isCompliance: false, applySRQ: true, lstcustPkts: fodmsg,
                    isSpecEnhanced: false);
                ObjComm.Pol_UserInteractions(TestAction.Pause);
                ObjComm.Pol_UserInteractions(TestAction.Continue_HS, CoilType.HTX_CPX);
                // Blocks until the status elements from AddStatusMsgs are seen (one FOD_Status
                // packet) or the one-minute delay parameter runs out, showing operator prompts
                // meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Clearing first makes entry 0 the capture from this run, which is the only entry
                // ValidateTest looks at.
                qIvalidationhelpers.Clear();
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
                // Re-applies the top-level result after the sub-results have been added by the
                // overload below.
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
                level3_1 = new QITestResult("TD_8_3_9 : Verify FOD packet", 1);
                level3_2 = new QITestResult("TD_8_3_9 : Verify the Response of FOD packet", 2);
                QIMsg Actpkt = null;
                // FOD_Status packets in capture order; the loop keeps the first whose F_2 equals
                // 0x9c and whose preceding Base message, found from its iMsgInd, is a
                // Configuration packet.
                List<QIMsg> fodmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                foreach (var item in fodmsgs)
                {
                    var qf = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.F_2);
                    if (qf.DecodedVal == 0x9c)
                    {
                        QIMsg previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Base, item.iMsgInd);
                        // The null-conditional check lets a packet with no earlier Configuration
                        // message be skipped instead of throwing.
                        if (previousmsg?.msgType == MsgType.Configuration)
                        {
                            Actpkt = item;
                            break;
                        }
                    }
                }
                // Null here means no FOD packet met both conditions, which leads to the single
                // Warning sub-result at the end.
                if (Actpkt != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(level3_1, Actpkt.GlobalPktIndex, Actpkt.dStartTime, Actpkt.dStopTime);
                    QIMsg previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Base, Actpkt.iMsgInd);
                    if (previousmsg.msgType == MsgType.Configuration)
                        level3_1.UpdateTestDesc("FOD/qf is sent next immediate to CFG/ep packet");
                    else
                        level3_1.UpdateTestDesc("FOD/qf is not sent next immediate to CFG/ep packet");

                    if (Actpkt != null && Actpkt.msgType == MsgType.FOD_Status)
                    {
                        var dStrength = ObjComm.objhelper.GetQIdecodedElement(Actpkt.iMsgElements, MsgDecodedEnum.D_Strength);
                        var qf1 = ObjComm.objhelper.GetQIdecodedElement(Actpkt.iMsgElements, MsgDecodedEnum.F_2);
                        // PASS needs D_Strength 0 and F_2 equal to fodSupport; for example
                        // D_Strength 0 with F_2 0x9c passes, while any other pair gives Warning,
                        // not FAIL.
                        if (dStrength.DecodedVal == 0 && qf1.DecodedVal == fodSupport)
                        {
                            level3_1.UpdateTestResult(TestResult.PASS);
                            level3_1.UpdateTestDesc("Tester sent FOD/qf data packet at " + Actpkt.dStartTime.FormatTime());
                        }
                        else
                        {
                            level3_1.UpdateTestResult(TestResult.Warning);
                            level3_1.UpdateTestDesc("Tester unable to send FOD/qf data packet with support data as 0x" + fodSupport.ToString("X"));
                        }
                    }
                    qITest.AddTest(level3_1);
                    // Looks up the message the other side sent in answer to the chosen FOD packet.
                    QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Actpkt);
                    if (response != null)
                    {
                        // NotSupp or SpecificNotSup counts as PASS, OSQISR or Assertion as FAIL,
                        // and any other type as Warning; the description records the actual type.
                        if (response.msgType == MsgType.NotSupp || response.msgType == MsgType.SpecificNotSup)
                            level3_2.UpdateTestResult(TestResult.PASS);
                        else if (response.msgType == MsgType.OSQISR || response.msgType == MsgType.Assertion)
                            level3_2.UpdateTestResult(TestResult.FAIL);
                        else
                            level3_2.UpdateTestResult(TestResult.Warning);
                        level3_2.UpdateTestDesc("Response for FOD packet is " + response.msgType);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(level3_2, response.GlobalPktIndex, response.dStartTime, response.dStopTime);
                    }
                    else
                    {
                        level3_2.UpdateTestResult(TestResult.Warning);
                        level3_2.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                    }
                    // The response sub-result is added only on this branch, after a qualifying FOD
                    // packet was found.
                    qITest.AddTest(level3_2);

                }
                else
                {
                    // Only the level 1 sub-result is reported when no qualifying packet exists.
                    level3_1.UpdateTestDesc("Tester unable to send FOD data packet next immediate to CFG/ep, Verfy the setup and rerun.");
                    level3_1.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(level3_1);
                }

            }
            catch (Exception er) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + "-- > ValidateTest()" + er); }
            return retVal;
        }
        /// <summary>
        /// Gets the status message based on packets
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            // One element that waits for a single FOD_Status packet decoded by its F_2 field; the
            // two strings are the operator messages for seen and not yet seen.
            StatusMessageElement litem = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.F_2);
            litem.strReceivedExpData = "Tester sent FOD/QF data packet.";
            litem.strNotreceivedExpData = "Tester yet to send FOD/QF data packet, please adjust the coil!";
            lst.Add(litem);
            return new StatusMessage(lst);
        }


    }
}
