/*
 * Drives one tester case that sends a Proprietary226 packet on the primary coil and then measures
 * how the receiver terminated after it. ExecuteTestcase assembles the packet bytes, starts the
 * test, asks the operator to place and remove the coil, waits on the status from AddStatusMsgs and
 * saves the capture as a QIvalidationhelper. ValidateTest takes the first saved helper and adds a
 * packet sub-result, and a T_terminate sub-result when the packet is present, to the case's
 * result. Calling ValidateTest without a selected ExecuteTestcase run first leaves the list empty
 * and yields NOT_RUN.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.IO.Compression;
using TelbeTix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so it has to be set before
    /// either is called.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_044 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// One helper is appended per selected run; ValidateTest looks only at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// constrcutor
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_044()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty, non-null list is required because ExecuteTestcase appends to it directly.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bTestRun = false;


            // Start_Service and Stop_Service bracket the case even when it is not selected; only
            // the selected branch sends anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> bytes = new List<byte>();
                // The decoded PRx_Reserved226 bytes come first, then the payload UpdatePayload
                // returns for 226, which pairs with MsgType.Proprietary226 in ValidateTest.
                bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PRx_Reserved226);
                bytes.AddRange(ObjComm.objhelper.UpdatePayload(226));
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.PTx_CPC, false, true, bytes, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Primary, true);
                // The capture is taken on the next line only after this wait for the AddStatusMsgs
                // status, so it covers the coil placement and removal prompted above.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRx_am, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bTestRun;

        }

        public bool ValidateTest()
        {
            bool bValidation = false;
            // Without a helper, meaning the case was unselected or never executed, the result
            // becomes NOT_RUN with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bValidation = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bValidation;
        }

        /// <summary>
        /// Writes sub-results for one helper into qITest; an exception is logged with the test id
        /// and not rethrown, keeping whatever sub-results were already added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qITestRes_TestIllegalidpacket;
                QITestResult qITestRes_TestCheckingTerminate;

                qITestRes_TestIllegalidpacket = new QITestResult("TD_8_2_2 : Verify Proprietary 20 packet", 1);
                qITestRes_TestCheckingTerminate = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminate_time = 0.0;
                // The power transfer phase, if found, is searched for the sent packet; if absent,
                // grading falls back to the ID-termination check below.
                QIPhaseControl Qi_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (Qi_phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Qi_phase, MsgType.Proprietary226);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRes_TestIllegalidpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestRes_TestIllegalidpacket.UpdateTestResult(TestResult.PASS);
                        qITestRes_TestIllegalidpacket.UpdateTestDesc("Tester sent Prop/20 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.uSec));
                        qITest.AddTest(qITestRes_TestIllegalidpacket, true);


                        // Find gives the first Vcoil assertion strictly later than the packet's
                        // start, or null; a hit makes coil voltage the basis for T_terminate.
                        AssersionMsg AssersionMsg_Vcoil = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VcoilAssertion && x.dStartTime > Illegal_pkt.dStartTime);
                        if (AssersionMsg_Vcoil != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestRes_TestCheckingTerminate, AssersionMsg_Vcoil, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first later power control message is used; with
                            // neither reference the timing sub-result fails.
                            QIMsg QiResponse_TxPC = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QIPowerControlMsg && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QiResponse_TxPC != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestRes_TestCheckingTerminate, QiResponse_TxPC, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qITestRes_TestCheckingTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestRes_TestCheckingTerminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestRes_TestCheckingTerminate, true);
                    }
                    else
                    {
                        // When the packet is not in the phase, the packet sub-result is NOT_RUN
                        // and T_terminate is not reported.
                        qITestRes_TestIllegalidpacket.UpdateTestResult(TestResult.NOT_RUN);
                        qITestRes_TestIllegalidpacket.UpdateTestDesc("Tester unable to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(qITestRes_TestIllegalidpacket, true);
                    }

                }
                else
                {
                    // No power transfer phase means the packet sub-result is graded from the
                    // helper using the length tied to MsgType.Proprietary226, with no T_terminate
                    // sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestRes_TestIllegalidpacket, qIvalidationhelper, MsgType.Proprietary226.GetMsgLengthfromEnum());
                    qITest.AddTest(qITestRes_TestIllegalidpacket, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Produces the single status element waitforvalidMsgs waits on: the transmitted
        /// Proprietary226 packet, with texts for the seen and not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement _statusMsgElement = new StatusMessageElement(MsgType.Proprietary226, false, 1, MsgDecodedEnum.TrasmittedPkt);
            _statusMsgElement.strReceivedExpData = "Tester sent Prop/20 data packet.";
            _statusMsgElement.strNotreceivedExpData = "Tester yet to send Prop/20 data packet, please adjust the coil!";
            lStatusMsgElements.Add(_statusMsgElement);
            return new StatusMessage(lStatusMsgElements, 1);
        }
    }
}
