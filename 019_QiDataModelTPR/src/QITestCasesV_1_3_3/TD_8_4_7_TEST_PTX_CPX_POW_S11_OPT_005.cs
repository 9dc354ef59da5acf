/*
 * Runs one tester session that sends a payload starting with 0x28 and then grades the captured
 * message trace in three subtests. ExecuteTestcase starts the service and the tester. It prompts
 * the operator for ping and coil placement, waits for the status messages listed by AddStatusMsgs,
 * and stores the captured messages as a QIvalidationhelper in the shared list. ValidateTest reads
 * the first stored helper. Its overload finds the negotiation phase holding an RP/0 packet, then
 * looks back from it for the calibration and identification-and-configuration phases. Results go
 * into testCase.TestResultObject, so testCase must be set before either method runs.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    internal class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_005 : iTestCase
    {
        #region variables
        /// <summary>
        /// Tester connection taken from GetTesterCommCfgObject in the constructor; all tester calls
        /// in this class go through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned from outside through testCase and null until then; both ExecuteTestcase and
        /// ValidateTest read its TestId or TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, while ValidateTest grades only the
        /// element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion variables
        #region Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Properties
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnStatus = false;

            // Start_Service and Stop_Service bracket the run and are called even when the test
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {

                // The payload is the byte 0x28 followed by whatever bytes UpdatePayload returns
                // for that same byte.
                List<byte> temppayload = new List<byte>();
                temppayload.Add(0x28);
                temppayload.AddRange(ObjComm.objhelper.UpdatePayload(0x28)); //set deafults
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(); //this function to be called to know the internal test identification

                //Start Test case
                ObjComm.StartTestCase_V_1_3(53, CoilType.PRI_SR, SectionID.Sec_10, false, false, temppayload, false, -1, true);

                // For Ping
                ObjComm.Pol_UserInteractions(TestAction.Pinging, CoilType.NoneNFC);
                ObjComm.WaitFor(500);
                //For PT Phase
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.PRI_SR);
                // The current iFWmsupdateCount is passed as the starting count, and the watched
                // messages come from AddStatusMsgs, so the operator prompts above happen before
                // this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages gathered during the run are wrapped with the BBTest subtest and PRI_SR
                // coil and kept for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BBTest, CoilType.PRI_SR));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnStatus;
        }

        public bool ValidateTest()
        {
            bool blnStatus = false;
            // An empty list means no trace was captured, for example because the case was not
            // selected; the overall result then becomes NA with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                blnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its subtests, the object's current TestResult is
                // passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnStatus;
        }

        /// <summary>
        /// Builds three subresults with indexes 0 to 2 and adds them to qITest. The calibration and
        /// identification checks run only after an RP/0 packet is found; otherwise only the RP/0
        /// result is added, as FAIL.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Status = false;
            try
            {

                QITestResult phaseResult = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult subtest1 = new QITestResult("TD_8_4_7 : Verify PROP/2e Packet", 1);
                QITestResult minorversioncheck = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);

                // Looks for a negotiation phase containing RP_0; null means the trace never
                // reached that point.
                QIPhaseControl RP_0sentphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTransfer_Type.NotApplicable, 0, MsgType.RP_0);
                if (RP_0sentphase != null)
                {
                    //1.Verify RP/0 packet
                    phaseResult.UpdateTestResult(TestResult.PASS);
                    // PASS is already set before this lookup and is replaced with FAIL below when
                    // the phase holds no RP_0 packet.
                    QIMsg powertransferpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(RP_0sentphase, MsgType.RP_0);
                    if (powertransferpkt != null)
                    {
                        // The "0.##" format keeps at most two decimals, so a start time of 12.3456
                        // reads as 12.35.
                        phaseResult.UpdateTestDesc("Tester sent RP/0 packet at " + powertransferpkt.dStartTime.ToString("0.##"));
                        qITest.AddTest(phaseResult, true);

                        //2.Verify correcteness of PROP/2e packets
                        QIPhaseControl Cal_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, RP_0sentphase.index);
                        // The calibration phase is searched relative to the RP/0 phase's index, so
                        // only a phase that came before RP/0 counts.
                        if (Cal_Phase != null)
                        {
                            var matchingPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Cal_Phase.qIMsgs, MsgType.PROP_40);
                            // Three or more PROP_40 packets pass; two packets give NA rather than
                            // FAIL, with the description "Tester sent 2 PROP/2e packets".
                            if (matchingPackets.Count >= 3)
                            {
                                subtest1.UpdateTestResult(TestResult.PASS);
                                // Attaches the first matching packet's index to the subtest and
                                // uses its start time as both timing values.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subtest1, matchingPackets.First().GlobalPktIndex, matchingPackets.First().dStartTime, matchingPackets.First().dStartTime);
                            }
                            else
                                subtest1.UpdateTestResult(TestResult.NA);

                            // The packet count is written in both the PASS and NA cases.
                            subtest1.UpdateTestDesc("Tester sent " + matchingPackets.Count.ToString() + " PROP/2e packets");
                        }
                        else
                        {
                            subtest1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            subtest1.UpdateTestResult(TestResult.NA);
                        }
                        qITest.AddTest(subtest1, true);

                        //3.Verify Identification Phase packet
                        QIPhaseControl configphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, RP_0sentphase.index);
                        if (configphase != null)
                        {
                            // Find returns null when the phase has no Identification message, and
                            // that value is still passed to VerifyIdentificationPacket together
                            // with minorversioncheck.
                            QIMsg IDpacket = configphase.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                            ObjComm.objhelper.VerifyIdentificationPacket(minorversioncheck, IDpacket);
                        }
                        else
                        {
                            minorversioncheck.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            minorversioncheck.UpdateTestResult(TestResult.NA);
                        }
                        qITest.AddTest(minorversioncheck, true);

                    }
                    else
                    {
                        // Overrides the PASS set before the packet lookup.
                        phaseResult.UpdateTestResult(TestResult.FAIL);
                        phaseResult.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(phaseResult, true);
                    }
                }
                else
                {
                    // Without a phase holding RP/0, only the RP/0 subresult is added, as FAIL.
                    phaseResult.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    phaseResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(phaseResult, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; subresults already
                // added to qITest stay, and later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return Status;
        }

        /// <summary>
        /// Lists the two messages the wait in ExecuteTestcase watches for: SIA as element 1 and
        /// PROP_40 as element 2. Each has the operator text shown when it is received and while it
        /// is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stselements = new List<StatusMessageElement>();
            StatusMessageElement pingStatus = new StatusMessageElement(MsgType.SIA, false, 1);
            pingStatus.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pingStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stselements.Add(pingStatus);

            StatusMessageElement ptpropStatus = new StatusMessageElement(MsgType.PROP_40, false, 2);
            ptpropStatus.strReceivedExpData = "Tester sent Prop/2e data packet.";
            ptpropStatus.strNotreceivedExpData = "Tester yet to send Prop/2e data packet, please adjust the coil!";
            stselements.Add(ptpropStatus);
            return new StatusMessage(stselements, 2);
        }
    }
}
