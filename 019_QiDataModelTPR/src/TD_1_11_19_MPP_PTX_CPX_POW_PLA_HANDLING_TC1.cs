/*
 * Runs one tester capture and then judges the power-loss (PLA) packets that the receiver under
 * test sends during the MPP power transfer phase, by comparing measured power before and after
 * each packet. ExecuteTestcase starts the service, sets up the MPP case on the primary A11 coil,
 * asks for the user actions and waits for messages. It then stores the captured messages as one
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest must run afterwards: it hands the first
 * stored helper to ValidateSubtest, which adds subtests to the test case's result object. If
 * nothing was stored, ValidateTest fails the case.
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
            public class TD_1_11_19_MPP_PTX_CPX_POW_PLA_HANDLING_TC1 : iTestCase
            {
                /// <summary>
                /// Set in the constructor from GetTesterCommCfgObject(false); every tester call in
                /// this class goes through this object.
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
				/// Filled by ExecuteTestcase and read by ValidateTest, which uses only element 0,
				/// so a capture added later is never validated.
				/// </summary>
				private List<QIvalidationhelper> _qivalidation = null;
                public List<QIvalidationhelper> qIvalidationhelpers
                {
                    get { return _qivalidation; }
                    set { _qivalidation = value; }
                }
                public TD_1_11_19_MPP_PTX_CPX_POW_PLA_HANDLING_TC1()
                {
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    _qivalidation = new List<QIvalidationhelper>();
                }
				//Execute 
                public bool ExecuteTestcase()
                {
                    bool testResult = false;
                    // The service is started whether or not the case is selected, and Stop_Service
                    // below runs on both paths, so each Start_Service call is matched by a stop.
                    ObjComm.Start_Service(testCase.TestId);
                    // An unselected case captures nothing, which leaves qIvalidationhelpers empty
                    // so that ValidateTest reports FAIL.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType Coil_Type = CoilType.COIL_A11_1_PRIMARY;
                        ObjComm.startTestCase_MPP(5, Coil_Type, MPP_TestCase_Phase.BASE);
                        ObjComm.Pol_UserInteractions(TestAction.PLACEHOLDER);
                        ObjComm.Pol_UserInteractions(TestAction.PLACE_TARGET, Coil_Type);
                        ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Getupdatedmsgs is read only after waitforvalidMsgs returns. The coil and
                        // No_Subset are kept with the messages so that the validation can locate
                        // phases and assertions in this capture.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.No_Subset, Coil_Type));
                    }
                    ObjComm.Stop_Service(testCase.TestId);
                    // The returned flag stays false on every path; the outcome is carried by
                    // testCase.TestResultObject instead.
                    return testResult;
                }
				//Validate Testcase
                public bool ValidateTest()
                {
                    bool testResult = false;
                    // An empty list means either the case was not selected or no capture was
                    // stored.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        // ValidateSubtest adds its subtests to TestResultObject. The next line
                        // then passes the object's own current TestResult back into
                        // UpdateTestResult once those subtests are in place.
                        this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                    return testResult;
                }
                //Subtest Validation
                public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
                {
                    bool testResult = false;
                    // Only some of these results are added to testobj. A failed lookup adds the
                    // one result for that step and stops. A successful run adds PLA_packets
                    // followed by Time_Diff.
                    QITestResult MPP_Tc1 = new QITestResult("TD_1_11_19 : Verify Power Tranfer Phase", 1);
                    QITestResult Target_Load = new QITestResult("TD_1_11_19 : Verify Target load", 2);
                    QITestResult PLA_packets = new QITestResult("TD_1_11_19 : Verify PLA Packet", 3);
                    QITestResult Time_Diff = new QITestResult("TD_1_11_19 : Verify rms", 3);
                    try
                    {
                        //find power transfer phase in 360kHz
                        QIPhaseControl PTX_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, ExpectedmsginPhase: MsgType.MPPControlError);
                        if (PTX_Phase != null)
                        {
                            //find target load setup in 360kHz
                            AssersionMsg Load834mA = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.GPIO_8);
                            if (Load834mA != null)
                            {
                                //find PLA Packet in RX phase
                                List<QIMsg> PLA_Packets = PTX_Phase.qIMsgs.FindAll(x => x.iMsgInd > Load834mA.iMsgInd && x.msgType == MsgType.PowerLoss);
                                if (PLA_Packets.Count > 0)
                                {
                                    //valid PLA is found
                                    PLA_packets.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(PLA_packets);
                                    double intPower = 0;
                                    double endPower = 0;
                                    QIMsg floatendPower = null;
                                    //loop to get PLA Packets 
                                    foreach (QIMsg Pla in PLA_Packets)
                                    {
                                        // Fetches the message that answers this PLA packet within
                                        // the phase, looked up by its MaxOutputPower element. It
                                        // may be null, and only a response of type EREV adds to
                                        // the sums.
                                        floatendPower = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_Phase.qIMsgs, Pla, MsgDecodedEnum.MaxOutputPower);//EREV
                                                                                                                                                          //get input power after PLA Packet sent
                                        if (floatendPower != null)
                                        {

                                            // Before- and after-power are only added for packets whose
                                            // response is an EREV, so both sums cover the same packets.
                                            if (floatendPower.msgType == MsgType.EREV)
                                            {
                                                //get input power before sending PLA Packet
                                                intPower += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Pla.dStartTime - 0.003), 0.01);
                                                // Each EREV-answered packet adds one channel-2
                                                // average taken from 0.003 before its start and one
                                                // taken from 0.005 after its stop, each over a 0.01
                                                // span. These are sums over all such packets, not
                                                // means.
                                                endPower += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (Pla.dStopTime + 0.005), 0.01);
                                            }
                                        }
                                    }
                                    // The difference of the two sums is divided by 1000. For
                                    // example, befores of 5000 and 5200 and afters of 4900 and
                                    // 5150 give (10200 − 10050)/1000 = 0.15. If no response is
                                    // EREV, both sums stay 0 and the result is 0.
                                    double rms = (intPower - endPower) / 1000; //mw->w
                                    // Any value below 100 passes, including a negative one where
                                    // power after the packets is higher than before. Because the
                                    // values are summed, more EREV packets can push the total past
                                    // 100.
                                    if (rms < 100)
                                        Time_Diff.UpdateTestResult(TestResult.PASS);
                                    else
                                        Time_Diff.UpdateTestResult(TestResult.FAIL);
                                    // Formats the difference with Units.WATT and sets the
                                    // description whichever way the result went.
                                    Time_Diff.UpdateTestDesc("Difference between measured Uro1− Uro2 is " + rms.FormatTime(Units.WATT));
                                    testobj.AddTest(Time_Diff);

                                }
                                else
                                {
                                    //PLA packet is not received or improper captures
                                    PLA_packets.UpdateTestResult(TestResult.FAIL);
                                    PLA_packets.UpdateTestDesc(" Insufficient PLA packet was found with expected value, Verify setup and rerun");
                                    testobj.AddTest(PLA_packets);
                                }

                            }
                            else
                            {
                                //target load setup is not properly setup in 360kHz , Error in PLA Packet handling 
                                Target_Load.UpdateTestResult(TestResult.FAIL);
                                Target_Load.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                                testobj.AddTest(Target_Load);
                            }
                        }
                        else
                        {
                            //Power transfer phase not found in 360kHz , Error in commnunication of 360 khz mode
                            MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                            MPP_Tc1.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                            testobj.AddTest(MPP_Tc1);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A thrown exception is logged with the test id. Subtests already added to
                        // testobj before the throw remain there.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);

                    }
                    // Returns false on every path; the subtests placed on testobj carry the
                    // verdict.
                    return testResult;
                }

            }
        }
    }
}
