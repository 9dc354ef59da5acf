/*
 * Runs a negotiation-phase test that has the tester send SRQ packets carrying unsupported property
 * headers and reserved headers, then checks the order of those packets, their values and the
 * timing of the responses. ExecuteTestcase builds the inserted payload from two header lists held
 * in fields, starts the tester, performs the user steps, waits for messages and stores the capture
 * in qIvalidationhelpers. ValidateTest passes the first stored capture to ValidateSubTest, unless
 * ExecuteTestcase flagged that too few property headers were available. ValidateSubTest reads the
 * same header lists back to find each inserted packet, so ExecuteTestcase must run first on the
 * same instance. AddStatusMsgs supplies the expectation used while waiting for messages.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

//3.3 updates 
//EN/V_1_3_3
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Test case class whose state is shared between execution and validation: the header lists
    /// chosen at execution time are the lookup keys at validation time, and the pre-validation flag
    /// tells ValidateTest whether to skip its checks.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_TIM_001 : TCExecutionAbstract
    {
        #region Class Variables
        //Q11
        List<byte> randomSrqReservedHeaders = new List<byte>();
        /// <summary>
        /// Property headers from getUnsupportedSRQPropPacketLists. Indexes 0 to 3 become the third
        /// byte of the first four groups in the payload, and ValidateSubTest uses the same indexes
        /// to look up SRQ_PROP1 to SRQ_PROP4. The sibling list randomSrqReservedHeaders plays the
        /// same role for the last four groups and SRQ_RESVD1 to SRQ_RESVD4.
        /// </summary>
        List<byte> randomSrqPropHeaders = new List<byte>();
        /// <summary>
        /// Set to true only in the branch where fewer than four property headers were returned.
        /// ValidateTest then skips all checks, so the INCOMPLETE result and description set in
        /// ExecuteTestcase remain the final outcome.
        /// </summary>
        bool isprevalidationfail = false;
        #endregion

        #region ExecutionMethods
        /// <summary>
        /// Builds the payload, runs the tester and captures messages. It stores its outcome in
        /// testCase.TestResultObject, in isprevalidationfail and in a new qIvalidationhelpers
        /// entry, all of which ValidateTest reads later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Start_Service and the Stop_Service call at the end bracket both branches, so the
            // service is stopped whether or not the tester ran.
            ObjComm.Start_Service(testCase.TestId);
            List<string> supportedSrqProps = QIHelper.supportedSRQProps;
            // Asks for four property headers that are not in the supported list. Everything below
            // indexes this list from 0 to 3, so the Count > 3 test requires at least four entries.
            // For example, if only three come back, execution takes the else branch and no payload
            // is built.
            randomSrqPropHeaders = ObjComm.objhelper.getUnsupportedSRQPropPacketLists(supportedSrqProps, 4);
            if (randomSrqPropHeaders.Count > 3)
            {
                // The payload is eight groups of four bytes, 32 bytes in total. The four property
                // groups come first and the four reserved groups follow. ValidateSubTest expects
                // the packets in this order after SRQ/rep, so changing the loop order would break
                // the sequence checks.
                List<byte> msg = new List<byte>();
                // Four reserved headers are drawn here and indexed 0 to 3 in the second loop and
                // in ValidateSubTest. Unlike the property list, their count is not checked before
                // use.
                randomSrqReservedHeaders = ObjComm.objhelper.getRandomSrqRequest(4, true);
                //adding srq/prop requests
                for (int j = 0; j < 4; j++)
                {
                    // Each group has two fixed leading bytes, then the header byte, then a byte
                    // from the seeded generator. Random.Next(0, 255) excludes its upper bound, so
                    // that last byte ranges from 0 to 254.
                    msg.Add(0x20);//3.3 Updates
                    msg.Add(0x02);
                    msg.Add(randomSrqPropHeaders[j]);
                    msg.Add((byte)FWAppObj.FWHost.randomWithSeed.Next(0, 255));
                }
                //adding srq/resered requests
                for (int k = 0; k < 4; k++)
                {
                    // Same layout as the property groups, with the header taken from the reserved
                    // list.
                    msg.Add(0x20);//3.3
                    msg.Add(0x02);// 3.3
                    msg.Add(randomSrqReservedHeaders[k]);
                    msg.Add((byte)FWAppObj.FWHost.randomWithSeed.Next(0, 255));
                }
                // The tester runs only when this test is selected. If it is not selected, no
                // helper is added here, so ValidateTest finds the list empty and reports
                // INCOMPLETE with the message about capturing complete messages.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Starts the run with the payload in inserted_SRQ_Data, the reference coil, an
                    // 8-second timeout, polling enabled, no retries and stopWhenPhaseChanges set.
                    // The remaining flags and insertedSRQ_count are passed exactly as written
                    // here.
                    ObjComm.StartTestCase_V_1_3(Apt_Id: (int)Enum_TestPlanTPR.TEST_PTX_CPX_NEG_002_SEQUENCE_SRQ_Loop_Through_All_SRQ_Properties_In_Request,
                        Coil_Type: CoilType.TPR_Reference_Coil,
                        Ref_Section_ID: SectionID.TPR_5_43_Negotiation_Phase_Semantics_23,
                        stopAndWaitForFirstSrq: false,
                        stopWhenPhaseChanges: true,
                        inserted_SRQ_Data: msg,
                        enablePolling: true,
                        timeout_secs: 8,
                        analyzeResults: true,
                        RetryCount: 0,
                        stopWhenWaitedSeqCompletes: false,
                        stopAndWaitBeforeGivenSeq: false,
                        insertedSRQ_count: -1);

                    // Pol is performed first, then DC_Present on the reference coil. Both happen
                    // after the run starts and before the wait, so the capture covers the session
                    // they trigger.
                    ObjComm.Pol_UserInteractions(TestAction.Pol);
                    ObjComm.Pol_UserInteractions(TestAction.DC_Present, CoilType.TPR_Reference_Coil);
                    // Waits for messages counted from iFWmsupdateCount, using the single SRQ
                    // expectation built by AddStatusMsgs. The messages returned by Getupdatedmsgs
                    // afterwards become the helper that ValidateSubTest checks against the
                    // reference coil.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                    //005
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, CoilType.TPR_Reference_Coil));
                }
            }
            else
            {
                // The INCOMPLETE result and its description are set before isprevalidationfail is
                // raised, so ValidateTest can leave them unchanged.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("BSUT does not supports atleast 4 SRQ/Prop packets");
                isprevalidationfail = true;
            }
            // Reached on both branches, after the capture is stored, so validation always works on
            // data from a stopped service.
            ObjComm.Stop_Service(testCase.TestId);
            return bReturn;
        }

        /// <summary>
        /// Validates only qIvalidationhelpers[0], even if more entries exist. When the
        /// pre-validation flag is set it returns without touching the result. When no capture
        /// exists it records INCOMPLETE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;
            if (!isprevalidationfail)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubTest adds its sub-results to this same result object. This line
                    // then passes the object's current TestResult back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return bReturn;
        }
        #endregion
        /// <summary>
        /// Finds the phase that holds the expected message, then checks three things in turn: the
        /// tester's chain of SRQ packets, the SRQ/en parameter, and the delay before each matched
        /// packet's response. Results go to numbered sub-results created from the spec test ID. The
        /// negotiation sub-result is added as soon as the phase outcome is known; the sequence and
        /// SRQ/en sub-results are added only once the 30-message check has passed.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            // Any exception thrown below is caught and written to the file debug logger with the
            // test ID. Sub-results already added to qITest stay in place, and the method still
            // returns bReturn.
            try
            {
                QITestResult qiSubTestresult_pwrTransfer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer phase", 1);
                QITestResult qiSubTestresult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);
                QITestResult qiSubTestresult_sequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted Sequence", 3);
                QITestResult qiSubTestresult_srq_en = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en packet", 4);
                // 3.3 Updates
                // Step 1: Power transfer phase verification
                QIPhaseControl pwrTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.SRQRES, 0, MsgDecodedEnum.SRQ_en_QMgmtControl);
                
                // A non-null result means the helper found a power transfer phase containing an
                // SRQRES packet whose SRQ_en_QMgmtControl matches 0. Only that case marks the
                // negotiation sub-result PASS; a null result falls through to the INCOMPLETE
                // branch at the end.
                if (pwrTransferPhase != null)
                {
                    qiSubTestresult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiSubTestresult);

                    // The phase must contain at least 30 messages before any packet-level check
                    // runs. With 29 or fewer, only the negotiation sub-result is reported, as
                    // INCOMPLETE.
                    if (pwrTransferPhase.qIMsgs.Count >= 30)
                    {
                        List<QIMsg> srqmsgs= ObjComm.objhelper.GetListOfSimilarPacketsinPhase(pwrTransferPhase.qIMsgs, MsgType.SRQRES);
                        // Requires at least 12 SRQRES packets in the phase. Twelve packets are
                        // looked up below: SRQ/en, the value-2 packet, SRQ/fsk, four property
                        // packets, SRQ/rep and four reserved packets. With 11 or fewer, the
                        // sequence sub-result is INCOMPLETE and none of those lookups run.
                        if (srqmsgs.Count >= 12)
                        {
                            // Step 3: Negotiation Phase entry using SRQ/fsk 
                            List<QIMsg> srqmsgs_ConsideringSequence = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(pwrTransferPhase.qIMsgs, MsgType.SRQRES);
                            QIMsg SRQ_RES = null;
                            QIMsg SRQ_FSK = null;
                            QIMsg SRQ_PROP1 = null;
                            QIMsg SRQ_PROP2 = null;
                            QIMsg SRQ_PROP3 = null;
                            QIMsg SRQ_PROP4 = null;
                            QIMsg SRQ_REP = null;
                            QIMsg SRQ_RESVD1 = null;
                            QIMsg SRQ_RESVD2 = null;
                            QIMsg SRQ_RESVD3 = null;
                            QIMsg SRQ_RESVD4 = null;
                            // Collects each packet as it is found, in chain order. A packet is
                            // added before its decoded value is checked, and the response loop
                            // below walks whatever was collected, so packets matched before a
                            // break in the chain still get their responses timed.
                            List<QIMsg> lsSEQ_SRQs = new List<QIMsg>(); //004
                            // The value-2 packet is the first link in the chain and is found with
                            // GetExpectedQIMessage; every later link uses
                            // GetExpectedLastQIMessage. If it is missing, the whole chain is
                            // skipped and lsSEQ_SRQs stays empty.
                            QIMsg SRQ_IDQ = ObjComm.objhelper.GetExpectedQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, 2);

                            // Each lookup result is checked both for null and for msgType SRQRES
                            // before it is used; this same pair of checks guards every link below.
                            if (SRQ_IDQ != null && SRQ_IDQ.msgType == MsgType.SRQRES)
                            {
                                // Looks up the packet with value 3. A miss here leads to the
                                // "unable to send SRQ/fsk" text at the matching else branch.
                                SRQ_FSK = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl,3);
                                if (SRQ_FSK != null && SRQ_FSK.msgType == MsgType.SRQRES)
                                {
                                    #region MapResult
                                    lsSEQ_SRQs.Add(SRQ_FSK);
                                    QIMsgElement sreq3 = ObjComm.objhelper.GetQIdecodedElement(SRQ_FSK.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                    // The decoded SRQ_en_QMgmtControl must equal 3. Both
                                    // ModNomPolarity and ModNomDepth must then decode to 0; any
                                    // other value, or a missing element, gives the "unable to send
                                    // desired SRQ/fsk" INCOMPLETE.
                                    if (sreq3 != null && sreq3.DecodedVal == 3)
                                    {
                                        QIMsgElement z1 = ObjComm.objhelper.GetQIdecodedElement(SRQ_FSK.iMsgElements, MsgDecodedEnum.ModNomPolarity);
                                        QIMsgElement z2 = ObjComm.objhelper.GetQIdecodedElement(SRQ_FSK.iMsgElements, MsgDecodedEnum.ModNomDepth);
                                        if (z1 != null && z1.DecodedVal == 0 && z2 != null && z2.DecodedVal == 0)
                                        {
                                            // The descriptions show ParamValue, while the checks
                                            // above use DecodedVal.
                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/fsk with polarity value as " + z1.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(SRQ_FSK.dStartTime, Units.SECONDS));
                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/fsk with Depth value as " + z2.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(SRQ_FSK.dStartTime, Units.SECONDS));

                                            // Ties the sequence sub-result to the SRQ/fsk packet's
                                            // global index and its start and stop times.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTestresult_sequence, SRQ_FSK.GlobalPktIndex, SRQ_FSK.dStartTime, SRQ_FSK.dStopTime);
                                            // Each property link is looked up by the header at the
                                            // same index used when the payload was built, so PROP1
                                            // to PROP4 follow the list order 0 to 3.
                                            SRQ_PROP1 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqPropHeaders[0]);
                                            if (SRQ_PROP1 != null && SRQ_PROP1.msgType == MsgType.SRQRES)
                                            {
                                                lsSEQ_SRQs.Add(SRQ_PROP1);
                                                QIMsgElement sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_PROP1.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                // Property values must decode between 240 and 255
                                                // inclusive (0xF0 to 0xFF). For example, 243 passes,
                                                // while 239 leads to the "unable to send desired
                                                // SRQ/PROP1" branch. A null lookup instead gives the
                                                // "not sent next immediate" text.
                                                if (sreq != null && (sreq.DecodedVal >= 240) && (sreq.DecodedVal <= 255))
                                                {
                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/PROP with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_PROP1.dStartTime, Units.SECONDS));
                                                    
                                                    // Same pattern as PROP1. The variable sreq is reused
                                                    // for each link's decoded element.
                                                    SRQ_PROP2 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqPropHeaders[1]);
                                                    if (SRQ_PROP2 != null && SRQ_PROP2.msgType == MsgType.SRQRES)
                                                    {
                                                        lsSEQ_SRQs.Add(SRQ_PROP2);
                                                        sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_PROP2.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                        if (sreq != null && (sreq.DecodedVal >= 240) && (sreq.DecodedVal <= 255))
                                                        {
                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/PROP with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_PROP2.dStartTime, Units.SECONDS));

                                                            // Same pattern as PROP1, keyed by the header at
                                                            // index 2.
                                                            SRQ_PROP3 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqPropHeaders[2]);
                                                            if (SRQ_PROP3 != null && SRQ_PROP3.msgType == MsgType.SRQRES)
                                                            {
                                                                lsSEQ_SRQs.Add(SRQ_PROP3);
                                                                sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_PROP3.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                if (sreq != null && (sreq.DecodedVal >= 240) && (sreq.DecodedVal <= 255))
                                                                {
                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/PROP with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_PROP3.dStartTime, Units.SECONDS));
                                                                    
                                                                    // Same pattern as PROP1, keyed by the header at
                                                                    // index 3.
                                                                    SRQ_PROP4 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqPropHeaders[3]);
                                                                    if (SRQ_PROP4 != null && SRQ_PROP4.msgType == MsgType.SRQRES)
                                                                    {
                                                                        lsSEQ_SRQs.Add(SRQ_PROP4);
                                                                        sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_PROP4.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                        if (sreq != null && (sreq.DecodedVal >= 240) && (sreq.DecodedVal <= 255))
                                                                        {
                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/PROP with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_PROP4.dStartTime, Units.SECONDS));

                                                                            // Looks up the packet with value 5 right after the
                                                                            // four property links. The value is then read from
                                                                            // the SRQ_rep element rather than
                                                                            // SRQ_en_QMgmtControl.
                                                                            SRQ_REP = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, 5);
                                                                            if (SRQ_REP != null && SRQ_REP.msgType == MsgType.SRQRES)
                                                                            {
                                                                                //004
                                                                                lsSEQ_SRQs.Add(SRQ_REP);
                                                                                QIMsgElement repsrq = ObjComm.objhelper.GetQIdecodedElement(SRQ_REP.iMsgElements, MsgDecodedEnum.SRQ_rep);
                                                                                // Only a decoded SRQ_rep of exactly 5 moves the
                                                                                // chain on to the reserved packets.
                                                                                if (repsrq != null && repsrq.DecodedVal == 5)
                                                                                {
                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Received SRQ/rep with request as 0x" + repsrq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_REP.dStartTime, Units.SECONDS));

                                                                                    // Reserved links are keyed by
                                                                                    // randomSrqReservedHeaders in index order 0 to 3,
                                                                                    // matching the second loop in ExecuteTestcase.
                                                                                    SRQ_RESVD1 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqReservedHeaders[0]);
                                                                                    if (SRQ_RESVD1 != null && SRQ_RESVD1.msgType == MsgType.SRQRES)
                                                                                    {
                                                                                        lsSEQ_SRQs.Add(SRQ_RESVD1);
                                                                                        sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_RESVD1.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                                        // Reserved values must satisfy 6 < value < 240, so 7
                                                                                        // to 239 inclusive; 6 and 240 both fail. This range
                                                                                        // does not overlap the property range of 240 to 255.
                                                                                        if (sreq != null && (sreq.DecodedVal > 6) && (sreq.DecodedVal < 240))
                                                                                        {
                                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/reserved with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_RESVD1.dStartTime, Units.SECONDS));

                                                                                            // Same pattern as RESVD1, keyed by the header at
                                                                                            // index 1.
                                                                                            SRQ_RESVD2 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqReservedHeaders[1]);
                                                                                            if (SRQ_RESVD2 != null && SRQ_RESVD2.msgType == MsgType.SRQRES)
                                                                                            {
                                                                                                lsSEQ_SRQs.Add(SRQ_RESVD2);
                                                                                                sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_RESVD2.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                                                if (sreq != null && (sreq.DecodedVal > 6) && (sreq.DecodedVal < 240))
                                                                                                {
                                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/reserved with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_RESVD2.dStartTime, Units.SECONDS));

                                                                                                    // Same pattern as RESVD1, keyed by the header at
                                                                                                    // index 2.
                                                                                                    SRQ_RESVD3 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqReservedHeaders[2]);
                                                                                                    if (SRQ_RESVD3 != null && SRQ_RESVD3.msgType == MsgType.SRQRES)
                                                                                                    {
                                                                                                        lsSEQ_SRQs.Add(SRQ_RESVD3);
                                                                                                        sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_RESVD3.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                                                        if (sreq != null && (sreq.DecodedVal > 6) && (sreq.DecodedVal < 240))
                                                                                                        {
                                                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/reserved with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_RESVD3.dStartTime, Units.SECONDS));

                                                                                                            // Same pattern as RESVD1, keyed by the header at
                                                                                                            // index 3.
                                                                                                            SRQ_RESVD4 = ObjComm.objhelper.GetExpectedLastQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, randomSrqReservedHeaders[3]);
                                                                                                            if (SRQ_RESVD4 != null && SRQ_RESVD4.msgType == MsgType.SRQRES)
                                                                                                            {
                                                                                                                lsSEQ_SRQs.Add(SRQ_RESVD4);
                                                                                                                sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_RESVD4.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                                                                                                if (sreq != null && (sreq.DecodedVal > 6) && (sreq.DecodedVal < 240))
                                                                                                                {
                                                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester sent SRQ/reserved with request as 0x" + sreq.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(SRQ_RESVD4.dStartTime, Units.SECONDS));
                                                                                                                    // This is the only place the sequence sub-result is
                                                                                                                    // set to PASS. It is reached only when all eleven
                                                                                                                    // links from SRQ/fsk to RESVD4 were found and held
                                                                                                                    // the expected values.
                                                                                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.PASS);
                                                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester sent the sequence of SRQ Packets");
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/reserved4, Verify the setup and rerun");
                                                                                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // From here outward, each else branch reports
                                                                                                                // exactly which link broke the chain. "Not sent next
                                                                                                                // immediate" means the lookup returned nothing;
                                                                                                                // "unable to send desired" means the packet was
                                                                                                                // found but its value was out of range.
                                                                                                                qiSubTestresult_sequence.UpdateTestDesc("SRQ/reserved4 is not sent next immediate to SRQ/reserved3");
                                                                                                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/reserved3, Verify the setup and rerun");
                                                                                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        qiSubTestresult_sequence.UpdateTestDesc("SRQ/reserved3 is not sent next immediate to SRQ/reserved2");
                                                                                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/reserved2, Verify the setup and rerun");
                                                                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                qiSubTestresult_sequence.UpdateTestDesc("SRQ/reserved2 is not sent next immediate to SRQ/reserved1");
                                                                                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                            }

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/reserved1, Verify the setup and rerun");
                                                                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        qiSubTestresult_sequence.UpdateTestDesc("SRQ/reserved1 is not sent next immediate to SRQ/rep");
                                                                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    //005
                                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/rep,Verify the setup and rerun");
                                                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                qiSubTestresult_sequence.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/PROP4");
                                                                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/PROP4,Verify the setup and rerun");
                                                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        qiSubTestresult_sequence.UpdateTestDesc("SRQ/PROP4 is not sent next immediate to SRQ/PROP3");
                                                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/PROP3,Verify the setup and rerun");
                                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                qiSubTestresult_sequence.UpdateTestDesc("SRQ/PROP3 is not sent next immediate to SRQ/PROP2");
                                                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/PROP2, Verify the setup and rerun");
                                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        qiSubTestresult_sequence.UpdateTestDesc("SRQ/PROP2 is not sent next immediate to SRQ/PROP1");
                                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                    }
                                                }
                                                else
                                                {
                                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/PROP1,Verify the setup and rerun");
                                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                                }
                                            }
                                            else
                                            {
                                                // PROP1 was not found even though SRQ/fsk passed its
                                                // checks.
                                                qiSubTestresult_sequence.UpdateTestDesc("SRQ/PROP1 is not sent next immediate to SRQ/fsk");
                                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                            }
                                        }
                                        else
                                        {
                                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send desired SRQ/fsk,Verify the setup and rerun");
                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                        }
                                    }
                                    else
                                    {
                                        // The value-3 packet was found but its decoded value was
                                        // not 3. This reports the same text as the branch where no
                                        // such packet was found.
                                        qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send SRQ/fsk , Verify the setup and rerun");
                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Reached when no value-3 SRQRES packet is found.
                                    qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send SRQ/fsk , Verify the setup and rerun");
                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                }
                            }
                            else
                            {
                                // The value-2 packet is missing, so the response loop below has
                                // nothing to check and the SRQ/en check runs alone.
                                qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send SRQ/rpr packet, Verify the setup and rerun");
                            }

                            //Updating Result for SRQ/en
                            QIMsg SRQ_en = ObjComm.objhelper.GetExpectedQIMessage(pwrTransferPhase.qIMsgs, MsgType.SRQRES, MsgDecodedEnum.SRQ_en_QMgmtControl, 0);
                            // The SRQ/en check runs whatever the outcome of the chain above. It
                            // looks up the SRQRES packet whose SRQ_en_QMgmtControl matches 0.
                            if (SRQ_en != null)
                            {
                                //Validate who send SRQ/en
                                QIMsgElement sreq = ObjComm.objhelper.GetQIdecodedElement(SRQ_en.iMsgElements, MsgDecodedEnum.SRQ_enparam);
                                // SRQ_enparam must decode to exactly 2 for PASS; any other value
                                // is FAIL. The description then records the decoded value either
                                // way.
                                if (sreq.DecodedVal == 2)
                                    qiSubTestresult_srq_en.UpdateTestResult(TestResult.PASS);
                                else
                                    qiSubTestresult_srq_en.UpdateTestResult(TestResult.FAIL);

                                qiSubTestresult_srq_en.UpdateTestDesc("Tester sent SRQ_en with parameter as " + sreq.DecodedVal.ToString());
                                // Ties the SRQ/en sub-result to that packet's global index and its
                                // start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTestresult_srq_en, SRQ_en.GlobalPktIndex,SRQ_en.dStartTime,SRQ_en.dStopTime);
                            }
                            else
                            {
                                // No value-0 packet was found, so the SRQ/en sub-result is
                                // INCOMPLETE rather than FAIL.
                                qiSubTestresult_srq_en.UpdateTestResult(TestResult.INCOMPLETE);
                                qiSubTestresult_srq_en.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                            }

                            //Update the Results for others SRQs
                            QIProtocolTimeParams protocol_params = new QIProtocolTimeParams();
                            // Holds the time from the end of a request to the start of its
                            // response, in seconds. For example, a request that stops at 1.250 s
                            // with a response starting at 1.262 s gives 0.012 s, which is recorded
                            // below as 12 ms.
                            double load_modulation_delay = 0;

                            // Packets are checked in the order they were matched: SRQ/fsk, the
                            // properties, SRQ/rep, then the reserved packets, as far as the chain
                            // got. The result is updated once per packet.
                            foreach (QIMsg msg in lsSEQ_SRQs)
                            {
                                // The response is searched for in the whole capture held by the
                                // helper, not only in the phase messages used for the lookups
                                // above.
                                QIMsg response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.PropReservedResponse_VendorId_Reserved_ApplicationProfileId);
                                if (response != null)
                                {
                                    // A PostPwrTransferPhaseRes response marks the sequence
                                    // sub-result FAIL. The break then stops the loop, so later
                                    // packets are neither timed nor measured.
                                    if (response.msgType == MsgType.PostPwrTransferPhaseRes)
                                    {
                                        qiSubTestresult_sequence.UpdateTestResult(TestResult.FAIL); //Q11 Pass ->Fail
                                        qiSubTestresult_sequence.UpdateTestDesc("Response obtained for SRQ packet is " + response.msgType + " at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));
                                        break;
                                    }
                                    else
                                    {
                                        QIMsgElement sreq = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.SRQ_en_QMgmtControl);
                                        qiSubTestresult_sequence.UpdateTestDesc("Response for SRQ packet with request as 0x" + sreq.ParamValue.ToString("X") + " is " + response.msgType + " at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));
                                        load_modulation_delay = response.dStartTime - msg.dStopTime;
                                        // Both bounds of QIProtocolTimeParams are inclusive. A
                                        // delay exactly at t_Response_min or at t_Response_max
                                        // passes; anything outside that range fails.
                                        if (load_modulation_delay >= protocol_params.t_Response_min && load_modulation_delay <= protocol_params.t_Response_max)
                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.PASS);
                                        else
                                            qiSubTestresult_sequence.UpdateTestResult(TestResult.FAIL);
                                        qiSubTestresult_sequence.UpdateTestDesc("T_response for SRQ packet is " + StaticHelpers.FormatTime(load_modulation_delay, Units.SECONDS) + " at " + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS));

                                        // One measurement is recorded for each timed response. The
                                        // delay is multiplied by 1000 to match the milli prefix,
                                        // and the response start time is passed as text.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TEST_PTX_CPX_NEG_002_SRQ_Response_Delay, response?.dStartTime.ToString(), load_modulation_delay * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                    }
                                }
                                else
                                {
                                    // A packet with no response marks the sequence sub-result
                                    // INCOMPLETE, but the loop continues to the next packet.
                                    qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                                    qiSubTestresult_sequence.UpdateTestDesc("Response is not observed for SRQ packet,Verify the setup and rerun.");
                                }
                            }

                        }
                        else
                        {
                            // Fewer than 12 SRQRES packets were found. The sequence sub-result is
                            // INCOMPLETE, and the SRQ/en sub-result is added with no result set in
                            // this method.
                            qiSubTestresult_sequence.UpdateTestResult(TestResult.INCOMPLETE);
                            qiSubTestresult_sequence.UpdateTestDesc("Tester unable to send SRQ's sequence, Verify the setup and rerun.");
                        }
                        // The sequence and SRQ/en sub-results are added here, after the
                        // negotiation sub-result. This only happens once the 30-message check has
                        // passed.
                        qITest.AddTest(qiSubTestresult_sequence);
                        qITest.AddTest(qiSubTestresult_srq_en);
                    }
                    else // BSUT Not in Negotiation Phase
                    {
                        // The phase holds fewer than 30 messages, so only the negotiation
                        // sub-result is added, as INCOMPLETE.
                        qiSubTestresult.UpdateTestResult(TestResult.INCOMPLETE);
                        qiSubTestresult.UpdateTestDesc("BSUT unable to enter into Negotiation phase with atleat 16 responses");
                        qITest.AddTest(qiSubTestresult);
                    }
                }
                else
                {
                    //BSUT did not enter into Power transfer phase !!!
                    qiSubTestresult.UpdateTestResult(TestResult.INCOMPLETE);
                    // No phase with the expected packet was found. The negotiation sub-result is
                    // added as INCOMPLETE and nothing else is reported.
                    qiSubTestresult.UpdateTestDesc("BSUT could not enter into negotiation Phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(qiSubTestresult);
                }
               
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> ValidateTest()" + e); }
            return bReturn;
        }

        /// <summary>
        /// Builds the wait expectation passed to waitforvalidMsgs. It holds a single SRQRES element
        /// keyed on PropReservedResponse_VendorId_Reserved_ApplicationProfileId, with text for the
        /// received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var listStatusMsgs = new List<StatusMessageElement>();
            //at_least 4 SRQ Props
            StatusMessageElement statusMessage3 = new StatusMessageElement(MsgType.SRQRES, false, 1, MsgDecodedEnum.PropReservedResponse_VendorId_Reserved_ApplicationProfileId);
            statusMessage3.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            statusMessage3.strNotreceivedExpData = "Tester yet to send sequence of SRQ data packets, please adjust the coil!";
            
            listStatusMsgs.Add(statusMessage3);
            // Wraps the single element in a StatusMessage with the second argument 1, as the
            // constructor is called here.
            return new StatusMessage(listStatusMsgs, 1);
        }
    }
}
