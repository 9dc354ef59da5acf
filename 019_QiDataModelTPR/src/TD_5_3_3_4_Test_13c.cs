using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Threading;
using System.Windows.Forms;

namespace QiDataModelTPR
{
    namespace QITestCases
    {
         
        public class TD_5_3_3_4_Test_13c : iTestCase
        {
            /// <summary>
            /// Tester communication object taken from the static GetTesterCommCfgObject in the
            /// constructor; every tester call in this class goes through it, and the ObjComm
            /// property can replace it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            /// <summary>
            /// Test case details supplied through testCase; they must be set before
            /// ExecuteTestcase, which reads their TestId and result object.
            /// </summary>
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Captured message sets, appended by ExecuteTestcase and read by ValidateTest, which
            /// uses only the entry at index 0.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;

            #region Constrcuter
            public TD_5_3_3_4_Test_13c()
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
            /// Execution of 5.3.3.4_13c(Timing of packets)
            /// </summary>
            /// <returns></returns>
            public bool ExecuteTestcase()
            {
                bool _result = false;              
                // Start_Service here and Stop_Service at the end bracket the run for this TestId;
                // Stop_Service runs whether or not the case is selected.
                ObjComm.Start_Service(testObj.TestId);

                // An unselected case stores no messages, so a later ValidateTest finds the helper
                // list empty and reports an Error.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region 5.3.3.4_#13(c)
                    string StrTesterinstructions13c1 = "Monitor Picoscope application and measure Tcountlow to 50% stable value of BSUT .," + 
                        Environment.NewLine + "Update Measured values.";
                    string StrPassInstructions13c1 = "Updated Measured Tcountlow Time";
                    double Tcountlow = 0;
                    ObjComm.WaitFor(500);
                    ObjComm.StartTestCase(13,4);
                    ObjComm.Pol_UserInteractions(TestAction.TestInit);
                    ObjComm.WaitFor(500);

                    ObjComm.Pol_UserInteractions(TestAction.TestMonitor);

                    // Blocks until the status message built by AddStatusMsgs13c is satisfied or
                    // the three-minute delay from QITimingParameters runs out; the shared
                    // CommonHelper.IsSkip_testCase flag is read right after to mark the case
                    // SKIPPED.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs13c());
                    if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }

                    // The captured messages are stored even for a skipped run, so ValidateTest
                    // still finds an entry and turns SKIPPED into NE instead of reporting an
                    // Error.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI, CoilType.MP_A1));

                    #endregion
                }
                ObjComm.Stop_Service(testObj.TestId);
                return _result;
            }

            /// <summary>
            /// Validation of testcase 5_3_3_4_13c (Timing of packets)
            /// </summary>
            /// <returns></returns>
            public bool ValidateTest()
            {
                // Reports through the case's result object: SKIPPED becomes NE without any packet
                // checks, otherwise the child results are added by ValidateSubtest4.
                bool _result = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    //For Subtest 4-------------------------------------------
                    QITestResult SubTest4 = testCase.TestResultObject;
                    if (SubTest4.TestResult == TestResult.SKIPPED)
                    {
                        SubTest4.TestResult = TestResult.NE;
                    }
                    else
                    {
                        // Only the first captured set is validated; entries added by repeated
                        // ExecuteTestcase calls are ignored.
                        ValidateSubtest4(SubTest4, qIvalidationhelpers[0]);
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
            /// Validate Subtest #13(c)
            /// </summary>
            /// <param name="testobj"></param>
            /// <param name="QipktData"></param>
            /// <param name="Tcountlow"></param>
            /// <returns></returns>
            public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper QipktData,double Tcountlow=-1)
            {
                // Builds eight child results numbered 1 to 8, fills each from the phases found in
                // the capture, and attaches them to testobj in the order 1.a, 1.b, 1.c, 1.d, 1.e,
                // 1.f, 1.g, then 3.
                bool _result = false;
               /* Check the packets in ID/config Phase*/
                QITestResult SubTest4_1_1 = new QITestResult("5.3.3.4_#13(c)(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping",1);
                QITestResult SubTest4_1_2 = new QITestResult("5.3.3.4_#13(c)(1.b): 11 bit Preamble checking",2);
                QITestResult SubTest4_1_3 = new QITestResult("5.3.3.4_#13(c)(1.c): Signal strength packet as first packet",3);
                QITestResult SubTest4_1_4 = new QITestResult("5.3.3.4_#13(c)(1.d) : Verifying Identification Packet",4);
                QITestResult SubTest4_1_5 = new QITestResult("5.3.3.4_#13(c)(1.e) : Verifying PowerControl Holdoff time Packet",5);
                QITestResult SubTest4_1_6 = new QITestResult("5.3.3.4_#13(c)(1.f) : Verifying Configuration Packet", 6);
                QITestResult SubTest4_1_7 = new QITestResult("5.3.3.4_#13(c)(1.g) : Verify Time Tstart", 7);
                QITestResult SubTest4_3 = new QITestResult("5.3.3.4_#13(c)(3) : Verify time T_Packettiming",8);

                QIMsg signalpktCnfPhase=null;
                QIMsg IdpktIDCnfPhase=null;
                QIMsg ConfigpktCnfPhase = null;
                QIMsg StoppktPhase = null;
                
                // Anchors the search on an identification/configuration phase; when none is found,
                // only subtest 1.a is added, as an Error, and the method returns.
                QIPhaseControl Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 3);
                /*Verifying Test1.a*/
                if (Phase != null)
                {
                    // Steps back to the ping phase before that anchor; its first PT packet is the
                    // start point of the Tcountlow measurement further down.
                    Phase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, Phase.index);
                    signalpktCnfPhase = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.PT, 1);
                    m_ObjComm.objhelper.ValidatepingPhase(SubTest4_1_1, Phase);
                    
