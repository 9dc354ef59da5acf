/*
 * Runs and grades a scenario in which the tester sends received-power packets with Control Error 4
 * during the Power Transfer phase, and measures the gap between consecutive ones. ExecuteTestcase
 * starts the service and, only for a selected case, configures the tester with wp_5v_load, prompts
 * the operator, waits for the prerequisites from AddStatusMsgs and stores one QIvalidationhelper
 * before Stop_Service. ValidateTest grades the first stored helper in three subtests: the phase,
 * the RP/4 packet count and the timing of each adjacent pair, stopping at the first gap out of
 * limits. With nothing captured, the case result is set to Error.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Description:
    /// To verify the communication behaviour of the BSUT
    /// when TX sends two Received Power packets with Control
    /// Error=4 (means the TX next activates the power transfer
    /// quickly) after TX/RX communication is fully established
    /// and BSUT is in Power Transfer Phase.
    /// </summary>
    class TD_8_4_12_TEST_PTX_CPX_POW_S11_RP4_003 : iTestCase
    {
        #region Testparams

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, which both read TestId and
        /// TestResultObject through it; the backing field starts as null.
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
        /// The helper list starts empty, and both ValidateTest overloads consult it, so grading
        /// depends on ExecuteTestcase having run on this instance.
        /// </summary>
        public TD_8_4_12_TEST_PTX_CPX_POW_S11_RP4_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // The service is started and stopped even for an unselected case, which then stores no
            // helper.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This start matches the RP/0 case except for its first argument, 12.
                ObjComm.StartTestCase_V_1_3(12, CoilType.LowPower,
                                    SectionID.ProximityPowerClass9,wp_5v_load:true);
                ObjComm.Pol_UserInteractions(TestAction.Placecoil);
                ObjComm.Pol_UserInteractions(TestAction.SetLoad, CoilType.LowPower);
                // The wait limit is QITimingParameters._2_MinutesDelay, and the capture below
                // follows with no check of the wait's result.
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
                // The case's own result object collects the subtests, and its TestResult is then
                // passed back through UpdateTestResult.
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
                var test1 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify Power Transfer Phase", 1);
                var test2 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify RP/4 packet", 2);
                var test3 = new QiDataResultsModel.QITestResult("TD_8_4_12 : Verify T received for RP/4 packets", 3);
                // In the RC_A0 and RC_A1 app modes the subtests are relabelled TD_8_4_13, and the
                // ids and grading are unchanged.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A0 || LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A1)
                {
                    test1 = new QiDataResultsModel.QITestResult("TD_8_4_13 : Verify Power Transfer Phase", 1);
                    test2 = new QiDataResultsModel.QITestResult("TD_8_4_13 : Verify RP/4 packet", 2);
                    test3 = new QiDataResultsModel.QITestResult("TD_8_4_13 : Verify T received for RP/4 packets", 3);
                }
                // This tests the instance list rather than the helper passed in, so calling this
                // overload directly needs a helper stored on the same object. An empty list
                // records test1 as Error with the capture message.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Identifying the Power Transfer Phase
                    var PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 5);
                    if (PTPhase != null)
                    {
                        test1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(test1, true);

                        //Check for RP/4
                        var rp4msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhase.qIMsgs, MsgType.FullMatch);
                        List<QIMsg> lstrp = new List<QIMsg>();
                        // A packet decoding to 0 calls UpdateTestResult(Error) on test2 and
                        // describes its time. A packet decoding to 4 is kept in order, and any
                        // other value is ignored.
                        foreach (var rp in rp4msgs)
                        {
                            var rpelem = ObjComm.objhelper.GetQIdecodedElement(rp.iMsgElements, MsgDecodedEnum.ControlError);
                            if (rpelem.DecodedVal == 0)
                            {
                                test2.UpdateTestResult(TestResult.Error);
                                test2.UpdateTestDesc("RP/0 packet is observed at" + StaticHelpers.FormatTime(rp.dStartTime));
                            }
                            else if (rpelem.DecodedVal == 4)
                                lstrp.Add(rp);
                        }
                        // Two RP/4 packets are enough here. Earlier RP/0 packets do not stop the
                        // PASS call below, and with one or none, test2 is reported as NONE and
                        // test3 is not added.
                        if (lstrp.Count > 1)
                        {
                            test2.UpdateTestResult(TestResult.PASS);
                            test2.UpdateTestDesc("tester sent " + lstrp.Count + " RP/4 packets");
                            qITest.AddTest(test2, true);

                            //Check for the response
                            double elapsedtime = 0.0;
                            // Each passing pair records Pass, and the first gap out of limits
                            // replaces it with Error and ends the loop. For example, gaps of 7.96 s and then
                            // 8.10 s record Error.
                            for (int i = 0; i < lstrp.Count - 1; i++)
                            {
                                // The gap is the difference between start times, checked against
                                // exclusive bounds. A gap of 7.965 passes, while exactly 7.957 or
                                // 7.977 falls to the Error branch.
                                elapsedtime = lstrp[i + 1].dStartTime - lstrp[i].dStartTime;
                                if (elapsedtime > 7.957 && elapsedtime < 7.977)
                                {
                                    test3.UpdateTestResult(TestResult.PASS);
                                    // Each passing pair updates the description with its own start
                                    // time, gap and the limits text.
                                    test3.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(lstrp[i].dStartTime) + " is " + StaticHelpers.FormatTime(elapsedtime) + "Limits[7.957S ~ 7.977S]");
                                }
                                else
                                {
                                    test3.TestResult = TestResult.Error;
                                    test3.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(lstrp[i].dStartTime) + " is " + StaticHelpers.FormatTime(elapsedtime) + "Limits[7.957S ~ 7.977S]");
                                    break;
                                }
                            }
                            // test3 is added with whatever the loop left. Two packets give a
                            // single pair, because the loop runs Count - 1 times.
                            qITest.AddTest(test3, true);
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.NONE);
                            test2.UpdateTestDesc("Tester unable to send 2 RP4 data packets");
                            qITest.AddTest(test2, true);
                        }
                    }
                    else
                    {
                        test1.UpdateTestDesc("BSUT couldnot enter into Power Transfer phase with two RP data packets..");
                        test1.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(test1, true);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.Error);
                    test1.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed, and subtests added
                // before it stay on the parent result.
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
            // The prerequisites match the fifteen-packet RP/4 case: a ReservedTypeFF Preamble
            // packet showing communication, then a FullMatch packet whose Control Error decodes to
            // 4, with the 2 equal to the element count.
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
