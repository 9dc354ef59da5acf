/*
 * Runs and grades a test that counts RP/0 packets in the power transfer phase and times the gaps
 * between them. ExecuteTestcase starts the test, guides the user through the in-loop and attach
 * coil steps, waits for the packets from AddStatusMsgs and stores the capture as one
 * QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest. ValidateSubTest keeps the
 * RPx packets whose rectified power field decodes to 0 and grades the count and each interval
 * between consecutive packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_RP0_001 : TCExecutionAbstract
    {
        
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This run uses the three-argument start with no extra request bytes and no looped
                // packet list.
                ObjComm.StartTestCase_V_1_3(
                        9,
                        CoilType.COILD,
                        SectionID.NONE
                        );
                
                ObjComm.Pol_UserInteractions(TestAction.TestActionInLoop, CoilType.cOutofSpec);
                ObjComm.Pol_UserInteractions(TestAction.TestActionAttach, CoilType.COILD);
                
                
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The single helper stored here is the one ValidateTest reads at index 0. When the
                // test is not selected, nothing is stored and ValidateTest reports FAIL.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COILD));
            }
            
            ObjComm.Stop_Service(this.testCase.TestId);
            return result;
        }

        /// <summary>
        /// When no helper was captured, the overall result is set to FAIL with a setup hint and no
        /// sub-test runs.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        #region Default Subtest Execution
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult rTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult rTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packets", 2);
                QITestResult rTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_received for RP/0 packets", 3);
                // Verify Power Transfer Phase Entered
                QIPhaseControl qIPhasePT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_Type.Power_transfer_Phase, 0,10, MsgType.NONE);
                // Sub-results 2 and 3 are only graded once a power transfer phase is found.
                // Otherwise only sub-result 1 is reported, as FAIL.
                if (qIPhasePT != null)
                {
                    rTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(rTest, true);


                    // RPx packets of the phase are filtered down to those whose
                    // RectifiedPower_Data_Field decodes to 0. These are the RP/0 packets.
                    List<QIMsg> rptPackList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhasePT.qIMsgs, MsgType.RPx);
                    List<QIMsg> rp0PackList = new List<QIMsg>();
                    foreach (var i in rptPackList)
                    {
                        QIMsgElement msgElement = ObjComm.objhelper.GetQIdecodedElement(i.iMsgElements, MsgDecodedEnum.RectifiedPower_Data_Field);
                        if (msgElement.DecodedVal == 0)
                            rp0PackList.Add(i);
                    }
                    double val = 0.0;
                    // A single RP/0 packet gives NA, since at least two are needed to measure an
                    // interval. In that case sub-result 3 is not added.
                    if (rp0PackList.Count == 1)
                    {
                        rTest1.UpdateTestResult(TestResult.NA);
                        rTest1.UpdateTestDesc("Tester sent one RP/0 packet.");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(rTest1, rp0PackList.First().GlobalPktIndex, rp0PackList.First().dStartTime, rp0PackList.First().dStartTime);
                        qITest.AddTest(rTest1, true);
                    }
                    else if (rp0PackList.Count > 1)
                    {
                        rTest1.UpdateTestResult(TestResult.PASS);
                        rTest1.UpdateTestDesc("Tester sent " + rp0PackList.Count + " RP/0 packets");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(rTest1, rp0PackList.First().GlobalPktIndex, rp0PackList.First().dStartTime, rp0PackList.First().dStartTime);
                        // Each consecutive pair of RP/0 packets is measured from one start time to
                        // the next.
                        for (int k = 0; k < rp0PackList.Count - 1; k++)
                        {
                            val = rp0PackList[k + 1].dStartTime - rp0PackList[k].dStartTime;
                            // The interval must lie strictly between 7.957 s and 7.977 s. For
                            // example, starts at 10.000 s and 17.967 s give 7.967 s and pass,
                            // while a gap of 7.980 s fails.
                            if (val > 7.957 && val < 7.977)
                                rTest2.UpdateTestResult(TestResult.PASS);
                            else
                                rTest2.UpdateTestResult(TestResult.FAIL);
                            rTest2.UpdateTestDesc("Measured T_received is " + StaticHelpers.FormatTime(val, Units.SECONDS) + " observed at "+ StaticHelpers.FormatTime(rp0PackList[k].dStartTime, Units.SECONDS) + "Limits[7.957S ~ 7.977S]");
                        }
                        qITest.AddTest(rTest1, true);
                        qITest.AddTest(rTest2, true);
                    }
                    else
                    {
                        // No RP/0 packet at all fails sub-result 2 and leaves sub-result 3 out of
                        // the report.
                        rTest1.UpdateTestResult(TestResult.FAIL);
                        rTest1.UpdateTestDesc("Tester unable to send RP/0 packets.");
                        qITest.AddTest(rTest1, true);
                    }
                }
                else
                {
                    rTest.UpdateTestResult(TestResult.FAIL);
                    rTest.UpdateTestDesc("BSUT failed to be in PT phase atleast 8 seconds.");
                    qITest.AddTest(rTest, true);
                }
                
            }
            catch (Exception Excep)
            {
                // Any exception during grading is logged with the test id and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L, this.testCase.TestId + "--> ValidateTest()" + Excep);
            }
            return result;
        }
        #endregion

        #region Specific Testcase Status Messages

        /// <summary>
        /// Builds the two packets the wait loop watches for: any message with an ACK/NAK response,
        /// and an RPx packet whose rectified power field is 0. The 2 passed to StatusMessage equals
        /// the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement> { };
            StatusMessageElement elem = new StatusMessageElement(MsgType.Any, false, 1, MsgDecodedEnum.ACK_NAKresponse);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(elem);

            StatusMessageElement elem1 = new StatusMessageElement(MsgType.RPx, false, 2, MsgDecodedEnum.RectifiedPower_Data_Field, 0);
            elem1.strReceivedExpData = "Tester sent RP/0 data packet.";
            elem1.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            StatusMessageElements.Add(elem1);            

            return new StatusMessage(StatusMessageElements, 2);
        }
        #endregion
    }
}
