/*
 * Runs a tester scenario on coil A11 in which the tester sends a Signal Strength packet in the
 * slot where an Identification packet is expected. It then checks the packet's decoded value and
 * measures T_terminate after it. ExecuteTestcase starts the tester with the
 * invalid-signal-strength option, waits for messages and stores one capture, and ValidateTest
 * reads the first capture from qIvalidationhelpers. When the packet is found, a value sub-result
 * and a timing sub-result are added; otherwise only a packet sub-result is added. Outcomes live in
 * the result objects, and the returned flags stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using QiDataModelTPR;
using System.Runtime.Remoting;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002 : iTestCase
    {
        #region Public

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        #endregion

        #region protected

        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion
        #region Constructor

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();



        }
        #endregion
        #region Public Methods
        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> UniqueIdbytes = new List<byte>();
                // Passed into StartTestCase_V_1_3 so the run includes the
                // InvalidSignalStrengthPackets option. This result replaces the empty list created
                // above.
                UniqueIdbytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.InvalidSignalStrengthPackets, -1);

                ObjComm.StartTestCase_V_1_3(2, CoilType.A11, SectionID.PTx_CPx, false, true, UniqueIdbytes, false, -1, true, 0);             //Start Test, Get parameters as from the controller container
                ObjComm.Pol_UserInteractions(TestAction.red, CoilType.A11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.green, CoilType.A11, true, true, false);


                // Blocks, bounded by the one-minute delay, until the Identification-type status
                // element from AddStatusMsgs is seen or the wait ends. The gathered messages then
                // become the single capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QiDataModelTPR.QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.unset, CoilType.A11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRet;
        }




        public bool ValidateTest()
        {

            bool bRet = false;

            // An empty list means no capture was made, either because ExecuteTestcase was skipped
            // or the test was unselected, so the case fails with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated, so any later entries are ignored.
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }


            return bRet;
        }




        /// <summary>
        /// ValidateTest
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QiDataModelTPR.QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;

            try
            {

                QiDataResultsModel.QITestResult subTestCase = new QiDataResultsModel.QITestResult("TD_8_2_2 : Verify Illegal Signal strength packet", 1);
                // Filled by one of the T_terminate helpers or by the Error branch below. It is
                // added only when the illegal packet was found.
                QiDataResultsModel.QITestResult subTestCase1 = new QiDataResultsModel.QITestResult("TD_8_2_2 : Measure T_terminate");

                double T_terminate = 0;


                // Looks for the illegal-packet phase. When it is missing, the identification
                // termination helper judges the capture instead, using the Identification message
                // length.
                var Illegal_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Illegal_packet,0,3);


               

                if (Illegal_phase != null)
                {
                    // The Identification-type packet from this phase is the slot the Signal
                    // Strength packet fills, so its contents are checked next.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Illegal_phase, MsgType.Identification, 2);
                    if (Illegal_pkt != null)
                    {

                        // Reads the TC_252_Sent decoded element. If the element is absent, the
                        // dereference in the check below throws, the catch logs it, and no
                        // sub-result is added.
                        var tc252 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.TC_252_Sent);
                        // Timing is mapped before the value check, so both the pass and the fail
                        // results point to the packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestCase, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // A pass requires DecodedVal to equal 0xE2, but the description prints
                        // ParamValue in hex. ToString("X") gives uppercase digits without padding,
                        // so 226 shows as E2 and 10 shows as A.
                        if (tc252.DecodedVal == 0xE2)
                        {
                            subTestCase.UpdateTestResult(TestResult.PASS);
                            subTestCase.UpdateTestDesc("Tester sent Signal Strength data packet is 0x" + tc252.ParamValue.ToString("X"));
                            qITest.AddTest(subTestCase);
                        }
                        else
                        {
                            subTestCase.UpdateTestResult(TestResult.FAIL);
                            subTestCase.UpdateTestDesc("Tester sent Signal Strength data packet is 0x" + tc252.ParamValue.ToString("X") + ", expected is 0xE2");
                            qITest.AddTest(subTestCase);
                        }

                        //check for T_terminate 
                        var FWassersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.BLE_DISCONNECT && x.dStartTime > Illegal_pkt.dStartTime);

                        if (FWassersionMsg != null)
                        {

                            ObjComm.objhelper.GetT_terminatefromCoilVtg(subTestCase1, FWassersionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);

                        }
                        else
                        {

                            // Fallback end point: the first coil-voltage threshold message after
                            // the packet. If neither message exists, the timing sub-result becomes
                            // an Error reporting that the detach was not seen.
                            var qimsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.InductiveCoilVoltageTestPoint1MeasurementThreshold && x.dStartTime > Illegal_pkt.dStartTime);

                            if (qimsg != null)
                            {

                                ObjComm.objhelper.GetT_terminate(subTestCase1, qimsg, Illegal_pkt, ObjComm.m_MeasurementObj);

                            }
                            else
                            {
                                subTestCase1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                subTestCase1.UpdateTestResult(TestResult.Error);
                            }


                        }

                        // Added after the value sub-result for every end-point outcome, so a found
                        // packet always yields two sub-results.
                        qITest.AddTest(subTestCase1);
                    }
                    else
                    {
                        // The phase exists but holds no Identification-slot packet. Only the first
                        // sub-result is added, and no T_terminate result is reported.
                        subTestCase.UpdateTestResult(TestResult.FAIL);
                        subTestCase.UpdateTestDesc("Tester unable to send SS packet in place of ID packet,Verify the setup and rerun ");
                        qITest.AddTest(subTestCase);
                    }
                }

                else
                {

                    // The helper fills subTestCase on its own, and no T_terminate sub-result is
                    // added on this path.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(subTestCase, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Identification));

                    qITest.AddTest(subTestCase);
                }


            }
            catch (Exception ex)
            {
                // Logged only. Sub-results added before the exception stay on the parent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return bRes;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgEle = new List<StatusMessageElement>();

            // The wait watches for an Identification message with decoded flag TC243_Sent. The
            // prompts tell the user to adjust the coil until it is seen.
            StatusMessageElement objStatusMsgEleg = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.TC243_Sent);
            objStatusMsgEleg.strReceivedExpData = "Tester sent Signal strength data packet.";
            objStatusMsgEleg.strNotreceivedExpData = "Tester yet to send Signal strength data packet, please adjust the coil!";
            lstStatusMsgEle.Add(objStatusMsgEleg);

            return new StatusMessage(lstStatusMsgEle, 1);
        }
        #endregion



    }
}
