/*
 * Runs one compliance test case in which the tester sends a Power Control Hold-off packet inside
 * the identification and configuration phase, then grades the capture. ExecuteTestcase follows the
 * same order as the ILL_005 case: start the service; for a selected case, load encoded data, start
 * on the primary coil, prompt to place and adjust the coil, wait for messages and store one
 * QIvalidationhelper. Here the wait is called without a status list. ValidateTest runs afterwards
 * and grades the first capture into payload, Ext bit and termination time subtests on the test
 * case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before either entry method runs, as both read TestId and
    /// TestResultObject directly.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006 : iTestCase
    {
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        //object of csdll interface to get expected msg and find the paramter values
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        //		properties for test case id and name
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one entry per selected run; only the first entry is ever validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// supports constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006()
        {
            //******************************************************************************************************************
            //          step 1 : This method shall get the singleton object 
            //			step 2 : Collection of QIvalidationhelpers is created
            //*****************************************************************************************************************

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list makes ValidateTest record FAIL with the "could not capture"
            // description.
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

            // Started on every call, selected or not; the matching stop follows the selected
            // block.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case adds no capture, so validation later fails it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start the test case functionality
                List<byte> CompilerData = new List<byte>();
                // Replaces the empty list above with the bytes returned for this case's enum
                // value.
                CompilerData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006);

                ObjComm.StartTestCase_V_1_3(6, CoilType.PrimaryCoil, SectionID.Section_8, false, true, CompilerData, false, -1, true);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CoilType.PrimaryCoil);

                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_POSITION, CoilType.PrimaryCoil);

                // This call uses the three-argument form, so the wait is given no expected-packet
                // list or operator texts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount);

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
            // Only the first capture is graded, and the case result is refreshed from what the
            // nested overload recorded.
            if (qIvalidationhelpers.Count > 0)
            {
                // validate test case
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Refresh final test result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                // With no capture, the case result and description are set directly, since no
                // subtests exist.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return result;
        }

        #region PTU Functional Test cases

        /// <summary>
        /// Differs from the Charge Status case in two ways. The PCH packet is looked up directly in
        /// the configuration phase. When no configuration phase is found, the payload subtest is
        /// graded by ValidateIllegalPacketsTermination instead of failing outright.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult TestCHSpkt = new QITestResult("TD_8_2_6 : Verify PCH packet", 1);
                QITestResult TestExtbit = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TestTermiTime = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Same phase search as the other cases from index 0, with an extra argument of 2
                // passed to the helper.
                QIPhaseControl configPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2);
                if (configPhase != null)
                {
                    // Takes the first PCH packet found in the configuration phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(configPhase, MsgType.Power_Control_Hold_off, 1);
                    if (Illegal_pkt != null)
                    {
                        // Index and timing are attached before the verdict, so both outcomes carry
                        // them.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestCHSpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // A PCH packet whose hold-off field was not decoded is graded as a wrong
                        // payload, and the remaining subtests still run.
                        QIMsgElement pchvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Power_Control_Hold_Off_Time);
                        // Only a decoded hold-off value of 0x0A passes. Its text reads "payload as
                        // 0xA", because ToString("X") prints no leading zero.
                        if (pchvalue?.ParamValue == 0x0A)
                        {
                            TestCHSpkt.UpdateTestResult(TestResult.PASS);
                            TestCHSpkt.UpdateTestDesc("Tester sent PCH data packet with payload as 0x" + pchvalue.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            qITest.AddTest(TestCHSpkt, true);
                        }
                        else
                        {
                            TestCHSpkt.UpdateTestResult(TestResult.FAIL);
                            // If the element is missing, the null-conditional yields null, so the
                            // text ends in a bare "0x".
                            TestCHSpkt.UpdateTestDesc("Tester sent PCH data packet with payload as 0x" + pchvalue?.ParamValue.ToString("X"));
                            qITest.AddTest(TestCHSpkt, true);
                        }
                        //
                        QIMsg incorrectidpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(configPhase, MsgType.Identification, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(TestExtbit, incorrectidpkt);
                        qITest.AddTest(TestExtbit, true);
                        //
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
                        // Recorded on every branch, so a found packet always yields three
                        // subtests.
                        qITest.AddTest(TestTermiTime, true);
                    }
                    else
                    {
                        // With no PCH packet, only the payload subtest is recorded; the Ext bit
                        // and termination subtests are not added.
                        TestCHSpkt.UpdateTestResult(TestResult.FAIL);
                        TestCHSpkt.UpdateTestDesc("Tester unable to send PCH packet, Verify the setup and rerun");
                        qITest.AddTest(TestCHSpkt, true);
                    }
                }
                else
                {
                    // Without a configuration phase, grading is handed to
                    // ValidateIllegalPacketsTermination with the PCH message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestCHSpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                    qITest.AddTest(TestCHSpkt, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id; subtests already added remain, and
                // false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return result;
        }

        /// <summary>
        /// Builds a status list with a single PCH element carrying the operator texts for received
        /// and not-received states, with 1 passed on to StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // message collection
            List<StatusMessageElement> messages = new List<StatusMessageElement>();

            StatusMessageElement chsPkt = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.Reserved_block_size_indicator, null);
            chsPkt.strReceivedExpData = "Tester sent PCH data packet.";
            chsPkt.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            messages.Add(chsPkt);

            //return StatusMessage Obj
            return new StatusMessage(messages, 1);
        }

        #endregion


    }
}
