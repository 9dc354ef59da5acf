/*
 * Starts the tester on an illegal-packet test for the PTX coil in section S04 with the bytes from
 * CPX_ILL_PACKET_FORMAT_7. It then checks for a Renegotiate packet whose Request element decodes
 * to 0, and measures T_terminate after it. Which begin sub-phase is searched depends on
 * QIHelper._dutProfile. ExecuteTestcase stores one capture in qIvalidationhelpers through the
 * QI_TesterCommCfg object, and ValidateTest judges only the first stored capture, so the two must
 * run in that order. AddStatusMsgs provides the waiting prompt, and the caller sets testCase
 * first.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_007 : iTestCase
    {
        #region variables

        /// <summary>
        /// Must be assigned through testCase before use, since both test methods dereference it
        /// directly.
        /// </summary>
        TestCaseDetails testObj = null;
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Allocated in the constructor so ValidateTest never sees null. Only the first capture in
        /// it is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion

        #region Constructor
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_007()
        {
            // Every tester call in the class goes through this object, and ObjComm can replace it
            // before execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Execute Test
        /// <summary>
        /// This function execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service runs regardless of selection, and the matching Stop_Service follows
            // the selection block.
            ObjComm.Start_Service(testCase.TestId, null);

            // When unselected, the capture list stays empty and the later validation reports
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> cmdint = new List<byte>();

                // Decodes the format-7 entry into the command bytes, replacing the empty list from
                // the line above.
                cmdint = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_ILL_PACKET_FORMAT_7);

                ObjComm.StartTestCase_V_1_3(8, CoilType.PTX, SectionID.S04, false, true, cmdint);

                // The operator adjusts the BSUT first, and evaluation is enabled only afterwards.
                ObjComm.Pol_UserInteractions(TestAction.BSUT_Adjust, CoilType.PTX, true);

                ObjComm.Pol_UserInteractions(TestAction.Enable_evaluation, CoilType.PTX, true);

                // Waits, using the one-minute timing parameter, for the Renegotiate message
                // described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is taken after the wait, whether or not the packet showed up. Its
                // UNKNOWN tag leaves the verdict to ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNKNOWN, CoilType.PTX));

            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return bRetVal;
        }

        #endregion

        #region validate test
        /// <summary>
        /// This function validates the test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bretval = false;
            // An empty list, from a skipped or unselected execution, leads to the INCONCLUSIVE
            // branch below.
            if (qIvalidationhelpers.Count > 0)
            {
                bretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the TestResult left on the result object after the sub-tests are added,
                // using the same update call as the else branch.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bretval;
        }
        /// <summary>
        /// This function checks the validation conditions
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bretval = false;
            string _Illegal_packetsubtest = "TD_8_2_8 : Verify Negotiation packet";
            string _Tterminate = "TD_8_2_8 : Measure T_terminate";

            #region Verify the Coil Voltage
            try
            {
                QITestResult Illegal_subtest = new QITestResult(_Illegal_packetsubtest, 1);
                QITestResult Tterminate = new QITestResult(_Tterminate, 2);

                Phase_Type expectedPhase = Phase_Type.CPX_I_BEGIN_SUB_PHASE;
                if (LordeLix.QIHelper._dutProfile != 0)
                    expectedPhase = Phase_Type.CPX_III_BEGIN_SUB_PHASE;

                // When the chosen phase is absent, control goes to the length-based termination
                // check at the end.
                var phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, expectedPhase, 0, (int)CoilType.PTX);
                if (phase != null)
                {
                    // Searches the phase for a PTX Renegotiate packet, and null records only an
                    // INCONCLUSIVE payload sub-test.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.Renegotiate, (int)CoilType.PTX);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_subtest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The Request element of the Renegotiate packet provides both the compared
                        // DecodedVal and the printed ParamValue.
                        var Illegal_payload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Request);

                        // A decoded value of 0 is the only PASS. A value such as 5 gives
                        // INCONCLUSIVE.
                        if (Illegal_payload.DecodedVal == 0)
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.PASS);
                            Illegal_subtest.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + Illegal_payload.ParamValue.ToString("X") +
                                "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }
                        else
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                            // Unlike the PASS text, this INCONCLUSIVE description carries the
                            // payload only and no packet time.
                            Illegal_subtest.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + Illegal_payload.ParamValue.ToString("X"));
                        }

                        //Tterminate
                        qITest.AddTest(Illegal_subtest, true);

                        // Takes the first firmware assertion message of type 4105 strictly after
                        // the packet start. With the packet at 1200 and candidates at 1100 and
                        // 1300, the 1300 message is used.
                        var ack = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (ack != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, ack, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // If there is no assertion message, the first 4066-type QI message
                            // after the packet is measured with GetT_terminate.
                            var msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msg != null)
                                ObjComm.objhelper.GetT_terminate(Tterminate, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // No follow-up message of either type gives a FAIL with fixed text
                                // and no measurement.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // Reached from all three T_terminate paths, so this sub-test is always
                        // listed after the payload check when the packet was found.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_subtest.UpdateTestDesc("Tester unable to send NEGO packet,Verify the setup and rerun");
                        qITest.AddTest(Illegal_subtest, true);
                    }

                }
                else
                {
                    // Without the phase, termination is judged by
                    // ValidateIllegalPacketsTermination from the Renegotiate message length, with
                    // no T_terminate sub-test.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_subtest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Renegotiate));
                    qITest.AddTest(Illegal_subtest, true);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is only written to the debug log with the test id. Earlier
                // sub-tests stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bretval;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            // A single PTX Renegotiate entry, whose received and not-received texts are shown
            // while waitforvalidMsgs waits.
            var StatusMsg = new StatusMessageElement(MsgType.Renegotiate, false, (int)CoilType.PTX, MsgDecodedEnum.NONE);

            StatusMsg.strReceivedExpData = "Tester sent NEGO data packet.";
            StatusMsg.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";

            StatusMsgs.Add(StatusMsg);

            return new StatusMessage(StatusMsgs, (int)CoilType.PTX);
        }

        #endregion
    }
}
