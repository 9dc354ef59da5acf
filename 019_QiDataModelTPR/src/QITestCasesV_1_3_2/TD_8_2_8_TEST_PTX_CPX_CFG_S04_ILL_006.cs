/*
 * Starts the tester on an illegal-packet test for the PTX coil in section S04 using the command
 * bytes from CPX_ILL_PACKET_FORMAT_6. It then checks that a General Request packet whose Request
 * element decodes to 0x31 was sent, and measures T_terminate after it. ExecuteTestcase drives the
 * tester through the QI_TesterCommCfg object and appends the capture to qIvalidationhelpers.
 * ValidateTest evaluates only the first capture, so it depends on ExecuteTestcase having run.
 * AddStatusMsgs builds the operator prompt used while waiting, and testCase must be assigned by
 * the caller beforehand.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_006 : iTestCase
    {
        #region variables

        /// <summary>
        /// Null until the caller sets testCase. Neither ExecuteTestcase nor ValidateTest checks it
        /// before use.
        /// </summary>
        TestCaseDetails testObj = null;
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Starts empty so the Count test in ValidateTest is safe. Repeated executions append
        /// further captures, but validation keeps using index 0.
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
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_006()
        {
            // All tester calls in this class go through this object, and it can be swapped through
            // ObjComm before execution.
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
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes it.
            ObjComm.Start_Service(testCase.TestId, null);

            // If the test is unselected, no capture is stored, and ValidateTest falls into its
            // INCONCLUSIVE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> cmdint = new List<byte>();

                // The format-6 entry is decoded into command bytes, which replace the empty list
                // allocated on the previous line.
                cmdint = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_ILL_PACKET_FORMAT_6);

                ObjComm.StartTestCase_V_1_3(8, CoilType.PTX, SectionID.S04, false, true, cmdint);

                // The BSUT adjustment prompt comes before evaluation is enabled, in that order.
                ObjComm.Pol_UserInteractions(TestAction.BSUT_Adjust, CoilType.PTX, true);

                ObjComm.Pol_UserInteractions(TestAction.Enable_evaluation, CoilType.PTX, true);

                // Waits, with the one-minute timing parameter, for the General Request message
                // described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Whatever Getupdatedmsgs returns after the wait becomes the stored capture,
                // tagged UNKNOWN. The pass or fail decision is made later, in ValidateTest.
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
            // No capture means nothing can be judged, and the else branch marks the whole test
            // INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                bretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult once
                // the sub-tests have been attached.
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
            string _Illegal_packetsubtest = "TD_8_2_8 : Verify General Request packet";
            string _Tterminate = "TD_8_2_8 : Measure T_terminate";

            #region Verify the Coil Voltage
            try
            {
                QITestResult Illegal_subtest = new QITestResult(_Illegal_packetsubtest, 1);
                QITestResult Tterminate = new QITestResult(_Tterminate, 3);

                // Searches the capture for the CPX II begin sub-phase. When it is missing, the
                // last branch checks termination by message length instead.
                var phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CPX_II_BEGIN_SUB_PHASE, 0, (int)CoilType.PTX);
                if (phase != null)
                {
                    // Looks for the PTX General Request packet inside that phase, and null leads
                    // to the INCONCLUSIVE "unable to send" branch.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.General_Request, (int)CoilType.PTX);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_subtest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet's Request element supplies both the value compared below and
                        // the ParamValue printed in the description.
                        var Illegal_payload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Request);

                        // PASS only when DecodedVal equals 0x31. Any other value, for example
                        // 0x30, is recorded as INCONCLUSIVE with the same description format.
                        if (Illegal_payload.DecodedVal == 0x31)
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.PASS);
                            Illegal_subtest.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + Illegal_payload.ParamValue.ToString("X") +
                                "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }
                        else
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                            Illegal_subtest.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + Illegal_payload.ParamValue.ToString("X") +
                                "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }

                        //Tterminate
                        qITest.AddTest(Illegal_subtest, true);

                        // Picks the first 4105-type firmware assertion message that starts after
                        // the packet. With the packet at 800 and candidates at 700 and 900, the
                        // one at 900 is used.
                        var ack = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (ack != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, ack, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // The fallback is the first QI message of type 4066 starting after the
                            // packet, which is measured with GetT_terminate instead of the
                            // coil-voltage method.
                            var msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msg != null)
                                ObjComm.objhelper.GetT_terminate(Tterminate, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // With neither message present, T_terminate is failed with a fixed
                                // description and no measurement is made.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // All three T_terminate paths meet here, so when the packet exists its
                        // sub-test is added after the payload sub-test.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_subtest.UpdateTestDesc("Tester unable to send GRQ packet,Verify the setup and rerun");
                        qITest.AddTest(Illegal_subtest, true);
                    }

                }
                else
                {
                    // Without the phase, ValidateIllegalPacketsTermination is given the General
                    // Request message length, and only the payload sub-test is recorded.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_subtest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.General_Request));
                    qITest.AddTest(Illegal_subtest, true);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed. Sub-tests already added
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bretval;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            // One PTX General Request entry, whose two texts serve as the operator status during
            // waitforvalidMsgs.
            var StatusMsg = new StatusMessageElement(MsgType.General_Request, false, (int)CoilType.PTX, MsgDecodedEnum.NONE);

            StatusMsg.strReceivedExpData = "Tester sent GRQ/cap data packet.";
            StatusMsg.strNotreceivedExpData = "Tester yet to send GRQ/cap data packet, please adjust the coil!";

            StatusMsgs.Add(StatusMsg);

            return new StatusMessage(StatusMsgs, (int)CoilType.PTX);
        }
    }

    #endregion
}
