/*
 * Checks a negotiation-phase capture for the GRQ/cap and GRQ/id requests and for the power
 * transmitter identification packet sent in reply. Setup and execution are delegated to the
 * V_2_2_1 test of the same name, which receives this test's context before it runs. Validation is
 * done here on the first captured validation helper and produces up to four sub-test results. The
 * sub-tests cover the negotiation phase, whether a GRQ/cap was seen, whether a GRQ/id was seen,
 * and the reply's major and minor version and manufacturer code. The manufacturer code is compared
 * with the PTMC value from the self-declaration form.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// Reuses the V_2_2_1 execution but replaces its validation with checks for the version 2.3
    /// identification packet.
    /// </summary>
    class TEST_PTX_CPX_NEG_S09_IDX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the V_2_2_1 test that performs setup, execution and status messages for this
        /// class.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_IDX_001 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_IDX_001();
        public override void PreExecutionCheck()
        {
            // Forwards both pre-checks unchanged to the wrapped test.
            testInstance.PreExecutionCheck();
        }
        public override bool PreValidationCheck()
        {
            return testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Context is copied before execution, so the wrapped run fills the same
            // qIvalidationhelpers list that ValidateTest reads here.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }

        /// <summary>
        /// Uses only the first captured helper; an empty list marks the test as an error and asks
        /// the operator to rerun.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bresult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-test results are added to the test's own result object through
                // ValidateSubTest.
                bresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back into UpdateTestResult once the
                // sub-tests have been added.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bresult;
        }

        /// <summary>
        /// Returns the local Result, which stays false on every path; the outcome is carried by the
        /// sub-tests added to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;

            try
            {
                // The four sub-tests are created up front; only the ones reached along the branch
                // below are added to qITest.
                QITestResult L4_1_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);

                QITestResult L4_2_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 3);

                QITestResult L4_3_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/id packet", 4);

                QITestResult L4_4_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);

                // Finds the negotiation phase containing the extended message with value 0x30,
                // which the code treats as GRQ/id; without it only an error for L4_1 is recorded.
                QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.EXT, 0x30, MsgDecodedEnum.EXT_X, false);
                if (NegotiationPhase != null)
                {
                    L4_1_Test.UpdateTestResult(TestResult.Info);
                    qITest.AddTest(L4_1_Test,true);

                    // To Verify GRQ/cap and GRQ/id based on the number of identification phases in capture
                    // Inside Identification type(GRQ-CAP OR GRQ-ID) then validate single/ double ids
                    // Verify the responses, QIDX test items marked accordingly and update into main test result

                    //Verify GRQ/cap
                    List<QIMsg> lstCaptures = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NegotiationPhase.qIMsgs, MsgType.EXT);
                    // Within the phase, value 0x31 is looked up as GRQ/cap and 0x30 as GRQ/id.
                    QIMsg capturedCAP = ObjComm.objhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.EXT, MsgDecodedEnum.EXT_X, 0x31);
                    QIMsg capturedID = ObjComm.objhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.EXT, MsgDecodedEnum.EXT_X, 0x30);

                    // Seeing a GRQ/cap marks L4_2 as an error, with its time and packet index
                    // attached; not seeing one is recorded as Info.
                    if (capturedCAP != null)
                    {
                        L4_2_Test.UpdateTestResult(TestResult.Error);
                        L4_2_Test.UpdateTestDesc("GRQ/cap data packet is observed at " + StaticHelpers.FormatTime(capturedCAP.dStartTime, Units.NANO), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(L4_2_Test, capturedCAP.GlobalPktIndex, capturedCAP.dStartTime, capturedCAP.dStopTime);
                    }
                    else
                    {
                        L4_2_Test.UpdateTestResult(TestResult.Info);
                        L4_2_Test.UpdateTestDesc("No GRQ_cap data packet is observed.", -1);
                    }

                    qITest.AddTest(L4_2_Test,true);

                    // The response checks run only when a GRQ/id was found; otherwise L4_3 is
                    // added as an error and L4_4 is not reported.
                    if (capturedID != null)
                    {
                        L4_3_Test.UpdateTestDesc("GRQ/id data packet is observed at " + StaticHelpers.FormatTime(capturedID.dStartTime, Units.NANO), -1);
                        L4_3_Test.UpdateTestResult(TestResult.Info);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(L4_3_Test, capturedID.GlobalPktIndex, capturedID.dStartTime, capturedID.dStopTime);
                        qITest.AddTest(L4_3_Test,true);

                        //Verify PT-ID Packet ==> GRQ/id -- EXT_X; Link to L4_3_Test and below L4_4_Test (Subtest)
                        QIMsg capturedresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, capturedID, MsgDecodedEnum.ID);
                        // A missing reply yields an error for L4_4; a reply that is not an
                        // identification packet yields a failure naming the type that was seen.
                        if (capturedresponse != null)
                        {
                            if (capturedresponse.msgType == MsgType.Identification)
                            {
                                QIMsgElement _MajorVersion = ObjComm.objhelper.GetQIdecodedElement(capturedresponse.iMsgElements, MsgDecodedEnum.id_Major);
                                // The major version must be 2 and the minor version 3; each check
                                // updates L4_4's result and appends a description showing the
                                // decoded value.
                                if (_MajorVersion.ParamValue == 2)
                                    L4_4_Test.UpdateTestResult(TestResult.Info);
                                else
                                    L4_4_Test.UpdateTestResult(TestResult.FAIL);
                                L4_4_Test.UpdateTestDesc("Major version of Power Transmitter identification packet is " + _MajorVersion.DecodedVal.ToString() + " Expected is 2",-1);
                                _MajorVersion = ObjComm.objhelper.GetQIdecodedElement(capturedresponse.iMsgElements, MsgDecodedEnum.id_Minor);
                                if (_MajorVersion.ParamValue == 3)
                                    L4_4_Test.UpdateTestResult(TestResult.Info);
                                else
                                    L4_4_Test.UpdateTestResult(TestResult.FAIL);
                                L4_4_Test.UpdateTestDesc("Minor version of Power Transmitter identification packet is " + _MajorVersion.DecodedVal.ToString() + " Expected is 3",-1);

                                // The same local is reused for the manufacturer-code element of
                                // the reply.
                                _MajorVersion = ObjComm.objhelper.GetQIdecodedElement(capturedresponse.iMsgElements, MsgDecodedEnum._id_manufacturercode);

                                // The manufacturer code expected from the self-declaration form is
                                // stored as a hex string, e.g. "0x1A" becomes 26 after stripping
                                // "0x"; a value that is not valid hex throws and is caught by the
                                // outer handler, which adds the sub-test as failed.
                                string RxPTMCValue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTMC);

                                // An empty PTMC entry marks L4_4 as an error. A null value is not
                                // equal to "" and would throw at Replace, ending in the catch
                                // block.
                                if (RxPTMCValue != "")
                                {
                                    // For example, "0x1A" gives 26; the result is compared with
                                    // the manufacturer code decoded from the reply.
                                    int expectedPTMC = Convert.ToInt32((RxPTMCValue.Replace("0x", "")), 16);
                                    if (expectedPTMC == _MajorVersion.ParamValue)
                                    {
                                        L4_4_Test.UpdateTestResult(TestResult.Info);
                                        L4_4_Test.UpdateTestDesc(" Manufacturer code in the Identification data packet and the self declaration form are equal",-1);
                                    }
                                    else
                                    {
                                        L4_4_Test.UpdateTestResult(TestResult.FAIL);
                                        L4_4_Test.UpdateTestDesc("Manufacturer code in the Identification data packet and the self declaration form are different",-1);
                                    }
                                    // Packet index and timing are attached only when a PTMC value
                                    // was available for comparison.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(L4_4_Test, capturedresponse.GlobalPktIndex, capturedresponse.dStartTime, capturedresponse.dStopTime);
                                }
                                else
                                {
                                    L4_4_Test.UpdateTestResult(TestResult.Error);
                                    L4_4_Test.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase",-1);
                                }

                                // L4_4 is added once all three identification checks have updated
                                // it.
                                qITest.AddTest(L4_4_Test,true);
                            }
                            else
                            {
                                L4_4_Test.UpdateTestResult(TestResult.FAIL);
                                L4_4_Test.UpdateTestDesc("Observed Response for GRQ PT-ID data packet is " + capturedresponse.msgType.GetEnumDescription() + ", Expected response is Power Transmitter identification packet",-1);
                                qITest.AddTest(L4_4_Test,true);
                            }
                        }
                        else
                        {
                            L4_4_Test.UpdateTestResult(TestResult.Error);
                            L4_4_Test.UpdateTestDesc("No response is logged for GRQ/id packet, Verify the setup and rerun.",-1);
                            qITest.AddTest(L4_4_Test,true);
                        }
                    }
                    else
                    {
                        L4_3_Test.UpdateTestResult(TestResult.Error);
                        L4_3_Test.UpdateTestDesc("Could not find GRQ/id packet", -1);
                        qITest.AddTest(L4_3_Test, true);
                    }
                }
                else
                {
                    // Without the negotiation phase, no GRQ sub-tests are reported.
                    L4_1_Test.UpdateTestResult(TestResult.Error);
                    L4_1_Test.UpdateTestDesc("Could not find GRQ/id packet", -1);
                    qITest.AddTest(L4_1_Test, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and add a failed response result; sub-tests added
                // before the throw stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TRACE, testCase.TestId + " --> ValidateTest()" + ex);
                // Reported under the same name and second argument as L4_4, so a failure during
                // response checks appears as that sub-test.
                QITestResult L4_4_TestError = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);
                L4_4_TestError.UpdateTestResult(TestResult.FAIL);
                L4_4_TestError.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun", -1);
                qITest.AddTest(L4_4_TestError, true);
            }
            return Result;
        }
        /// <summary>
        /// Status messages come from the wrapped V_2_2_1 test.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            return testInstance.AddStatusMsgs();

        }

    }


}
