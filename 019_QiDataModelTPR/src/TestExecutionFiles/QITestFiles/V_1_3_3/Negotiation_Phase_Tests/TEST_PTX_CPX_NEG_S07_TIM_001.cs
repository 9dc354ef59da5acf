/*
 * Checks the Tstart timing of a BSUT. ExecuteTestcase connects it, places a Qi coil, and captures
 * a session once communication is established. ValidateSubTest first requires a power-transfer
 * phase, which alone passes subtest1. Relative to that phase's index, it then looks up an
 * identification-and-configuration phase holding a Configuration packet, and a Powerup phase. The
 * gap between the reply to that Configuration packet and the Powerup phase's first message is
 * graded as subtest2. The boolean returns stay false, and the results live on QITestResult
 * objects.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// ValidateTest grades the first helper that ExecuteTestcase adds to the inherited list, so
    /// execution must come first.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_TIM_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case captures nothing, and ValidateTest then reports SKIPPED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start Fresh case and measure
                //Start Test case
                ObjComm.StartTestCase_V_1_3(10, CoilType.QI_COIL, SectionID.section9, false, true, null);

                //Connect BSUT
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.BSUT);
                //Place Qi coil
                ObjComm.Pol_UserInteractions(TestAction.ObjectPlacement, CoilType.QI_COIL);

                //wait for status
                ObjComm.waitforvalidMsgs(10, 20, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                //Check status and validatedata
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.QI_COIL));
            }
            // The service is stopped on both the selected and unselected paths.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bReturn;
        }

        /// <summary>
        /// No ManualDeselected guard exists here, so an empty capture always ends as SKIPPED with
        /// the setup message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already stored on TestResultObject after the subtests have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }

        /// <summary>
        /// Records at most two subtests. A capture without a power-transfer phase adds only
        /// subtest1, marked FAIL. Otherwise subtest1 is PASS, and subtest2 is added with either a
        /// timing verdict or a SKIPPED reason naming the first missing piece.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {
                QITestResult subtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult subtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tstart", 2);


                // subtest1 passes as soon as this lookup, called with Power_transfer_Phase and two
                // zero arguments, returns a phase. No CE packet content is inspected.
                QIPhaseControl objcepchase = (ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0));
                if (objcepchase != null)
                {
                    subtest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subtest1);

                    //Move back to configuration adn find CFG packet
                    QIPhaseControl objconfigphase = (ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, objcepchase.index));

                    // Each missing link in the chain below yields a SKIPPED subtest2 with its own
                    // reason, rather than a FAIL.
                    if (objconfigphase != null)
                    {
                        //This is calculating Tstart as the BSUT does not contain any detach within configuration pahse
                        QIMsg qIMsg = (ObjComm.objhelper.GetExpectedPacketfromPhase(objconfigphase, MsgType.Configuration, 1));
                        // The Configuration packet is taken from the configuration phase found
                        // above, with 1 passed as the lookup's extra argument.
                        if (qIMsg != null)
                        {
                            // The Powerup phase is located relative to the power-transfer phase's
                            // index, not relative to the configuration phase.
                            QIPhaseControl objnegophase = (ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Powerup, objcepchase.index));
                            if (objnegophase != null)
                            {
                                //There will always be an response to CFG but cannot measure Tstart if there is no response
                                QIMsg objResponse = ObjComm.objhelper.GetQImessageResponse(objconfigphase.qIMsgs, qIMsg);
                                // The reply is looked up only among the configuration phase's own
                                // messages.
                                if (objResponse != null)
                                {
                                    // Timing runs from the CFG reply to the Powerup phase's first
                                    // message, with 0.299 and true passed to
                                    // validateTimingbetweenMsgs. Indexing [0] requires that phase
                                    // to hold at least one message.
                                    ObjComm.objhelper.validateTimingbetweenMsgs(subtest2, objResponse, objnegophase.qIMsgs[0], 0.299, true);
                                    // The subtest is anchored to the CFG reply's packet index and
                                    // timing.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest2, objResponse.GlobalPktIndex, objResponse.dStartTime, objResponse.dStopTime);
                                    qITest.AddTest(subtest2);
                                }
                                else
                                {
                                    subtest2.UpdateTestDesc("No response is generated for CFG packet");
                                    subtest2.UpdateTestResult(TestResult.SKIPPED);
                                    qITest.AddTest(subtest2);
                                }
                            }
                            else
                            {
                                subtest2.UpdateTestDesc("Unable to measure Tstart because BSUT unable to enter into Negotiation phase,Verify the setup and re run");
                                subtest2.UpdateTestResult(TestResult.SKIPPED);
                                qITest.AddTest(subtest2);
                            }
                        }
                        else
                        {
                            subtest2.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and re run");
                            subtest2.UpdateTestResult(TestResult.SKIPPED);
                            qITest.AddTest(subtest2);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestDesc("Unable to measure Tstart because BSUT unable to enter into Configuration phase,Verify the setup and re run");
                        subtest2.UpdateTestResult(TestResult.SKIPPED);
                        qITest.AddTest(subtest2);
                    }
                }
                else
                {
                    // A missing power-transfer phase is treated as a FAIL, and subtest2 is never
                    // added on this path.
                    subtest1.UpdateTestDesc("BSUT detached before sending CE packet,Verify the setup and re run");
                    subtest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(subtest1);
                }
            }
            catch (Exception err)
            {
                // Exceptions are logged as CommError with the test id, and any subtests already
                // added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CommError, testCase.TestId + " --> ValidateTest()" + err);
            }
            return bReturn;
        }

        /// <summary>
        /// One step only: waitforvalidMsgs waits just for communication with the BSUT, and the 1
        /// given to StatusMessage matches the single element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusInfo = new List<StatusMessageElement>();
            StatusMessageElement specific = new StatusMessageElement(MsgType.Comm, false, 1);
            specific.strReceivedExpData = "Tester established Communication with BSUT.";
            specific.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusInfo.Add(specific);
            return new StatusMessage(lstStatusInfo, 1);
        }
    }
}
