/*
 * Runs and grades an MPP test that checks ASK packet preamble length in the ID, negotiation and
 * power transfer phases for two frequency groups, along with the load step, the stable operating
 * point, Vrect and Prect. ExecuteTestcase drives the tester through ObjComm between Start_Service
 * and Stop_Service. When the subtest is selected, it stores the captured messages as one
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest then passes the first stored helper to
 * ValidateSubTest, which walks phases and assertion messages in nested order and adds each
 * sub-result to the test's result object. ExecuteTestcase must run before ValidateTest, because
 * validation reads only what execution stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_requirements
{
    /// <summary>
    /// Implements iTestCase; the caller must set testCase first, because ExecuteTestcase and
    /// ValidateSubTest read its TestId and TestResultObject.
    /// </summary>
    public class TD_1_9_3_MPP_PTX_PHY_ASK_DEMOD_ASK_PREAMBLE_LONG : iTestCase
    {
        #region Private Declarations

        /// <summary>
        /// Created in the constructor; every tester step and every phase or assertion lookup goes
        /// through this object and its obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured data; ExecuteTestcase appends one helper per selected run, and
        /// ValidateTest reads only the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Public Declarations

        public QiDataResultsModel.TestCaseDetails testCase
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

        #endregion

        #region Constructor

        public TD_1_9_3_MPP_PTX_PHY_ASK_DEMOD_ASK_PREAMBLE_LONG()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Returns false on every path; what the run produced is the captured message set, not the
        /// return value. Stop_Service is reached whether or not the subtest is selected, so an
        /// unselected test still opens and closes the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            //Step1: Service mode start
            ObjComm.Start_Service(testCase.TestId);

            //Execute test steps and capture data only when subtest is selected for execution
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The same coil type goes to the test start, to the load coil prompt and, as the
                // literal LOAD_125X125, to the validation helper; changing one without the others
                // would tag the captured data with a different coil.
                CoilType applyLoad = CoilType.LOAD_125X125;

                //Step2 
                ObjComm.startTestCase_MPP(4, applyLoad, MPP_TestCase_Phase.ToBPT, true, true, null, 1, extmoreRamp: true);

                //Step3: Apply Load
                ObjComm.Pol_UserInteractions(TestAction.APPLY_BSUT_COIL, CoilType.BSUT_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.APPLY_LOAD_COIL, applyLoad);

                //Step4
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                //Validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRTX_MPP_BASELINE_LOAD, CoilType.LOAD_125X125));
            }

            //Stop - Issue STOP to tester
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Reads only qIvalidationhelpers[0]; with an empty list nothing is validated and the
        /// result object is left as it was. After ValidateSubTest has added the sub-results, the
        /// final UpdateTestResult passes the result object's own current TestResult back to it.
        /// Returns false on every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool Status = false;

            if (_qivalidation.Count > 0)
            {
                //Validate test with captured data
                ValidateSubTest(testCase.TestResultObject, (qIvalidationhelpers[0]));

                //Update final Testcase verdict
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            return Status;
        }



        /// <summary>
        /// Grades the captured data in nested order. Without a power transfer phase holding a
        /// control error, only PowerTransferRes is recorded, as UN. Otherwise the load step and the
        /// three first-group preamble checks follow. Only when that group's PT phase is found do
        /// the 360 kHz checks and the stable point, Vrect and Prect checks run. Each sub-result is
        /// added to testobj once it has a verdict. Returns false on every path.
        /// </summary>
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)

        {

            bool status = false;
            try
            {
                #region QITestResults declarations
                // Only PowerTransferRes is reported when the first power transfer phase is
                // missing; each of the others is added only on the branch that reaches it.
                QITestResult PowerTransferRes = new QITestResult("TD_1_9_3 : Establish communication with BSUT", 1);


                QITestResult Res_1 = new QITestResult("TD_1_9_3 : Verify power level 15W", 2);
                QITestResult Res_2 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 128Khz  ID Phases", 3);
                QITestResult Res_3 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 128Khz  NEG Phases", 4);
                QITestResult Res_4 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 128Khz  PT Phases", 5);
                QITestResult Res_5 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 360Khz ID Phases", 6);
                QITestResult Res_6 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 360Khz NEG Phases", 7);
                QITestResult Res_7 = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length in 360Khz PT Phases", 8);
                QITestResult Res_8 = new QITestResult("TD_1_9_3 : Verify power transfer reaches stable operating point", 9);
                QITestResult Res_9 = new QITestResult("TD_1_9_3 : Verify Vrect", 5);
                QITestResult Res_10 = new QITestResult("TD_1_9_3 : Verify Prect", 6);

                #endregion
                // This power transfer phase, searched from index 0 for a control error message,
                // gates every check below. Its messages are reused later to find the XCE packet.
                QIPhaseControl phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error);
                if (phase != null)
                {
                    #region EPTS Asserted at the end of CCE(single coil with Irect = 1050+ 21(2%)  =  1071 mA)

                    // Looks for the exact-load assertion set through Set_Exact_Irect, with 15000
                    // and -1 passed as given; an EPTS assertion later than it is what marks the
                    // load step as passed.
                    AppFrameWork.AssersionMsg Irect_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.Set_Exact_Irect, -1);
                    if (Irect_assertion != null)
                    {
                        // Find returns the first match in list order and requires a larger message
                        // index, so only an EPTS after the Irect assertion counts and an earlier
                        // one is ignored.
                        AppFrameWork.AssersionMsg EPTS_assertion = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.msgType == AppFrameWork.MsgType.EPTS);
                        if (EPTS_assertion != null)
                        {
                            Res_1.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Res_1, EPTS_assertion, "Load current changed 1071mA at " + StaticHelpers.FormatTime(Irect_assertion.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            Res_1.UpdateTestResult(TestResult.UN);
                            Res_1.UpdateTestDesc("Load ramp not complete to 1071mA");
                        }
                    }
                    else
                    {
                        Res_1.UpdateTestResult(TestResult.UN);
                        Res_1.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                    }

                    // Res_1 is added on every path under a found power transfer phase, either as
                    // PASS or as UN.
                    testobj.AddTest(Res_1);

                    #endregion

                    #region ASK Packets bits verification for Data Streams [REQ 4.3.2P55 & 4.3.3P22, 4.3.2P54, 4.3.2P53, 4.3.2P56, 4.3.2P57, 4.3.2P58, 4.3.3P18, 4.3.3P19]

                    // Verify the no.of preamble bits(0) in ASK packets
                    // Check ASK packets preamble length in ID, Negotiation & PT phases at Data Stream 1B_660#to_1200uS, 2B_600uS & 3B_300uS

                    //Get ID phase
                    QIPhaseControl IDphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Power_Transmitter_Data_Not_Available);
                    //Get 128KHZ Neg phase
                    QIPhaseControl Negphase128Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Power_Transmitter_Data_Not_Available);
                    //Get 128KHZ PT phase
                    QIPhaseControl PTphase128Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Command);

                    // These three phases are searched from index 0, so they are the first phase of
                    // each kind in the capture, and the result titles label them as the 128 kHz
                    // phases.
                    if (IDphase != null)
                    {
                        // The helper records the verdict, with 26 as the preamble value passed in
                        // every phase.
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(IDphase.qIMsgs, Res_2, 26);
                        testobj.AddTest(Res_2);
                    }
                    else
                    {
                        Res_2.UpdateTestResult(TestResult.UN);
                        Res_2.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(Res_2);
                    }

                    if (Negphase128Khz != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(Negphase128Khz.qIMsgs, Res_3, 26);
                        testobj.AddTest(Res_3);
                    }
                    else
                    {
                        Res_3.UpdateTestResult(TestResult.UN);
                        Res_3.UpdateTestDesc("128KHz Negotiation packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(Res_3);
                    }

                    // The 360 kHz ID and negotiation lookups start from this phase's index, so
                    // without it Res_4 is recorded as UN and Res_5 through Res_10 are never added.
                    if (PTphase128Khz != null)
                    {
                        #region Get 360 KHZ Phases
                        //Result from 128KHz PT phase
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PTphase128Khz.qIMsgs, Res_4, 26);
                        testobj.AddTest(Res_4);

                        //360KHz phases
                        //Get 360KHZ ID phase
                        QIPhaseControl IDphase360Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PTphase128Khz.index, 0, MsgType.Power_Transmitter_Data_Not_Available);
                        //Get 360KHZ Neg phase
                        QIPhaseControl Negphase360Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PTphase128Khz.index, 0, MsgType.Power_Transmitter_Data_Not_Available);
                        //Get 360KHZ PT phase
                        QIPhaseControl PTphase360Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error);



                        // The ID and negotiation lookups above start at the 128 kHz PT phase's
                        // index, so they select phases that come after it; the PT lookup starts at
                        // index 0 with a control error message.
                        if (IDphase360Khz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(IDphase360Khz.qIMsgs, Res_5, 26);
                            testobj.AddTest(Res_5);
                        }
                        else
                        {
                            Res_5.UpdateTestResult(TestResult.UN);
                            Res_5.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(Res_5);
                        }

                        if (Negphase360Khz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(Negphase360Khz.qIMsgs, Res_6, 26);
                            testobj.AddTest(Res_6);
                        }
                        else
                        {
                            Res_6.UpdateTestResult(TestResult.UN);
                            Res_6.UpdateTestDesc("360KHz Neg phase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(Res_6);
                        }
                        #endregion

                        // Everything in this branch depends on a 360 kHz PT phase; without it only
                        // Res_7 is recorded, as UN.
                        if (PTphase360Khz != null)
                        {
                            

                            #region Check for power level stable operating point phase [REQ 4.2.2.3P1(P27)]

                            bool status1 = false;
                            bool status2 = false;
                            double Vrect = 0;
                            double Irect = 0;
                            double Prect = 0;
                            double dur = 0;
                            double last_xcev_time = 0;

                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PTphase360Khz.qIMsgs, Res_7, 26);
                            testobj.AddTest(Res_7);

                            AppFrameWork.QIMsg XCEPkt = null;
                            // Takes the first EPTS assertion anywhere in the list, not just one
                            // after the Irect assertion that was used for Res_1.
                            AppFrameWork.AssersionMsg loadRamp = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.EPTS);

                            if (loadRamp != null)
                            {
                                // The xcevIdeal assertion must follow that EPTS by message index;
                                // if it is absent, Res_8 fails rather than being marked UN.
                                AppFrameWork.AssersionMsg ideal = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRamp.iMsgInd && x.msgType == AppFrameWork.MsgType.xcevIdeal);
                                if (ideal != null)
                                {
                                    // The XCE packet is taken from the first power transfer
                                    // phase's messages relative to the ideal assertion, and its
                                    // start time anchors the rectified-value measurement.
                                    XCEPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phase.qIMsgs, ideal);
                                    if (XCEPkt != null)
                                    {

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Res_8, XCEPkt, "Power level stable operating point found at " + StaticHelpers.FormatTime(XCEPkt.dStartTime, Units.SECONDS));
                                        Res_8.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(Res_8);

                                        // Fills Vrect, Irect and Prect, the time of the last xcev
                                        // and a duration; the Vrect and Prect results are mapped
                                        // to the window from last_xcev_time to last_xcev_time +
                                        // dur.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEPkt.dStartTime, out Vrect, out Irect, out Prect, out last_xcev_time, out dur);

                                        #region RectVoltage and Power is measured for REQ 4.1.4.1.1P1(P211[should be higher than P210]) & 4.1.4.1.4P1(P311[should be higher than P310]

                                        // The limit is inclusive: 13.7 passes and 13.69 fails. The
                                        // ##.### format shows 13.7 as "13.7V" and 13.69 as
                                        // "13.69V".
                                        if (Vrect >= 13.7)
                                            status1 = true;
                                        else
                                            status1 = false;

                                        Res_9.UpdateTestResult(status1 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Res_9, XCEPkt.GlobalPktIndex, last_xcev_time, last_xcev_time + dur, "Measured Vrect is " + Vrect.ToString("##.###") + "V, Limit [VRECT ≥ 13.7V]");
                                        testobj.AddTest(Res_9);



                                        // This limit is inclusive as well: a Prect of 14.6 passes
                                        // and 14.59 fails.
                                        if (Prect >= 14.6)
                                            status2 = true;
                                        else
                                            status2 = false;

                                        Res_10.UpdateTestResult(status2 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Res_10, XCEPkt.GlobalPktIndex, last_xcev_time, last_xcev_time + dur, "Measured Prect is " + StaticHelpers.FormatPower(Prect, Units.POWER) + ", Limit [Prect ≥ 14.6W]");
                                        testobj.AddTest(Res_10);
                                        #endregion

                                    }
                                    else
                                    {
                                        // A missing XCE packet or a missing ideal assertion both
                                        // fail Res_8, and Res_9 and Res_10 are then never added.
                                        Res_8.UpdateTestResult(TestResult.FAIL);
                                        Res_8.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                        testobj.AddTest(Res_8);
                                    }
                                }
                                else
                                {
                                    Res_8.UpdateTestResult(TestResult.FAIL);
                                    Res_8.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(Res_8);
                                }


                            }
                            else
                            {
                                // Without any EPTS assertion the stable point check is recorded as
                                // UN instead of FAIL, because the load step it depends on was not
                                // seen.
                                Res_8.UpdateTestResult(TestResult.UN);
                                Res_8.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(Res_8);

                            }
                            #endregion
                        }
                        else
                        {
                            Res_7.UpdateTestResult(TestResult.UN);
                            Res_7.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(Res_7);
                        }
                    }
                    else
                    {
                        Res_4.UpdateTestResult(TestResult.UN);
                        Res_4.UpdateTestDesc("128KHz PTphase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(Res_4);

                    }
                    #endregion
                }
                else
                {
                    PowerTransferRes.UpdateTestResult(TestResult.UN);
                    PowerTransferRes.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(PowerTransferRes);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation with a debug log entry; sub-results added before
                // it stay in testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return status;
        }

        #endregion
    }

    
   
}
