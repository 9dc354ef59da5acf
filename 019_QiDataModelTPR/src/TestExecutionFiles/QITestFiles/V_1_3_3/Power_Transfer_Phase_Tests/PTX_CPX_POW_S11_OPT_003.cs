/*
 * Runs one tester-driven capture against the BSUT and grades the captured traffic in three
 * subtests. ExecuteTestcase builds a payload that starts with the CPX_POW_S11_OPT_003 message type
 * and starts the test case. It then prompts the operator to place the BSUT and adjust the FOD
 * coil, waits for the status messages from AddStatusMsgs, and stores the updated capture as one
 * QIvalidationhelper. ValidateTest passes that capture to ValidateSubTest, which finds the power
 * transfer phase holding the RP/0 packet and then inspects the calibration and identification
 * phases looked up from that phase's index. ExecuteTestcase must run first, because validation
 * reads nothing but the helper list it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.VisualStyles;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case for the PROP/1e variant. Execution and validation share the inherited testCase
    /// object and qIvalidationhelpers list.
    /// </summary>
    class PTX_CPX_POW_S11_OPT_003:TCExecutionAbstract
    {
      
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check and stopped at the end in both
            // branches, so an unselected test opens and closes it but captures nothing.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstPayload = new List<byte>();
                // The first payload byte is this test's message type, followed by the bytes
                // UpdatePayload returns for that same type.
                lstPayload.Add((byte)MsgType.CPX_POW_S11_OPT_003);
                lstPayload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.CPX_POW_S11_OPT_003));
                // Clears the tester's previous test case before the new one is started below.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.StartTestCase_V_1_3(53, CoilType.FOD, SectionID.OPT, 
                    true,true, 
                    lstPayload,false);

                // The operator prompts run in a fixed order: place the BSUT, pause with
                // WaitFor(500), then adjust the FOD coil for coupling.
                ObjComm.Pol_UserInteractions(TestAction.Place_BSUT);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_for_Coupling, CoilType.FOD);
                // Waits on the two status messages from AddStatusMsgs (communication start, then
                // the PROP/1e packet) before the updated messages are read on the next line.
                ObjComm.waitforvalidMsgs(10, 180,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // One helper is added per run and ValidateTest reads only index 0. It is tagged as
                // compliance subtest 1 on the FOD coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum._1,CoilType.FOD));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;

            // The list is empty when the test was not selected, so validation reports Aborted with
            // a re-run hint instead of grading.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool valRet = false;

            try
            {
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet",0);
                QITestResult qiTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/1e Packet",1);
                QITestResult qiTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet",2);

                // Finds the power transfer phase tied to the CPX_POW_S11_OPT_003_RP message type.
                // Null leads to the last branch, where only subtest 1 is recorded, as FAIL.
                QIPhaseControl qIPower = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_Type.Power_transfer_Phase,0, 0, MsgType.CPX_POW_S11_OPT_003_RP);
                if(qIPower!=null)
                {
                    // PASS is set before the packet lookup and is overwritten with FAIL below if
                    // the RP/0 packet cannot be found in the phase.
                    qiTest1.UpdateTestResult(TestResult.PASS);
                    QIMsg rp0_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPower, MsgType.CPX_POW_S11_OPT_003_RP, 1); //2nd instance of RP/0 
                    if(rp0_Packet!=null)
                    {
                        qiTest1.UpdateTestDesc("Tester sent RP/0 packet at "+ rp0_Packet.dStartTime.ToString("0.##"));
                        qITest.AddTest(qiTest1);

                        // The calibration and identification lookups both use qIPower.index as the
                        // reference point for GetPreviousQIPhase.
                        QIPhaseControl qICal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,Phase_Type.Calibration_Phase,qIPower.index);
                        if(qICal!=null)
                        {
                            List<QIMsg> qipropList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qICal.qIMsgs, MsgType.CPX_POW_S11_OPT_003);
                            // At least three PROP/1e packets are needed in the calibration phase.
                            // For example, two packets give Aborted, and the description below
                            // reads "Tester sent 2 PROP/1e packets"; the count is reported in
                            // either case.
                            if (qipropList.Count >= 3)
                            {
                                qiTest2.UpdateTestResult(TestResult.PASS);
                                // Maps the first PROP/1e packet's global index to the result and
                                // passes its start time as both timing arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest2,qipropList.First().GlobalPktIndex,
                                    qipropList.First().dStartTime,qipropList.First().dStartTime);
                            }
                            else qiTest2.UpdateTestResult(TestResult.Aborted);

                            qiTest2.UpdateTestDesc("Tester sent "+qipropList.Count+" PROP/1e packets");
                        }
                        else
                        {
                            qiTest2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qiTest2.UpdateTestResult(TestResult.Aborted);
                        }
                        // Subtest 2 is added whether it passed, aborted for too few packets, or
                        // aborted for a missing calibration phase.
                        qITest.AddTest(qiTest2);

                        QIPhaseControl qIIdentification = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,Phase_Type.Identification_And_Configuration_Phase,qIPower.index);
                        if(qIIdentification!=null)
                        {
                            // Find returns the first CPX_POW_S11_OPT_002 message in the
                            // identification phase, or null if there is none. The message is
                            // passed on as found.
                            QIMsg idPacket = qIIdentification.qIMsgs.Find(x=>x.msgType==MsgType.CPX_POW_S11_OPT_002);
                            ObjComm.objhelper.VerifyIdentificationPacket(qiTest3,idPacket,-1,2,1);
                        }
                        else
                        {
                            qiTest3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qiTest3.UpdateTestResult(TestResult.Aborted);
                        }
                        qITest.AddTest(qiTest3);
                    }
                    else
                    {
                        // Overrides the PASS set above. On this path subtests 2 and 3 are never
                        // added.
                        qiTest1.UpdateTestResult(TestResult.FAIL);
                        qiTest1.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qiTest1);
                    }


                }
                else
                {
                    qiTest1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qiTest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so subtests added before the failure stay on qITest
                // and the later ones are absent.
                FWAppObj.FWHost.WriteToDebugLogger
                    (DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return valRet;
        }

        /// <summary>
        /// Builds the two status messages ExecuteTestcase waits for. Element 1 is communication
        /// start and element 2 is the PROP/1e packet, each with one text for when it is seen and
        /// one for when it is still awaited.
        /// </summary>
        public  StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            StatusMessageElement msg1 = new StatusMessageElement(MsgType.COMTestCE_Start, false, 1);
            msg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(msg1);

            StatusMessageElement msg2 = new StatusMessageElement(MsgType.CPX_POW_S11_OPT_003, false, 2);
            msg2.strReceivedExpData = "Tester sent Prop/1e data packet.";
            msg2.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            msgs.Add(msg2);

            // The 2 passed here equals the number of elements in the list.
            return new StatusMessage(msgs, 2);
        }
    }
}
