/*
 * Checks that the BSUT reaches power transfer and that the captured power transmit phase holds at
 * least two Control Error packets. ExecuteTestcase runs scripted step 13 with coil reset and
 * detach prompts, waits up to the two-minute delay for the first Control Error status, and stores
 * the captured messages. ValidateTest passes the first stored helper to ValidateSubTest. That
 * method adds a phase subtest and, when the phase is found, a second-CE subtest.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_BPX_001:TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            bool Isproceed = true;
            return Isproceed;
        }

        /*
       * Function:ExecuteTestcase
       * Description: This function will configure the coil in to Power transfer phase.
       *  
       */
        public override bool ExecuteTestcase()
        {
            bool returnvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)Modulecontrolid.Config);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Scripted step 13 on the primary coil; the other arguments are the same fixed
                // values used by the neighbouring steps.
                ObjComm.StartTestCase_V_1_3(13, CoilType.Primary, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.CoilReset, CoilType.Primary, true, true, false);
                // The detach prompt follows the coil reset, so capture starts with the BSUT
                // removed and placed again by the operator.
                ObjComm.Pol_UserInteractions(TestAction.DetachBSUT, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper in this list is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.DefaultSubtest, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return returnvalue;
        }


        public override bool ValidateTest()
        {
            bool returnValue = false;
            // No helper means nothing was captured, so the test is marked Error with a re-run
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {

              returnValue=  ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //This is to update with actual test result
             
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return returnValue;
        }


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnValue = false;
            try
            {
                QITestResult Phasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult SecondCETest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second CE ", 2);

                // One power transmit phase lookup with argument 1 and no message filter. A missing
                // phase is reported as a setup Error, not as FAIL.
                QIPhaseControl CEpwrPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transmit, (int)ConfigPackets.Packetat_0, 1, MsgType.NONE);
                if (CEpwrPhase != null)
                {
                    // Finding the phase alone passes the first subtest, which gets no description.
                    Phasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Phasetest, true);
                    // Counts only the control error packets in the phase, so two of them are needed
                    // to pass.
                    if (CEpwrPhase.qIMsgs.Count(x => x.msgType == MsgType.Control_Error) >= 2)
                    {
                        SecondCETest.UpdateTestResult(TestResult.PASS);
                        SecondCETest.UpdateTestDesc("BSUT entered into Power Transfer phase with more than one CE packet");
                        // Two or more Control Error packets guarantee that First and Last exist.
                        // The mapped span covers the whole phase, from the first message's start
                        // to the last message's stop, whatever their types.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SecondCETest, CEpwrPhase.qIMsgs.First().GlobalPktIndex, CEpwrPhase.qIMsgs.First().dStartTime, CEpwrPhase.qIMsgs.Last().dStopTime);
                        qITest.AddTest(SecondCETest, true);
                    }
                    else
                    {
                        // Example: a phase holding one Control Error packet and other packets
                        // gives a count of 1, below 2, so this subtest fails.
                        SecondCETest.UpdateTestResult(TestResult.FAIL);
                        SecondCETest.UpdateTestDesc("BSUT unable to enter into Power Transfer phase with atleast two CE packet");
                        qITest.AddTest(SecondCETest, true);
                    }

                }
                else
                {
                    Phasetest.UpdateTestResult(TestResult.Error);
                    Phasetest.UpdateTestDesc("BSUT unable to enter into power transfer phase,Verify the set up and rerun");
                    qITest.AddTest(Phasetest, true);

                }
            }
            catch (Exception ex)
            {
                // Only logged; the subtests already added stay on qITest and no result is set
                // here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return returnValue;
        }



        /// <summary>
        /// One prompt, for the first Control Error packet; its received text tells the operator to
        /// watch for a second one.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsLst = new List<StatusMessageElement>();
            StatusMessageElement Configphase = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Start, null)
            {
                strReceivedExpData = "Tester established communication with BSUT, Monitor for second CE packet.",
                strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!"
            };
            MsgsLst.Add(Configphase); 
            return new StatusMessage(MsgsLst, MsgsLst.Count);
        }

    }
}
