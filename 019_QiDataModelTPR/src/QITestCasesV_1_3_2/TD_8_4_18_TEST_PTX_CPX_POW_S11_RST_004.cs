/*
 * Drives one tester run and then grades what it captured. ExecuteTestcase opens the service and
 * checks whether the test is selected. If it is, it loads a single PTx packet into a timed loop,
 * starts case 18 on the common PTx coil, runs the power-selection and BL user steps, waits for the
 * expected status messages, and stores the captured messages in a validation helper before closing
 * the service. ValidateTest later reads that first helper and checks three sub-results in order: a
 * Power Transfer phase found by the RST message type, the RST packet's timing against the Control
 * Error packet, and the gap to the next analog ping. Each later check runs only when the earlier
 * one found its data.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Callers must set testCase before ExecuteTestcase, since both execution and validation read
    /// its TestId and TestResultObject. They must also call ExecuteTestcase before ValidateTest so
    /// that the helper list has been filled.
    /// </summary>
    class TD_8_4_18_TEST_PTX_CPX_POW_S11_RST_004 : iTestCase
    {
        #region member Variables
        /// <summary>
        /// Shared tester communication object, fetched in the constructor; the ObjComm setter can
        /// replace it. Most calls go through ObjComm, but the measurement list is reached through
        /// this field directly, and both read the same value.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Backing field for testCase; it stays null until the caller assigns it.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Starts empty in the constructor. ExecuteTestcase adds at most one helper per run, and
        /// ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        public TD_8_4_18_TEST_PTX_CPX_POW_S11_RST_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;

            // The service is started before the selection check and stopped after it, so the
            // start/stop pair runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qiPackets = new List<QiPacket>();
                // A single packet built with the constructor arguments and one-byte payload this
                // test uses; PreambleCount is set to zero explicitly before the packet goes into
                // the list.
                QiPacket qiPacket = new QiPacket(5, 0, 2, 0);
                qiPacket.payload = new List<byte>() { 11 };
                qiPacket.PreambleCount = 0;
                qiPackets.Add(qiPacket);
                // State from the previous case is cleared before the new packet list is handed to
                // the loop, with false and PTx mode.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.PTx, qiPackets);

                // Case 18 starts only after the packet loop is set up, and the user steps then run
                // in order: power selection first, then BL.
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTX_COMMON);
                ObjComm.Pol_UserInteractions(TestAction.POWERSELECTION_Action, CoilType.PTX_COMMON);
                ObjComm.Pol_UserInteractions(TestAction.BL_Action, CoilType.PTX_COMMON);
                // Waits using the status list from AddStatusMsgs and the current iFWmsupdateCount.
                // Afterwards, whatever Getupdatedmsgs returns is stored, because the code does not
                // check whether every status was seen.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOT_APPLICABLE, CoilType.PTX_COMMON));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // An empty list means ExecuteTestcase skipped the capture (for example when the test
            // was not selected), so the case is marked Error instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after the sub-tests have
                // been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                #region [Validation Tests]

                // The default titles carry the TD_8_4_18 label; the numbers 1 to 3 give the
                // sub-test order.
                QiDataResultsModel.QITestResult nptc_8_4_18_1 = new QiDataResultsModel.QITestResult("TD_8_4_18 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult nptc_8_4_18_2 = new QiDataResultsModel.QITestResult("TD_8_4_18 : Verify EPT packet", 2);
                QiDataResultsModel.QITestResult nptc_8_4_18_3 = new QiDataResultsModel.QITestResult("TD_8_4_18 : Measure T nextping", 3);
                // In the two PtxStack 2.0 app modes, the same three checks are reported under the
                // TD_8_4_19 label instead.
                if (QIHelper.QIAppmode == QIAppMode.PtxStack_2_0 || QIHelper.QIAppmode == QIAppMode.PtxStack_2_0_Ext)
                {
                    nptc_8_4_18_1 = new QiDataResultsModel.QITestResult("TD_8_4_19 : Verify Power Transfer Phase", 1);
                    nptc_8_4_18_2 = new QiDataResultsModel.QITestResult("TD_8_4_19 : Verify EPT packet", 2);
                    nptc_8_4_18_3 = new QiDataResultsModel.QITestResult("TD_8_4_19 : Measure T nextping", 3);
                }
                // Looks up the Power Transfer indication phase in the captured phases by the RST
                // message type. A null result ends validation with only sub-test 1 reported, as
                // Error.
                QIPhaseControl nptc_8_4_18_PTInd = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transfer_Ind_Duty_cycle, 0, 0, MsgType.RST);
                if (nptc_8_4_18_PTInd != null)
                {
                    nptc_8_4_18_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(nptc_8_4_18_1, true);
                    //NPTC 8.4.18- Test Steps 3-5 : Verify EPT packet
                    QIMsg nptc_8_4_18_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(nptc_8_4_18_PTInd, MsgType.Control_Error, 1);
                    // RP holds the Control Error packet taken from this phase and EPT the RST
                    // packet, both requested with the argument 1.
                    QIMsg nptc_8_4_18_EPT = ObjComm.objhelper.GetExpectedPacketfromPhase(nptc_8_4_18_PTInd, MsgType.RST, 1);//rst
                    // The branch order matters. The first branch handles an EPT packet without a
                    // Control Error packet, so in the second branch both packets are non-null and
                    // their times can be compared.
                    if (nptc_8_4_18_EPT != null && nptc_8_4_18_RP == null)
                    {
                        nptc_8_4_18_2.UpdateTestResult(TestResult.Error);
                        nptc_8_4_18_2.UpdateTestDesc("Unable to verify EPT packet timing since there is no control error packet.", -1);
                        qITest.AddTest(nptc_8_4_18_2, true);
                    }
                    else if (nptc_8_4_18_EPT != null)
                    {
                        // EPT must start strictly between RP start + 2 and RP start + 8. For
                        // example, with RP at 10.0, an EPT start of 13.5 passes, but 12.0 gives
                        // Error because it is not strictly greater than 12.0.
                        if (nptc_8_4_18_EPT.dStartTime < nptc_8_4_18_RP.dStartTime + 8 && nptc_8_4_18_EPT.dStartTime > (nptc_8_4_18_RP.dStartTime + 2))
                            nptc_8_4_18_2.UpdateTestResult(TestResult.PASS);
                        else
                            nptc_8_4_18_2.UpdateTestResult(TestResult.Error);

                        nptc_8_4_18_2.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(nptc_8_4_18_EPT.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(nptc_8_4_18_RP.dStartTime + 2, Units.SECONDS) + "~" + StaticHelpers.FormatTime(nptc_8_4_18_RP.dStartTime + 8, Units.SECONDS) + " ]", -1);
                        // Every RST message in the phase is collected and checked for spacing
                        // between consecutive packets, with 5000 and 3000 passed to the helper.
                        List<QIMsg> nptc_8_4_18_RPpkts = nptc_8_4_18_PTInd.qIMsgs.FindAll(x => x.msgType == MsgType.RST);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(nptc_8_4_18_2, nptc_8_4_18_RPpkts, 5000, 3000);

                        // Links sub-test 2 to the EPT packet's global index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(nptc_8_4_18_2, nptc_8_4_18_EPT.GlobalPktIndex, nptc_8_4_18_EPT.dStartTime, nptc_8_4_18_EPT.dStopTime);

                        qITest.AddTest(nptc_8_4_18_2, true);
                        //NPTC 8.4.18- Test Steps 6-10 : Measure T nextping
                        QIMsg nptc_8_4_18_newping = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, nptc_8_4_18_EPT.dStopTime, MeasurementChannels.ANALOG, 0.07, 4);
                        if (nptc_8_4_18_newping != null)
                        {


                            double nptc_8_4_18_time = 0.0;
                            nptc_8_4_18_time = nptc_8_4_18_newping.dStartTime - nptc_8_4_18_EPT.dStopTime;
                            // The gap is inclusive from 0.06 to 0.500. For example, EPT stopping
                            // at 1.200 and the ping starting at 1.450 gives 0.25, which passes; a
                            // ping at 1.750 gives 0.55, which fails.
                            if (nptc_8_4_18_time >= 0.06 && nptc_8_4_18_time <= 0.500) nptc_8_4_18_3.UpdateTestResult(TestResult.PASS);
                            else nptc_8_4_18_3.UpdateTestResult(TestResult.FAIL);
                            nptc_8_4_18_3.UpdateTestDesc("Measured T nextping is " + StaticHelpers.FormatTime(nptc_8_4_18_time, Units.SECONDS) + " at " + StaticHelpers.FormatTime(nptc_8_4_18_EPT.dStartTime, Units.SECONDS) + " Limits[60 mS ~ 500 mS]", -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(nptc_8_4_18_3, nptc_8_4_18_EPT.GlobalPktIndex, nptc_8_4_18_EPT.dStopTime, nptc_8_4_18_newping.dStartTime);

                            // Adds a T nextping entry to the shared measurement list, built from
                            // the ping start time and the gap as default ToString text, with the
                            // unit Second.
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T nextping", nptc_8_4_18_newping.dStartTime.ToString(), nptc_8_4_18_time.ToString(), Measurement_Unit.Second, "None"));

                        }
                        else
                        {
                            nptc_8_4_18_3.UpdateTestResult(TestResult.Error);
                            nptc_8_4_18_3.UpdateTestDesc("BSUT could not able to enter ping phase after EPT packet.", -1);
                        }
                        // Sub-test 3 is added whether it passed, failed or found no ping.
                        qITest.AddTest(nptc_8_4_18_3, true);
                    }
                    else
                    {
                        // With no RST packet in the phase, sub-test 2 is Error and sub-test 3 is
                        // never added.
                        nptc_8_4_18_2.UpdateTestResult(TestResult.Error);
                        nptc_8_4_18_2.UpdateTestDesc("Unable to measure T nextping since there is no EPT packet.", -1);
                        qITest.AddTest(nptc_8_4_18_2, true);
                    }
                }
                else
                {
                    // With no matching phase, only sub-test 1 is reported, as Error.
                    nptc_8_4_18_1.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with EPT data packet.", -1);
                    nptc_8_4_18_1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(nptc_8_4_18_1, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception during validation is logged at Info level with the test id.
                // Sub-results added before it stay in qITest, and the method still returns flag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return flag;
        }

        /// <summary>
        /// Builds the status list that waitforvalidMsgs watches: a Control Error packet first, then
        /// an RST packet. Each has one text for when it is seen and one for when it is still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement conDetect = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CENELEC_ANALOG_PING);
            conDetect.strReceivedExpData = "Tester establishes Communication with BSUT.";
            conDetect.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(conDetect);

            StatusMessageElement eptPacket = new StatusMessageElement(MsgType.RST, false, 2, MsgDecodedEnum.CENELEC_ANALOG_PING);
            eptPacket.strReceivedExpData = "Tester sent EPT/rst data packet.";
            eptPacket.strNotreceivedExpData = "Tester yet to send EPT/rst data packet, please adjust the coil!";
            statusMessageElements.Add(eptPacket);


            // The second argument is 2, the same as the number of elements added.
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
