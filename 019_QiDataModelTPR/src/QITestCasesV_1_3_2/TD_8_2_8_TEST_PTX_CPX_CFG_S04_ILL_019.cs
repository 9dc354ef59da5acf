/*
 * Runs one compliance case. The tester is started with a register list that begins with 0x46 and
 * should send an ADT/4e packet (type COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED) during analog ping.
 * The case then measures how long the unit under test takes to detach (T_terminate).
 * ExecuteTestcase wraps the run in Start_Service and Stop_Service, and for a selected case it
 * stores the capture as one QIvalidationhelper. ValidateTest must be called afterwards: it reads
 * the first stored helper and writes a packet sub-result and a T_terminate sub-result into the
 * case's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has to be assigned before ExecuteTestcase or ValidateTest is called, since both
    /// read it with no null check.
    /// </summary>
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_019 : iTestCase
    {
        //Test item
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on each run by the bytes that UpdatePayload returns for 0x46, and used only to
        /// build the register list.
        /// </summary>
        List<byte> payload = new List<byte>();
        #region=========Variable Properties===========

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_019()
        {
            m_ObjComm = ((QI_TesterCommCfg)(QI_TesterCommCfg.GetTesterCommCfgObject(false)));
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // The service starts before the selection check, and the matching Stop_Service call
            // runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The register list is the byte 0x46 followed by this payload, so a three-byte
                // payload gives a four-byte list for StartTestCase_V_1_3.
                payload = ObjComm.objhelper.UpdatePayload(0x46);
                List<byte> lstregister = new List<byte>() { 0x46 };
                lstregister.AddRange(payload);

                //Start the testcase with proper parameters
                ObjComm.StartTestCase_V_1_3(8, CoilType.Tx, (AppFrameWork.SectionID)TestProtocolModelTypeTPR.SectionID.COMPLIANCE, false, true, lstregister, false, -1, true, 0, false, false, -1);

                ////Capturing Messages required for validation
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.clear, CoilType.Tx, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Ok_Pressed, CoilType.Tx, true, true, false);

                // Waits with the one-minute timing value and the expectation from AddStatusMsgs;
                // whatever has been captured when this returns is what the next line stores.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Gets the already captured Messages related to testcase
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Tx));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;

        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // The list is empty when the case was not selected or ExecuteTestcase did not run; the
            // whole case is then marked INCOMPLETE. Only element 0 is ever validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Update testresult based on inidivdual results
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bResult;

        }

        /// <summary>
        /// Sub-result 1 covers the packet and sub-result 2 covers T_terminate, which is added only
        /// once the packet is found. A phase with no packet adds sub-result 1 alone, as INCOMPLETE.
        /// Exceptions are logged and not rethrown, so sub-results added before a throw stay in
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qITestResult = new QITestResult("TD_8_2_8 : Verify ADT/4e packet", 1);
                QITestResult qITestResultTterminate = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double dtimestamp = 0;

                // Searches the captured phases for an analog ping phase, passing 0 and 1 through
                // unchanged; null leads to the fallback branch at the end.
                QIPhaseControl Send_Illegalpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Analog_Ping, 0, 1);
                if (Send_Illegalpkt != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Send_Illegalpkt, MsgType.COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestResult.UpdateTestResult(TestResult.PASS);
                        qITestResult.UpdateTestDesc("Tester sent ADT/4e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(qITestResult);

                        //To validate Illegal packet disconnetion check for based on 28ms Tterminate
                        AssersionMsg Vcoil_up = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.V_Coil_Up && x.dStartTime > Illegal_pkt.dStartTime);
                        // List.Find returns the first match in list order, so the first V_Coil_Up
                        // listed after the packet start is used. Without one, the first RPP
                        // message after the start is used; with neither, T_terminate is set to
                        // FAIL.
                        if (Vcoil_up != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResultTterminate, Vcoil_up, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            //To find Assertion message corresponding to RPP as Vcoil msg not observed
                            QIMsg fwmsg_RPP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == Convert.ToInt32(ChargingDataType.RPP) && x.dStartTime > Illegal_pkt.dStartTime);
                            if (fwmsg_RPP != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResultTterminate, fwmsg_RPP, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qITestResultTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResultTterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestResultTterminate);
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Tester unable to send ADT/4e packet,Verify the setup and rerun");
                        qITest.AddTest(qITestResult);

                    }
                }
                else
                {
                    // With no ping phase found, the helper fills sub-result 1 from the capture and
                    // the ADT/4e message length; no T_terminate sub-result is added on this path.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED));
                    qITest.AddTest(qITestResult);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TraceData, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Expects a single message of the ADT/4e type, with the texts shown while it is awaited
        /// and once it arrives; the list holds exactly one element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> itemLst = new List<StatusMessageElement>();
            StatusMessageElement sm = new StatusMessageElement(MsgType.COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED, false, 1, MsgDecodedEnum.Msg_Response_Inside_Holdoff_Window);
            sm.strReceivedExpData = "Tester sent ADT/4e data packet.";
            sm.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            itemLst.Add(sm);
            return new StatusMessage(itemLst, 1);
        }
    }

}
