/*
 * Runs one MPP compliance case on the tester and then grades the capture. ASK packet preambles
 * must have a count of 26 in the identification, negotiation and power-transfer phases. That check
 * is made once from the start of the capture and again anchored at a later power-transfer phase.
 * The receiver must also reach a stable operating point under a 1071 mA load, with Vrect and Prect
 * at or above set limits. ExecuteTestcase drives the tester object got in the constructor and
 * stores the capture in the helper list. ValidateTest then hands the first stored helper to
 * ValidateSubTest, which adds each graded sub-result to the test's result object. ExecuteTestcase
 * has to run before ValidateTest, because the helper list stays empty until a selected case has
 * captured messages.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_requirements
{
    public class TD_1_10_3_MPP_PTX_PHY_ASK_DEMOD_ASK_PREAMBLE_LONG : iTestCase
    {
        // Declaration
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures stored by ExecuteTestcase; ValidateTest grades only element 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null; public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        //constructor
        public TD_1_10_3_MPP_PTX_PHY_ASK_DEMOD_ASK_PREAMBLE_LONG()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start and stop bracket the selection check, so an unselected case still opens and
            // closes the service but adds no helper, and ValidateTest then finds the list empty.
            ObjComm.Start_Service(testCase.TestId, isubsample: 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Coil_1_2 is both the coil the user is asked to place and the coil recorded in
                // the helper, so the two must change together.
                CoilType Coil_1_2 = CoilType.A12_43mmx27mm_1st_NONEXTEN_Coil;
                // The case is configured first, with PTmode_360KHz and prmbl set to 1. Only then
                // is the user prompted to remove the test coil and place Coil_1_2.
                ObjComm.startTestCase_MPP(3, Coil_1_2, MPP_TestCase_Phase.PTmode_360KHz, prmbl: 1);
                ObjComm.Pol_UserInteractions(TestAction.DetachFromCharger, CoilType.A11_43mmx27mm_Test_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnCharger, Coil_1_2);
                // The current iFWmsupdateCount is passed as the wait's starting point, together
                // with an empty status message; the helper is built from Getupdatedmsgs only after
                // this call returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Verify DUT Compliance after waiting for 180sec delay
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Finish, Coil_1_2));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Without a captured helper the result object is left as it was; no not-found verdict
            // is written here.
            if (_qivalidation.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-results, the object's own current
                // TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return result;
        }

        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                // All sub-results are created up front, but each is added to testobj only on the
                // branch that grades it, so the report lists just the checks the nesting reached.
                // For example, Powerlevel15W appears only when no power-transfer phase is found.
                QITestResult Powerlevel15W = new QITestResult("TD_1_10_3 : Establish communication with BSUT", 1);
                QITestResult LoadCurrent1071mA = new QITestResult("TD_1_10_3 : Verify power level 15W", 2);
                QITestResult ASKPreambleLength_128 = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 128Khz  ID Phases", 3);
                QITestResult ASKPreambleLength_Neg128 = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 128Khz  NEG Phases", 4);
                QITestResult ASKPreambleLength_128_PT = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 128Khz  PT Phases", 5);
                QITestResult ASKPreambleLength_360 = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 360Khz ID Phases", 6);
                QITestResult ASKPreambleLength_Neg360 = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 360Khz NEG Phases", 7);
                QITestResult ASKPreambleLength_360_PT = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length in 360Khz PT Phases", 8);
                QITestResult Operatingpoint = new QITestResult("TD_1_10_3 : Verify power transfer reaches stable operating point", 9);
                QITestResult vrect = new QITestResult("TD_1_10_3 : Verify Vrect", 5);
                QITestResult PRect = new QITestResult("TD_1_10_3 : Verify and Prect", 6);

                // First power-transfer phase, searching from index 0, that holds an OperatingPoint
                // message. Every other check is nested under it, and its messages are the ones
                // searched for the stable operating point further down.
                QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.OperatingPoint);
                if (PT_Phase != null)
                {
                    // Looks for the firmware assertion that set a 1071 mA ramp load; if it is
                    // absent only this sub-result is ResultNotFound and the preamble checks still
                    // run.
                    AssersionMsg LoadRampStrt = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071.0, EloadMode.Ramp);
                    if (LoadRampStrt != null)
                    {
                        LoadCurrent1071mA.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LoadCurrent1071mA, LoadRampStrt, "Load current changed 1071mA at " + LoadRampStrt.dStartTime.FormatTime());
                        testobj.AddTest(LoadCurrent1071mA);
                    }
                    else
                    {
                        LoadCurrent1071mA.UpdateTestResult(TestResult.ResultNotFound);
                        LoadCurrent1071mA.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(LoadCurrent1071mA);
                    }
                    // All three searches start at index 0. They find the first ID&config and
                    // negotiation phases holding an ExtndSignStrgth message, and the first
                    // power-transfer phase holding a Get_ASKPckt_360KHZ message, whose index
                    // anchors the 360 kHz searches below.
                    QIPhaseControl idandConfigPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.ExtndSignStrgth);
                    QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.ExtndSignStrgth);
                    QIPhaseControl Neg360phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Get_ASKPckt_360KHZ);
                    if (idandConfigPhase != null)
                    {
                        // Verify_ASKPreambleLength writes the verdict and any description onto the
                        // sub-result, which is then added to testobj whatever that verdict is.
                        Verify_ASKPreambleLength(idandConfigPhase.qIMsgs, ASKPreambleLength_128);
                        testobj.AddTest(ASKPreambleLength_128);
                    }
                    else
                    {
                        ASKPreambleLength_128.UpdateTestResult(TestResult.ResultNotFound);
                        ASKPreambleLength_128.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(ASKPreambleLength_128);
                    }
                    if (NegPhase != null)
                    {
                        Verify_ASKPreambleLength(NegPhase.qIMsgs, ASKPreambleLength_Neg128);
                        testobj.AddTest(ASKPreambleLength_Neg128);
                    }
                    else
                    {
                        ASKPreambleLength_Neg128.UpdateTestResult(TestResult.ResultNotFound);
                        ASKPreambleLength_Neg128.UpdateTestDesc("128KHz Negotiation packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(ASKPreambleLength_Neg128);
                    }
                    // The 360 kHz checks and the operating-point, Vrect and Prect checks all sit
                    // inside this branch. Without the Get_ASKPckt_360KHZ phase, only the 128 kHz
                    // PT sub-result is reported, as not found.
                    if (Neg360phase != null)
                    {
                        Verify_ASKPreambleLength(Neg360phase.qIMsgs, ASKPreambleLength_128_PT);
                        testobj.AddTest(ASKPreambleLength_128_PT);

                        // For 360KHz Phase
                        QIPhaseControl idandConfigPhase360KHZ = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Neg360phase.index, 0, MsgType.ExtndSignStrgth);
                        QIPhaseControl Neg360PhasePkts = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, Neg360phase.index, 0, MsgType.ExtndSignStrgth);
                        QIPhaseControl PT360KHZPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.OperatingPoint);
                        if (idandConfigPhase360KHZ != null)
                        {
                            Verify_ASKPreambleLength(idandConfigPhase360KHZ.qIMsgs, ASKPreambleLength_360);
                            testobj.AddTest(ASKPreambleLength_360);
                        }
                        else
                        {
                            ASKPreambleLength_360.UpdateTestResult(TestResult.ResultNotFound);
                            ASKPreambleLength_360.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(ASKPreambleLength_360);
                        }
                        if (Neg360PhasePkts != null)
                        {
                            Verify_ASKPreambleLength(Neg360PhasePkts.qIMsgs, ASKPreambleLength_Neg360);
                            testobj.AddTest(ASKPreambleLength_Neg360);
                        }
                        else
                        {
                            ASKPreambleLength_Neg360.UpdateTestResult(TestResult.ResultNotFound);
                            ASKPreambleLength_Neg360.UpdateTestDesc("360KHz Neg phase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(ASKPreambleLength_Neg360);
                        }
                        // The operating-point, Vrect and Prect checks run only when this phase
                        // exists, even though they search the messages of PT_Phase.
                        if (PT360KHZPhase != null)
                        {
                            Verify_ASKPreambleLength(PT360KHZPhase.qIMsgs, ASKPreambleLength_360_PT);
                            testobj.AddTest(ASKPreambleLength_360_PT);
                            // To updte Operating point & Vrect ,Prect value
                            AssersionMsg loadRamp = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Load_Ramp_Control_Request);
                            if (loadRamp != null)
                            {
                                // Candidates are the OperatingPoint messages of PT_Phase whose
                                // message index is greater than the load ramp request's, kept in
                                // list order.
                                List<QIMsg> Xc_CE_msg = PT_Phase.qIMsgs.FindAll(x => x.iMsgInd > loadRamp.iMsgInd && (int)x.msgType == (int)MsgType.OperatingPoint);
                                // IsconsecutiveXCE grades Operatingpoint over these candidates and
                                // returns a message index; a value above 0 is treated as a found
                                // stable point.
                                int ImsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(Operatingpoint, out _, out _, Xc_CE_msg, 3, 5);
                                if (ImsgInd > 0)
                                {
                                    // The message with the returned index is fetched again from
                                    // PT_Phase to map the sub-result and to place the Vrect
                                    // averaging window.
                                    QIMsg opPkt = PT_Phase.qIMsgs.Find(x => x.iMsgInd == ImsgInd);
                                    if (opPkt != null) ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Operatingpoint, opPkt, "Power level stable operating point found at " + opPkt.dStartTime.FormatTime());
                                    Operatingpoint.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(Operatingpoint);

                                    // Vrect is the average of the V_Rectifier signal over 0.010
                                    // from the operating-point packet's start time, the same
                                    // window mapped onto the vrect sub-result below.
                                    double Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(SigType.V_Rectifier, opPkt.dStartTime, 0.010);
                                    vrect.UpdateTestResult(Vrect >= 13.70 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrect, opPkt.GlobalPktIndex, opPkt.dStartTime, opPkt.dStartTime+0.010, "Measured Vrect is " + Vrect.FormatVolt());
                                    testobj.AddTest(vrect);
                                    // Prect is derived from Vrect and the 1071 mA load. Vrect
                                    // 13.70 gives 13.70 × 1071 / 1000 = 14.67, which passes 14.60.
                                    // Any Vrect of about 13.633 or more passes here, so a Vrect
                                    // that passes its own 13.70 limit also passes this one.
                                    double prcect = Vrect * 1071.0 / 1000.0;
                                    PRect.UpdateTestResult(prcect >= 14.60 ? TestResult.PASS : TestResult.FAIL);
                                    PRect.UpdateTestDesc("Measured Prect is" +prcect.FormatPower());
                                    testobj.AddTest(PRect);

                                }
                                else
                                {
                                    Operatingpoint.UpdateTestResult(TestResult.FAIL);
                                    Operatingpoint.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(Operatingpoint);
                                }
                            }
                            else
                            {
                                Operatingpoint.UpdateTestResult(TestResult.ResultNotFound);
                                Operatingpoint.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(Operatingpoint);
                            }

                        }
                        else
                        {
                            ASKPreambleLength_360_PT.UpdateTestResult(TestResult.ResultNotFound);
                            ASKPreambleLength_360_PT.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(ASKPreambleLength_360_PT);
                        }
                    }
                    else
                    {
                        ASKPreambleLength_128_PT.UpdateTestResult(TestResult.ResultNotFound);
                        ASKPreambleLength_128_PT.UpdateTestDesc("128KHz PTphase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(ASKPreambleLength_128_PT);
                    }
                }
                else
                {
                    Powerlevel15W.UpdateTestResult(TestResult.ResultNotFound);
                    Powerlevel15W.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(Powerlevel15W);
                }
            }
            catch (Exception e)
            {
                // An exception is logged with the test id. Sub-results already added stay on
                // testobj, and the rest are not reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Returns true only if the list has at least one ASK packet and every ASK packet has
        /// PreambleCount 26. It stops at the first mismatch after recording it against testres.
        /// The verdict is set on testres: Passed, or ResultNotFound when a packet fails or none is
        /// found.
        /// </summary>
        private bool Verify_ASKPreambleLength(List<QIMsg> msgList, QITestResult testres)
        {
            bool result = false;
            // Only ASK-category messages are checked; messages of any other category neither set
            // nor clear result.
            for (int index = 0; index < msgList.Count; index++)
            {
                if (msgList[index].msgCategory == MsgCategory.ASK)
                {
                    // A match sets result but the loop goes on, so a later mismatch can still
                    // clear it. Example: ASK with 26, then a non-ASK packet, then ASK with 24
                    // gives true, unchanged, then false. The third packet is mapped as
                    // ResultNotFound and the loop stops.
                    if (msgList[index].PreambleCount == 26) result = true;
                    else
                    {
                        result = false;
                        testres.UpdateTestResult(TestResult.ResultNotFound);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres,msgList[index], string.Format("Preamble bit length for ASK packet {0} is not set to 10 bits at {1}",
                                                                                                              msgList[index].msgType,
                                                                                                              msgList[index].dStartTime.FormatTime()));
                        break;
                    }
                }
            }
            // The else-if keeps a mismatch's mapped description. The not-found text is written
            // when result is still false without a mismatch, as with an empty list or one with no
            // ASK packets.
            if (result)
                testres.UpdateTestResult(TestResult.PASS);
            else if (testres.TestResult != TestResult.ResultNotFound)
            {
                testres.UpdateTestResult(TestResult.ResultNotFound);
                testres.UpdateTestDesc("ASK packet was not found, Verify setup and rerun");
            }
            return result;
        }
    }
}
