/*
 * Runs one negotiation-phase test against the unit under test and then judges the captured
 * traffic. ExecuteTestcase starts the tester service and, when the test is selected, builds a
 * six-packet GRQ insertion list from two random proprietary headers and four random reserved
 * headers. It then moves the primary coil away and back, waits for valid messages, and stores what
 * was captured as a validation helper. ValidateTest reads that helper and checks three things in
 * order: a negotiation phase containing SRQ messages, the tester's GRQ packets found one after
 * another from GRQ/id to the fourth reserved header, and the response time for every GRQ that was
 * found. The random header lists are fields because ExecuteTestcase fills them and validation
 * searches for the same values, so both calls must run on the same instance, in that order.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Interface of TC TD_8_3_33_TEST_PTX_CPX_NEG_S09_TIM_001
    /// </summary>
    public class TD_8_3_33_TEST_PTX_CPX_NEG_S09_TIM_001 : iTestCase
    {
        /// <summary>
        /// Taken from GetTesterCommCfgObject in the constructor; every service, coil,
        /// header-generation and message-search call in this class goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. The caller must set it before ExecuteTestcase or
        /// ValidateTest, because both read TestId and TestResultObject from it without a null
        /// check.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets. ExecuteTestcase appends one helper per selected run, and
        /// ValidateTest only ever reads the entry at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The four reserved header bytes picked during execution. They are kept so that validation
        /// can search for exactly these header values, in this index order, after the proprietary
        /// ones.
        /// </summary>
        List<byte> randomGrqReservedHeaders = new List<byte>();
        /// <summary>
        /// The two proprietary header bytes picked during execution. They are inserted first and
        /// searched for first, directly after the GRQ/null packet.
        /// </summary>
        List<byte> randomGrqPropHeaders = new List<byte>();
        /// <summary>
        /// TestCase details
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        /// <summary>
        /// QI Communication interface
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        /// <summary>
        /// Validation helpers
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { this._qivalidation = value; }
        }

        /// <summary>
        /// Creates the helper list empty, so the Count check in ValidateTest works even when
        /// ExecuteTestcase skipped the selected branch or never ran.
        /// </summary>
        public TD_8_3_33_TEST_PTX_CPX_NEG_S09_TIM_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Executes the test case and captures the messages
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            //As is test, Start QI Service
            bool bRetVal = false;
            // The service is started for this test id before any coil or capture call.
            // Stop_Service runs after the if block on both branches, so the start and stop pair up
            // within one call unless something throws in between.
            ObjComm.Start_Service(testCase.TestId, null);

            // Only a selected test drives the coil and captures messages. Otherwise no helper is
            // added, and ValidateTest falls into its insufficient-messages branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Byte list handed to StartTestCase_V_1_3. Each inserted packet contributes three
                // bytes: 0x07, 0x01 and then its header byte. With six packets the list ends up 18
                // bytes long.
                List<byte> grqHeader = new List<byte>();
                // Requests two headers. The first loop below reads indices 0 and 1, so this count
                // and that loop bound must stay equal or indexing throws.
                randomGrqPropHeaders = ObjComm.objhelper.getGrqProps(2);
                // Requests four headers to match the second loop's bound of 4. Validation later
                // indexes this list at 0 to 3.
                randomGrqReservedHeaders = ObjComm.objhelper.getReservedPowerTransmitterPackets(4);
                // Proprietary headers are appended before reserved ones so the inserted order
                // matches the order ValidateTest checks. Example: with props {a, b} and reserved
                // {c, d, e, f}, the list becomes 07 01 a, 07 01 b, 07 01 c, 07 01 d, 07 01 e, 07
                // 01 f.
                for (int i = 0; i < 2; i++)
                {
                    grqHeader.Add(0x07);
                    grqHeader.Add(0x01);
                    grqHeader.Add(randomGrqPropHeaders[i]);
                }
                for (int i = 0; i < 4; i++)
                {
                    grqHeader.Add(0x07);
                    grqHeader.Add(0x01);
                    grqHeader.Add(randomGrqReservedHeaders[i]);
                }
                // Starts test case 33 on the primary coil in the SectionID.NULLTIME section with
                // the built header list. The value 6 passed here equals the number of three-byte
                // entries added above.
                ObjComm.StartTestCase_V_1_3(33, CoilType.PRIMARY, SectionID.NULLTIME , false, true, grqHeader, true, 6, true);
                // The move-away and move-to requests are issued in this order after the test case
                // is configured and before the wait, so the capture that follows covers the
                // interaction after the coil returns.
                ObjComm.Pol_UserInteractions(TestAction.MOVE_AWAY, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MOVE_TO, CoilType.PRIMARY, true, true);
                // Blocks on valid messages while showing the status built by AddStatusMsgs, which
                // tells the user whether the GRQ sequence has been seen yet. The update count
                // comes from ObjComm itself.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages, tagged with no compliance subtest and the primary
                // coil, as the single helper that ValidateTest inspects.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return bRetVal;
        }
        /// <summary>
        /// Validates the captured messages
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;

            // Only the first captured helper is validated. The overload writes its sub-results
            // into TestResultObject, and then that object's current TestResult is applied through
            // UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no helper was stored, for example when the test was not selected.
                // The overall result is set directly, with no sub-results added.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

            }
            return bRetVal;
        }
        /// <summary>
        /// Validate Test
        /// </summary>
        /// <param name="qITest"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetval = false;
            try
            {
                // Three sub-results with indices 2, 3 and 4 cover the phase, the inserted sequence
                // and its timing. The two mode checks below only swap the labels to TD_8_3_39; the
                // checks themselves are the same.
                QITestResult qITestResult1 = new QITestResult("TD_8_3_33 : Verify Negotiation phase", 2);
                QITestResult qITestResult2 = new QITestResult("TD_8_3_33 : Verify inserted Sequence", 3);
                QITestResult qITestResult3 = new QITestResult("TD_8_3_33 : Verify T_response of inserted packet sequence", 4);
                if (QIHelper.QIAppmode == QIAppMode.QI_FU || QIHelper.QIAppmode == QIAppMode.TPR_FU)
                {
                    qITestResult1 = new QITestResult("TD_8_3_39 : Verify Negotiation phase", 2);
                    qITestResult2 = new QITestResult("TD_8_3_39 : Verify inserted Sequence", 3);
                    qITestResult3 = new QITestResult("TD_8_3_39 : Verify T_response of inserted packet sequence", 4);
                }
                // Picks the negotiation-phase message group keyed on SRQ from the captured
                // messages. A null result means no such phase was found, and the code goes to the
                // final else.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper,Phase_Type.Negotiation_phase, MsgType.PT2PR_MSG_SRQ);
                if (qIPhaseControl != null)
                {
                    // The phase sub-result is marked as passed and added as soon as the phase
                    // exists, before its size is checked below.
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult1, true);

                    // At least 18 messages must be in the phase before the sequence is searched.
                    // With fewer, the phase sub-result is set to insufficient messages instead.
                    if (qIPhaseControl.qIMsgs.Count >= 18)
                    {
                        List<QIMsg> listOfSimilarGrqPackets = new List<QIMsg>();
                        // Collects the GRQ packets inside the phase. They are used only for the
                        // count gate below; the individual packets are found again by header
                        // value.
                        listOfSimilarGrqPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ);
                        List<QIMsg> getGrqPackets = new List<QIMsg>();
                        // Eight is the number of GRQs searched for below: one id, one null, two
                        // proprietary and four reserved. With fewer, the sequence sub-result is
                        // marked insufficient and no timing check is done.
                        if (listOfSimilarGrqPackets.Count >= 8)
                        {
                            // Requires an SRQ whose decoded header is 2, which the texts call
                            // SRQ/rpr. If it is missing, no GRQ is searched for, but the timing
                            // loop below still runs over an empty list.
                            QIMsg qIMsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_SRQ, MsgDecodedEnum.HEADER, 2);
                            // Each of these locals holds one GRQ once it is found. getGrqPackets
                            // collects the same messages in search order for the timing loop.
                            QIMsg qIMsgGrqId = null;
                            QIMsg qIMsgGrqNull = null;
                            QIMsg qIMsgGrqProp1 = null;
                            QIMsg qIMsgGrqProp2 = null;
                            QIMsg qIMsgGrqReserved1 = null;
                            QIMsg qIMsgGrqReserved2 = null;
                            QIMsg qIMsgGrqReserved3 = null;
                            QIMsg qIMsgGrqReserved4 = null;
                            if (qIMsg != null)
                            {
                                // Each step fetches the last GRQ in the phase whose decoded header
                                // equals the expected value and then decodes its header again to
                                // confirm it. Here the expected value is 48, which the texts call
                                // GRQ/id. A miss at any step ends the chain, so later packets are
                                // never searched.
                                QIMsg qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, 48, -1);
                                if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                {
                                    QIMsgElement decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                    // Both the null check and the header comparison must hold. A
                                    // message with no decoded header, or with a different value,
                                    // takes the inner else and gets the extra "not sent next
                                    // immediate" line.
                                    if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == 48)
                                    {
                                        getGrqPackets.Add(qIMsgGrq);
                                        qIMsgGrqId = qIMsgGrq;
                                        qITestResult2.UpdateTestDesc($"Tester sent GRQ/id data packet at {StaticHelpers.FormatTime(qIMsgGrqId.dStartTime)}",-1);
                                        qITestResult2.UpdateTestDesc($"GRQ/ID is sent next immediate to SRQ/rpr",-1);
                                        // Only the GRQ/id packet's global index and start and stop
                                        // times are mapped onto the sequence sub-result; later
                                        // packets add text lines only.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, qIMsgGrqId.GlobalPktIndex, qIMsgGrqId.dStartTime, qIMsgGrqId.dStopTime);

                                        // The next step expects decoded header 0, which the texts
                                        // call GRQ/null.
                                        qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, 0, -1);
                                        if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                        {
                                            decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                            if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == 0)
                                            {
                                                getGrqPackets.Add(qIMsgGrq);
                                                qIMsgGrqNull = qIMsgGrq;
                                                qITestResult2.UpdateTestDesc($"Tester sent GRQ/null data packet at {StaticHelpers.FormatTime(qIMsgGrqNull.dStartTime)}",-1);
                                                qITestResult2.UpdateTestDesc($"GRQ/null is sent next immediate to GRQ/id",-1);

                                                // These header lists are filled only by
                                                // ExecuteTestcase on this instance. If they are
                                                // empty, indexing throws
                                                // ArgumentOutOfRangeException, which the catch below
                                                // logs, and no sequence or timing sub-result is
                                                // added.
                                                qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqPropHeaders[0], -1);
                                                if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                {
                                                    decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                    if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqPropHeaders[0])
                                                    {
                                                        getGrqPackets.Add(qIMsgGrq);
                                                        qIMsgGrqProp1 = qIMsgGrq;
                                                        qITestResult2.UpdateTestDesc($"Tester sent GRQ/Prop1 data packet at {StaticHelpers.FormatTime(qIMsgGrqProp1.dStartTime)}",-1);
                                                        qITestResult2.UpdateTestDesc($"GRQ/prop1 is sent next immediate to GRQ/null",-1);


                                                        // The second proprietary header is checked only
                                                        // after the first one was found. Example: if prop1
                                                        // is missing, getGrqPackets holds just id and null,
                                                        // and only those two are timed.
                                                        qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqPropHeaders[1], -1);
                                                        if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                        {
                                                            decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                            if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqPropHeaders[1])
                                                            {
                                                                getGrqPackets.Add(qIMsgGrq);
                                                                qIMsgGrqProp2 = qIMsgGrq;
                                                                qITestResult2.UpdateTestDesc($"Tester sent GRQ/Prop2 data packet at {StaticHelpers.FormatTime(qIMsgGrqProp2.dStartTime)}",-1);
                                                                qITestResult2.UpdateTestDesc($"GRQ/prop2 is sent next immediate to GRQ/prop1",-1);


                                                                // The reserved headers are searched for at indices 0
                                                                // to 3, the same order in which they were appended
                                                                // to the inserted list.
                                                                qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqReservedHeaders[0], -1);
                                                                if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                                {
                                                                    decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                                    if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqReservedHeaders[0])
                                                                    {
                                                                        getGrqPackets.Add(qIMsgGrq);
                                                                        qIMsgGrqReserved1 = qIMsgGrq;
                                                                        qITestResult2.UpdateTestDesc($"Tester sent GRQ/reserved1 data packet at {StaticHelpers.FormatTime(qIMsgGrqReserved1.dStartTime)}",-1);
                                                                        qITestResult2.UpdateTestDesc($"GRQ/reserved1 is sent next immediate to GRQ/prop2",-1);


                                                                        qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqReservedHeaders[1], -1);
                                                                        if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                                        {
                                                                            decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                                            if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqReservedHeaders[1])
                                                                            {
                                                                                getGrqPackets.Add(qIMsgGrq);
                                                                                qIMsgGrqReserved2 = qIMsgGrq;
                                                                                qITestResult2.UpdateTestDesc($"Tester sent GRQ/reserved2 data packet at {StaticHelpers.FormatTime(qIMsgGrqReserved2.dStartTime)}",-1);
                                                                                qITestResult2.UpdateTestDesc($"GRQ/reserved2 is sent next immediate to GRQ/reserved1",-1);


                                                                                qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqReservedHeaders[2], -1);
                                                                                if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                                                {
                                                                                    decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                                                    if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqReservedHeaders[2])
                                                                                    {
                                                                                        getGrqPackets.Add(qIMsgGrq);
                                                                                        qIMsgGrqReserved3 = qIMsgGrq;
                                                                                        qITestResult2.UpdateTestDesc($"Tester sent GRQ/reserved3 data packet at {StaticHelpers.FormatTime(qIMsgGrqReserved3.dStartTime)}",-1);
                                                                                        qITestResult2.UpdateTestDesc($"GRQ/reserved3 is sent next immediate to GRQ/reserved2",-1);

                                                                                        qIMsgGrq = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.PT2PR_MSG_GRQ, MsgDecodedEnum.HEADER, randomGrqReservedHeaders[3], -1);
                                                                                        if (qIMsgGrq != null && qIMsgGrq.msgType == MsgType.PT2PR_MSG_GRQ)
                                                                                        {
                                                                                            decodedQIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgGrq.iMsgElements, MsgDecodedEnum.HEADER);
                                                                                            if (decodedQIMsgElement != null && decodedQIMsgElement.DecodedVal == randomGrqReservedHeaders[3])
                                                                                            {
                                                                                                getGrqPackets.Add(qIMsgGrq);
                                                                                                qIMsgGrqReserved4 = qIMsgGrq;
                                                                                                qITestResult2.UpdateTestDesc($"Tester sent GRQ/reserved4 data packet at {StaticHelpers.FormatTime(qIMsgGrqReserved4.dStartTime)}",-1);
                                                                                                qITestResult2.UpdateTestDesc($"GRQ/reserved4 is sent next immediate to GRQ/reserved3",-1);

                                                                                                // The sequence passes only after all eight GRQs have
                                                                                                // been found. Every path through this chain adds the
                                                                                                // sequence sub-result exactly once.
                                                                                                qITestResult2.UpdateTestResult(TestResult.PASS);
                                                                                                qITestResult2.UpdateTestDesc($"Tester sent packet sequence i.e, SRQ/rpr-GRQ/id-GRQ/null-GRQ/prop-GRQ/prop-GRQ/reserved-GRQ/reserved-GRQ/reserved-GRQ/reserved",-1);
                                                                                                qITest.AddTest(qITestResult2, true);

                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // From here outward, each step has two else
                                                                                                // branches. The inner one means the decoded header
                                                                                                // did not match, and it adds the "not sent next
                                                                                                // immediate" line. The outer one means no message
                                                                                                // was found. Both set the sequence sub-result to
                                                                                                // insufficient messages.
                                                                                                qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                                                qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved4 after GRQ/reserved3, Verify the setup and rerun",-1);
                                                                                                qITestResult2.UpdateTestDesc($"GRQ/reserved4 is not sent next immediate to GRQ/reserved3",-1);

                                                                                                qITest.AddTest(qITestResult2, true);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // No GRQ with the fourth reserved header was found
                                                                                            // in the phase, so only the setup hint is recorded.
                                                                                            qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                                            qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved4 after GRQ/reserved3, Verify the setup and rerun",-1);
                                                                                            qITest.AddTest(qITestResult2, true);
                                                                                        }
                                                                                    }  
                                                                                    else
                                                                                    {
                                                                                        qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                                        qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved3 after GRQ/reserved2, Verify the setup and rerun",-1);
                                                                                        qITestResult2.UpdateTestDesc($"GRQ/reserved3 is not sent next immediate to GRQ/reserved2",-1);

                                                                                        qITest.AddTest(qITestResult2, true);
                                                                                    }
                                                                                  
                                                                                }
                                                                                else
                                                                                {
                                                                                    qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                                    qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved3 after GRQ/reserved2, Verify the setup and rerun",-1);
                                                                                    qITest.AddTest(qITestResult2, true);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                                qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved2 after GRQ/reserved1, Verify the setup and rerun",-1);
                                                                                qITestResult2.UpdateTestDesc($"GRQ/reserved2 is not sent next immediate to GRQ/reserved1",-1);

                                                                                qITest.AddTest(qITestResult2, true);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                            qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved2 after GRQ/reserved1, Verify the setup and rerun",-1);
                                                                            qITest.AddTest(qITestResult2, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                        qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved1 after GRQ/prop2, Verify the setup and rerun",-1);
                                                                        qITestResult2.UpdateTestDesc($"GRQ/reserved1 is not sent next immediate to GRQ/prop2",-1);

                                                                        qITest.AddTest(qITestResult2, true);
                                                                    }
                                                                  
                                                                }
                                                                else
                                                                {
                                                                    qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                    qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/reserved1 after GRQ/prop2, Verify the setup and rerun",-1);
                                                                    qITest.AddTest(qITestResult2, true);
                                                                }
                                                            }  
                                                            else
                                                            {
                                                                qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                                qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/prop2 after GRQ/prop1, Verify the setup and rerun",-1);
                                                                qITestResult2.UpdateTestDesc($"GRQ/prop2 is not sent next immediate to GRQ/prop1",-1);

                                                                qITest.AddTest(qITestResult2, true);
                                                            }
                                                          
                                                        }
                                                        else
                                                        {
                                                            qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                            qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/prop2 after GRQ/prop1, Verify the setup and rerun",-1);
                                                            qITest.AddTest(qITestResult2, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                        qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/prop1 after GRQ/null, Verify the setup and rerun",-1);
                                                        qITestResult2.UpdateTestDesc($"GRQ/prop is not sent next immediate to GRQ/null",-1);

                                                        qITest.AddTest(qITestResult2, true);
                                                    }
                                                }
                                                else
                                                {
                                                    qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                    qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/prop1 after GRQ/null, Verify the setup and rerun", -1);
                                                    qITest.AddTest(qITestResult2, true);
                                                }

                                            }
                                            else
                                            {
                                                // GRQ/null step failed, so getGrqPackets holds only
                                                // the GRQ/id packet for the timing loop.
                                                qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                                qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/null after GRQ/id, Verify the setup and rerun", -1);
                                                qITestResult2.UpdateTestDesc($"GRQ/null is not sent next immediate to GRQ/id",-1);
                                                qITest.AddTest(qITestResult2, true);
                                            }
                                        }
                                        else
                                        {
                                            qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                            qITestResult2.UpdateTestDesc($"Tester unable to send GRQ/null after GRQ/id, Verify the setup and rerun", -1);
                                            qITest.AddTest(qITestResult2, true);
                                        }
                                    }
                                    else
                                    {
                                        // GRQ/id step failed, so getGrqPackets stays empty and the
                                        // timing sub-result gets no per-packet lines.
                                        qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                        qITestResult2.UpdateTestDesc($"Teser unable to send GRQ/id after SRQ/rpr, Verify the setup and rerun", -1);
                                        qITestResult2.UpdateTestDesc($"GRQ/ID is not sent next immediate to SRQ/rpr",-1);
                                        qITest.AddTest(qITestResult2, true);
                                    }
                                }
                                else
                                {
                                    qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                    qITestResult2.UpdateTestDesc($"Teser unable to send GRQ/ID after SRQ/rpr, Verify the setup and rerun", -1);
                                    qITest.AddTest(qITestResult2, true);
                                }
                            }
                            else
                            {
                                // No SRQ with header 2 was found, so the whole GRQ chain is
                                // skipped.
                                qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                qITestResult2.UpdateTestDesc($"Tester unable to send SRQ/RPR packet, Verify the setup and rerun", -1);
                                qITest.AddTest(qITestResult2, true);
                            }

                            // The timing check runs over whatever GRQs were found, whether or not
                            // the full sequence passed above.
                            double time_val = 0.000;
                            foreach(QIMsg getQIMsg in getGrqPackets)
                            {
                                // The response is searched for in the whole captured message list
                                // of the helper, not only in the negotiation-phase messages.
                                QIMsg getSrqResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, getQIMsg);
                                if (getSrqResponse !=null)
                                {
                                    // The gap runs from the end of the GRQ to the start of its
                                    // response. Example: GRQ stop at 1.200 and response start at
                                    // 1.205 give 0.005, which passes only if it lies within
                                    // t_Response_min and t_Response_max, both limits inclusive.
                                    time_val = getSrqResponse.dStartTime - getQIMsg.dStopTime;
                                    if (time_val >= ObjComm.QITimingParameters.t_Response_min && time_val <= ObjComm.QITimingParameters.t_Response_max)
                                    {
                                        qITestResult3.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                                    }
                                    // Each packet appends its own description line with its start
                                    // time and measured gap, so the report lists one line per GRQ
                                    // checked.
                                    qITestResult3.UpdateTestDesc($"T_response for GRQ packet observed at {StaticHelpers.FormatTime(getQIMsg.dStartTime)} is {StaticHelpers.FormatTime(time_val)}",-1);
                                }
                                else
                                {
                                    // A GRQ with no matching response is reported as insufficient
                                    // messages rather than as a timing failure.
                                    qITestResult3.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                                    qITestResult3.UpdateTestDesc($"Response is not generated for GRQ packet at {StaticHelpers.FormatTime(getQIMsg.dStartTime)}",-1);
                                }
                            }
                            // The timing sub-result is added even when getGrqPackets is empty, in
                            // which case none of the updates in the loop were made to it.
                            qITest.AddTest(qITestResult3, true);
                            
                        }
                        else
                        {
                            // Fewer than eight GRQ packets were in the phase, so only the sequence
                            // sub-result is reported and the timing sub-result is never added.
                            qITestResult2.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                            qITestResult2.UpdateTestDesc($"Tester unable to send SRQ's sequence, Verify the setup and rerun.",-1);
                            qITest.AddTest(qITestResult2, true);
                        }
                    }
                    else
                    {
                        // The phase existed but held fewer than 18 messages. This changes the
                        // phase sub-result that was already added as passed above.
                        qITestResult1.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                        qITestResult1.UpdateTestDesc($"BSUT could not to enter into Negotiation phase with atleat 16 responses",-1);
                        qITest.AddTest(qITestResult1, true);
                    }

                }
                else
                {
                    // No negotiation phase with SRQ messages was found, so neither the sequence
                    // nor the timing sub-result is added.
                    qITestResult1.UpdateTestResult(TestResult.TEST_INSUFFICIENT_MSGS);
                    qITestResult1.UpdateTestDesc($"BSUT could not enter into Negotiation Phase with expecetd messages, Verify the setup and rerun.",-1);
                    qITest.AddTest(qITestResult1, true);
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including an index error on the random header lists, is logged
                // with the test id. Sub-results added before the throw stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + Ex.ToString());
            }
            return bRetval;
        }

        /// <summary>
        /// Builds the status shown while waitforvalidMsgs blocks. It watches for GRQ messages
        /// decoded on Op_Freq and shows either the received or the not-yet-received text to the
        /// user.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
            // One element with a count of 1. Its two texts are the prompts the user sees before
            // and after the GRQ sequence appears.
            StatusMessageElement statuspassmsg = new StatusMessageElement(MsgType.PT2PR_MSG_GRQ, false, 1, MsgDecodedEnum.Op_Freq, null);
            statuspassmsg.strReceivedExpData = $"Tester sent sequence of GRQ data packets.";
            statuspassmsg.strNotreceivedExpData = $"Tester yet to send sequence of GRQ packets, please adjust the coil!";
            statusMessageElement.Add(statuspassmsg);
            // The ShowMsg flag is passed as an int, so the status is displayed during the wait.
            return new StatusMessage(statusMessageElement,(int)StatusMsgFlags.ShowMsg);
        }
    }

   
}
