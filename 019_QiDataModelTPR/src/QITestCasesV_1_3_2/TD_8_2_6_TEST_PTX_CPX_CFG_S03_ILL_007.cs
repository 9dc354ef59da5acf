/*
 * Runs one compliance test case in which the tester sends a General Request packet inside an
 * External_Object_Detection phase that follows the identification and configuration phase, then
 * grades the capture. ExecuteTestcase opens the service. For a selected case it loads the encoded
 * data, starts on the primary coil, prompts the operator to place and adjust the coil, waits using
 * the status list from AddStatusMsgs, and stores one QIvalidationhelper. ValidateTest runs
 * afterwards and grades the first capture into payload, Ext bit and termination time subtests. All
 * methods share the tester communication object obtained in the constructor.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, since both read its
    /// TestId and TestResultObject without a null check.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007 : iTestCase
    {
        /// <summary>
        /// Shared communication object; validation reaches objhelper, m_MeasurementObj and the
        /// timing parameters through this property.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        //object of csdll interface to get expected msg and find the paramter values
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        //		properties for test case id and name
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one capture per selected run; ValidateTest grades only the first
        /// one.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// supports constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007()
        {
            //******************************************************************************************************************
            //          step 1 : This method shall get the singleton object 
            //			step 2 : Collection of QIvalidationhelpers is created
            //*****************************************************************************************************************

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty; ValidateTest treats an empty list as a failed capture.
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

            // Started on every call; the stop below runs whether or not the case was selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case adds no capture, so a later ValidateTest marks it FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start the test case functionality
                List<byte> CompilerData = new List<byte>();
                // Replaces the empty list above with the bytes returned for this case's enum
                // value.
                CompilerData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007);

                // The literal arguments match the ILL_005 and ILL_006 cases; only the encoded data
                // differs.
                ObjComm.StartTestCase_V_1_3(6, CoilType.PrimaryCoil, SectionID.Section_8, false, true, CompilerData, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CoilType.PrimaryCoil);

                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_POSITION, CoilType.PrimaryCoil);

                // The status list from AddStatusMsgs tells the wait which General Request packet
                // to watch for and which operator texts to show.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //					add all updated msgs to be validate	

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                                ComplianceSubtestEnum.no_subtest,
                                                                CoilType.PrimaryCoil));
            }
            // Stops the service under the same test id string that was used to start it.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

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
            // Only the first capture is graded, and the case result is then refreshed from the
            // subtests the nested overload added.
            if (qIvalidationhelpers.Count > 0)
            {
                // validate test case
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Refresh final test result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                // With no capture, the case is failed directly, because there are no subtests to
                // roll up.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return result;
        }

        #region PTU Functional Test cases

        /// <summary>
        /// /TD_8_2_6
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Stays false on every path; verdicts are carried by the QITestResult objects added to
            // qITest.
            bool result = false;
            try
            {
                // The trailing numbers 1 to 3 give the three subtests their indices within the
                // parent result.
                QITestResult TestGeneralReq = new QITestResult("TD_8_2_6 : Verify General Request packet", 1);
                QITestResult TestExtbit = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TestTermiTime = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Searches captured phases from index 0 for the identification and configuration
                // phase.
                QIPhaseControl configPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);
                if (configPhase != null)
                {
                    // Looks for an External_Object_Detection phase, starting at the configuration
                    // phase's index, that carries a General Request message.
                    QIPhaseControl iData = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.External_Object_Detection, configPhase.index, 1, MsgType.General_Request);
                    if (iData != null)
                    {
                        // check for phase time's
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iData, MsgType.General_Request, 1);
                        if (Illegal_pkt != null)
                        {
                            // Reads the decoded request field that the payload check uses.
                            QIMsgElement grqpostcon = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reserved_Capabilities_or_General_Request);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestGeneralReq, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The verdict reads DecodedVal, while both descriptions print
                            // ParamValue in hex. Only a DecodedVal of 49 passes, and only the pass
                            // text appends the start time.
                            if (grqpostcon.DecodedVal == 49)
                            {
                                TestGeneralReq.UpdateTestResult(TestResult.PASS);
                                TestGeneralReq.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + grqpostcon.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                qITest.AddTest(TestGeneralReq, true);

                            }
                            else
                            {
                                TestGeneralReq.UpdateTestResult(TestResult.FAIL);
                                TestGeneralReq.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + grqpostcon.ParamValue.ToString("X"));
                                qITest.AddTest(TestGeneralReq, true);
                            }


                            // The Ext bit is checked on the first identification packet of the
                            // configuration phase, whatever the payload verdict was.
                            QIMsg correctidpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(configPhase, MsgType.Identification, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(TestExtbit, correctidpkt);
                            qITest.AddTest(TestExtbit, true);
                            // Termination time uses the first 0x1009 assertion message after the
                            // packet. If there is none, it uses the first 0x0FE2 captured message
                            // after the packet. If neither is found, it fails.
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
                            // With no General Request packet in the phase, only the payload
                            // subtest is recorded, as FAIL.
                            TestGeneralReq.UpdateTestResult(TestResult.FAIL);
                            TestGeneralReq.UpdateTestDesc("Tester unable to send GRQ packet, Verify the setup and rerun");
                            qITest.AddTest(TestGeneralReq, true);
                        }
                    }
                    else
                    {
                        // When no matching External_Object_Detection phase exists,
                        // ValidateIllegalPacketsTermination grades the payload subtest, given the
                        // General Request message length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(TestGeneralReq, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.General_Request));
                        qITest.AddTest(TestGeneralReq, true);
                    }

                }
                else
                {
                    // Without a configuration phase, only the payload subtest is recorded, as
                    // FAIL.
                    TestGeneralReq.UpdateTestResult(TestResult.FAIL);
                    TestGeneralReq.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(TestGeneralReq, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id; any subtests added before the throw
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return result;
        }

        /// <summary>
        /// Builds the status list used by the wait in ExecuteTestcase: a single General Request
        /// element with the operator texts for received and not-received states, with 1 passed on
        /// to StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // message collection
            List<StatusMessageElement> messages = new List<StatusMessageElement>();

            StatusMessageElement chsPkt = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.Reserved_block_size_indicator, null);
            chsPkt.strReceivedExpData = "Tester sent GRQ/cap data packet.";
            chsPkt.strNotreceivedExpData = "Tester yet to send GRQ/cap data packet, please adjust the coil!";
            messages.Add(chsPkt);

            //return StatusMessage Obj
            return new StatusMessage(messages, 1);
        }
         #endregion
    }
}