                    testobj.AddTest(SubTest4_1_1, true);

                    /*Check the signal strength packet as first packet Test1.c*/
                    IdpktIDCnfPhase = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Signal_Strength, 1);
                    // IdpktIDCnfPhase holds the first Signal Strength packet of the ping phase,
                    // and its stop time is the reference for Tstart below.
                    if (IdpktIDCnfPhase != null)
                    {
                        SubTest4_1_3.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        SubTest4_1_3.UpdateTestResult(TestResult.Error);
                        SubTest4_1_3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);

                    }
                    // Searches forward from the ping phase's index for the next
                    // identification/configuration phase, where the preamble, identification,
                    // holdoff and configuration packets are checked.
                    Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Phase.index, 0);
                    // ConfigpktCnfPhase holds the first Identification packet of that phase, whose
                    // header start ends the Tstart interval.
                    ConfigpktCnfPhase = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1);

                    /*Check the 11 bit preamble Test1.b*/
                    m_ObjComm.objhelper.ValidatePreamble(SubTest4_1_2, Phase, 11);
                    testobj.AddTest(SubTest4_1_2, true);

                    #region Test_2_Part1
                        // Result 1.c was decided earlier but is added here, after 1.a and 1.b, so
                        // the entries follow their numbered order.
                        testobj.AddTest(SubTest4_1_3, true);
                        /*Verifying Identification packet for BSUT Test1.d*/
                        m_ObjComm.objhelper.VerifyIdentificationPacket(SubTest4_1_4, ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1),0);

                        /*Verifying PCHO maximum count and value (1mS)*/
                        m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(SubTest4_1_5, ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.PCHO, 1),100);

                        /*Verifying Configuration  packet ID/CFG Phase for BSUT Test1.f*/
                        m_ObjComm.objhelper.VerifyConfigurationPacket(SubTest4_1_6, ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Configuration, 1), 2);

                        testobj.AddTest(SubTest4_1_4, true);
                        testobj.AddTest(SubTest4_1_5, true);
                        testobj.AddTest(SubTest4_1_6, true);
                    #endregion

                    if (ConfigpktCnfPhase != null && IdpktIDCnfPhase != null)
                    {
                        // Tstart runs from the end of the Signal Strength packet to the header
                        // start of the Identification packet; a stop at 1.200 s and a header start
                        // at 1.215 s give 0.015 s, inside 14.75–15.25 ms, so PASS, while 0.016 s
                        // gives Error rather than FAIL.
                        double Tstart = ConfigpktCnfPhase.dStartheaderTime - IdpktIDCnfPhase.dStopTime;
                        if (Tstart < 0.01475 || Tstart > 0.01525) SubTest4_1_7.UpdateTestResult(TestResult.Error);
                        else SubTest4_1_7.UpdateTestResult(TestResult.PASS);
                        SubTest4_1_7.UpdateTestDesc("Measured T_start between Signal Strength to Configuration packet is :" + StaticHelpers.FormatTime(Tstart, Units.MILLI) + " Limit [14.75ms ~ 15.25ms]", -1);
                        // Ties the result to the Signal Strength packet's global index and to the
                        // two times that bound the measured interval.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest4_1_7, IdpktIDCnfPhase.GlobalPktIndex, IdpktIDCnfPhase.dStopTime, ConfigpktCnfPhase.dStartheaderTime);
                        testobj.AddTest(SubTest4_1_7, true);
                    }
                    else
                    {
                        SubTest4_1_7.UpdateTestResult(TestResult.Error);
                        SubTest4_1_7.UpdateTestDesc("TPR unable to send Identification or configuration packet, verify setup and re-run again.", -1);
                        testobj.AddTest(SubTest4_1_7, true);
                    }


                    /*Verify Tcountlow timing*/
                    Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.CableDetect, Phase.index, 0);
                    // The phase checked here is a cable-detect phase searched after the
                    // identification/configuration phase; its first LFDPP packet marks the end of
                    // Tcountlow.
                    if (Phase != null)
                    {
                        double RPP = 0;
                        StoppktPhase = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.LFDPP, 1);
                        if (signalpktCnfPhase == null || StoppktPhase == null)
                        {
                            SubTest4_3.UpdateTestResult(TestResult.Error);
                            SubTest4_3.UpdateTestDesc("Could not capture the packets to measure Tcountlow, verify setup and re-run.", -1);
                            testobj.AddTest(SubTest4_3, true);
                            // Returning here skips the measurement record, so no Tcountlow value
                            // is added to m_MeasurementObj.
                            return _result;
                        }
                        // Measures from the first PT packet of the ping phase to the LFDPP packet
                        // in the cable-detect phase, which gives Tcountlow.
                        RPP = ObjComm.objhelper.Get50perStabletime(signalpktCnfPhase, StoppktPhase, false, false);

                        // The PASS window is 201 ms inclusive to 239 ms exclusive: 0.220 s passes,
                        // while 0.239 s or 0.200 s fails.
                        if (RPP >= 0.201 && RPP < 0.239) SubTest4_3.UpdateTestResult(TestResult.PASS);
                        else SubTest4_3.UpdateTestResult(TestResult.FAIL);
                        SubTest4_3.UpdateTestDesc(" Time interval (Tcountlow) of AC signal is " + StaticHelpers.FormatTime(RPP, Units.MILLI) + "Limit [201ms ~ 239ms]", -1);
                        // Records Tcountlow as a value in seconds, tagged with the PT packet's
                        // start time as text.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tcountlow", signalpktCnfPhase.dStartTime.ToString(), RPP.ToString(), Measurement_Unit.Second, "None"));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest4_3, signalpktCnfPhase.GlobalPktIndex, signalpktCnfPhase.dStartTime, StoppktPhase.dStopTime);
                        testobj.AddTest(SubTest4_3, true);
                    }
                    else
                    {
                        // Without a cable-detect phase the result is FAIL, not Error, unlike the
                        // missing-packet case above.
                        SubTest4_3.UpdateTestResult(TestResult.FAIL);
                        SubTest4_3.UpdateTestDesc("BSUT could not terminate power.", -1);
                        testobj.AddTest(SubTest4_3, true);
                    }
                }
                else
                {
                    SubTest4_1_1.UpdateTestResult(TestResult.Error);
                    SubTest4_1_1.UpdateTestDesc("BSUT could not enter into Identificaiton and Configuration Phase, verify setup and re-run", -1);
                    testobj.AddTest(SubTest4_1_1, true);
                    return _result;
                }

                return _result;
            }


            /// <summary>
            /// Configuration of Status Messages
            /// </summary>
            /// <returns></returns>
            public StatusMessage AddStatusMsgs13c()
            {
                // Describes the single message the wait in ExecuteTestcase watches for, a
                // Configuration message, with the texts shown when it has and has not arrived.
                List<StatusMessageElement> sme = new List<StatusMessageElement>();
                StatusMessageElement smeMessage8 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.AssersionAndData);
                smeMessage8.strReceivedExpData = "Tester sent Configuration message with count field 2.";
                smeMessage8.strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !";
                sme.Add(smeMessage8);


                return new StatusMessage(sme, 3);
            }

            #endregion


            #endregion
        }
    }
}
