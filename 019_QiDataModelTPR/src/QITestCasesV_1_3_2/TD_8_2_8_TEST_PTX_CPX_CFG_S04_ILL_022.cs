/*
 * Runs one compliance case. The tester is started with a register list decoded for this case and
 * should send a WPID/lo packet (type COMPLIANCE_QI2PS_DESPECIFIC) during full power transfer. The
 * packet's field and CRC are checked against fixed values, and the case then measures T_terminate,
 * how long the unit under test takes to detach. ExecuteTestcase brackets the run with
 * Start_Service and Stop_Service and keeps the capture of a selected case as one
 * QIvalidationhelper. ValidateTest must follow it: it reads the first helper and adds two
 * sub-results to the case's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Set testCase before calling ExecuteTestcase or ValidateTest; both use it without a null
    /// check.
    /// </summary>
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_022 : iTestCase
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

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_022()
        {
            m_ObjComm = ((QI_TesterCommCfg)(QI_TesterCommCfg.GetTesterCommCfgObject(false)));
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // Called before the selection check, and paired with the Stop_Service call that runs
            // on both the selected and the unselected path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstregister = new List<byte>();
                // EnumDecodeV_1_3 builds the full register list from this case's enum value and
                // -1, replacing the empty list made above.
                lstregister = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_022,-1);
                //Start the testcase with proper parameters
                ObjComm.StartTestCase_V_1_3(8, CoilType.Tx, (AppFrameWork.SectionID)TestProtocolModelTypeTPR.SectionID.COMPLIANCE, false, true, lstregister, false, -1, true, 0, false, false, -1);

                ////Capturing Messages required for validation
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.clear, CoilType.Tx, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Ok_Pressed, CoilType.Tx, true, true, false);

                // Blocks with the one-minute timing value and the AddStatusMsgs expectation; the
                // messages captured when it returns are stored next.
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
            // With nothing stored, because the case was unselected or never executed, the whole
            // case becomes INCOMPLETE. Index 0 is the only helper used.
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
        /// Sub-result 1 grades the packet contents and sub-result 2 measures T_terminate, which is
        /// added only when the packet exists. A phase with no packet gives sub-result 1 as
        /// INCOMPLETE. A caught exception is only logged, so sub-results added before it remain in
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qITestResult = new QITestResult("TD_8_2_8 : Verify WPID/lo packet", 1);
                QITestResult qITestResultTterminate = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double dtimestamp = 0;

                // Searches the capture for a full power transfer phase, passing 0 and 1 as given;
                // a null result leads to the fallback branch.
                QIPhaseControl Send_Illegalpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Full_Power_Transfer, 0, 1);
                if (Send_Illegalpkt != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Send_Illegalpkt, MsgType.COMPLIANCE_QI2PS_DESPECIFIC, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The Power_Control_Data element is taken as the WPID field, with the CRC
                        // element read alongside it for the comparison below.
                        QIMsgElement panel_WPID = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Power_Control_Data);//field1
                        QIMsgElement panel_CRC = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);//field2

                        // A PASS needs both values to match; any mismatch gives INCOMPLETE rather
                        // than FAIL, with identical descriptions. ToString("X") writes upper-case
                        // hex without a prefix, so 0x53C6 appears as 53C6 after the literal "0x".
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
                        // The packet sub-result is recorded first, whatever its outcome, and then
                        // termination is measured.
                        qITest.AddTest(qITestResult);

                        //To validate Illegal packet disconnetion check for based on 28ms Tterminate
                        AssersionMsg Vcoil_up = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.V_Coil_Up && x.dStartTime > Illegal_pkt.dStartTime);
                        // The first V_Coil_Up in list order that starts after the packet is
                        // preferred. If there is none, the first later RPP message is used, and
                        // when both are absent, T_terminate fails.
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
                        qITestResult.UpdateTestDesc("Tester unable to send WPID/lo packet,Verify the setup and rerun");
                        qITest.AddTest(qITestResult);

                    }
                }
                else
                {
                    // When the phase is missing, the helper fills sub-result 1 using the
                    // COMPLIANCE_QI2PS_DESPECIFIC_LEGACY message length, and T_terminate is not
                    // reported.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.COMPLIANCE_QI2PS_DESPECIFIC_LEGACY));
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
        /// One expected message of type COMPLIANCE_QI2PS_DESPECIFIC_LEGACY, with the WPID/hi texts
        /// shown while it is awaited and after it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> itemLst = new List<StatusMessageElement>();
            StatusMessageElement sm = new StatusMessageElement(MsgType.COMPLIANCE_QI2PS_DESPECIFIC_LEGACY, false, 1, MsgDecodedEnum.Msg_Response_Inside_Holdoff_Window);
            sm.strReceivedExpData = "Tester sent WPID/hi data packet.";
            sm.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            itemLst.Add(sm);
            return new StatusMessage(itemLst, 1);
        }
    }


}
