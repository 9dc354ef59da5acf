/*
 * Defines four test cases that each have the tester send one packet of a given type to the base
 * coil, capture the traffic that follows, and grade the base's reaction. The four classes differ
 * only in that type: ADT_7_ODD, ADT_7_EVEN, ADT_6_ODD or Proprietary_0x68. The last one also looks
 * in a DATA_TXN phase rather than an ADT phase. The caller must assign testCase first, then call
 * ExecuteTestcase and then ValidateTest(). The two calls share state through qIvalidationhelpers:
 * ExecuteTestcase appends the captured messages and ValidateTest reads the first entry. Validation
 * reports whether the packet was seen and measures T_terminate, the time from that packet to the
 * next PD_ON event.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region Test Objects
    // this is Verify Sent packet phase
    #region TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038 : iTestCase
    {
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because both read TestId and
        /// TestResultObject from it without a null check. ValidateTest also writes the final
        /// outcome into this object's TestResultObject.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Defaults to the object the constructor fetched. Assigning a different one redirects
        /// every service, tester and helper call in this class.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest reads only index
        /// 0. A second run on the same instance therefore adds an entry that validation never looks
        /// at.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Replaced on every selected run by the result of UpdatePayload, and then copied after the
        /// type byte into the packet sent to the tester.
        /// </summary>
        List<byte> payload = new List<byte>();


        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_038()
        {
            // Fetches the shared tester communication object and starts with an empty capture
            // list, so ValidateTest sees Count 0 until a selected run completes.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs the capture half of the test: it opens the service, drives the tester and operator
        /// steps, waits for the packet, and stores a snapshot of the messages for ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // Start_Service and Stop_Service take the same test id. Stop_Service sits outside the
            // selection check, so the pair stays matched even when the case is skipped.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the case is not selected nothing is captured, and ValidateTest() later reports
            // FATALERROR for it.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Send Illegal packet
                payload = ObjComm.objhelper.UpdatePayload(MsgType.ADT_7_ODD.GetHashCode());
                // Packet layout: the message type cast to a single byte comes first, then the
                // payload. For example, a three-byte payload gives a four-byte list. The byte cast
                // keeps only the low 8 bits of the enum value.
                List<byte> Illegal_Pkt = new List<byte>() { (byte)MsgType.ADT_7_ODD };
                Illegal_Pkt.AddRange(payload);

                // Hands the packet bytes to the tester. The other arguments are identical in all
                // four classes, so only the packet distinguishes these cases.
                ObjComm.StartTestCase_V_1_3(2, CoilType.BASE, SectionID.SECTION_SEVEN, false, true, Illegal_Pkt);

                // The wake-up request is issued before the present-in-zone action, and the same
                // order is used in every class here.
                ObjComm.Pol_UserInteractions(TestAction.WAKEUP_REQUEST, CoilType.BASE);
                ObjComm.Pol_UserInteractions(TestAction.PRESENT_IN_ZONE, CoilType.BASE);
                // Waits for the messages described by AddStatusMsgs, so the prompt shows the
                // received or not-yet-received text for this packet type while the operator
                // adjusts the coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes the updated messages only after the wait returns, tagged as POL on the
                // BASE coil. This snapshot is the only data ValidateTest uses.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POL, CoilType.BASE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bResult;
        }

        public bool ValidateTest()
        {
            // Entry point for grading. It works only on the first captured helper and writes the
            // outcome into testCase.TestResultObject.
            bool bResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The detailed overload adds its sub-results straight into TestResultObject, so
                // the overall result is taken from that object and not from the return value.
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current result back to UpdateTestResult after the
                // sub-results have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list means ExecuteTestcase did not run, or ran with the case
                // unselected. This path is marked as a fatal error rather than a failure.
                testCase.TestResultObject.UpdateTestResult(TestResult.FATALERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }
        /// <summary>
        /// Builds up to two sub-results under qITest. The first records whether the packet appears
        /// in the captured phase. The second measures T_terminate and is added only when that
        /// packet is found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bResult = false;
            try
            {
                // The trailing 1 is passed only for the packet-report sub-result and not for the
                // timing one.
                QITestResult qitest1 = new QITestResult("TD_8_2_2 : Verify ADT 7 Odd packet", 1);
                QITestResult qitest2 = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double dStartTime = 0.0;
                // Looks for the ADT phase in the captured phase control data, with the three
                // numeric arguments left at 0. A null result sends control to the fallback check
                // in the else branch.
                QIPhaseControl qipc_data_txn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ADT, 0, 0, 0);
                if (qipc_data_txn != null)
                {
                    // Searches only inside the phase found above, so a packet of this type
                    // elsewhere in the capture is not matched here.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc_data_txn, MsgType.ADT_7_ODD);
                    if (Illegal_pkt != null)
                    {
                        // Attaches the packet's global index and its start and stop times to the
                        // sub-result so the report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet report carries NI. The pass or fail outcome comes from the
                        // timing sub-result.
                        qitest1.UpdateTestResult(TestResult.NI);
                        qitest1.UpdateTestDesc("Tester sent ADT/7o packet at " + Illegal_pkt.dStartTime.FormatTime(Units.SECONDS));
                        qITest.AddTest(qitest1);
                        //Tterminate
                        AssersionMsg PD_ON = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_TPR_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PD_ON != null)
                        {
                            // The assertion-based measurement from coil voltage is tried first.
                            // The decoded-message search below runs only when no such assertion
                            // exists.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitest2, PD_ON, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first decoded MSG_PD_ON message after the packet's
                            // start, again in list order, with null when none matches.
                            QIMsg PD_ON_FALLING_EDGE = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PD_ON_FALLING_EDGE != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitest2, PD_ON_FALLING_EDGE, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither kind of PD_ON event follows the packet, so the timing
                                // sub-result fails with this description.
                                qitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // The timing sub-result is added whichever of the three branches above
                        // filled it.
                        qITest.AddTest(qitest2);
                    }
                    else
                    {
                        // The phase exists but does not contain the packet, so there is nothing to
                        // time from. Only the fatal packet report is added.
                        qitest1.UpdateTestResult(TestResult.FATALERROR);
                        qitest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qitest1);
                    }
                }
                else
                {
                    // Without an ADT phase, the check is handed to the helper together with the
                    // expected message length for this type taken from the enum. Its outcome goes
                    // into qitest1 only.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitest1, qIvalidationhelper, MsgType.ADT_7_ODD.GetMsgLengthfromEnum());
                    qITest.AddTest(qitest1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test id. Sub-results already added to
                // qITest before the throw remain there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoTrace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a single element watching for this
        /// packet type to be posted, plus the text shown when it has or has not yet been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            // Element for ADT_7_ODD with false and 1 as given and the CheckMSgposting decode mode.
            // The StatusMessage below is also built with 1 for its single element.
            StatusMessageElement MsgCheck = new StatusMessageElement(MsgType.ADT_7_ODD, false, 1, MsgDecodedEnum.CheckMSgposting);
            MsgCheck.strReceivedExpData = "Tester sent ADT/7o data packet.";
            MsgCheck.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            elements.Add(MsgCheck);
            return new StatusMessage(elements, 1);
        }

    }
    #endregion

    // this is Verify Sent packet phase
    #region TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037 : iTestCase
    {
        /// <summary>
        /// Same contract as the first class: it must be set before either phase runs, since TestId
        /// and TestResultObject are read without checks.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Backing field that the constructor fills. The property setter can replace it before
        /// ExecuteTestcase.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Holds the payload of the most recent selected run for ADT_7_EVEN.
        /// </summary>
        List<byte> payload = new List<byte>();


        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_037()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Same capture sequence as the ADT_7_ODD case, but the type byte and status text are for
        /// ADT_7_EVEN.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Send Illegal packet
                payload = ObjComm.objhelper.UpdatePayload(MsgType.ADT_7_EVEN.GetHashCode());
                // The first byte is the ADT_7_EVEN type cast to a byte, followed by the payload
                // bytes returned above.
                List<byte> Illegal_Pkt = new List<byte>() { (byte)MsgType.ADT_7_EVEN };
                Illegal_Pkt.AddRange(payload);

                // Uses the same tester settings as the other classes, so a change here should be
                // mirrored in all four to keep them comparable.
                ObjComm.StartTestCase_V_1_3(2, CoilType.BASE, SectionID.SECTION_SEVEN, false, true, Illegal_Pkt);

                ObjComm.Pol_UserInteractions(TestAction.WAKEUP_REQUEST, CoilType.BASE);
                ObjComm.Pol_UserInteractions(TestAction.PRESENT_IN_ZONE, CoilType.BASE);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per selected run is appended, and only the first one is graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POL, CoilType.BASE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bResult;
        }

        /// <summary>
        /// Grades the first captured helper, or reports FATALERROR when nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its sub-results into TestResultObject, and the next line
                // reapplies that object's own result.
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FATALERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bResult = false;
            try
            {
                // The packet report is named for the even variant, and the timing sub-result is
                // shared in form with the other cases.
                QITestResult qitest1 = new QITestResult("TD_8_2_2 : Verify ADT 7 Even packet", 1);
                QITestResult qitest2 = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double dStartTime = 0.0;
                // Same ADT phase lookup as the odd variant. Only the packet type searched for
                // below differs.
                QIPhaseControl qipc_data_txn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ADT, 0, 0, 0);
                if (qipc_data_txn != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc_data_txn, MsgType.ADT_7_EVEN);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qitest1.UpdateTestResult(TestResult.NI);
                        qitest1.UpdateTestDesc("Tester sent ADT/7e packet at " + Illegal_pkt.dStartTime.FormatTime(Units.SECONDS));
                        qITest.AddTest(qitest1);
                        //Tterminate
                        AssersionMsg PD_ON = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_TPR_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PD_ON != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitest2, PD_ON, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no firmware assertion follows the packet.
                            QIMsg PD_ON_FALLING_EDGE = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PD_ON_FALLING_EDGE != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitest2, PD_ON_FALLING_EDGE, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qitest2);
                    }
                    else
                    {
                        // Without the packet there is no start time for T_terminate, so only this
                        // fatal report is recorded.
                        qitest1.UpdateTestResult(TestResult.FATALERROR);
                        qitest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qitest1);
                    }
                }
                else
                {
                    // The fallback uses the message length of ADT_7_EVEN from the enum.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitest1, qIvalidationhelper, MsgType.ADT_7_EVEN.GetMsgLengthfromEnum());
                    qITest.AddTest(qitest1);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id, and any sub-results added before it stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoTrace, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Status condition for the wait, watching for ADT_7_EVEN to be posted.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement MsgCheck = new StatusMessageElement(MsgType.ADT_7_EVEN, false, 1, MsgDecodedEnum.CheckMSgposting);
            MsgCheck.strReceivedExpData = "Tester sent ADT/7e data packet.";
            MsgCheck.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            elements.Add(MsgCheck);
            return new StatusMessage(elements, 1);
        }

    }
    #endregion

    // this is Verify Sent packet phase
    #region TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035

    /// <summary>
    /// Implements Illegal packet Test suite
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035 : iTestCase
    {
        /// <summary>
        /// Must be set before ExecuteTestcase, which reads TestId and the selection flag from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Payload bytes of the latest selected ADT_6_ODD run.
        /// </summary>
        List<byte> payload = new List<byte>();


        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_035()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Capture sequence for ADT_6_ODD, following the same steps and order as the other classes.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Send Illegal packet
                payload = ObjComm.objhelper.UpdatePayload(MsgType.ADT_6_ODD.GetHashCode());
                // The ADT_6_ODD type byte comes first, then the payload, matching the layout used
                // in the other classes.
                List<byte> Illegal_Pkt = new List<byte>() { (byte)MsgType.ADT_6_ODD };
                Illegal_Pkt.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.BASE, SectionID.SECTION_SEVEN, false, true, Illegal_Pkt);

                ObjComm.Pol_UserInteractions(TestAction.WAKEUP_REQUEST, CoilType.BASE);
                ObjComm.Pol_UserInteractions(TestAction.PRESENT_IN_ZONE, CoilType.BASE);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POL, CoilType.BASE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bResult;
        }

        /// <summary>
        /// Writes either the graded result or FATALERROR into testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FATALERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bResult = false;
            try
            {
                QITestResult qitest1 = new QITestResult("TD_8_2_2 : Verify ADT 6 Odd packet", 1);
                QITestResult qitest2 = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double dStartTime = 0.0;
                // Looks for an ADT phase. Without one, the helper fallback below runs with the
                // ADT_6_ODD message length.
                QIPhaseControl qipc_data_txn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ADT, 0, 0, 0);
                if (qipc_data_txn != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc_data_txn, MsgType.ADT_6_ODD);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qitest1.UpdateTestResult(TestResult.NI);
                        qitest1.UpdateTestDesc("Tester sent ADT/6o packet at " + Illegal_pkt.dStartTime.FormatTime(Units.SECONDS));
                        qITest.AddTest(qitest1);
                        //Tterminate
                        AssersionMsg PD_ON = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_TPR_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PD_ON != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitest2, PD_ON, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg PD_ON_FALLING_EDGE = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PD_ON_FALLING_EDGE != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitest2, PD_ON_FALLING_EDGE, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Fails the timing sub-result when no PD_ON event of either kind
                                // follows the packet.
                                qitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qitest2);
                    }
                    else
                    {
                        // Fatal because the packet is missing from the ADT phase, not because the
                        // base reacted wrongly.
                        qitest1.UpdateTestResult(TestResult.FATALERROR);
                        qitest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qitest1);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitest1, qIvalidationhelper, MsgType.ADT_6_ODD.GetMsgLengthfromEnum());
                    qITest.AddTest(qitest1);
                }
            }
            catch (Exception ex)
            {
                // Logged only. The caller's result keeps whatever sub-results were added before
                // the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoTrace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Wait condition for ADT_6_ODD, with the prompt asking the operator to adjust the coil
        /// until the packet is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement MsgCheck = new StatusMessageElement(MsgType.ADT_6_ODD, false, 1, MsgDecodedEnum.CheckMSgposting);
            MsgCheck.strReceivedExpData = "Tester sent ADT/6o data packet.";
            MsgCheck.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            elements.Add(MsgCheck);
            return new StatusMessage(elements, 1);
        }

    }
    #endregion

    // this is Verify Sent packet phase
    #region TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036

    /// <summary>
    /// Implements Illegal packet Test suite
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036 : iTestCase
    {
        /// <summary>
        /// Same contract as the other classes: it must be set before ExecuteTestcase and
        /// ValidateTest run.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Payload bytes of the latest selected Proprietary_0x68 run.
        /// </summary>
        List<byte> payload = new List<byte>();


        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_036()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Capture sequence identical to the ADT cases except for the packet type and the status
        /// text.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Send Illegal packet
                payload = ObjComm.objhelper.UpdatePayload(MsgType.Proprietary_0x68.GetHashCode());
                // The Proprietary_0x68 type byte comes first, followed by the payload.
                List<byte> Illegal_Pkt = new List<byte>() { (byte)MsgType.Proprietary_0x68 };
                Illegal_Pkt.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.BASE, SectionID.SECTION_SEVEN, false, true, Illegal_Pkt);

                ObjComm.Pol_UserInteractions(TestAction.WAKEUP_REQUEST,CoilType.BASE);
                ObjComm.Pol_UserInteractions(TestAction.PRESENT_IN_ZONE, CoilType.BASE);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This snapshot is what ValidateTest searches for the DATA_TXN phase.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.POL, CoilType.BASE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bResult;
        }

        /// <summary>
        /// Grades only the first capture, and reports FATALERROR when the list is empty.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FATALERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bResult = false;
            try
            {
                // The packet report names the proprietary packet, and the timing sub-result has
                // the same name as in the ADT classes.
                QITestResult qitest1 = new QITestResult("TD_8_2_2 : Verify Proprietary 6 packet", 1);
                QITestResult qitest2 = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double dStartTime = 0.0;
                // Unlike the other three classes, this one looks for a DATA_TXN phase rather than
                // an ADT phase. Changing the phase type alters which captured section is searched.
                QIPhaseControl qipc_data_txn = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DATA_TXN, 0, 0, 0);
                if (qipc_data_txn != null)
                {
                    // Searches that DATA_TXN phase for the Proprietary_0x68 packet.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc_data_txn, MsgType.Proprietary_0x68);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qitest1.UpdateTestResult(TestResult.NI);
                        qitest1.UpdateTestDesc("Tester sent Prop/6 packet at " + Illegal_pkt.dStartTime.FormatTime(Units.SECONDS));
                        qITest.AddTest(qitest1);
                        //Tterminate
                        AssersionMsg PD_ON = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_TPR_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                        if (PD_ON != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitest2, PD_ON, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback to the first decoded MSG_PD_ON after the packet, used only
                            // when no assertion matched.
                            QIMsg PD_ON_FALLING_EDGE = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_PD_ON && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PD_ON_FALLING_EDGE != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitest2, PD_ON_FALLING_EDGE, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qitest2);
                    }
                    else
                    {
                        qitest1.UpdateTestResult(TestResult.FATALERROR);
                        // The description names a proprietary packet instead of an Auxiliary Data
                        // Transport packet, and the outcome is again fatal with no timing
                        // sub-result.
                        qitest1.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(qitest1);
                    }
                }
                else
                {
                    // Without a DATA_TXN phase, the helper check runs with the Proprietary_0x68
                    // message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitest1, qIvalidationhelper, MsgType.Proprietary_0x68.GetMsgLengthfromEnum());
                    qITest.AddTest(qitest1);
                }
            }
            catch (Exception ex)
            {
                // Exception handling matches the other classes: log with the test id and keep the
                // partial results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InfoTrace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Wait condition watching for Proprietary_0x68 to be posted, with the texts shown in the
        /// status prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement MsgCheck = new StatusMessageElement(MsgType.Proprietary_0x68, false, 1, MsgDecodedEnum.CheckMSgposting);
            MsgCheck.strReceivedExpData = "Tester sent Prop/6 data packet.";
            MsgCheck.strNotreceivedExpData = "Tester yet to send Prop/6 data packet, please adjust the coil!";
            elements.Add(MsgCheck);
            return new StatusMessage(elements, 1);
        }

    }
    #endregion
    #endregion

}
