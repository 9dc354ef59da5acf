/*
 * Runs one compliance case. The tester is started with a register list decoded for this case and
 * should send a WPID/hi packet (type COMPLIANCE_QI2PS_DESPECIFIC_LEGACY) during full power
 * transfer. The packet's field and CRC are compared with fixed values, and the case then measures
 * T_terminate, the time until the unit under test detaches. ExecuteTestcase wraps the run in
 * Start_Service and Stop_Service and stores the capture of a selected case as one
 * QIvalidationhelper. ValidateTest then reads the first helper and fills two sub-results on the
 * case's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, as both read it
    /// without checking for null.
    /// </summary>
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_021 : iTestCase
    {
        //Test item
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        #region=========Variable Properties===========

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_021()
        {
            m_ObjComm = ((QI_TesterCommCfg)(QI_TesterCommCfg.GetTesterCommCfgObject(false)));
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // The service starts ahead of the selection check, and Stop_Service runs whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstregister = new List<byte>();
                // The whole register list comes from EnumDecodeV_1_3 for this case's enum value
                // with -1; the empty list created on the line above is replaced.
                lstregister = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_021,-1);
                //Start the testcase with proper parameters
                ObjComm.StartTestCase_V_1_3(8, CoilType.Tx, (AppFrameWork.SectionID)TestProtocolModelTypeTPR.SectionID.COMPLIANCE, false, true, lstregister, false, -1, true, 0, false, false, -1);

                ////Capturing Messages required for validation
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.clear, CoilType.Tx, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Ok_Pressed, CoilType.Tx, true, true, false);

                // Waits using the one-minute timing value and the expectation from AddStatusMsgs;
                // the capture available when this returns is what is stored.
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
            // An empty list, from an unselected case or a skipped ExecuteTestcase, makes the whole
            // case INCOMPLETE. Only the first helper is used.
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
        /// Sub-result 1 grades the packet contents and sub-result 2 measures T_terminate;
        /// sub-result 2 is added only when the packet is found. A found phase with no packet yields
        /// sub-result 1 as INCOMPLETE. Exceptions are written to the debug log and swallowed, so
        /// anything already added to qITest is kept.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qITestResult = new QITestResult("TD_8_2_8 : Verify WPID/hi packet", 1);
                QITestResult qITestResultTterminate = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double dtimestamp = 0;

                // Looks for a full power transfer phase in the capture, with 0 and 1 passed
                // unchanged; null selects the fallback at the end.
                QIPhaseControl Send_Illegalpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Full_Power_Transfer, 0, 1);
                if (Send_Illegalpkt != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Send_Illegalpkt, MsgType.COMPLIANCE_QI2PS_DESPECIFIC_LEGACY, 1);
                    if (Illegal_pkt != null)
                    {

                        // The Power_Control_Data element is read as the WPID field, and the CRC
                        // element supplies the value compared with it below.
                        QIMsgElement panel_WPID = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Power_Control_Data);//field1
                        QIMsgElement panel_CRC = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);//field2

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Both values must match for PASS; any other pair gives INCOMPLETE, not
                        // FAIL, with the same two descriptions. ToString("X") prints upper-case
                        // hex without a prefix, so 0x238EA1 appears after the literal "0x" as
                        // 0x238EA1.
                        if (panel_WPID.ParamValue == 0x238EA1 && panel_CRC.ParamValue == 0x53C6)//correct data for serial Number (in this Configurtaion)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Tester sent WPID data packet is 0x" + panel_WPID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + panel_CRC.ParamValue.ToString("X"));

                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Tester sent WPID data packet is 0x" + panel_WPID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + panel_CRC.ParamValue.ToString("X"));

                        }
                        // Sub-result 1 is added before termination is measured, whatever its
                        // outcome.
                        qITest.AddTest(qITestResult);

                        //To validate Illegal packet disconnetion check for based on 28ms Tterminate
                        AssersionMsg Vcoil_up = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.V_Coil_Up && x.dStartTime > Illegal_pkt.dStartTime);
                        // Find returns the first V_Coil_Up in list order that starts after the
                        // packet. Otherwise the first later RPP message is used, and if neither is
                        // present, T_terminate is marked FAIL.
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
                        qITestResult.UpdateTestDesc("Tester unable to send WPID/hi packet,Verify the setup and rerun");
                        qITest.AddTest(qITestResult);

                    }
                }
                else
                {
                    // Without the phase, the helper judges sub-result 1 from the capture using the
                    // COMPLIANCE_QI2PS_DESPECIFIC message length, and no T_terminate sub-result is
                    // added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.COMPLIANCE_QI2PS_DESPECIFIC));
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
        /// Expects one message of type COMPLIANCE_QI2PS_DESPECIFIC, with the WPID/lo texts shown
        /// while it is awaited and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> itemLst = new List<StatusMessageElement>();
            StatusMessageElement sm = new StatusMessageElement(MsgType.COMPLIANCE_QI2PS_DESPECIFIC, false, 1, MsgDecodedEnum.Msg_Response_Inside_Holdoff_Window);
            sm.strReceivedExpData = "Tester sent WPID/lo data packet.";
            sm.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            itemLst.Add(sm);
            return new StatusMessage(itemLst, 1);
        }
    }

}
