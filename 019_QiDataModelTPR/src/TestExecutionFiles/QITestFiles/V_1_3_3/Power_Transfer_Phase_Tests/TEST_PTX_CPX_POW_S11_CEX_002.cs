/*
 * Runs one capture of the tester against the BSUT on the TPR_1A coil and then grades it.
 * ExecuteTestcase starts the service, resets and starts the test, waits on the status list built
 * by AddStatusMsgs, and stores the captured messages as a single validation helper. ValidateTest
 * passes that helper to ValidateSubTest. ValidateSubTest takes the Power Transfer phase that
 * GetMaxPhaseMsgs picks for Control Error packets and passes only when that phase holds at most
 * one of them.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// This Test procedure verifies second Control error packet
    /// </summary>
    class TEST_PTX_CPX_POW_S11_CEX_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // The service starts whether or not the case is selected and is stopped at the end
            // either way. An unselected case therefore leaves qIvalidationhelpers empty, and
            // ValidateTest then reports Not Tested.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPR_1A, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.ResetBSult, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.TPR_1A, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, matching ValidateTest, which reads index 0
                // alone.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTestCase, CoilType.TPR_1A));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the parent's current result back through UpdateTestResult after
                // ValidateSubTest has added its child row.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qITest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", (int)TreeLevel.Level_1);
                double dur = 0;
                // This lookup only checks that some Power Transfer phase exists in the capture. A
                // null means the BSUT never reached it, and the row is marked Not Tested.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, First_Occ: false, 0, MsgType.NONE);
                if (qIPhase != null)
                {
                    // The phase found above is replaced by the one GetMaxPhaseMsgs picks for
                    // Control Error packets, and the count below runs over that phase only.
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);
                    // Zero or one Control Error packet passes, and two or more fail. For example,
                    // a phase with 3 Control Error packets gives a count of 3 and a FAIL.
                    if (qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error).Count > 1)
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc($"Tester sent second Control error packets", -1);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest1.UpdateTestDesc("Tester cannot send second Control error packet", -1);
                    }
                    qITest.AddTest(qITest1, true);
                }
                else
                {
                    qITest1.UpdateTestResult(TestResult.NotTested);
                    qITest1.UpdateTestDesc($"BSUT couldnot enter Power Transfer Phase.", -1);
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. If the throw comes before AddTest, no row reaches
                // qITest and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DB_Host2Fw, $"{testCase.TestId} --> ValidateTest(){ex}");
            }
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            // A single Control Error element, each with one text for when the packet is seen and
            // one for when it is not; the StatusMessage argument of 1 equals the element count.
            List<StatusMessageElement> msgElementsHdrPkt = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Type, null){strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"},
            };
            StatusMessage sMsg1 = new StatusMessage(msgElementsHdrPkt, 1);
            return sMsg1;
        }
    }
}
