/*
 * Runs a tester scenario on coil A11 with an added test option for control error packets during
 * power transfer. It then checks that a Control Error packet appears and measures T_terminate
 * after it. ExecuteTestcase drives the tester and stores one capture in qIvalidationhelpers.
 * ValidateTest reads the first capture and adds up to two sub-results: one for the packet and one
 * for the T_terminate timing. The outcome is carried by the parent result object, while the
 * returned flags stay false.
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
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_001 : iTestCase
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

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_001()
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
                // The bytes decoded from the additional-testcase enum are passed into
                // StartTestCase_V_1_3 so the run includes this option. This result replaces the
                // list created on the line above.
                UniqueIdbytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.Control_error_packets_received_from_QP_power_phase, -1);

                ObjComm.StartTestCase_V_1_3(2, CoilType.A11, SectionID.PTx_CPx, false, true, UniqueIdbytes, false, -1, true, 0);             //Start Test, Get parameters as from the controller container
                ObjComm.Pol_UserInteractions(TestAction.red, CoilType.A11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.green, CoilType.A11, true, true, false);


                // Waits, bounded by the one-minute delay, for the status element from
                // AddStatusMsgs, then wraps the gathered messages in one validation helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.unset, CoilType.A11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRet;
        }




        public bool ValidateTest()
        {

            bool bRet = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated, so an entry added by a second
                // ExecuteTestcase call is ignored here.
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

                QiDataResultsModel.QITestResult subTestCase = new QiDataResultsModel.QITestResult("TD_8_2_2 : Verify Control error packet", 1);
                QiDataResultsModel.QITestResult subTestCase1 = new QiDataResultsModel.QITestResult("TD_8_2_2 : Measure T_terminate", 2);

                double T_terminate = 0;

                // Searches the power transfer phase. If no such phase is found, the illegal-packet
                // termination helper judges the capture instead, using the Control Error message
                // length.
                var Control_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,0,0);

                if (Control_Phase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Control_Phase, MsgType.Control_Error, 0);
                    if (Illegal_pkt != null)
                    {
                        subTestCase.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestCase, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet sub-result is added before T_terminate is measured, so it
                        // stays on the parent even if the measurement throws.
                        qITest.AddTest(subTestCase);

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

                        // Reached from each of the three end-point outcomes, so a found packet
                        // always yields two sub-results.
                        qITest.AddTest(subTestCase1);
                    }
                    else
                    {
                        // The phase was found but held no Control Error packet. Only the first
                        // sub-result is added, and no T_terminate result is reported.
                        subTestCase.UpdateTestResult(TestResult.FAIL);
                        subTestCase.UpdateTestDesc("Tester unable to send CE packet ,Verify the setup and rerun");
                        qITest.AddTest(subTestCase);
                    }
                }
                else
                {
                    // With no power transfer phase, the helper fills subTestCase itself, and no
                    // T_terminate sub-result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(subTestCase, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Control_Error));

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

            // The wait watches for a Configuration message with decoded flag TC243_Sent. The two
            // strings are the prompts shown while it is seen or not yet seen.
            StatusMessageElement objStatusMsgEleg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.TC243_Sent);
            objStatusMsgEleg.strReceivedExpData = "Tester sent Control Error packet.";
            objStatusMsgEleg.strNotreceivedExpData = "Tester yet to send Control Error packet, please adjust the coil!";
            lstStatusMsgEle.Add(objStatusMsgEleg);

            return new StatusMessage(lstStatusMsgEle, 1);
        }
        #endregion



    }
}
