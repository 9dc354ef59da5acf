/*
 * Runs one MPP power transmitter test that captures an Extended Data Stream session and then
 * grades the capture. ExecuteTestcase drives the tester through negotiation, power transfer and a
 * target load, and stores the captured messages as a validation helper. ValidateTest passes the
 * first stored helper to ValidateSubTest. ValidateSubTest walks a chain of phase and packet
 * lookups in which each step needs the one before it. It records load stability, the
 * authentication exchanges and the gap between consecutive SED/ADE packets (Tdts) as child
 * results.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Fills the execute and validate hooks of TCExecutionAbstract; state passes between them only
    /// through qIvalidationhelpers, which ExecuteTestcase fills and ValidateTest reads.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_DTS_TIMING : TCExecutionAbstract
    {
        /// <summary>
        /// No checks run before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always reports ready, so execution is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Runs the capture only when the ESDF configuration enables signature verification;
        /// otherwise it fails the test at once and records no helper. Returns the local result,
        /// which this method never changes from false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // TryExtractEsdfValue reads the flag as a bool, so execution proceeds only when it is
            // true.
            bool canProceed = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Signature_Verification_Flag);
            if (canProceed)
            {
                // The service starts before the selection check so that the later Stop_Service
                // call always has a matching start, whether or not the test is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // An unselected test still starts and stops the service but adds no helper, so
                // ValidateTest later reports Manual for it.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPPflat;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.Neg_CPx, true, true, null, 0, 0, false, true, -1);
                    // The order matters: power transfer starts first, and then the target load is
                    // applied on the same coil type that the test case used.
                    ObjComm.Pol_UserInteractions(TestAction.Start_PowerTransferPhase, CoilType.None, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Apply_Target_Load, coilType, true, true, false);
                    // Blocks until the message count is updated, so Getupdatedmsgs below returns
                    // the messages from this run.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);//update the validation count
                    // This single helper is the only input that ValidateTest reads, and it is read
                    // at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // This path sets Fail directly and adds no helper, so any later ValidateTest would
                // also add a Manual result for the missing capture.
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return result;
        }

        /// <summary>
        /// Only the first helper is validated. With none present the test becomes Manual, and the
        /// local result stays false on both paths.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if(qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return result;
        }

        /// <summary>
        /// Each check depends on the one before it: negotiation phase, then EDS packet, then EDS
        /// response, then power transfer phase. The first missing item adds one Manual or Fail
        /// child and stops the chain. Any exception is logged and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                // Each result is created with testCase.depth plus an offset. A child is added to
                // testobj only on the branch that uses it, so a run shows a subset of these
                // results.
                QITestResult NegotiationPhase_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                   " : Verify negotiation phase", testCase.depth);
                QITestResult ValidateEDS_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                      " : Verify EDS packet with response", testCase.depth+3);
                QITestResult PowerTransferPhase_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                       " : Verify power transfer phase", testCase.depth + 1); 
                QITestResult GetCertificate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                   " : Validate Get_Certificate ", testCase.depth + 5);
                QITestResult CertificateTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                              " : Validate Certificate ", testCase.depth + 5);
                QITestResult ChallengeTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                             " : Validate CHALLENGE ", testCase.depth + 5);
                QITestResult AuthChallengeTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                 " : Validate CHALLENGE_AUTH ", testCase.depth + 5);
                QITestResult Validate_Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                           " : Verify Tdts timing", testCase.depth +5);
                QITestResult Validate_Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                           " : Verify control stability", testCase.depth + 3);
                // The authentication messages are filtered once here and shared by all four
                // authentication checks below.
                List<AuthMsg> authmsgs = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                // Looks for a Power_Control_Protocol phase that holds an Enabled_Data_Streams
                // message. The EDS packet and its response are then searched only inside this
                // phase's messages.
                QIPhaseControl negPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Control_Protocol, 0, 0, MsgType.Enabled_Data_Streams, 0);
                if (negPhase != null)
                {

                    //negotiation phase was found at 360kHz
                    QIMsg QIPktEDS = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.Enabled_Data_Streams, MsgDecodedEnum.EDS_1_1, -1);
                    if (QIPktEDS != null)
                    {
                        // Verify_EDS writes its own outcome into ValidateEDS_Test before the
                        // response is looked up. If no response is found, the Fail set below
                        // overrides that outcome.
                        ObjComm.obj_MPPhelper.Verify_EDS(ValidateEDS_Test, QIPktEDS, 2);
                        QIMsg EDSResponse = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(negPhase.qIMsgs, QIPktEDS);
                        if (EDSResponse != null)
                        {
                            // The EDS result is added only once a response exists, and it then
                            // keeps the outcome that Verify_EDS gave it.
                            testobj.AddTest(ValidateEDS_Test);

                            //EDS response was found after EDS , verify negotiation phase passed
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_PTx, negPhase.index, 0, MsgType.MPP_RPP, 0);
                            // The power transfer phase is searched from negPhase.index onward, so
                            // a phase located before negotiation is not used.
                            if (MPP_PT_Phase != null)
                            {
                                //power transfer phase
                                //Validate power stablisation time
                                //1) 5W, 
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.MPP_Ramp_End);
                                if (loadrampEnd != null)
                                {
                                    // The V_Ideal assertion is accepted only after Ramp_End. A
                                    // V_Ideal from before the load was applied would not count.
                                    AssersionMsg vIdealAssersion = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_V_Ideal && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (vIdealAssersion != null)
                                    {
                                        //get last XCE packet before vrect Ideal assertion
                                        QIMsg last_XCE_pkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, vIdealAssersion);
                                        if (last_XCE_pkt != null)
                                        {
                                            //measure stable operating point & time
                                            double pCollected = 0, xcePktIND = 0, vrect = 0, settlingTime = 0;
                                            // GetMin_Max_PowerTolerance overwrites minLimit after
                                            // GetStableRectifiedValues_during_XCE has set it, so
                                            // the comparison uses the tolerance limit. cnt is not
                                            // read afterward.
                                            double minLimit, cnt;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(last_XCE_pkt.dStartTime, out minLimit, out xcePktIND, out pCollected, out vrect, out settlingTime);
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out minLimit, out cnt);
                                            // A collected power at or below the limit gives
                                            // Manual, not Fail. Only the earlier missing-event
                                            // branches fail this check.
                                            if (pCollected > minLimit)
                                                Validate_Test2.UpdateTestResult(TestResult.PASS);
                                            else
                                                Validate_Test2.UpdateTestResult(TestResult.MANUAL);
                                            // The value returned in vrect is used as the start of
                                            // the mapped span, and settlingTime is added to it to
                                            // get the end. The description uses the same value as
                                            // its time.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Validate_Test2, last_XCE_pkt.GlobalPktIndex, vrect, vrect + settlingTime, (Validate_Test2.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + vrect.FormatTime());
                                        }
                                        else
                                        {
                                            // When no XCE packet is found, nothing can be
                                            // measured, so the result is Manual instead of Fail.
                                            Validate_Test2.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            Validate_Test2.UpdateTestResult(TestResult.MANUAL);
                                        }
                                    }
                                    else
                                    {
                                        // Ramp_End was present but no later V_Ideal assertion was
                                        // seen, so the load never settled.
                                        Validate_Test2.UpdateTestResult(TestResult.FAIL);
                                        Validate_Test2.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    // Without a Ramp_End inside the power transfer phase, the
                                    // target load is treated as not applied.
                                    Validate_Test2.UpdateTestResult(TestResult.FAIL);
                                    Validate_Test2.UpdateTestDesc("Target load was not applied.");
                                }
                                // The stability result is added on every branch under the found
                                // power transfer phase. The four authentication checks and the
                                // Tdts check then follow in a fixed order.
                                testobj.AddTest(Validate_Test2);
                                // Each authentication validator writes into its own result, which
                                // is added right after the call. The extra arguments pass through
                                // unchanged to the helper.
                                ObjComm.obj_MPPhelper.validateGet_Certificate(authmsgs, GetCertificate, 0, false);
                                testobj.AddTest(GetCertificate);
                                ObjComm.obj_MPPhelper.validate_Certificate(authmsgs, CertificateTest, -1, true);
                                testobj.AddTest(CertificateTest);
                                ObjComm.obj_MPPhelper.validate_Challenge(authmsgs, ChallengeTest, 0, false);
                                testobj.AddTest(ChallengeTest);
                                ObjComm.obj_MPPhelper.validate_Auth_Challenge(authmsgs, AuthChallengeTest);
                                testobj.AddTest(AuthChallengeTest);

                                //SDADT timing
                                 List<QIMsg> tdtsList = ObjComm.obj_MPPhelper.filterQimsgWithSADT(QIPktData.qIMsgs.FindAll(x => x.iMsgInd > negPhase.qIMsgs.Last().iMsgInd&& x.IsTesterMsg==false), MsgType.SED, MsgType.ADE, false);
                                // The list contains only DUT-sent packets that come after the last
                                // negotiation phase message, kept by filterQimsgWithSADT for the
                                // SED and ADE types. verifyTDTS expects them in capture order.
                                verifyTDTS(tdtsList,Validate_Test1);
                                testobj.AddTest(Validate_Test1);
                            }
                            else
                            {
                                // This result is added only here, so a run that finds the power
                                // transfer phase never shows it.
                                PowerTransferPhase_Test.UpdateTestResult(TestResult.MANUAL);
                                PowerTransferPhase_Test.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(PowerTransferPhase_Test);
                            }
                        }
                        else
                        {
                            // An EDS packet was sent but no response was found, so the transmitter
                            // is failed.
                            ValidateEDS_Test.UpdateTestResult(TestResult.FAIL);
                            ValidateEDS_Test.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(ValidateEDS_Test);
                        }
                    }
                    else
                    {
                        // No EDS_1_1 packet was found from the receiver side, so the setup is at
                        // fault rather than the transmitter. The result is Manual.
                        ValidateEDS_Test.UpdateTestResult(TestResult.MANUAL);
                        ValidateEDS_Test.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(ValidateEDS_Test);
                    }
                }
                else
                {
                    // The whole chain depends on this phase, so no other child is added on this
                    // branch.
                    NegotiationPhase_Test.UpdateTestResult(TestResult.MANUAL);
                    NegotiationPhase_Test.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(NegotiationPhase_Test);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops validation at the point reached. Children added before it
                // stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            // The method returns false on every path shown; outcomes go through the result
            // objects.
            return result;
        }
        /// <summary>
        /// Checks every adjacent pair of the time-ordered SED/ADE list against the 5000 ms limit.
        /// Fewer than two packets give no pair to measure, so they give Manual.
        /// </summary>
        public void verifyTDTS(List<QIMsg> tdtsList, QITestResult itest)
        {
            // tDtsTime and the two single-packet variables are not read later in this method.
            double tDtsTime = 0;
            QIMsg sdcqimsg = null;
            QIMsg sdtqimsg = null;
            // Fail marks that the first over-limit pair has been mapped. Later failures then only
            // append to the description.
            bool Fail=false;
            // Holds each adjacent pair that is within the limit, as two-element lists, in capture
            // order. getExpectedSequence searches these pairs.
            List<List<QIMsg>> valList = new List<List<QIMsg>>();
            // With zero or one packet there is no gap to measure, so the result is Manual and no
            // measurement is recorded.
            if(tdtsList.Count<2)
            {
                itest.UpdateTestResult(TestResult.MANUAL);
                itest.UpdateTestDesc("Insufficient SADC & SADT packet was found, verify setup and rerun");
            }
            else
            {
                for (int i = 0; i < tdtsList.Count; i++)
                {
                    if (i + 1 < tdtsList.Count)
                    {
                        // dStartTime is in seconds, so the limit of 5 matches the 5000 ms in the
                        // text. For example, packets at 10.0 s and 15.5 s give res = 5.5, which
                        // fails.
                        var res = tdtsList[i + 1].dStartTime - tdtsList[i].dStartTime;
                        // A gap of exactly 5 s passes, because only a strictly greater gap fails.
                        if (res > 5) //5000ms
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            // For example, with times 10.0, 16.0 and 22.0, the first pair is
                            // mapped with its packet index. The second pair only adds a
                            // description line. Both set Fail.
                            if (Fail == false)
                            {
                                Fail = true;
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, tdtsList[i].GlobalPktIndex, tdtsList[i].dStartTime, tdtsList[i + 1].dStartTime, string.Format("Measured Tdts is {0} from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", (res).FormatTime(), tdtsList[i].msgType, tdtsList[i].dStartTime.FormatTime(), tdtsList[i + 1].msgType, tdtsList[i + 1].dStartTime.FormatTime()));
                            }
                            else
                                itest.UpdateTestDesc(string.Format("Measured Tdts is {0} from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", (res).FormatTime(), tdtsList[i].msgType, tdtsList[i].dStartTime.FormatTime(), tdtsList[i + 1].msgType, tdtsList[i + 1].dStartTime.FormatTime()));
                        }
                        else
                        {
                            // Only passing pairs are stored, so the reported sequences below never
                            // include an over-limit gap.
                            List<QIMsg> qIList = new List<QIMsg>();
                            qIList.Add(tdtsList[i]);
                            qIList.Add(tdtsList[i+1]);
                            valList.Add(qIList);
                        }
                    }
                }
                // Any failing pair has already set the result to Fail, so this block runs only
                // when every pair passed.
                if (itest.TestResult != TestResult.FAIL)
                {
                    // Fail can only be false here, so this always sets Pass.
                    itest.UpdateTestResult(Fail==false ? TestResult.PASS : TestResult.FAIL);
                    // Looks for the first passing pair of each ordering: SED then ADE, ADE then
                    // ADE, ADE then SED, and SED then SED. A missing ordering returns an empty
                    // list and is skipped below.
                    List<QIMsg> SDCADTL = getExpectedSequence(valList, MsgType.SED, MsgType.ADE);
                    List<QIMsg> SDADTD = getExpectedSequence(valList, MsgType.ADE, MsgType.ADE);
                    List<QIMsg> SDADTDL = getExpectedSequence(valList, MsgType.ADE, MsgType.SED);
                    List<QIMsg> SDCADTLL = getExpectedSequence(valList, MsgType.SED, MsgType.SED);

                    // Only the SED-then-ADE pair gets a packet mapping. The other three orderings
                    // add description text only, and all four record a measurement.
                    if(SDCADTL.Count>1)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest,SDCADTL[0].GlobalPktIndex, SDCADTL[0].dStartTime, SDCADTL[1].dStartTime, string.Format("Measured Tdts is {0}  from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", ((SDCADTL[1].dStartTime - SDCADTL[0].dStartTime).FormatTime()), SDCADTL[0].msgType, SDCADTL[0].dStartTime.FormatTime(), SDCADTL[1].msgType, SDCADTL[1].dStartTime.FormatTime()));
                        // Converts seconds to milliseconds. For example, 10.0 s to 12.0 s gives
                        // 2000 ms, which is recorded as a milli time delta with the first packet's
                        // start time as its key.
                        var timeDelta = (SDCADTL[1].dStartTime - SDCADTL[0].dStartTime) * 1000;
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tdts, SDCADTL[0].dStartTime.ToString(), timeDelta, Measurement_Unit.Time_Delta, Measurement_Unit_Prefix.milli));
                    }
                    // The same report and measurement as above, for an ADE followed by an ADE.
                    if (SDADTD.Count > 1)
                    {
                        itest.UpdateTestDesc(string.Format("Measured Tdts is {0} from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", ((SDADTD[1].dStartTime - SDADTD[0].dStartTime).FormatTime()), SDADTD[0].msgType, SDADTD[0].dStartTime.FormatTime(), SDADTD[1].msgType, SDADTD[1].dStartTime.FormatTime()));
                        var timeDelta = (SDADTD[1].dStartTime - SDADTD[0].dStartTime) * 1000;
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tdts, SDADTD[0].dStartTime.ToString(), timeDelta, Measurement_Unit.Time_Delta, Measurement_Unit_Prefix.milli));
                    }
                    // The same report and measurement, for an ADE followed by an SED.
                    if (SDADTDL.Count > 1)
                    {
                        itest.UpdateTestDesc(string.Format("Measured Tdts is {0} from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", ((SDADTDL[1].dStartTime - SDADTDL[0].dStartTime).FormatTime()), SDADTDL[0].msgType, SDADTDL[0].dStartTime.FormatTime(), SDADTDL[1].msgType, SDADTDL[1].dStartTime.FormatTime()));
                        var timeDelta = (SDADTDL[1].dStartTime - SDADTDL[0].dStartTime) * 1000;
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tdts, SDADTDL[0].dStartTime.ToString(), timeDelta, Measurement_Unit.Time_Delta, Measurement_Unit_Prefix.milli));
                    }
                    // The same report and measurement, for an SED followed by an SED.
                    if (SDCADTLL.Count > 1)
                    {
                        itest.UpdateTestDesc(string.Format("Measured Tdts is {0} from {1} {2} to {3} {4}, Limit: tdts ≤ 5000ms ", ((SDCADTLL[1].dStartTime - SDCADTLL[0].dStartTime).FormatTime()), SDCADTLL[0].msgType, SDCADTLL[0].dStartTime.FormatTime(), SDCADTLL[1].msgType, SDCADTLL[1].dStartTime.FormatTime()));                    
                        var timeDelta = (SDCADTLL[1].dStartTime - SDCADTLL[0].dStartTime) * 1000;
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tdts, SDCADTLL[0].dStartTime.ToString(), timeDelta, Measurement_Unit.Time_Delta, Measurement_Unit_Prefix.milli));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first stored pair whose first and second types match ms1 and ms2, scanning
        /// in capture order. If nothing matches, it returns a new empty list, so callers only need
        /// to check Count.
        /// </summary>
        public List<QIMsg> getExpectedSequence(List<List<QIMsg>> packets, MsgType ms1, MsgType ms2)
        {
            foreach (List<QIMsg> qIList in packets)
            {
                if (qIList.Count > 1)
                {
                    // && binds tighter than ||. A type matches when it equals ms1, or when isS_ADT
                    // is true for both the packet type and ms1.
                    if (ms1 == qIList[0].msgType || ObjComm.obj_MPPhelper.isS_ADT(qIList[0].msgType) && ObjComm.obj_MPPhelper.isS_ADT(ms1))
                    {
                        if (ms2 == qIList[1].msgType || ObjComm.obj_MPPhelper.isS_ADT(qIList[1].msgType) && ObjComm.obj_MPPhelper.isS_ADT(ms2))
                        {
                            // Returns the stored list itself, so callers read the two packets of
                            // that pair directly.
                            return qIList;
                        }
                    }
                }
            }
            // An empty list makes each caller's Count > 1 check skip that ordering.
            return new List<QIMsg>();
        }
    }
}
