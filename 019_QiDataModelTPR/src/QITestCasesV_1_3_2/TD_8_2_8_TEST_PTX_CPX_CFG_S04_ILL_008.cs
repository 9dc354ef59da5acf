using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_008 : iTestCase
    {
        #region variables

        /// <summary>
        /// Null until testCase is assigned, and both test methods use it without a null check.
        /// </summary>
        TestCaseDetails testObj = null;
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Starts empty so the Count check in ValidateTest is safe. Later executions append
        /// captures, but index 0 is the one judged.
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
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_008()
        {
            // The tester is reached only through this object, which ObjComm can replace before
            // ExecuteTestcase.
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
            // The service is opened before checking selection and closed after the selection block
            // in both cases.
            ObjComm.Start_Service(testCase.TestId, null);

            // Unselected tests store no capture, which makes ValidateTest report INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> cmdint = new List<byte>();

                // The format-8 entry is decoded into the command bytes, replacing the empty list
                // from the line above.
                cmdint = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_ILL_PACKET_FORMAT_8);

                ObjComm.StartTestCase_V_1_3(8, CoilType.PTX, SectionID.S04, false, true, cmdint);

                // The BSUT adjustment prompt precedes enabling evaluation, in that order.
                ObjComm.Pol_UserInteractions(TestAction.BSUT_Adjust, CoilType.PTX, true);

                ObjComm.Pol_UserInteractions(TestAction.Enable_evaluation, CoilType.PTX, true);

                // Waits, with the one-minute timing parameter, for the Data Stream Response
                // message described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The stored capture is whatever Getupdatedmsgs returns after the wait, tagged
                // UNKNOWN. ValidateTest makes the pass or fail decision.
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
            // Nothing captured means nothing can be checked, so the else branch sets INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                bretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back into UpdateTestResult after
                // the sub-tests have been added.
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
            string _Illegal_packetsubtest = "TD_8_2_8 : Verify Data Stream Response packet";
            string _Tterminate = "TD_8_2_8 : Measure T_terminate";

            #region Verify the Coil Voltage
            try
            {
                QITestResult Illegal_subtest = new QITestResult(_Illegal_packetsubtest, 1);
                QITestResult Tterminate = new QITestResult(_Tterminate, 2);

                var phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CPX_I_BEGIN_SUB_PHASE, 0, (int)CoilType.PTX);
                if (phase != null)
                {
                    // Finds the PTX Data Stream Response packet in that phase, and null means only
                    // an INCONCLUSIVE payload sub-test is recorded.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.Data_Stream_Response, (int)CoilType.PTX);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_subtest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The DSR_VALUE element supplies the decoded value compared next.
                        var Illegal_payload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.DSR_VALUE);

                        // PASS needs a decoded value of exactly 0xFF. For example, 0xFE gives
                        // INCONCLUSIVE.
                        if (Illegal_payload.DecodedVal == 0xFF)
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.PASS);
                            Illegal_subtest.UpdateTestDesc("Tester sent DSR data packet with payload as 0xFF at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }
                        else
                        {
                            Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                            // Both descriptions print the fixed text 0xFF rather than the value
                            // actually decoded.
                            Illegal_subtest.UpdateTestDesc("Tester unable to send DSR data packet with payload as 0xFF at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }

                        //Tterminate
                        qITest.AddTest(Illegal_subtest, true);

                        // Uses the first 4105-type firmware assertion message starting after the
                        // packet. With the packet at 300 and candidates at 250 and 410, the one at
                        // 410 is chosen.
                        var ack = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (ack != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, ack, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // The fallback is the first QI message of type 4066 after the packet,
                            // measured through GetT_terminate.
                            var msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msg != null)
                                ObjComm.objhelper.GetT_terminate(Tterminate, msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // If neither message is present, T_terminate fails with fixed text
                                // and no measurement.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // All T_terminate paths end here, so it is always added after the payload
                        // sub-test once the packet is found.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        Illegal_subtest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_subtest.UpdateTestDesc("Tester unable to send DSR packet,Verify the setup and rerun");
                        qITest.AddTest(Illegal_subtest, true);
                    }

                }
                else
                {
                    // Without the phase, the DSR message length is handed to
                    // ValidateIllegalPacketsTermination, and only the payload sub-test is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_subtest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Data_Stream_Response));
                    qITest.AddTest(Illegal_subtest, true);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id, and any sub-tests already in qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bretval;
        }
       

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            // One PTX Data Stream Response entry, whose two texts describe the received and
            // pending states during waitforvalidMsgs.
            var StatusMsg = new StatusMessageElement(MsgType.Data_Stream_Response, false, (int)CoilType.PTX, MsgDecodedEnum.NONE);

            StatusMsg.strReceivedExpData = "Tester sent DSR data packet.";
            StatusMsg.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";

            StatusMsgs.Add(StatusMsg);

            return new StatusMessage(StatusMsgs, (int)CoilType.PTX);
        }
    }

    #endregion
}
