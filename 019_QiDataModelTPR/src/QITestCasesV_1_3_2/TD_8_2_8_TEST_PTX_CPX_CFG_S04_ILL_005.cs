/*
 * Starts the tester on an illegal-packet test for the PTX coil in section S04 using the command
 * bytes built from CPX_ILL_PACKET_FORMAT_5. It then checks that a Charge Status packet with CHS
 * value 0x52 was sent, and measures T_terminate after that packet. ExecuteTestcase talks to the
 * tester through the QI_TesterCommCfg object and stores the capture as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest reads the first entry of that list back, so ExecuteTestcase
 * has to run first. AddStatusMsgs supplies the operator prompts used while waiting, and the caller
 * must set testCase before either method runs.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_005 : iTestCase
    {
        #region variables

        /// <summary>
        /// Stays null until the caller assigns testCase, and both ExecuteTestcase and ValidateTest
        /// dereference it without a check.
        /// </summary>
        TestCaseDetails testObj = null;
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Created empty in the constructor so ValidateTest can test Count without a null check.
        /// Each selected run of ExecuteTestcase appends one capture, but only index 0 is ever
        /// validated.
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
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_005()
        {
            // Both test methods reach the tester only through this object, so a replacement
            // assigned through ObjComm must be in place before ExecuteTestcase.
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
            // Start_Service runs before the selection check, and Stop_Service below is reached on
            // the unselected path as well.
            ObjComm.Start_Service(testCase.TestId, null);

            // When the test is not selected, nothing is captured, the list stays empty and
            // ValidateTest reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> cmdint = new List<byte>();

                // The assignment replaces the empty list created just above with the bytes decoded
                // from the format-5 entry.
                cmdint = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_ILL_PACKET_FORMAT_5);

                ObjComm.StartTestCase_V_1_3(8, CoilType.PTX, SectionID.S04, false, true, cmdint);

                // The two prompts run in this order: the BSUT is adjusted first, then evaluation
                // is enabled.
                ObjComm.Pol_UserInteractions(TestAction.BSUT_Adjust, CoilType.PTX, true);

                ObjComm.Pol_UserInteractions(TestAction.Enable_evaluation, CoilType.PTX, true);

                // Waits, using the one-minute timing parameter, for the Charge Status message
                // described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The messages are read after the wait returns, so the capture holds whatever
                // arrived by then. The subtest is stored as UNKNOWN, and only the packet search in
                // ValidateTest decides the outcome.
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
            // An empty list means ExecuteTestcase never ran or the test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                bretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-tests are added, the result object's own TestResult is passed back
                // through UpdateTestResult, the same call the empty branch uses.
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
            string _Illegal_packetsubtest = "TD_8_2_8 : Verify Charge status packet";
            string _Tterminate = "TD_8_2_8 : Measure T_terminate";

            #region Verify the Coil Voltage
            try
            {
                QITestResult Illegal_subtest = new QITestResult(_Illegal_packetsubtest, 1);
                QITestResult Tterminate = new QITestResult(_Tterminate, 3);

                var phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CPX_I_BEGIN_SUB_PHASE, 0, (int)CoilType.PTX);
                if (phase != null)
                {
                    // A null result means no PTX Charge Status packet was found in that phase, and
                    // only an INCONCLUSIVE payload sub-test is recorded.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.Charge_Status, (int)CoilType.PTX);

                    if (Illegal_pkt != null)
                    {
                        var CBC_Invalid_32 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CHS_VALUE);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_subtest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Only a decoded value of exactly 0x52 gives PASS. For example, a
                        // DecodedVal of 0x50 gives INCONCLUSIVE, not FAIL, and the description
                        // still prints ParamValue in hex.
                        if (CBC_Invalid_32.DecodedVal == 0x52)
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.PASS);


                            Illegal_subtest.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + CBC_Invalid_32.ParamValue.ToString("X") +
                                "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));

                        }
                        else
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);

                            Illegal_subtest.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + CBC_Invalid_32.ParamValue.ToString("X") +
                                "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }

                        //Tterminate
                        qITest.AddTest(Illegal_subtest, true);

                        // T_terminate uses the first firmware assertion message of type 4105 that
                        // starts strictly after the packet. With the packet at 5000 and such
                        // messages at 4000 and 5200, the one at 5200 is chosen.
                        var ack = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (ack != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, ack, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Without that assertion message, the first QI message of type 4066
                            // after the packet is used, through GetT_terminate rather than the
                            // coil-voltage variant.
                            var msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msg != null)
                                ObjComm.objhelper.GetT_terminate(Tterminate, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // When neither follow-up message exists, the sub-test is failed
                                // with fixed text and no measurement is taken.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // Reached on all three paths above, so the T_terminate sub-test always
                        // follows the payload sub-test whenever the packet was found.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_subtest.UpdateTestDesc("Tester unable to send CHS packet,Verify the setup and rerun");
                        qITest.AddTest(Illegal_subtest, true);
                    }

                }
                else
                {
                    // With no matching phase, ValidateIllegalPacketsTermination judges the run
                    // from the Charge Status message length, and no T_terminate sub-test is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_subtest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                    qITest.AddTest(Illegal_subtest, true);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id. Sub-tests added before it stay in
                // qITest and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bretval;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            // A single PTX Charge Status entry, whose two texts below describe the received and
            // not-yet-received states while waitforvalidMsgs waits.
            var StatusMsg = new StatusMessageElement(MsgType.Charge_Status, false, (int)CoilType.PTX, MsgDecodedEnum.NONE);

            StatusMsg.strReceivedExpData = "Tester sent CHS data packet.";
            StatusMsg.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";

            StatusMsgs.Add(StatusMsg);

            return new StatusMessage(StatusMsgs, (int)CoilType.PTX);
        }

        #endregion



    }
}
