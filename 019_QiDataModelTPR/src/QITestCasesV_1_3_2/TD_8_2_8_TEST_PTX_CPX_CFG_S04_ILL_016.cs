/*
 * Runs a configuration-phase compliance case on the primary coil. The tester sends application
 * data decoded from eILL_Received_power_16012, and the captured traffic is then graded. Unlike the
 * ADT cases, the injected packet is looked up as a Padding_message, and its decoded payload value
 * decides between PASS and INCONCLUSIVE. ExecuteTestcase must run first because it alone fills
 * qIvalidationhelpers, and ValidateTest grades only the first capture. A second sub-result
 * measures T_terminate from a later coil power-loss assertion, or else from a later detach
 * message. That sub-result is FAIL when neither follows the packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// 9.3.5.1.1.2 PTx-CPx-CFG-S04-ILL-016 
    /// </summary>
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_016 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Carries the capture from ExecuteTestcase to ValidateTest. Each selected run appends one
        /// entry, and only index 0 is graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_016()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starting with an empty list means ValidateTest sees Count 0, and so reports
            // INCONCLUSIVE, when no capture was taken.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The start and stop calls bracket the case whether or not it is selected. Traffic is
            // captured only for a selected case.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstApplicationdata = new List<byte>();
                // The whole application data comes from EnumDecodeV_1_3. This assignment replaces
                // the list created on the previous line, so no type byte is prepended here as in
                // the ADT cases.
                lstApplicationdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.eILL_Received_power_16012, -1);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Primary_Coil, SectionID.eATSCsectionPTx, false, true, lstApplicationdata, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.eCLICK_START_TEST, CoilType.Primary_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.eCLICK_DONE, CoilType.Primary_Coil, true, true, false);
                // The wait uses the Padding_message condition from AddStatusMsgs. The messages
                // read afterwards become the single capture that ValidateTest grades.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eAllPackets, CoilType.Primary_Coil));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;

        }
        #region ValidateTestCase

        public bool ValidateTest()
        {
            bool mbb_Passed = false;
            // If the case was skipped or nothing was stored, the result becomes INCONCLUSIVE with
            // a set-up hint.
            if (qIvalidationhelpers.Count > 0)
            {
                mbb_Passed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overload has already written its sub-results into TestResultObject. Its
                // current TestResult is then passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return mbb_Passed;

        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {

                // Sub-result 1 grades the received-power packet and sub-result 2 the termination
                // time. Sub-result 2 is added only when the packet is found.
                QITestResult pktchk = new QITestResult("TD_8_2_8 : Verify Received power packet", 1);
                QITestResult tterminatechk = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);

                // Without a beacon-marked payload data cycle phase, the else branch checks
                // termination using the Padding_message length.
                QIPhaseControl QiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ePAYLOAD_DATA_CYCLE, 0, 1, MsgType.Beacon_Message);
                if (QiPhase != null)
                {

                    // The received-power data is searched as a Padding_message, the same type that
                    // AddStatusMsgs waits for.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QiPhase, MsgType.Padding_message, 1);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement payload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Payload);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(pktchk, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Both branches write the same description; only the result differs. It is
                        // PASS when the decoded payload value equals 0x7463 and INCONCLUSIVE for
                        // any other value.
                        if (payload.ParamValue == 0x7463)
                        {
                            pktchk.UpdateTestResult(TestResult.PASS);
                            pktchk.UpdateTestDesc("Tester sent RP data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.eMilliSec), -1);
                        }
                        else
                        {
                            pktchk.UpdateTestResult(TestResult.INCONCLUSIVE);
                            pktchk.UpdateTestDesc("Tester sent RP data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.eMilliSec), -1);
                        }
                        qITest.AddTest(pktchk, true);
                        // Only messages starting after the packet count, and List.Find picks the
                        // first such one. A power-loss assertion takes precedence over a detach
                        // message. With neither, the timing result is FAIL.
                        AssersionMsg aser_Win = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.NotifyMsg_CoilA_Power_Loss && x.dStartTime > Illegal_pkt.dStartTime);
                        if (aser_Win != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(tterminatechk, aser_Win, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg in_detach = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Indctr_EPP_Not_Detached && x.dStartTime > Illegal_pkt.dStartTime);
                            if (in_detach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(tterminatechk, in_detach, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                tterminatechk.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                tterminatechk.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(tterminatechk, true);
                    }
                    else
                    {
                        // A missing packet leaves nothing to time, so only the INCONCLUSIVE packet
                        // result is added.
                        pktchk.UpdateTestResult(TestResult.INCONCLUSIVE);
                        pktchk.UpdateTestDesc("Tester unable to send RP data packet,Verify the setup and rerun", -1);
                        qITest.AddTest(pktchk, true);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(pktchk, qIvalidationhelper,EnumHelper.GetMsgLengthfromEnum(MsgType.Padding_message));
                    qITest.AddTest(pktchk, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so sub-results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRetVal;

        }
        #endregion
        #region ADDStatusMsgs
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one decoded Padding_message element with
        /// the texts shown to the operator before and after it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> listofelmnts = new List<StatusMessageElement>();
            StatusMessageElement padding = new StatusMessageElement(MsgType.Padding_message, false, 1, MsgDecodedEnum.eDecoded, null);
            padding.strReceivedExpData = "Tester sent RP data packet.";
            padding.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            listofelmnts.Add(padding);
            StatusMessage msgs = new StatusMessage(listofelmnts, 1);
            return msgs;
        }
        #endregion
    }
}
