/*
 * Runs one compliance test case in which the tester sends a Charge Status packet inside an In_Data
 * phase that follows the identification and configuration phase, then grades what was captured.
 * ExecuteTestcase opens the service. For a selected case it then loads the encoded test data,
 * starts the case on the primary coil, prompts the operator to place and adjust the coil, waits
 * for messages using the status list from AddStatusMsgs, and stores the capture as one
 * QIvalidationhelper. ValidateTest must come after it and grades the first stored capture into up
 * to three subtests on the test case's result object. Every method works through the shared tester
 * communication object fetched in the constructor.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, since both read
    /// its TestId and TestResultObject without a null check.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005 : iTestCase
    {
        /// <summary>
        /// Shared communication object; the validation below reaches objhelper, m_MeasurementObj,
        /// QITimingParameters and iFWmsupdateCount through this property.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        //object of csdll interface to get expected msg and find the paramter values
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        //		properties for test case id and name
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one entry per selected run, but ValidateTest reads only the first
        /// entry, so later entries added without clearing the list are never graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// supports constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005()
        {
            //******************************************************************************************************************
            //          step 1 : This method shall get the singleton object 
            //			step 2 : Collection of QIvalidationhelpers is created
            //*****************************************************************************************************************

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, which ValidateTest treats as a failed capture until ExecuteTestcase
            // adds an entry.
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// supports ExecuteTestcase
        /// </summary>
        public bool ExecuteTestcase()
        {
            //************************************************************************************************************
            //              This method shall attach note callback for events from BSUT/WSUT
            //              object is passed with file name required for saving data into file
            //************************************************************************************************************
            bool result = false;

            // The service is started on every call, selected or not, and stopped after the
            // selected block, so start and stop pair up unless a call in between throws.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case captures nothing and leaves the helper list empty, so a later
            // ValidateTest marks it FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start the test case functionality
                List<byte> CompilerData = new List<byte>();
                // The empty list created above is replaced by the bytes returned for this case's
                // enum value.
                CompilerData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005);

                // The literal arguments are the same as in the ILL_006 and ILL_007 cases; only the
                // encoded data differs between them.
                ObjComm.StartTestCase_V_1_3(6, CoilType.PrimaryCoil, SectionID.Section_8, false, true, CompilerData, false, -1, true);

                // The operator is asked to place the coil first and then to adjust its position,
                // and both prompts come before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CoilType.PrimaryCoil);

                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_POSITION, CoilType.PrimaryCoil);

                // The status list from AddStatusMsgs tells the wait which Charge Status packet to
                // look for and which texts to show while it is or isn't seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //					add all updated msgs to be validate	

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                                ComplianceSubtestEnum.no_subtest,
                                                                CoilType.PrimaryCoil));
            }
            // Stops the service under the same test id string that was used to start it.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            // The flag is returned unchanged as false; the run's output is the capture added to
            // the helper list.
            return result;
        }

        /// <summary>
        ///  supports ValidateTest
        /// </summary>
        /// 
        public bool ValidateTest()
        {
            //************************************************************************************************************
            //								This method shall validate fw captured msgs
            //************************************************************************************************************

            bool result = false;
            // Only the first capture is graded; the nested overload records its subtests on the
            // same TestResultObject that is refreshed next.
            if (qIvalidationhelpers.Count > 0)
            {
                // validate test case
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Refresh final test result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                // With no capture there are no subtests, so the case result and description are
                // set directly.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return result;
        }

        #region PTU Functional Test cases

        /// <summary>
        /// Grades one capture by finding the configuration phase, then the In_Data phase holding
        /// the Charge Status packet, and recording the payload, Ext bit and termination time
        /// subtests on qITest. Each early exit records only the payload subtest, either as FAIL or
        /// as judged by ValidateIllegalPacketsTermination.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The trailing numbers 1 to 3 give each subtest its own index within the parent
                // result.
                QITestResult TestCHSpkt = new QITestResult("TD_8_2_6 : Verify CHS packet", 1);
                QITestResult TestExtbit = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TestTermiTime = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Searches the captured phases from index 0 for the identification and
                // configuration phase.
                QIPhaseControl configPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);

                if (configPhase != null)
                {
                    // Looks for an In_Data phase, starting at the configuration phase's index,
                    // that carries a Charge Status message.
                    QIPhaseControl iData = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.In_Data, configPhase.index, 1, MsgType.Charge_Status);
                    if (iData != null)
                    {
                        // check for phase time's
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iData, MsgType.Charge_Status, 1);
                        if (Illegal_pkt != null)
                        {
                            // Reads the decoded Charge Status field that the payload check
                            // compares.
                            QIMsgElement chsvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Charge_Status);
                            // The packet index and timing are attached before the verdict, so both
                            // pass and fail entries carry them.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestCHSpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Only a decoded value of 0x52 passes, and only the pass text appends
                            // the start time. Any other value fails: for example, 0x64 gives
                            // "payload as 0x64", because ToString("X") prints hex without a
                            // prefix.
                            if (chsvalue.ParamValue == 0x52)
                            {
                                TestCHSpkt.UpdateTestResult(TestResult.PASS);
                                TestCHSpkt.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + chsvalue.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                qITest.AddTest(TestCHSpkt, true);
                            }
                            else
                            {
                                TestCHSpkt.UpdateTestResult(TestResult.FAIL);
                                TestCHSpkt.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + chsvalue.ParamValue.ToString("X"));
                                qITest.AddTest(TestCHSpkt, true);
                            }

                            // The Ext bit subtest uses the first identification packet of the
                            // configuration phase and is recorded whatever the payload verdict
                            // was.
                            QIMsg idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(configPhase, MsgType.Identification, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(TestExtbit, idpkt);
                            qITest.AddTest(TestExtbit, true);

                            // Termination time is measured from the first firmware assertion
                            // message of type 0x1009 that starts after the packet. Only when none
                            // exists does it fall back to the first captured message of type
                            // 0x0FE2 after the packet.
                            AssersionMsg msg41 = qIvalidationhelper.FWassersionMsgs.Find(e => (int)e.msgType == 0x1009 && e.dStartTime > Illegal_pkt.dStartTime);
                            if (msg41 != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(TestTermiTime, msg41, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                QIMsg msg32 = qIvalidationhelper.qIMsgs.Find(e => (int)e.msgType == 0x0FE2 && e.dStartTime > Illegal_pkt.dStartTime);
                                if (msg32 != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(TestTermiTime, msg32, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // If neither marker is found, the result is Fail.
                                    TestTermiTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    TestTermiTime.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            // Added on every branch above, so a found packet always yields three
                            // subtests.
                            qITest.AddTest(TestTermiTime, true);
                        }
                        else
                        {
                            TestCHSpkt.UpdateTestResult(TestResult.FAIL);
                            TestCHSpkt.UpdateTestDesc("Tester unable to send CHS packet, Verify the setup and rerun");
                            qITest.AddTest(TestCHSpkt, true);
                        }
                    }
                    else
                    {
                        // When no such In_Data phase exists, the payload subtest is graded by
                        // ValidateIllegalPacketsTermination, which is given the Charge Status
                        // message length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(TestCHSpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                        qITest.AddTest(TestCHSpkt, true);
                    }

                }
                else
                {
                    // Without a configuration phase none of the later searches can run, so only
                    // the payload subtest is recorded, as FAIL.
                    TestCHSpkt.UpdateTestResult(TestResult.FAIL);
                    TestCHSpkt.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(TestCHSpkt, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id; subtests added before it stay on
                // qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return result;
        }

        /// <summary>
        /// Builds the status list used by the wait in ExecuteTestcase: a single Charge Status
        /// element carrying the operator texts for when the packet is or isn't received, with 1
        /// passed on to StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // message collection
            List<StatusMessageElement> messages = new List<StatusMessageElement>();

            StatusMessageElement chsPkt = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.Reserved_block_size_indicator, null);
            chsPkt.strReceivedExpData = "Tester sent CHS data packet.";
            chsPkt.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            messages.Add(chsPkt);

            //return StatusMessage Obj
            return new StatusMessage(messages, 1);
        }

        #endregion

    }
}
