/*
 * Runs and grades one scenario in which the tester keeps sending received-power packets with
 * Control Error 0 while the BSUT is in the Power Transfer phase. ExecuteTestcase opens the service
 * and, only for a selected case, configures the tester, prompts the operator, waits for the two
 * prerequisites built by AddStatusMsgs and stores the captured messages as one QIvalidationhelper.
 * ValidateTest then reads the first stored helper, locates the Power Transfer phase, collects its
 * RP/0 packets and grades three subtests on the shared TestResultObject. Calling ValidateTest with
 * nothing captured leaves the list empty, and the case is recorded as Error.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Description: To verify the communication behaviour of the BSUT when TX sends at least two Received power packets (RP/0
    /// packets) after TX/RX communication is fully established and BSUT is in Power Transfer phase.
    /// </summary>
    class TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_002 : iTestCase
    {
        #region Testparams
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, because both read TestId
        /// and TestResultObject through it and the backing field starts as null.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;


        #endregion

        /// <summary>
        /// The communication object comes from GetTesterCommCfgObject(false), and the helper list
        /// starts empty, so ValidateTest finds zero entries until ExecuteTestcase has captured a
        /// run on this same instance.
        /// </summary>
        public TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Start_Service and Stop_Service bracket the run whether or not the case is selected;
            // an unselected case adds no helper, so a later ValidateTest reports the capture
            // error.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(10, CoilType.LowPower,
                                    SectionID.ProximityPowerClass9,wp_5v_load:true);
                ObjComm.Pol_UserInteractions(TestAction.Placecoil);
                ObjComm.Pol_UserInteractions(TestAction.SetLoad, CoilType.LowPower);
                // The capture below follows this wait with no check of its outcome, so whatever
                // Getupdatedmsgs returns is stored as the helper.
                ObjComm.waitforvalidMsgs(10, 180,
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
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded. The case's own result object is passed in to
                // collect the subtests, and its TestResult is then passed back through
                // UpdateTestResult.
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
                var test1 = new QiDataResultsModel.QITestResult("TD_8_4_10 : Verify Power Transfer Phase", 1);
                var test2 = new QiDataResultsModel.QITestResult("TD_8_4_10 : Verify RP/0 packets", 2);
                var test3 = new QiDataResultsModel.QITestResult("TD_8_4_10 : Verify T_received for RP/0 packets", 3);
                // In the RC_A0 and RC_A1 app modes the three subtests are relabelled TD_8_4_11;
                // their ids and grading stay the same.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A0 || LordeLix.QIHelper.QIAppmode == QIAppMode.QI_V1_3_2_RC_A1)
                {
                    test1 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify Power Transfer Phase", 1);
                    test2 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify RP/0 packets", 2);
                    test3 = new QiDataResultsModel.QITestResult("TD_8_4_11 : Verify T_received for RP/0 packets", 3);
                }
                //Identifying the Power Transfer Phase
                var PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, ExpectedmsginPhase: MsgType.FullMatch);
                if (PTPhase != null)
                {
                    test1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(test1, true);

                    //Check for RP/0
                    var rp4msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhase.qIMsgs, MsgType.FullMatch);
                    List<QIMsg> lstrp = new List<QIMsg>();
                    foreach (var rp in rp4msgs)
                    {
                        var rpelem = ObjComm.objhelper.GetQIdecodedElement(rp.iMsgElements, MsgDecodedEnum.ControlError);
                        if (rpelem != null && rpelem.DecodedVal == 0)
                            lstrp.Add(rp);
                    }
                    double timeelapsed = 0.0;
                    // There are three outcomes by count. Two or more packets set test2 to NONE and
                    // grade every gap; exactly one sets both test2 and test3 to PASS; none sets
                    // both to Error.
                    if (lstrp.Count > 1)
                    {
                        test2.UpdateTestResult(TestResult.NONE);
                        test2.UpdateTestDesc("Tester sent " + lstrp.Count + " RP/0 packets");
                        // Each adjacent pair is graded on its own against exclusive bounds. For
                        // start times 1.000, 25.005 and 49.030, the gaps 24.005 and 24.025 give
                        // one PASS call and then one Error call, each followed by its own
                        // description update.
                        for (int i = 0; i < lstrp.Count - 1; i++)
                        {
                            timeelapsed = lstrp[i + 1].dStartTime - lstrp[i].dStartTime;
                            if (timeelapsed > 23.994 && timeelapsed < 24.016)
                                test3.UpdateTestResult(TestResult.PASS);
                            else
                                test3.UpdateTestResult(TestResult.Error);
                            test3.UpdateTestDesc("Measured T_received is " + StaticHelpers.FormatTime(timeelapsed) + " observed at " + StaticHelpers.FormatTime(lstrp[i].dStartTime));
                        }
                    }
                    else if (lstrp.Count == 1)
                    {
                        test2.UpdateTestResult(TestResult.PASS);
                        test2.UpdateTestDesc("Tester sent one RP/0 packet");
                        test3.UpdateTestResult(TestResult.PASS);
                        test3.UpdateTestDesc("Tester sent only one RP/0 packet");
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.Error);
                        test2.UpdateTestDesc("Tester unable to send RP/0 packets.");
                        test3.UpdateTestResult(TestResult.Error);
                    }
                    // Both subtests are added after any of the three branches, so once the phase
                    // is found the parent holds three subtests unless an exception interrupts.
                    qITest.AddTest(test2, true);
                    qITest.AddTest(test3, true);
                }
                else
                {
                    test1.UpdateTestDesc("BSUT couldnot enter Power Transfer Phase with atleast 1 RP Packet..");
                    test1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed. Subtests added before
                // the throw stay on the parent result.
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
            // There are two prerequisites: a ReservedTypeFF packet decoded at its Preamble to show
            // communication, then a FullMatch packet whose Control Error decodes to 0. The strings
            // are the operator texts for the received and the missing state, and the 2 passed to
            // StatusMessage equals the number of elements added.
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.ReservedTypeFF, false, 1, MsgDecodedEnum.Preamble);
            sme1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(sme1);

            StatusMessageElement sme2 = new StatusMessageElement(MsgType.FullMatch, false, 2, MsgDecodedEnum.ControlError, 0);
            sme2.strReceivedExpData = "Tester sent RP/0 data packet.";
            sme2.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            statusMsg.Add(sme2);

            return new StatusMessage(statusMsg, 2);
        }
    }
}
