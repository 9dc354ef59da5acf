/*
 * Runs and grades a scenario in which the tester sends received-power packets with Control Error 4
 * during the Power Transfer phase, then checks whether the BSUT answers the first fifteen of them.
 * ExecuteTestcase starts the service and, only for a selected case, configures the tester, prompts
 * the operator, waits for the prerequisites from AddStatusMsgs and stores one QIvalidationhelper.
 * Stop_Service runs whether or not the case is selected. ValidateTest grades only the first stored
 * helper: it finds the phase, sorts its packets by Control Error and looks up a reply for each of
 * the first fifteen RP/4 packets. An empty helper list is recorded as Error on the case.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Description:
    /// To verify the communication behaviour of the BSUT when TX sends 15 or more Received Power packets with Control
    /// Error=4 (means the TX next activates the power transfer quickly)after establishing communication
    /// and BSUT is in Power Transfer Phase
    /// </summary>
    class TD_8_4_11_TEST_PTX_CPX_POW_S11_RP4_001 : iTestCase
    {
        #region Testparams

        /// <summary>
        /// Must be assigned before either public method runs, since both dereference TestId and
        /// TestResultObject and the backing field starts as null.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        List<QIvalidationhelper> _qivalidation = null;

        #endregion
        #region Testcase Execution

        /// <summary>
        /// The helper list starts empty, so the outer ValidateTest reports a capture error unless
        /// ExecuteTestcase ran on this same instance for a selected case.
        /// </summary>
        public TD_8_4_11_TEST_PTX_CPX_POW_S11_RP4_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This start passes ThresholdExceptions:true, where the RP/0 and two-packet RP/4
                // cases pass wp_5v_load:true.
                ObjComm.StartTestCase_V_1_3(11, CoilType.LowPower,
                                    SectionID.ProximityPowerClass9,
                                    ThresholdExceptions:true);
                ObjComm.Pol_UserInteractions(TestAction.Placecoil);
                ObjComm.Pol_UserInteractions(TestAction.SetLoad, CoilType.LowPower);
                // The wait limit comes from QITimingParameters._2_MinutesDelay. The capture below
                // runs next with no check of this call's result.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay,
                                         ObjComm.iFWmsupdateCount, 
                                         AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                               AppFrameWork.ComplianceSubtestEnum.NONE,
                                                               CoilType.LowPower));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public bool ValidateTest()
        {
            bool bRet = false;
            if(qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, into the case's own result object, whose
                // TestResult is then passed back through UpdateTestResult.
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bRet;
        }


        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                var test1 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify Power Transfer Phase", 1);
                var test2 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify RP/4 packet", 2);
                var test3 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify Response for RP/4 packets", 3);
                // In the RC_A0 and RC_A1 app modes the subtests are relabelled TD_8_4_12, and the
                // grading stays the same.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A0 || LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A1)
                {
                    test1 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify Power Transfer Phase", 1);
                    test2 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify RP/4 packet", 2);
                    test3 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify Response for RP/4 packets", 3);
                }
                //Identifying the Power Transfer Phase
                var PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,10);
                if (PTPhase != null)
                {
                    test1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(test1,true);

                    //Check for RP/4
                    var rp4msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhase.qIMsgs, MsgType.FullMatch);
                    List<QIMsg> lstrp = new List<QIMsg>();
                    // Packets decoding to 0 each call UpdateTestResult(Error) on test2 and
                    // describe their start time. Packets decoding to 4 are kept in order, and any
                    // other value is ignored.
                    foreach (var rp in rp4msgs)
                    {
                        var rpelem = ObjComm.objhelper.GetQIdecodedElement(rp.iMsgElements, MsgDecodedEnum.ControlError);
                        if (rpelem.DecodedVal == 0)
                        {
                            test2.UpdateTestResult(TestResult.Error);
                            test2.UpdateTestDesc("Tester sent RP/0 packet at" + StaticHelpers.FormatTime(rp.dStartTime));
                        }
                        else if (rpelem.DecodedVal == 4)
                            lstrp.Add(rp);
                    }
                    // At least fifteen RP/4 packets are needed. With 18 kept, test2 gets a PASS
                    // call and RemoveRange(15, 3) leaves the first fifteen in list order; with
                    // exactly 15, RemoveRange(15, 0) removes nothing.
                    if (lstrp.Count >= (10+5))
                    {
                        test2.UpdateTestResult(TestResult.PASS);
                        test2.UpdateTestDesc("tester sent " + lstrp.Count + " RP/4 packets");
                        qITest.AddTest(test2,true);

                        //Check for the response
                        lstrp.RemoveRange(15, lstrp.Count - 15);
                        foreach (var rpex in lstrp)
                        {
                            // Searches the phase messages for a Preamble-coded reply to this
                            // packet; null means that no reply was found for it.
                            var rprxmsg = ObjComm.objhelper.GetQImessageResponse(PTPhase.qIMsgs, rpex, MsgDecodedEnum.Preamble);
                            if (rprxmsg == null)
                            {
                                // Each packet without a reply records Pass; the loop stops at the
                                // first packet that gets a reply, whose None replaces that Pass.
                                test3.UpdateTestResult(TestResult.PASS);
                                test3.UpdateTestDesc("No response is observed for RP/4 packet at " + StaticHelpers.FormatTime(rpex.dStartTime));
                            }
                            else
                            {
                                test3.TestResult = TestResult.NONE;
                                test3.UpdateTestDesc("Response obtained for RP/4 packet at " + StaticHelpers.FormatTime(rpex.dStartTime) + " is " + rprxmsg.msgType.ToString());
                                break;
                            }
                        }
                        // test3 is added only on this branch. With fewer than fifteen RP/4
                        // packets, only test2 is reported, as NONE.
                        qITest.AddTest(test3,true);

                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.NONE);
                        test2.UpdateTestDesc("Tester unable to send atleast 15 RP4 data packets");
                        qITest.AddTest(test2,true);
                    }
                }
                else
                {
                    test1.UpdateTestDesc("BSUT unable to enter into Power Transfer phase with 15 RP packets..");
                    test1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(test1,true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, and subtests already added
                // stay on the parent.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Medium, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bRet;
        }

        /// <summary>
        /// This function add the PreRequisite for this Test
        /// </summary>
        /// <returns>StatusMessage</returns>
        public StatusMessage AddStatusMsgs()
        {
            // The prerequisites are a ReservedTypeFF Preamble packet showing communication, then a
            // FullMatch packet whose Control Error decodes to 4. The strings are the operator
            // texts for each state, and the 2 passed to StatusMessage equals the element count.
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.ReservedTypeFF, false, 1, MsgDecodedEnum.Preamble);
            sme1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(sme1);

            StatusMessageElement sme2 = new StatusMessageElement(MsgType.FullMatch, false, 2, MsgDecodedEnum.ControlError, 4);
            sme2.strReceivedExpData = "Tester sent RP/4 data packet.";
            sme2.strNotreceivedExpData = "Tester yet to send RP/4 data packet, please adjust the coil!";
            statusMsg.Add(sme2);

            return new StatusMessage(statusMsg, 2);
        }
        #endregion
    }
}
