/*
 * Captures one MPP session and checks how the receiver under test reacts after it sends its first
 * power-loss (PLA) packet. The expected reaction is to leave the power transfer phase and send
 * End_Power_Transfer in a power hold-off phase within a timed window. ExecuteTestcase captures the
 * messages into qIvalidationhelpers between Start_Service and Stop_Service. ValidateTest, called
 * afterwards, passes the first stored helper to ValidateSubtest. ValidateSubtest finds the power
 * transfer phase, takes the GPIO_8 assertion as the cutoff and collects the later PowerLoss
 * messages. With one packet it times the gap to End_Power_Transfer; with more than one it fails
 * the power-signal step.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    namespace MPPTestCases
    {
        namespace PowerTransferPhase
        {
            public class TD_1_11_21_MPP_PTX_CPX_POW_PLA_TIMEOUT : iTestCase
            {
                /// <summary>
                /// Obtained in the constructor from GetTesterCommCfgObject(false) and used for
                /// every tester and helper call.
                /// </summary>
                private QI_TesterCommCfg m_ObjComm = null;
                private TestCaseDetails testObj = null;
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
				/// <summary>
				/// ExecuteTestcase adds at most one helper per run; ValidateTest reads only index
				/// 0.
				/// </summary>
				private List<QIvalidationhelper> _qivalidation = null;
                public List<QIvalidationhelper> qIvalidationhelpers
                {
                    get { return _qivalidation; }
                    set { _qivalidation = value; }
                }
                public TD_1_11_21_MPP_PTX_CPX_POW_PLA_TIMEOUT()
                {
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    _qivalidation = new List<QIvalidationhelper>();
                }
              //Execute
                public bool ExecuteTestcase()
                {
                    bool testResult = false;
                    // Started before the selection check, so Stop_Service at the end runs on both
                    // paths.
                    ObjComm.Start_Service(testCase.TestId);
                    // When the case is not selected nothing is captured, and ValidateTest then
                    // marks the case FAIL.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType Coil_Type = CoilType.COIL_A11_1_PRIMARY;
                        ObjComm.startTestCase_MPP(7, Coil_Type, MPP_TestCase_Phase.BASE);
                        ObjComm.Pol_UserInteractions(TestAction.PLACEHOLDER);
                        ObjComm.Pol_UserInteractions(TestAction.PLACE_TARGET, Coil_Type);
                        ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Reads the messages only after the wait has returned, and stores them
                        // with the coil and No_Subset for ValidateSubtest to search.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.No_Subset, Coil_Type));
                    }
                    ObjComm.Stop_Service(testCase.TestId);
                    // The flag is never set to true; the result lives on
                    // testCase.TestResultObject.
                    return testResult;
                }
				//validate Test
                public bool ValidateTest()
                {
                    bool testResult = false;
                    // No stored capture means there is nothing to search, so the case fails with a
                    // setup message.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Passes the result object's own TestResult back into UpdateTestResult
                        // after ValidateSubtest has added its subtests.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                    return testResult;
                }
                //Subtest
                public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
                {
                    bool testResult = false;
                    // MPP_Tc1 is reused for two failures: a missing phase and a missing PLA
                    // packet. Power_signals and Time_Diff are used only once at least one PLA
                    // packet exists.
                    QITestResult MPP_Tc1 = new QITestResult("TD_1_11_21 : VerifyPT phase", 1);
                    QITestResult Target_Load = new QITestResult("TD_1_11_21: Verify Target load", 2);
                    QITestResult Power_signals = new QITestResult("TD_1_11_21: BSUT removes power signal", 2);
                    QITestResult Time_Diff = new QITestResult("TD_1_11_21: Verify Ttimeout", 3);
                    
                    try
			  {	
                        //find power transfer phase in 360kHz
                        QIPhaseControl PTX_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, ExpectedmsginPhase: MsgType.MPPControlError);
                        if (PTX_Phase != null)
                        {
                            //target load packet
                            AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.GPIO_8);
                            if (loadRampEndAssertion != null)
                            {
                                //BSUT is expected to send PLA packets 
                                List<QIMsg> PLAPackets = PTX_Phase.qIMsgs.FindAll(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.PowerLoss);
                                if (PLAPackets.Count > 0)
                                {
                                    double deltaTime = 0;
                                    // With exactly one packet, the receiver is expected to have
                                    // left power transfer. The next lookup searches for a
                                    // Power_Hold_Off phase holding End_Power_Transfer, passing
                                    // PTX_Phase.index to the helper.
                                    if (PLAPackets.Count == 1) //once packet is detected then BSUT should be removed Power signal
                                    {
                                        QIPhaseControl powPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Hold_Off, PTX_Phase.index, ExpectedmsginPhase: MsgType.End_Power_Transfer);
                                        if (powPhase != null)
                                        {
                                            //valid BSUT power signals are captured update the testStep as passed 
                                            Power_signals.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(Power_signals);
                                            //once BSUT sends PLA packet, It waits for Ttimeout before removing Power signals, So ideally Ttimeout should be seen between PLA and Start_headertime of Power holdoff phase
                                            QIMsg pkt2 = powPhase.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                            // Runs from the start of the PLA packet to the stop of
                                            // End_Power_Transfer, divided by 1000 and shown in
                                            // Units.MICRO. For example, times 100000 and 8100000
                                            // give 8000, which passes.
                                            deltaTime = (pkt2.dStopTime - PLAPackets[0].dStartTime) / 1000;
                                            // Both bounds are exclusive: 7600 and 8400 themselves
                                            // fail, so only values strictly between them pass.
                                            if ((deltaTime > 7600) && (deltaTime < 8400))
                                                Time_Diff.UpdateTestResult(TestResult.PASS);
                                            else
                                                Time_Diff.UpdateTestResult(TestResult.FAIL);
                                            // Ties the result to the PLA packet's global index and
                                            // to the start and stop times used in the measurement.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Time_Diff, PLAPackets[0].GlobalPktIndex, PLAPackets[0].dStartTime, pkt2.dStopTime, "Measured pla_timeout is " + deltaTime.FormatTime(Units.MICRO));
                                            testobj.AddTest(Time_Diff);
                                        }
                                        else
                                        {
                                            //BSUT power signals are not captured
                                            Power_signals.UpdateTestDesc("BSUT failed to remove Power Signal");
                                            Power_signals.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(Power_signals);
                                        }
                                    }
                                    else if (PLAPackets.Count > 1)
                                    {
                                        //BSUT is detecting multiple PLA packets 
                                        deltaTime = (PLAPackets[1].dStartheaderTime - PLAPackets[0].dStartTime) / 1000;
                                        // For more than one packet, the gap runs from the first
                                        // packet's start to the second's header start, divided by
                                        // 1000. The description is set only when the gap is at
                                        // least 9000, but FAIL is set for any count above one.
                                        if (deltaTime >= 9000)
                                        Power_signals.UpdateTestDesc("BSUT failed to remove Power Signal within Ttimeout");
                                        Power_signals.UpdateTestResult(TestResult.FAIL);
                                        // Maps the failure to the first packet's index and to the
                                        // two timestamps used for the gap.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Power_signals, PLAPackets[0].GlobalPktIndex, PLAPackets[0].dStartTime, PLAPackets[1].dStartheaderTime, "Measured timing between PLA packets is " + deltaTime.FormatTime(Units.MICRO));
                                        testobj.AddTest(Power_signals);
                                    }
                                }
                                else
                                {
                                    // No PowerLoss message after the GPIO_8 cutoff is reported on
                                    // MPP_Tc1.
                                    MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                                    MPP_Tc1.UpdateTestDesc("Insufficient PLAPX Packet, verify setup and rerun");
                                    testobj.AddTest(MPP_Tc1);
                                }

                            }
                            else
                            {
                                // A missing GPIO_8 assertion stops the checks before any PLA
                                // packet is examined.
                                Target_Load.UpdateTestResult(TestResult.FAIL);
                                Target_Load.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                                testobj.AddTest(Target_Load);
                            }
                        }
                        else
                        {
                            // Without the power transfer phase, none of the packet or timing
                            // checks can run.
                            MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                            MPP_Tc1.UpdateTestDesc("360khz PT Phase missing, verify setup and rerun");
                            testobj.AddTest(MPP_Tc1);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Exceptions are caught by the empty handler above without logging, and false
                    // is returned; subtests added before a throw remain on testobj.
                    return testResult;
                }
            }
        }
    }
}
