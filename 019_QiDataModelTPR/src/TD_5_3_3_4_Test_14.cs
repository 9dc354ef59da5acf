using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Threading;

namespace QiDataModelTPR
{
    namespace QITestCases
    {

        public class TD_5_3_3_4_Test_14 : iTestCase
        {
            /// <summary>
            /// Tester communication object from the static GetTesterCommCfgObject; all tester calls
            /// here use it, and the ObjComm property can replace it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            /// <summary>
            /// Must be set through testCase before ExecuteTestcase, which reads its TestId and
            /// result object.
            /// </summary>
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Filled by ExecuteTestcase and read by ValidateTest, which validates only the entry
            /// at index 0.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;

            #region Constrcuter
            public TD_5_3_3_4_Test_14()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                _qivalidation = new List<QIvalidationhelper>();
            }
            #endregion
            #region Public
            #region Properties

            public TestCaseDetails testCase
            {
                get
                {
                    return testObj;
                }
                set
                {
                    testObj = value;
                }
            }

            public QI_TesterCommCfg ObjComm
            {
                get
                {
                    return m_ObjComm;
                }
                set
                {
                    m_ObjComm = value;
                }
            }

            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }
                set
                {
                    _qivalidation = value;
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Execution of 5.3.3.4_14(Timing of packets in ID/Cfg and Power Transfer phase)
            /// </summary>
            /// <returns></returns>
            public bool ExecuteTestcase()
            {
                bool _result = false;
                // Start_Service and the closing Stop_Service bracket the run for this TestId,
                // selected or not.
                ObjComm.Start_Service(testObj.TestId);

                // When the case is not selected no messages are stored, so ValidateTest later
                // reports an Error for the empty list.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region 5.3.3.4_#14
                    string StrTesterinstructions14_1 = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase with Control Error Packets  ," +
                        Environment.NewLine + "Update FAIL Either if not entered into Power Transfer Phase else PASS";
                    string StrPassInstructions14_1 = "FAIL if BSUT not entered into Power Transfer Phase with atleast 3 Control Error Packets having value 0's else Pass";
                    ObjComm.WaitFor(500);
                    ObjComm.StartTestCase(13,5);
                    ObjComm.Pol_UserInteractions(TestAction.TestInit);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.TestMonitor);

                    // Waits for the Control Error message described by AddStatusMsgs14, up to the
                    // three-minute delay; afterwards the shared skip flag decides whether the case
                    // is marked SKIPPED.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs14());
                    if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }

