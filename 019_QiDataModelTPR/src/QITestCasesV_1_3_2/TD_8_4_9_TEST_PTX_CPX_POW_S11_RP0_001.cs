using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// *** Power Transfer ***
    ///    *** RP/0 Packet ***
    /// </summary>
    class TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001 : iTestCase
    {
        //Declaring a local variable
        public TestCaseDetails testCase { 
            get { return testObj; }
            set { testObj = value; }
        }

        // The QI communication configuration class variable for tester interface
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        //Declaring a local variable
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The service handle is taken from the shared factory, and the validation list starts
        /// empty so that ValidateTest() can tell an unrun test by a count of zero.
        /// </summary>
        public TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001()
        {
            // Getting the instance of TesterCommclass
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            //Instantiate the local variable
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the Test Case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bFlag = false;

            //Start the QI Service
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, no capture is added, so ValidateTest() later reports
            // Fail with the re-run message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // to set the payload as 223
                ObjComm.StartTestCase_V_1_3(9);
                // to do the interaction with the user to inform about the step to detach the Bsut
                ObjComm.Pol_UserInteractions( TestAction.Detach, CoilType.Coil1);
                // to do the interaction with the user to inform about the step to attach the Bsut
                ObjComm.Pol_UserInteractions( TestAction.Attach);
                // To Analyse and validate the capture data with respect to test
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Get the capture data for validation 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            // Stop_Service runs whether or not the case was selected, pairing every Start_Service
            // call.
            ObjComm.Stop_Service(testCase.TestId);
            // The return value is always false; the outcome is carried only by the result objects.
            return bFlag;

        }




        /// <summary>
        /// Validating the Testcase based on the Received data 
        /// Used to update the final result in the Treeview
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bflag = false;
            // Validate the test when there is test captured data 
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated, since one run adds exactly one helper.
                bflag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the sub-tests left on the object so that the tree view
                // refreshes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list means nothing was recorded, so the whole case fails rather
                // than staying unset.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bflag;
        }




        /// <summary>
        /// Validating the Testcase based on the Received data 
        /// Create a individual subtest and validate the testcase based on captured messages timings
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bFlag = false;
            try
            {
                // These three sub-tests are added to qITest in order, and which ones are added
                // depends on how far validation gets.
                QITestResult tc_1 = new QITestResult("TD_8_4_9 : Verify Power Transfer Phase", 1);
                QITestResult tc_2 = new QITestResult("TD_8_4_9 : Verify RP/0 packets", 2);
                QITestResult tc_3 = new QITestResult("TD_8_4_9 : Verify T_received for RP/0 packets", 3);

                // Test numbering differs for these application modes
                if (QIHelper.QIAppmode == QIAppMode.TPR_MPP || QIHelper.QIAppmode == QIAppMode.TPR_MPP_Ethernet)
                {
                    // These names replace the defaults and keep the same indices 1 to 3, so only
                    // the reported name changes.
                    tc_1 = new QITestResult("TD_8_4_10 : Verify Power Transfer Phase", 1);
                    tc_2 = new QITestResult("TD_8_4_10 : Verify RP/0 packets", 2);
                    tc_3 = new QITestResult("TD_8_4_10 : Verify T_received for RP/0 packets", 3);
                }

                // Checking whether BSUT is in Power Transfer Phase for atleast 8sec
                QIPhaseControl qIPhaseObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                // A null phase means no Power Transfer phase matched, so only sub-test 1 is
                // reported, as Fail.
                if (qIPhaseObj != null)
                {
                    tc_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tc_1);

                    // Getting all the RP/0 packets filter in Power Transfer Phase
                    List<QIMsg> qIList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseObj.qIMsgs, MsgType.ReceivedPowerPacket);
                    List<QIMsg> qIList_Dup = new List<QIMsg>();

                    foreach (var item in qIList)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.RP__CEP);
                        // Only RP packets whose decoded value is 0 are kept, so the list holds
                        // RP/0 packets in capture order.
                        if (element.DecodedVal == 0)
                            qIList_Dup.Add(item);
                    }

                    double T_recieved = 0;
                    // Validate the RP/0 packet with it's T_received packets
                    if (qIList_Dup.Count == 1)
                    {
                        // A single RP/0 packet gives no interval to measure, so it is marked
                        // Noticed and sub-test 3 is never added.
                        tc_2.UpdateTestResult(TestResult.Noticed);
                        tc_2.UpdateTestDesc("Tester sent one RP/0 packet.");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tc_2, qIList_Dup.First().GlobalPktIndex, qIList_Dup.First().dStartTime, qIList_Dup.First().dStartTime);
                        qITest.AddTest(tc_2);
                    }
                    else if (qIList_Dup.Count > 1)
                    {
                        tc_2.UpdateTestResult(TestResult.PASS);
                        tc_2.UpdateTestDesc("Tester sent " + qIList_Dup.Count.ToString() + " RP/0 packets");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tc_2, qIList_Dup.First().GlobalPktIndex, qIList_Dup.First().dStartTime, qIList_Dup.First().dStartTime);
                        // Every adjacent pair is checked, but each pass overwrites the result and
                        // text of sub-test 3, so only the last pair decides it. For example, start
                        // times of 10.000 and 17.967 give 7.967 s, which passes.
                        for (int i = 0; i < qIList_Dup.Count - 1; i++)
                        {
                            T_recieved = qIList_Dup[i + 1].dStartTime - qIList_Dup[i].dStartTime;
                            // Both limits are exclusive, so an interval of exactly 7.957 s or
                            // 7.977 s fails.
                            if ((T_recieved > 7.957) && (T_recieved < 7.977))
                                tc_3.UpdateTestResult(TestResult.PASS);
                            else
                                tc_3.UpdateTestResult(TestResult.FAIL);

                            tc_3.UpdateTestDesc("Measured T_received is " + StaticHelpers.FormatTime(T_recieved, Units.SECONDS)
                                + " observed at " + StaticHelpers.FormatTime(qIList_Dup[i].dStartTime, Units.SECONDS) + "Limits[7.957S ~ 7.977S]");
                        }
                        qITest.AddTest(tc_2);
                        qITest.AddTest(tc_3);
                    }
                    else
                    {
                        // No RP/0 packet reached the Power Transfer phase, so sub-test 2 fails and
                        // sub-test 3 is omitted.
                        tc_2.UpdateTestResult(TestResult.FAIL);
                        tc_2.UpdateTestDesc("Tester unable to send RP/0 packets.");
                        qITest.AddTest(tc_2);
                    }
                }
                else
                {
                    tc_1.UpdateTestResult(TestResult.FAIL);
                    tc_1.UpdateTestDesc("BSUT failed to be in PT phase atleast 8 seconds.");
                    qITest.AddTest(tc_1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged only, which leaves whichever sub-tests were already
                // added as the reported result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bFlag;
        }




        /// <summary>
        /// Add the Status messages for user Reference
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statuselement1 = new StatusMessageElement(MsgType.Comm_Ping, false, 1, MsgDecodedEnum.Manufac_Code);
            statuselement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statuselement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(statuselement1);
            StatusMessageElement statuselement2 = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 2, MsgDecodedEnum.RP__CEP, 0);
            statuselement2.strReceivedExpData = "Tester sent RP/0 data packet.";
            statuselement2.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            StatusMsgs.Add(statuselement2);

            // The 2 matches the number of status elements built above.
            return new StatusMessage(StatusMsgs, 2);
        }

    }
}
