/*
 * Checks that an extended-profile transmitter goes through its calibration phase and answers the
 * first mode-2 received power packet within the limit. ExecuteTestcase sets the static
 * isFODWithNoLoadRamp flag and prepares the tester's coil, reference Q factor and received power
 * offset. It waits for control and RP packets and stores the capture as one validation helper.
 * ValidateTest passes the first helper to Run_5_4_3_4, which locates the calibration phase and
 * grades the response time as two sub-results, so ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1 : iTestCase
        {
            public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            QI_TesterCommCfg m_ObjComm = null;
            TestCaseDetails testObj = null;
            List<QIvalidationhelper> _qivalidation = null;



        /// <summary>
        /// Starts with an empty helper list, so validation reports missing messages until a capture
        /// is stored.
        /// </summary>
        public TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1()
        {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
             _qivalidation = new List<QIvalidationhelper>();


        }
            public bool ExecuteTestcase()
            {
                bool result = false;
                if (QIHelper._dutProfile == DutProfile.QiExtended)
                {

                    // Both the service start and the stop sit inside the selection check, so an
                    // unselected test touches neither.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        ObjComm.Start_Service(testCase.TestId,null, false, 223);
                      
                        // Static flag shared through QIHelper. It is set before the tester setup
                        // calls, and nothing in this class clears it.
                        QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.GuCoil_TPRReceiver, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor((false), 10);
                    ObjComm.StartTestCase(32, 1, CoilType.GuCoil_TPRReceiver, true, false, false);
                    ObjComm.Pol_UserInteractions(TestAction.Click, CoilType.GeneralCoil, true, true, false);

                    ObjComm.Pol_UserInteractions(TestAction.Move, CoilType.GuCoil_TPRReceiver, true, true, false);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0.0);


                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.GuCoil_TPR_MP1A));

                        ObjComm.Stop_Service(testCase.TestId,null, false);
                    }
                }
                else
                {
                    // Non-extended profiles are recorded as PASS, and ValidateTest keeps that
                    // because with no helper it only overwrites non-PASS results.
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.", -1);
                }
                return result;
            }



            public bool ValidateTest()
            {
                bool result = false;
                try
                {
                    if (qIvalidationhelpers.Count > 0)
                    {

                        QITestResult testobj = testCase.TestResultObject;
                // A skipped result becomes OPTIONAL and is not validated.
                if (testobj.TestResult == TestResult.SKIPPED)
                testobj.TestResult = TestResult.OPTIONAL;
                else
                Run_5_4_3_4(testobj, qIvalidationhelpers[0]);
            }
                    else
                    {
                        if (testCase.TestResultObject.TestResult != TestResult.PASS)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                }
                return result;
            }





        /// <summary>
        /// Reports only through the sub-results added to qITest. Sub-result 2 is graded only once
        /// the calibration phase is found.
        /// </summary>
        public bool Run_5_4_3_4(QITestResult qITest, QIvalidationhelper qIvalidationhelpers)
        {
            bool results = false;
            QITestResult t4_1 = new QITestResult("TD_5_4_3_4 : Verify Calibration phase", 1);
            QITestResult t4_2 = new QITestResult("TD_5_4_3_4 : Verify timing between RP/1 packet and response of next RP/2 packet", 2);
            //--- 1. Check that calibration phase is in Messages
            QIPhaseControl Phasecalb = new QIPhaseControl();
            // Prefers the calibration phase that precedes the power transfer phase. Without a
            // power transfer phase, it falls back to the calibration phase found from the start of
            // the capture.
            QIPhaseControl Phasecalbptd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0);
            if (Phasecalbptd != null)
                Phasecalb = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers.QIPhaseControl, Phase_Type.Calibration_Phase, Phasecalbptd.index);
            else
                Phasecalb = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 0);

            if (Phasecalb != null)
            {
                t4_1.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(t4_1, true);

                List<QIMsg> receivedrphonpackets = new List<QIMsg>();
                List<QIMsg> prevpackets = new List<QIMsg>();

                // Stops one short of the end so i + 1 stays in range; with fewer than two messages
                // the loop does not run. The rpp message of each rpp-then-Received_Power_Packet
                // pair goes into receivedrphonpackets, which the mode search below reads.
                for (int i = 0; i < Phasecalb.qIMsgs.Count - 1; i++)
                {
                    if (Phasecalb.qIMsgs[i].msgType == MsgType.rpp && Phasecalb.qIMsgs[i + 1].msgType == MsgType.Received_Power_Packet)
                    {
                        receivedrphonpackets.Add(Phasecalb.qIMsgs[i]);
                        prevpackets.Add(Phasecalb.qIMsgs[i + 1]);

                    }


                }
                QIMsg validrp_2pkt = null;
                QIMsg validprevpacket = null;
                double timediff = 0;
                // Keeps the first mode-2 packet whose predecessor in the list is not mode 2, and that
                // predecessor is used as the timing reference. A mode-2 packet at index 0 is
                // ignored.
                for (int m=0;m< receivedrphonpackets.Count; m++)
                {
                    // Worked example: modes 1, 1, 2, 2 select index 2, with index 1 as the
                    // reference, while modes 2, 2 select nothing. A predecessor without a
                    // Communications_Mode element counts as not mode 2, because the
                    // null-conditional value compared with 2 is unequal.
                    QIMsgElement rpmode = ObjComm.objhelper.GetQIdecodedElement(receivedrphonpackets[m].iMsgElements, MsgDecodedEnum.Communications_Mode);
                    if (rpmode != null && rpmode.DecodedVal == 2)
                    {
                        if (!(m - 1 < 0) && validrp_2pkt == null && ObjComm.objhelper.GetQIdecodedElement(receivedrphonpackets[m - 1].iMsgElements, MsgDecodedEnum.Communications_Mode)?.DecodedVal != 2)
                        {
                            validprevpacket = receivedrphonpackets[m - 1];
                            validrp_2pkt = receivedrphonpackets[m];
                        }
                    }
                }
                    // Find RP/2 valid response
                    if (validrp_2pkt != null && validprevpacket!=null)
                {
                    // The response is searched only among the calibration phase messages.
                    QIMsg qiACk = ObjComm.objhelper.GetQImessageResponse(Phasecalb.qIMsgs, validrp_2pkt, MsgDecodedEnum.NONE);
                    if (qiACk != null)
                    {                                     
                            // Measured from the end of the reference packet to the start of the
                            // response. A stop of 5.20 and a response start of 5.45 give 0.25,
                            // under 10, so PASS; 10 or more gives Error rather than FAIL.
                            timediff = qiACk.dStartTime - validprevpacket.dStopTime;
                            if (timediff < 10)
                            {
                                
                                t4_2.UpdateTestDesc("Response time from RPP with mode 1 to responnse of RPP with mode 2 is " + StaticHelpers.FormatTime(timediff, Units.mSec) + "Secs", -1);
                                t4_2.UpdateTestResult(TestResult.PASS);
                                qITest.AddTest(t4_2, true);
                            }
                            else
                            {
                                t4_2.UpdateTestDesc("Response time from RPP with mode 1 to responnse of RPP with mode 2 is " + StaticHelpers.FormatTime(timediff, Units.mSec) + "Secs", -1);
                                t4_2.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(t4_2, true);
                            }
                        
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t4_2, qiACk.GlobalPktIndex, validprevpacket.dStopTime, qiACk.dStartTime);
                        // The same difference is stored as a T_limit measurement at the response
                        // start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_limit", qiACk.dStartTime.ToString(), timediff.ToString(), Measurement_Unit.mSec, "None"));

                    }
                    else
                    {
                        t4_2.UpdateTestDesc("No response observed for RP packet with mode 2", -1);
                        t4_2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(t4_2, true);
                        
                    }

                }
                else
                {
                    // When no qualifying mode-2 packet exists, the sub-result fails without a
                    // description.
                    t4_2.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(t4_2, true);
                }
                
                

            }
            else
            {
                t4_1.UpdateTestDesc("BSUT couldnot enter into calibration phase,Verify the setup and re-run again.", -1);
                t4_1.UpdateTestResult(TestResult.FAIL);
                qITest.AddTest(t4_1, true);


            }
            return results;
        }


        /// <summary>
        /// Builds the two status elements ExecuteTestcase waits for: control traffic, then an RP
        /// packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> iStatusElements = new List<StatusMessageElement>();
                StatusMessageElement iSEControl = new StatusMessageElement(MsgType.Ctrl, false, 1, MsgDecodedEnum.NONE);
                iSEControl.strReceivedExpData = "Tester established Communication with BSUT.";
                iSEControl.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

                iStatusElements.Add(iSEControl);

                StatusMessageElement iSEControl4Msg = new StatusMessageElement(MsgType.rpp, false, 2, MsgDecodedEnum.NONE,null);
                iSEControl4Msg.strReceivedExpData = "Tester sent RP packet.";
                iSEControl4Msg.strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil";

                iStatusElements.Add(iSEControl4Msg);

                return new StatusMessage(iStatusElements, 2);
            }
        }    
}