                    // Stored even after a skip, so ValidateTest finds an entry and turns SKIPPED
                    // into NE.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI, CoilType.MP_A1));
                    #endregion
                }
                ObjComm.Stop_Service(testObj.TestId);
                return _result;
            }

            /// <summary>
            /// Validation of testcase 5_3_3_4_14 (3rd ID/Cfg Phase timing)
            /// </summary>
            /// <returns></returns>
            public bool ValidateTest()
            {
                bool _result = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    //For Subtest 5-------------------------------------------
                    QITestResult SubTest5 = testCase.TestResultObject;
                    // A skipped run becomes NE and none of the packet checks run.
                    if (SubTest5.TestResult == TestResult.SKIPPED)
                    {
                        SubTest5.TestResult = TestResult.NE;
                    }
                    else
                    {
                        // Later entries in the list, from repeated ExecuteTestcase calls, are
                        // never validated.
                        ValidateSubtest5(SubTest5, qIvalidationhelpers[0]);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }


                return _result;
            }

            /// <summary>
            /// Validate Subtest #14
            /// </summary>
            /// <param name="testobj"></param>
            /// <param name="QipktData"></param>
            /// <returns></returns>
            public bool ValidateSubtest5(QITestResult testobj, QIvalidationhelper QipktData)
            {
                // Creates seven child results numbered 1 to 7 and adds them to testobj as 1.a,
                // 1.b, 1.c, 1.d, 1.e, 1.f, then 3.
                bool _result = false;
                /* Check the packets in ID/config Phase*/
                QITestResult SubTest5_1_1 = new QITestResult("5.3.3.4_#14(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping",1);
                QITestResult SubTest5_1_2 = new QITestResult("5.3.3.4_#14(1.b): 11 bit Preamble checking",2);
                QITestResult SubTest5_1_3 = new QITestResult("5.3.3.4_#14(1.c): Signal strength packet as first packet",3);
                QITestResult SubTest5_1_4 = new QITestResult("5.3.3.4_#14(1.d) : Verifying Identification Packet",4);
                QITestResult SubTest5_1_5 = new QITestResult("5.3.3.4_#14(1.e) : Verifying Configuration Packet", 5);
                QITestResult SubTest5_1_6 = new QITestResult("5.3.3.4_#14(1.f) : Verify Time Tstart", 6);
                QITestResult SubTest5_3= new QITestResult("5.3.3.4_#14(3) : Verify Power Transfer phase",7);

                QIMsg signalpktCnfPhase=null;
                QIMsg IdpktIDCnfPhase1=null;
                QIMsg IdpktIDCnfPhase2 = null;
                
                // Everything below depends on finding a power-transfer phase; without one, only
                // 1.a is added, as an Error.
                QIPhaseControl Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 3);
                /*Verifying Test1.a*/
                if (Phase != null)
                {
                    // Steps back from the power-transfer phase to the ping phase before it, where
                    // 1.a and the Signal Strength packet are checked.
                    Phase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, Phase.index);
                    signalpktCnfPhase = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.PT, 1);
                    m_ObjComm.objhelper.ValidatepingPhase(SubTest5_1_1, Phase);
                    testobj.AddTest(SubTest5_1_1, true);

                    /*Check the signal strength packet as first packet Test1.c*/
                    IdpktIDCnfPhase1 = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Signal_Strength, 1);
                    // IdpktIDCnfPhase1 holds the first Signal Strength packet of the ping phase;
                    // its stop time starts the Tstart interval.
                    if (IdpktIDCnfPhase1 != null)
                    {
                        SubTest5_1_3.UpdateTestResult(TestResult.PASS);
                        // When present, the result is tied to the packet's global index and its
                        // own start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest5_1_3, IdpktIDCnfPhase1.GlobalPktIndex, IdpktIDCnfPhase1.dStartTime, IdpktIDCnfPhase1.dStopTime);
                    }
                    else
                    {
                        SubTest5_1_3.UpdateTestResult(TestResult.Error);
                        SubTest5_1_3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);

                    }

                    // From the ping phase's index, finds the identification/configuration phase
                    // whose packets 1.b, 1.d, 1.e and 1.f check; IdpktIDCnfPhase2 takes its first
                    // Identification packet.
                    Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Phase.index, 2);
                    /*Check the 11 bit preamble Test1.b*/
                    IdpktIDCnfPhase2 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1);
                    m_ObjComm.objhelper.ValidatePreamble(SubTest5_1_2, Phase, 11);

                    testobj.AddTest(SubTest5_1_2, true);
                    // Result 1.c was decided above but is added after 1.b so the entries stay in
                    // numbered order.
                    testobj.AddTest(SubTest5_1_3, true);


                    #region Test_3_Part1
                    /*Verifying Identification packet for BSUT Test1.d*/

                    m_ObjComm.objhelper.VerifyIdentificationPacket(SubTest5_1_4, ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1), 0);

                    /*Verifying Configuration  packet ID/CFG Phase for BSUT Test1.e*/
                    /*Validating the parameter values for configuration packet*/
                    m_ObjComm.objhelper.VerifyConfigurationPacket(SubTest5_1_5, ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Configuration, 1), -1, -1, 0, 1, 3, 255);
                    // 1.d and 1.e are added only after both packet checks have run.
                    testobj.AddTest(SubTest5_1_4, true);
                    testobj.AddTest(SubTest5_1_5, true);
                    #endregion

                    if (IdpktIDCnfPhase2 != null && IdpktIDCnfPhase1!=null)
                    {
                        // Tstart is the Identification packet's header start minus the Signal
                        // Strength packet's stop; 0.5000 s to 0.5152 s gives 0.0152 s, inside
                        // 14.75–15.25 ms, so PASS, while 0.5140 s gives 0.014 s and Error.
                        double Tstart = IdpktIDCnfPhase2.dStartheaderTime - IdpktIDCnfPhase1.dStopTime;
                        if (Tstart < 0.01475 || Tstart > 0.01525) SubTest5_1_6.UpdateTestResult(TestResult.Error);
                        else SubTest5_1_6.UpdateTestResult(TestResult.PASS);

                        SubTest5_1_6.UpdateTestDesc("Measured T_start between Signal Strength to Configuration packet is :" + StaticHelpers.FormatTime(Tstart, Units.MILLI) + " Limit [14.75ms ~ 15.25ms]", -1);
                        // Ties the result to the Signal Strength packet's index and the two times
                        // bounding Tstart.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest5_1_6, IdpktIDCnfPhase1.GlobalPktIndex, IdpktIDCnfPhase1.dStopTime, IdpktIDCnfPhase2.dStartheaderTime);

                        testobj.AddTest(SubTest5_1_6, true);
                    }

                    else
                    {
                        SubTest5_1_6.UpdateTestResult(TestResult.Error);
                        SubTest5_1_6.UpdateTestDesc("TPR unable to send Identification or configuration packet, verify setup and re-run again.", -1);
                        testobj.AddTest(SubTest5_1_6, true);
                    }


                    /*Check Power Transfer phase*/
                    Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 3);
                    // Repeats the power-transfer lookup from the start with the same arguments; a
                    // missing phase is a FAIL for subtest 3.
                    if (Phase != null )
                    {
                       SubTest5_3.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        SubTest5_3.UpdateTestResult(TestResult.FAIL);
                        SubTest5_3.UpdateTestDesc("BSUT couldnot transmitt at least 3 control error packets",-1);
                    }
                    testobj.AddTest(SubTest5_3, true);
                }
                else
                {
                    // Without the anchoring power-transfer phase, no other subtest is evaluated or
                    // added.
                    SubTest5_1_1.UpdateTestResult(TestResult.Error);
                    SubTest5_1_1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase, verify setup and re-run", -1);
                    testobj.AddTest(SubTest5_1_1, true);
                    return _result;
                }

                return _result;
            }

            /// <summary>
            /// Configuration of Status Messages
            /// </summary>
            /// <returns></returns>
            public StatusMessage AddStatusMsgs14()
            {
                // Builds the single condition the wait in ExecuteTestcase watches for, a Control
                // Error message, with the texts shown when it has and has not arrived.
                List<StatusMessageElement> sme = new List<StatusMessageElement>();
                StatusMessageElement smeMessage8 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.AssersionAndData);
                smeMessage8.strReceivedExpData = "Tester entered Power Transfer Phase.";
                smeMessage8.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
                sme.Add(smeMessage8);


                return new StatusMessage(sme, 3);
            }

            #endregion


            #endregion
        }
    }
}
