/*
 * Runs and grades one error-check test case: a tester is driven through a coil and load sequence
 * against a device under test, and the captured packets are then checked step by step.
 * ExecuteTestcase starts the tester service and prompts the operator. It then sends the start
 * request, moves the coils, waits for messages and stores one QIvalidationhelper snapshot in the
 * shared list. ValidateTest hands the first snapshot to ValidateTest1. That method checks, in
 * nested order, the voltage, the 250 mA and 500 mA loads, control error counts between milestones,
 * request and response pairs, authentication, the charge stop and error-mode ping timing.
 * ExecuteTestcase must run first, because the list it fills is the only state the grading reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using MessageBox = System.Windows.Forms.MessageBox;

namespace QiDataModelTPR.ZaldeTec.ErrorCheck
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, because both
    /// dereference testCase.TestId or testCase.TestResultObject without a null check.
    /// </summary>
    public class TD_10_8_Error_Check_TX_FOD_TC1 : iTestCase
    {
        /// <summary>
        /// Tester communication object behind the service start and stop, tester control, message
        /// waits and the packet lookups made through its objhelper. The constructor fills it, and
        /// the ObjComm setter can replace it before execution.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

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

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures to grade. ExecuteTestcase adds at most one entry per run, and
        /// ValidateTest reads only the element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_10_8_Error_Check_TX_FOD_TC1()
        {
            // Obtains the tester configuration object at construction, so ObjComm is usable even
            // when the host never calls the setter; false is passed as given.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list rather than null lets ValidateTest reach its Review
            // branch through Count when execution stored nothing, instead of throwing.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool testResult = false;
            // The service is opened under the test id here and closed with the same id at the end
            // of this method whether or not the case is selected, so start and stop stay paired;
            // 223 is passed as given.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the case is not selected, no capture is stored, and a later ValidateTest
            // reports Review with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Request bytes are handed unchanged to startTestCaseZaldeTec along with the coil
                // type and section selection.
                List<byte> ReqMsg = new List<byte>();
                ReqMsg.Add(0x02);
                ReqMsg.Add(0x03);

                // The operator prompt comes before the tester is started by the next call, so the
                // objects are expected to be in place when the sequence begins.
                FWAppObj.FWHost.ShowMessage("Keep two 100won[Korean coin] at the maximum coil position along with PP1A coil and click OK", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                ObjComm.startTestCaseZaldeTec(2, CoilType.PP1142, SectionID_PPDE_2_0.Section10_108, true, true, true, ReqMsg);
                // Coil insertion and removal are requested in this order with a WaitFor between
                // them; the trailing flags and the wait value are passed as given.
                ObjComm.Pol_UserInteractions(TestAction.InsertCoil, CoilType.PP_HS, true, true, false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.PP1142, true, true, false);

                // Waits through waitforvalidMsgs, counting from the current iFWmsupdateCount, with
                // the status elements from AddStatusMsgs, so the operator is told whether
                // communication has been established; 60 and 1200 are passed as given.
                ObjComm.waitforvalidMsgs(60, 1200, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far into one helper tagged with the default
                // subtest and the PP1142 coil. This entry is what ValidateTest later grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_Subtest, CoilType.PP1142));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testResult;
        }

        /// <summary>
        /// Grades the stored capture into testCase.TestResultObject. It must follow
        /// ExecuteTestcase, because it only reads what that method stored.
        /// </summary>
        public bool ValidateTest()
        {
            bool reslt = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, and any further entries are ignored.
                // ValidateTest1 adds its sub-results to the same result object that is passed in.
                reslt = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after the sub-tests were
                // added, rather than a value computed in this method.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list, from an unselected case or a capture that was never stored, is
                // reported as Review rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Review);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return reslt;
        }

        /// <summary>
        /// Checks the capture as a chain of gates. Each step runs only when the milestone it
        /// depends on was found, so the first missing milestone records Review and every later
        /// dependent check is left out of qITest. Sub-results are attached through qITest.AddTest
        /// as soon as each is decided.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool reslt = false;

            try
            {
                // All sub-result objects are created up front, but each is added to qITest only
                // when its branch is reached. A run that stops early therefore shows only the
                // results up to the missing milestone. The numbers are the identifiers passed to
                // QITestResult.
                QITestResult VLimit = new QITestResult("TD_10_8 : Regulate to 5.5V", 1);
                QITestResult Pkt250mA = new QITestResult("TD_10_8 : Switch load current to 250mA", 18);
                QITestResult Pkt500mA = new QITestResult("TD_10_8 : Switch load current to 500mA", 2);
                QITestResult PktCntrl250_500 = new QITestResult("TD_10_8 : Verify 10 consequent control error packets between Load", 19);
                QITestResult PktCnt500_28_0C = new QITestResult("TD_10_8 : Verify 10 consequent control error packets", 3);
                QITestResult RqPPTX = new QITestResult("TD_10_8 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult PPTX = new QITestResult("TD_10_8 : Verify PP_TX(0x02 0x01)", 5);
                QITestResult PktCntrl28_0C_Rqst_PPID = new QITestResult("TD_10_8 : Verify 10 consequent control error packets", 6);
                QITestResult Rqst_PPID = new QITestResult("TD_10_8 : Verify Request_PP_ID(0x28 0x01 0x00)", 7);
                QITestResult PPID = new QITestResult("TD_10_8 : Verify PP_ID(0x01 0xB0)", 8);
                QITestResult PktSig = new QITestResult("TD_10_8 : Verify Authentication", 16);
                QITestResult Chip = new QITestResult("TD_10_8 : Verify Chip Signature", 17);
                QITestResult Rqst_PPSET = new QITestResult("TD_10_8 : Verify Request_PP_SET(0x28 0x06 0x69)", 9);
                QITestResult PPSET = new QITestResult("TD_10_8 : Verify PP_SET(0x0A 0x96)", 10);
                QITestResult PktChrgStat = new QITestResult("TD_10_8 : Verify Charge stop/FOD packet", 11);

                QITestResult PktPngduration = new QITestResult("TD_10_8 : Verify Error mode Ping Duration", 14);
                QITestResult pkt_Pngintrvt = new QITestResult("TD_10_8 : Verify Error mode Ping Interval", 16);

                // Finds the contract phase holding a received message whose Received_Power_Value
                // field is 6. Most later lookups are limited to this phase's qIMsgs, while the
                // ping checks search the whole capture. A null phase means only VLimit is
                // reported.
                QIPhaseControl phase_Contrct = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_2_Contract, MsgType.RECEIVED, 6, MsgDecodedEnum.Received_Power_Value);

                if (phase_Contrct != null)
                {
                    // validateVR sets VLimit's outcome against 5.5 from the phase messages. VLimit
                    // is added whatever the outcome, but only PASS lets the load and packet checks
                    // run; any other outcome ends grading with nothing else added.
                    ObjComm.objhelper.validateVR(VLimit, phase_Contrct.qIMsgs, 5.5);
                    qITest.AddTest(VLimit, true);

                    if (VLimit.TestResult == TestResult.PASS)
                    {
                        // The 250 mA step accepts only an exact match, while the 500 mA step below
                        // also falls back to a range.
                        AssersionMsg msg250 = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);
                        if (msg250 != null)
                        {
                            Pkt250mA.UpdateTestResult(TestResult.PASS);
                            Pkt250mA.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(msg250.dStartTime, Units.mSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Pkt250mA, msg250.GlobalPktIndex, msg250.dStartTime, msg250.dStopTime);
                            qITest.AddTest(Pkt250mA, true);

                            AssersionMsg msg500 = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);
                            // When no exact 500 mA load is logged, a load between 490 and 510 mA
                            // is taken instead, so a logged 497 mA step counts as the 500 mA step.
                            if (msg500 == null)
                                msg500 = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510);

                            if (msg500 != null)
                            {
                                Pkt500mA.UpdateTestResult(TestResult.PASS);
                                Pkt500mA.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(msg500.dStartTime, Units.mSec));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Pkt500mA, msg500.GlobalPktIndex, msg500.dStartTime, msg500.dStopTime);
                                qITest.AddTest(Pkt500mA, true);

                                // Counts the contract-phase control error packets whose start time
                                // lies between the two load steps, both ends included. Tester
                                // assertion times are compared directly with packet times, which
                                // relies on both lists sharing one time base.
                                var cntrlpkts = phase_Contrct.qIMsgs.FindAll(x => (x.dStartTime >= msg250.dStartTime && x.dStartTime <= msg500.dStartTime && x.msgType == MsgType.Control_Error));

                                // Worked example: with 250 mA at 1.00 s, 500 mA at 3.00 s and
                                // packets every 0.25 s from 1.00 s to 3.00 s, nine packets fall in
                                // the window, giving Review rather than FAIL; ten or more would
                                // give PASS.
                                if (cntrlpkts.Count >= 10)
                                {
                                    PktCntrl250_500.UpdateTestResult(TestResult.PASS);
                                    PktCntrl250_500.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA");
                                    // The mapped timing runs from the first packet's start to the
                                    // last packet's stop in the window, under the first packet's
                                    // global index.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PktCntrl250_500, cntrlpkts.First().GlobalPktIndex, cntrlpkts.First().dStartTime, cntrlpkts.Last().dStopTime);
                                    qITest.AddTest(PktCntrl250_500, true);
                                }
                                else
                                {
                                    PktCntrl250_500.UpdateTestResult(TestResult.Review);
                                    PktCntrl250_500.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA");
                                    qITest.AddTest(PktCntrl250_500, true);
                                }

                                // Declared at this level so the Request_PP_ID branch below can
                                // test Prop280C for null after the Request_PP_TX branch has run.
                                QIMsg Prop280C = null;
                                QIMsg Prop2801 = null;

                                // 12 is 0x0C, the second byte named in the Request_PP_TX label. A
                                // null result gives RqPPTX Review and skips both its control error
                                // window and its response check.
                                Prop280C = ObjComm.objhelper.GetExpectedQIMessage(phase_Contrct.qIMsgs, MsgType.RECEIVED, MsgDecodedEnum.Received_Power_Value, 12);

                                if (Prop280C != null)
                                {
                                    // The second window runs from the 500 mA step to the
                                    // Request_PP_TX packet, both ends included, and uses the same
                                    // ten-packet rule as the first.
                                    var cntrlpkts_500_Prop280C = phase_Contrct.qIMsgs.FindAll(x => (x.dStartTime >= msg500.dStartTime && x.dStartTime <= Prop280C.dStartTime && x.msgType == MsgType.Control_Error));

                                    if (cntrlpkts_500_Prop280C.Count >= 10)
                                    {
                                        PktCnt500_28_0C.UpdateTestResult(TestResult.PASS);
                                        PktCnt500_28_0C.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Prop_28 0C");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(PktCnt500_28_0C, cntrlpkts_500_Prop280C.First().GlobalPktIndex, cntrlpkts_500_Prop280C.First().dStartTime, cntrlpkts_500_Prop280C.Last().dStopTime);
                                        qITest.AddTest(PktCnt500_28_0C, true);
                                    }
                                    else
                                    {
                                        PktCnt500_28_0C.UpdateTestResult(TestResult.Review);
                                        PktCnt500_28_0C.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Prop_28 0C");
                                        qITest.AddTest(PktCnt500_28_0C, true);
                                    }

                                    // The request itself passes as soon as it is found,
                                    // independent of the control error count recorded just above.
                                    RqPPTX.UpdateTestResult(TestResult.PASS);
                                    RqPPTX.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime(Prop280C.dStartTime, Units.mSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(RqPPTX, Prop280C.GlobalPktIndex, Prop280C.dStartTime, Prop280C.dStopTime);
                                    qITest.AddTest(RqPPTX, true);

                                    // Looks for the received response that follows Prop280C in the
                                    // contract phase. Verify_PPDE_2_0_Response then sets PPTX by
                                    // comparing that response with Prop_02_01, and a missing
                                    // response gives Review.
                                    QIMsg msg_RqPPTX = ObjComm.objhelper.GetQImessageResponse_PPDE(phase_Contrct.qIMsgs, MsgType.RECEIVED, Prop280C);

                                    if (msg_RqPPTX != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(msg_RqPPTX, MsgType.Prop_02_01, PPTX);
                                        qITest.AddTest(PPTX, true);
                                    }
                                    else
                                    {
                                        PPTX.UpdateTestDesc("Response message for Request_PPTX was not found.");
                                        PPTX.UpdateTestResult(TestResult.Review);
                                        qITest.AddTest(PPTX, true);
                                    }

                                }
                                else
                                {
                                    RqPPTX.UpdateTestResult(TestResult.Review);
                                    RqPPTX.UpdateTestDesc("Tester failed to send Request_PP_TX packet, verify the setup and rerun.");
                                    qITest.AddTest(RqPPTX, true);
                                }

                                // Request_PP_ID is searched whether or not Request_PP_TX was
                                // found. Its window below starts at the Request_PP_TX time and is
                                // empty when that was not found.
                                Prop2801 = ObjComm.objhelper.GetExpectedQIMessage(phase_Contrct.qIMsgs, MsgType.RECEIVED, MsgDecodedEnum.Received_Power_Value, 01);
                                if (Prop2801 != null)
                                {
                                    var cntrlpkts_280C_2801 = Prop280C == null ? new List<QIMsg>() : phase_Contrct.qIMsgs.FindAll(x => (x.dStartTime >= Prop280C.dStartTime && x.dStartTime <= Prop2801.dStartTime && x.msgType == MsgType.Control_Error));

                                    // The third window runs from Request_PP_TX to Request_PP_ID
                                    // under the same ten-packet rule. A run without Request_PP_TX
                                    // therefore records Review here, while Request_PP_ID itself
                                    // can still pass.
                                    if (cntrlpkts_280C_2801.Count >= 10)
                                    {
                                        PktCntrl28_0C_Rqst_PPID.UpdateTestResult(TestResult.PASS);
                                        PktCntrl28_0C_Rqst_PPID.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(PktCntrl28_0C_Rqst_PPID, cntrlpkts_280C_2801.First().GlobalPktIndex, cntrlpkts_280C_2801.First().dStartTime, cntrlpkts_280C_2801.Last().dStopTime);
                                        qITest.AddTest(PktCntrl28_0C_Rqst_PPID, true);
                                    }
                                    else
                                    {
                                        PktCntrl28_0C_Rqst_PPID.UpdateTestResult(TestResult.Review);
                                        PktCntrl28_0C_Rqst_PPID.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets");
                                        qITest.AddTest(PktCntrl28_0C_Rqst_PPID, true);
                                    }

                                    // Request_PP_ID passes on presence alone. Authentication, chip
                                    // signature, Request_PP_SET and the charge-stop steps are all
                                    // nested under this branch, so they run only when
                                    // Request_PP_ID was found.
                                    Rqst_PPID.UpdateTestResult(TestResult.PASS);
                                    Rqst_PPID.UpdateTestDesc("Tester sent Request_PP_ID at " + StaticHelpers.FormatTime(Prop2801.dStartTime, Units.mSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Rqst_PPID, Prop2801.GlobalPktIndex, Prop2801.dStartTime, Prop2801.dStopTime);
                                    qITest.AddTest(Rqst_PPID, true);

                                    QIMsg msg_RqPPID = ObjComm.objhelper.GetQImessageResponse_PPDE(phase_Contrct.qIMsgs, MsgType.RECEIVED, Prop2801);

                                    if (msg_RqPPID != null)
                                    {
                                        // The response is compared with Prop_02_00 to set the PPID
                                        // sub-result.
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(msg_RqPPID, MsgType.Prop_02_00, PPID);
                                        qITest.AddTest(PPID, true);
                                    }
                                    else
                                    {
                                        PPID.UpdateTestDesc("Response message for Request_PPID was not found.");
                                        PPID.UpdateTestResult(TestResult.Review);
                                        qITest.AddTest(PPID, true);
                                    }

                                    // Takes the first signature assertion in the tester log; later
                                    // ones are not examined, so that first entry alone decides
                                    // PASS or FAIL, and none found gives Review.
                                    AssersionMsg pktSig = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Signatute);

                                    if (pktSig != null)
                                    {
                                        if (pktSig.AuthPktType == Auth_Pkt_Type.Signatute && pktSig.AuthStat == Auth_Status.Valid)
                                        {
                                            PktSig.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(PktSig, pktSig.GlobalPktIndex, pktSig.dStartTime, pktSig.dStopTime);
                                            PktSig.UpdateTestDesc("Signature found in the Authentication sequence was Valid");
                                            qITest.AddTest(PktSig, true);
                                        }
                                        else
                                        {
                                            PktSig.UpdateTestResult(TestResult.FAIL);
                                            PktSig.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.");
                                            qITest.AddTest(PktSig, true);
                                        }
                                    }
                                    else
                                    {
                                        PktSig.UpdateTestResult(TestResult.Review);
                                        PktSig.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun");
                                        qITest.AddTest(PktSig, true);
                                    }


                                    // Searches the stream service's AuthMsgList rather than the
                                    // stored capture. The QITestResult passed in is a fresh object
                                    // that is never added to qITest, so only Chip reports this
                                    // step.
                                    AuthMsg test_Chip = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Key_Resp_Quavilor_PPDE_2_0, 0, false);


                                    if (test_Chip != null)
                                    {

                                        CertificateEngine cert = new CertificateEngine();

                                        // An empty element list gives FAIL with the same text as a
                                        // failed signature check, while a missing key response
                                        // gives Review instead.
                                        if (test_Chip.msgElements.Count > 0)
                                        {
                                            // Verification takes the payload bytes of three
                                            // decoded elements: public key x, public key y and the
                                            // key signature, each fetched by its MsgDecodedEnum
                                            // value.
                                            if (cert.VerifyQuavilorChipSignature(test_Chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipPubKey_x).PayloadBytes, test_Chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipPubKey_y).PayloadBytes, test_Chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipKey_Signature).PayloadBytes))
                                            {
                                                Chip.UpdateTestResult(TestResult.PASS);
                                                // Timing is mapped from the first message of the
                                                // authentication response.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(Chip, test_Chip.QiMsgs.First().GlobalPktIndex, test_Chip.QiMsgs.First().dStartTime, test_Chip.QiMsgs.First().dStopTime);
                                                Chip.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid");
                                                qITest.AddTest(Chip, true);
                                            }
                                            else
                                            {
                                                Chip.UpdateTestResult(TestResult.FAIL);
                                                Chip.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                qITest.AddTest(Chip, true);
                                            }
                                        }
                                        else
                                        {
                                            Chip.UpdateTestResult(TestResult.FAIL);
                                            Chip.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                            qITest.AddTest(Chip, true);
                                        }

                                    }
                                    else
                                    {
                                        Chip.UpdateTestResult(TestResult.Review);
                                        Chip.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.");
                                        qITest.AddTest(Chip, true);
                                    }


                                    QIMsg msg_RqPPSET = null;

                                    // 06 matches the 0x06 byte named in the Request_PP_SET label.
                                    // The charge-stop and ping checks run only when this request
                                    // is found.
                                    QIMsg Prop2806 = ObjComm.objhelper.GetExpectedQIMessage(phase_Contrct.qIMsgs, MsgType.RECEIVED, MsgDecodedEnum.Received_Power_Value, 06);
                                    if (Prop2806 != null)
                                    {
                                        Rqst_PPSET.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Rqst_PPSET, Prop2806.GlobalPktIndex, Prop2806.dStartTime, Prop2806.dStopTime);
                                        Rqst_PPSET.UpdateTestDesc("Tester sent Request_PP_SET message at " + StaticHelpers.FormatTime(Prop2806.dStartTime, Units.uSec));
                                        qITest.AddTest(Rqst_PPSET, true);

                                        msg_RqPPSET = ObjComm.objhelper.GetQImessageResponse_PPDE(phase_Contrct.qIMsgs, MsgType.RECEIVED, Prop2806);

                                        if (msg_RqPPSET != null)
                                        {
                                            // The response is compared with Prop_0A_96 to set
                                            // PPSET.
                                            ObjComm.objhelper.Verify_PPDE_2_0_Response(msg_RqPPSET, MsgType.Prop_0A_96, PPSET);
                                            qITest.AddTest(PPSET, true);
                                        }
                                        else
                                        {
                                            PPSET.UpdateTestDesc("Response message for Request_PPSET was not found.");
                                            PPSET.UpdateTestResult(TestResult.Review);
                                            qITest.AddTest(PPSET, true);
                                        }

                                        // Looks for the charge-stop packet in the contract phase
                                        // by message type, decoded field and the value 33, as
                                        // passed. When none is found, PktChrgStat gets Review and
                                        // no ping checks run.
                                        QIMsg msgChargeStat = ObjComm.objhelper.GetExpectedQIMessage(phase_Contrct.qIMsgs, MsgType.Prop_05_00, MsgDecodedEnum.SQ_Charge, 33);

                                        if (msgChargeStat != null)
                                        {
                                            PktChrgStat.UpdateTestDesc("DUT initiated Charge stop packet at " + StaticHelpers.FormatTime(msgChargeStat.dStartTime, Units.mSec));
                                            PktChrgStat.UpdateTestResult(TestResult.PASS);
                                            // The same object is set to FAIL further down when no
                                            // reset follows the charge stop.
                                            qITest.AddTest(PktChrgStat, true);


                                            // Searches the whole capture, not only the contract
                                            // phase, for the first DigitalAnalogReset whose
                                            // iMsgInd comes after the charge stop's. That reset is
                                            // taken as the sign that the device detached.
                                            QIMsg msg_PngOn = qIvalidationhelper.qIMsgs.Find(x => x.iMsgInd > msgChargeStat.iMsgInd && x.msgType == MsgType.DigitalAnalogReset);
                                            if (msg_PngOn != null)
                                            {
                                                // Collects the group of messages starting at the
                                                // charge stop's global index. The Stop_AUP idle
                                                // start and the digital ping start are both looked
                                                // for within this one group.
                                                List<QIMsg> Stpupd = ObjComm.objhelper.GetAttachDetach(qIvalidationhelper.qIMsgs, msgChargeStat.GlobalPktIndex);

                                                QIMsg msgStpupd = ObjComm.objhelper.GetQImessage(Stpupd, true, MsgType.Stop_AUP, MsgCategory.IDLE_START);

                                                if (msgStpupd != null)
                                                {
                                                    QIMsg msgdigiping = ObjComm.objhelper.GetQImessage(Stpupd, true, MsgType.DigitalAnalogReset, MsgCategory.DIGITAL_PING_START);

                                                    if (msgdigiping != null)
                                                    {
                                                        // Get50perStabletime measures from the Stop_AUP idle
                                                        // start to the digital ping start. Times are in
                                                        // seconds, as the 100 ms limit text shows: 0.085
                                                        // passes, while exactly 0.100 fails because the
                                                        // comparison is strict.
                                                        double inactiveTime = ObjComm.objhelper.Get50perStabletime(msgStpupd, msgdigiping);

                                                        if (inactiveTime < 0.1)
                                                            PktPngduration.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            PktPngduration.UpdateTestResult(TestResult.FAIL);
                                                        PktPngduration.UpdateTestDesc("Error mode Ping Duration is " + StaticHelpers.FormatTime(inactiveTime, Units.mSec) + ", Measured at: " + StaticHelpers.FormatTime(msgStpupd.dStartTime, Units.mSec) + ", Limit [<100ms]");

                                                        qITest.AddTest(PktPngduration, true);

                                                    }
                                                    else
                                                    {
                                                        PktPngduration.UpdateTestResult(TestResult.Review);
                                                        PktPngduration.UpdateTestDesc("BSUT could not initiate Digital Ping, verify capture and re-run if required.");
                                                        qITest.AddTest(PktPngduration, true);
                                                    }
                                                }
                                                else
                                                {
                                                    PktPngduration.UpdateTestResult(TestResult.Review);
                                                    PktPngduration.UpdateTestDesc("BSUT could not initiate Digital Ping, verify capture and re-run if required.");
                                                    qITest.AddTest(PktPngduration, true);
                                                }


                                                // The next group is taken from the last message of
                                                // the first group. The ping interval is then the gap
                                                // from the start of that last message to the start
                                                // of the next group's first message.
                                                List<QIMsg> LastSetStpupd = ObjComm.objhelper.GetAttachDetach(qIvalidationhelper.qIMsgs, Stpupd.Last().GlobalPktIndex);

                                                // Fewer than two messages in that next group give
                                                // Review instead of a measurement.
                                                if (LastSetStpupd.Count > 1)
                                                {
                                                    // Worked example: the first group's last message at
                                                    // 5.200 s and the next group's first at 5.450 s give
                                                    // 0.250 s, above 0.2, so PASS; exactly 0.2 gives
                                                    // FAIL.
                                                    double PingInterval = LastSetStpupd.First().dStartTime - Stpupd.Last().dStartTime;

                                                    if (PingInterval > 0.2)
                                                        pkt_Pngintrvt.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        pkt_Pngintrvt.UpdateTestResult(TestResult.FAIL);
                                                    pkt_Pngintrvt.UpdateTestDesc("Measured Ping interval is " + StaticHelpers.FormatTime(PingInterval, Units.mSec));

                                                    qITest.AddTest(pkt_Pngintrvt, true);
                                                }
                                                else
                                                {
                                                    pkt_Pngintrvt.UpdateTestResult(TestResult.Review);
                                                    pkt_Pngintrvt.UpdateTestDesc("BSUT could not initiate atleast two digital pings, Verify the setup and rerun.");
                                                    qITest.AddTest(pkt_Pngintrvt, true);
                                                }

                                            }
                                            else
                                            {
                                                PktChrgStat.UpdateTestResult(TestResult.FAIL);
                                                PktChrgStat.UpdateTestDesc("BSUT Failed to detach after Charge Stop packet.");
                                                qITest.AddTest(PktChrgStat, true);
                                            }

                                        }

                                        else
                                        {
                                            PktChrgStat.UpdateTestDesc("DUT failed to initiate Charge stop/FOD packet after inserting the FO#1.");
                                            PktChrgStat.UpdateTestResult(TestResult.Review);
                                            qITest.AddTest(PktChrgStat, true);
                                        }

                                    }
                                    else
                                    {
                                        Rqst_PPSET.UpdateTestDesc("Tester failed to initiate Request_PP_SET message ,verify the setup and rerun.");
                                        Rqst_PPSET.UpdateTestResult(TestResult.Review);
                                        qITest.AddTest(Rqst_PPSET, true);
                                    }

                                }
                                else
                                {
                                    Rqst_PPID.UpdateTestResult(TestResult.Review);
                                    Rqst_PPID.UpdateTestDesc("Tester failed to send Request_PP_ID packet, verify the setup and rerun.");
                                    qITest.AddTest(Rqst_PPID, true);
                                }
                            }
                            else
                            {
                                Pkt500mA.UpdateTestResult(TestResult.Review);
                                Pkt500mA.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.");
                                qITest.AddTest(Pkt500mA, true);
                            }
                        }
                        else
                        {
                            Pkt250mA.UpdateTestResult(TestResult.Review);
                            Pkt250mA.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.");
                            qITest.AddTest(Pkt250mA, true);
                        }
                    }

                }
                else
                {
                    VLimit.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.");
                    VLimit.UpdateTestResult(TestResult.Review);
                    qITest.AddTest(VLimit, true);
                }

            }
            catch (Exception e)
            {
                // Any exception ends grading early. It is logged with the test id, results already
                // added to qITest stay in place, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevDebug, testCase.TestId + " --> ValidateTest()" + e);
            }
            return reslt;
        }


        /// <summary>
        /// Builds the status list shown while waiting for messages: one element that watches for
        /// Control_Error packets, with the operator texts for the received and not-yet-received
        /// cases. A new StatusMessage is built on every call; 10 is passed as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessage = new List<StatusMessageElement>();
            statusMessage.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.BeaconPkt, null) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });

            return new StatusMessage(statusMessage, 10);
        }

    }
}
