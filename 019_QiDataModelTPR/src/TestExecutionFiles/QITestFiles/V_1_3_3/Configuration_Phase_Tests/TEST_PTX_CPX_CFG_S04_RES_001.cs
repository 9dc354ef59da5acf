/*
 * Checks a capture where the BSUT enters power transfer after two Control Error packets, then
 * checks fields of the Configuration packet in the configuration phase that precedes it.
 * ExecuteTestcase runs scripted step 12 with coil reset and detach prompts, waits up to the
 * two-minute delay for the first Control Error status, and stores the captured messages as a
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest, which adds
 * its subtests to the test result. With no helper, the test is marked Error instead.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_RES_001:TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Validation is never blocked; true is returned unconditionally.
        /// </summary>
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
            // Takes TestId directly, and the paired Stop_Service uses the same id, so start and
            // stop match.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)Modulecontrolid.Config);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Scripted step 12 with the same fixed arguments as steps 11, 13 and 14; only the
                // step number differs.
                ObjComm.StartTestCase_V_1_3(12, CoilType.Primary, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.CoilReset, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DetachBSUT, CoilType.Primary, true, true, false);
                // Waits up to the two-minute timing parameter for the single status element from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.DefaultSubtest, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return returnvalue;
        }


        public override bool ValidateTest()
        {
            bool returnValue = false;
            // Without a captured helper no subtest runs and the test is reported as Error.
            if (qIvalidationhelpers.Count > 0)
            {

               returnValue= ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                QITestResult Configtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer Phase", 1);
                QITestResult CEErrrRsvdtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify reserved bit fields in configuration packet", 2);
                QITestResult ErrrRsvdtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Zero bit fields in CFG to one", 3);


                #region Verify power phase with 2*CE Msg
                // First lookup: a power transmit phase with argument 0 and no message filter. If
                // none exists, no CE packets were seen and the result is FAIL.
                QIPhaseControl pwrPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transmit, (int)ConfigPackets.Packetat_0, 0, MsgType.NONE);
                if (pwrPhase != null)
                {
                    // Second lookup on the same phase list, filtered to Control_Error with
                    // argument 2. Only this phase is used further; the first lookup just gates
                    // entry.
                    QIPhaseControl CEpwrPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transmit, (int)ConfigPackets.Packetat_0, 2, MsgType.Control_Error);
                    if (CEpwrPhase != null)
                    {
                        // Passing here rests only on the second lookup finding a phase; the
                        // Configuration fields are judged by the two subtests below.
                        Configtest.UpdateTestResult(TestResult.PASS);
                        Configtest.UpdateTestDesc("BSUT entered Power Transfer Phase with two control error packet");
                        qITest.AddTest(Configtest, true);
                        // Walks back from the CE phase's index to the identification and
                        // configuration phase before it, which holds the Configuration packet to
                        // inspect.
                        var configphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, CEpwrPhase.index);
                        if (configphase != null)
                        {
                            var config = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Configuration, 1);
                            if (config != null)
                            {
                                // Two checks on the same packet, each setting one argument
                                // position and leaving the rest at -1. 255 sits in the sixth
                                // position for the reserved-field subtest; 1 sits in the seventh
                                // for the zero-bit subtest.
                                ObjComm.objhelper.VerifyConfigurationPacket(CEErrrRsvdtest, config, -1, -1, -1, -1, -1, 255, -1, -1);
                                ObjComm.objhelper.VerifyConfigurationPacket(ErrrRsvdtest, config, -1, -1, -1, -1, -1, -1, 1, -1);
                                qITest.AddTest(CEErrrRsvdtest, true);
                                qITest.AddTest(ErrrRsvdtest, true);
                            }
                            else
                            {
                                // Configtest, already marked PASS and added above, is changed to
                                // Error and passed to AddTest again.
                                Configtest.UpdateTestDesc("Tester unable to send Configuration packet");
                                Configtest.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(Configtest, true);
                            }
                        }
                        else
                        {
                            Configtest.UpdateTestDesc("BSUT unable to enter into Configuration Phase,verify the setup and rerun");
                            Configtest.UpdateTestResult(TestResult.Error);
                            qITest.AddTest(Configtest, true);
                        }

                    }
                    else
                    {
                        Configtest.UpdateTestDesc("Tester unable to send second control error packet");
                        Configtest.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(Configtest, true);
                    }

                }
                else
                {
                    Configtest.UpdateTestDesc("Tester unable to send CE packets, Verify the setup and rerun.");
                    Configtest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Configtest, true);
                }
                #endregion
           
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests added before the throw stay on qITest and
                // the result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return returnValue;
        }

        /// <summary>
        /// One prompt for the first Control Error packet; its received text tells the operator to
        /// watch for the second.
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
