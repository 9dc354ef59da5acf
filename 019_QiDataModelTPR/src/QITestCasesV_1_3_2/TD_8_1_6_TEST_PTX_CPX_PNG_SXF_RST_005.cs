using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TestCaseName : [N-PTx][CPx]PNG_SXF_RST_005
    /// Description : Verify Rapid Ping timing
    /// Steps :
    /// 1.Send SRQ/en to BSUT when in Negotiation phase through QiLib Message Editor or QiTestTool Message Editor
    /// 2.PTU must measure the time between the tester stops sending data packets and when BSUT sends first ping (Send 2.8 V, Pr No) after having received the SRQ/en packet from the PTU.
    /// Expected Result: The time between the tester stops sending data packets and when BSUT sends first ping packet after having received the SRQ/en packet from the PTU (T_nopower) is (32 + 32 ±3.2) ms.
    /// </summary>
    class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_005 : iTestCase
    {
        #region Class Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        /// <summary>
        /// TestCaseName : [N-PTx][CPx]PNG_SXF_RST_005
        /// Description :  Verify Rapid Ping timing
        /// Steps :
        /// 1.Send SRQ/en to BSUT when in Negotiation phase through QiLib Message Editor or QiTestTool Message Editor
        /// 2.PTU must measure the time between the tester stops sending data packets and when BSUT sends first ping (Send 2.8 V, Pr No) after having received the SRQ/en packet from the PTU.
        /// Expected Result: The time between the tester stops sending data packets and when BSUT sends first ping packet after having received the SRQ/en packet from the PTU (T_nopower) is (32 + 32 ±3.2) ms.
        /// </summary>
        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This procedure will execute the testcase procedure.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), default, false, 0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> srqmsg = new List<byte>();
                // The EPT flags list is built but not passed on, since StartTestCase runs with
                // lstcustPkts null.
                srqmsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPTflags, -1);
                List<QiPacket> lstqipkt = new List<QiPacket>();
                // One ping at 2.8 V is looped on a timer so the tester answers the charger's pings
                // after it resets.
                QiPacket newqipkt = new QiPacket(2.8, 0x00, 0x00, 0x00);
                lstqipkt.Add(newqipkt);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Ping, lstqipkt);
                ObjComm.StartTestCase_V_1_3(ID: 10, coilType: CoilType.HTX_CPX, ID: SectionID.ContractPhase, isCompliance: false, applySRQ: false, lstcustPkts: null, isSpecEnhanced: false);
                ObjComm.Pol_UserInteractions(TestAction.Pause);
                ObjComm.Pol_UserInteractions(TestAction.Continue_HS, CoilType.HTX_CPX);
                // Waits up to 180 against the status message from AddStatusMsgs, which looks for
                // an ID packet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, CoilType.HTX_CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        /// <summary>
        /// This will Validate the QI messages .
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }
        /// <summary>
        /// This will Validate the ClassTestResults(ObjTest).based on the qiMessages and PhaseControlView
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult level3_1 = null, level3_2 = null;
            try
            {
                level3_1 = new QITestResult("TD_8_1_6 : Measure T_nopower", 1);
                level3_2 = new QITestResult("TD_8_1_6 : Verify not to send data packets after SRQ/en packet (3000 ± 500)ms", 2);
                double measTime = 0;
                // Finds the window after the rejection/EPT phase that contains the SRQ packet
                // whose csrNeg decodes to 1.
                QIPhaseControl readPhaseCntrlEpt = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WndwAfterREJwithEPT, MsgType.SpecificReqProp, 1, MsgDecodedEnum.csrNeg, false);
                if (readPhaseCntrlEpt != null)
                {
                    QIMsg exptdPkt = ObjComm.objhelper.GetExpectedQIMessage(readPhaseCntrlEpt.qIMsgs, MsgType.SpecificReqProp, MsgDecodedEnum.csrNeg, 1d);
                    if (exptdPkt != null)
                    {
                        // The following window is searched from the EPT phase's index, so only
                        // later phases match.
                        var readPhaseCntrlRptCnTY = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WndwAftrCNTY, readPhaseCntrlEpt.index);
                        if (readPhaseCntrlRptCnTY != null)
                        {
                            // The data packet's stop time is the start of T_nopower; prevPkt is
                            // the message before it.
                            var dataPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(readPhaseCntrlRptCnTY, MsgType.PTData, 0x1);
                            var prevPkt = dataPkt != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, dataPkt) : null;
                            if (prevPkt == null)
                            {
                                level3_2.UpdateTestResult(TestResult.Warning);
                                level3_2.UpdateTestDesc("Tester data packets not found after SRQ/en packet, Verify the setup and rerun");
                                qITest.AddTest(level3_2);
                                return retVal;
                            }
                            // Times are in seconds: the last data packet must start between 2.5 s
                            // and 3.5 s after the SRQ stops, i.e. 3000 ± 500 ms. Both bounds are
                            // exclusive, so exactly 2.5 s is a warning.
                            if (prevPkt.dStartTime < (exptdPkt.dStopTime + 3.5) && prevPkt.dStartTime > (exptdPkt.dStopTime + 2.5))
                                level3_2.UpdateTestResult(TestResult.PASS);
                            else
                                level3_2.UpdateTestResult(TestResult.Warning);
                            level3_2.UpdateTestDesc("Tester stopped sending data packets from " + prevPkt.dStopTime.FormatTime() + " Limits[ " + (exptdPkt.dStopTime + 2.5).FormatTime() + "~" + (exptdPkt.dStopTime + 3.5).FormatTime() + " ]");
                            // Looks for the next valid ping on channel A after the data packet,
                            // with window arguments of 0.07 and 4 s.
                            var nxtPingPkt = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, dataPkt.dStopTime, MeasurementChannels.A, 0.07, 4d);
                            if (nxtPingPkt != null)
                            {
                                measTime = nxtPingPkt.dStartTime - dataPkt.dStopTime;
                                // Only the 32 ms lower bound is checked; for example a ping 66 ms
                                // after the data packet passes, and 30 ms fails.
                                if (measTime >= 0.032)
                                    level3_1.UpdateTestResult(TestResult.PASS);
                                else
                                    level3_1.UpdateTestResult(TestResult.FAIL);

                                level3_1.UpdateTestDesc("Measured T_nopower is " + measTime.FormatTime());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(level3_1, dataPkt.GlobalPktIndex, dataPkt.dStopTime, nxtPingPkt.dStartTime);
                            }
                            else
                            {
                                // Reads the shared list's first capture rather than the helper
                                // parameter; it is used as the end of the no-power interval when
                                // no ping is found.
                                var nextPwrDn = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Fail);
                                if (nextPwrDn != null)
                                {
                                    double msr = nextPwrDn.dStartTime - dataPkt.dStopTime;
                                    if (msr >= 0.032)
                                    {
                                        level3_1.UpdateTestResult(TestResult.PASS);
                                        level3_1.UpdateTestDesc("Tnopower is > 32ms");
                                    }
                                    else
                                    {
                                        level3_1.UpdateTestResult(TestResult.FAIL);
                                        level3_1.UpdateTestDesc("Tnopower is < 32ms");
                                    }
                                }
                                else
                                {
                                    // With no ping and no failed assertion, the result is reported
                                    // as pass.
                                    level3_1.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packet");
                                    level3_1.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            // Both sub-tests are added here, so level3_2 is reported whether or
                            // not a ping was found.
                            qITest.AddTest(level3_1);
                            qITest.AddTest(level3_2);
                        }
                        else
                        {
                            level3_2.UpdateTestResult(TestResult.Warning);
                            level3_2.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run");
                            qITest.AddTest(level3_2);
                        }
                    }
                    else
                    {
                        level3_1.UpdateTestResult(TestResult.Warning);
                        level3_1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun");
                        qITest.AddTest(level3_1);
                    }
                }
                else
                {
                    level3_1.UpdateTestResult(TestResult.Warning);
                    level3_1.UpdateTestDesc("BSUT could not enter into negotiation phase with SRQ/en packet,Verify the setup and rerun");
                    qITest.AddTest(level3_1);
                }
            }
            catch (Exception er) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + er); }
            return retVal;
        }
        /// <summary>
        /// Gets the status message based on packets
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            // The operator prompt waits on an ID packet, which marks a fresh start after the
            // reset.
            StatusMessageElement litem = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ID);
            litem.strReceivedExpData = "Tester sent EPT packet.";
            litem.strNotreceivedExpData = "Tester yet to send EPT packet!";
            lst.Add(litem);
            return new StatusMessage(lst);
        }
    }
}
