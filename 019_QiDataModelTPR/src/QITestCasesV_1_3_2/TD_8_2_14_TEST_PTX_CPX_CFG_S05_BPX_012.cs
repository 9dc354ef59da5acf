/*
 * Drives one Qi compliance run on the PTx coil and judges the captured traffic for a
 * power-transfer phase with at least two RP8 packets and a configuration packet. ExecuteTestcase
 * starts the service, prompts the operator to place and then remove the coils, and waits for the
 * messages listed by AddStatusMsgs. It then stores a snapshot of the captured messages in
 * qIvalidationhelpers. ValidateTest must run afterwards, because it reads only the first stored
 * snapshot and reports FailedPing when none exists. Each check becomes a numbered sub-result added
 * to the case's QITestResult.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using QiDataResultsModel;
    using LordeLix;
    using AppFrameWork;
    using System.Windows.Forms;

    class TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012 : iTestCase
    {
        #region private properties
        /// <summary>
        /// Set by the constructor from GetTesterCommCfgObject(false); the public setter can replace
        /// it, and every call in this class goes through the ObjComm property.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which uses only element 0, so a
        /// second execution's snapshot is ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion
        public TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// //executes the user action steps in test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;

            // Start_Service and Stop_Service bracket the run and both execute even when the case
            // is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            // When the case is unselected nothing is captured, so ValidateTest later takes its
            // empty-list FailedPing branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts test 14 on the PTx coil with no extra data list, unlike cases that pass
                // encoded bytes here.
                ObjComm.StartTestCase_V_1_3(14, CoilType.PTx,
                   SectionID.NotSpecified, false, true, null, false, -1, true, 0, false, false, -1);
                //Place the Tx Coil over the Rx Coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoilsOnTop, CoilType.PTx, true, true, false);
                //Remove the Tx Coil from the Rx Coil 
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilsFromTop, CoilType.PTx, true, true, false);
                // Blocks until the status messages from AddStatusMsgs are seen or the two-minute
                // timing parameter elapses; the snapshot below is taken only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps the updated messages with the default subtest value; ValidateTest later
                // reads its phase list through QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return flag;
        }

        /// <summary>
        /// Validates the test results with events and updates the results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool flag = false;
            // An empty list means ExecuteTestcase never captured anything for this case.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result object's current TestResult back through UpdateTestResult
                // after the sub-results have been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedPing);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return flag;
        }

        /// <summary>
        /// Validate the data on test results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                #region TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012 added TD_8_2_14_TEST_PTX_CPX_CFG_S05_EPT_012
                QITestResult qITest1 = new QITestResult("TD_8_2_14 : Verify Power Transfer Phase", 1); //1
                QITestResult qITest2 = new QITestResult("TD_8_2_14 : Verify Second RP8 ", 2); //2
                QITestResult qITest3 = new QITestResult("TD_8_2_14 : Verify Configuration packet with neg bit set to 1", 3);  //3

                // Finds the power-transfer phase that carries an RP8 packet; the other three
                // checks depend on it, so a miss ends validation with only qITest1 reported.
                QIPhaseControl Powertransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._8_bit_Received_Power);
                if (Powertransfer != null)
                {
                    //TestPoint 1
                    qITest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest1, true);

                    // Collects RP8 packets in phase order so the second one can be picked by
                    // index.
                    List<QIMsg> RP8_pkts = new List<QIMsg>();  // get all RP8 packets
                    foreach (QIMsg pkt in Powertransfer.qIMsgs)
                    {
                        if (pkt.msgType == MsgType._8_bit_Received_Power)
                            RP8_pkts.Add(pkt);
                    }
                    //TestPoint 2
                    if (RP8_pkts.Count >= 2)
                    {
                        // With RP8 packets [a, b, c], RP8_pkts[1] is b, whose packet index and
                        // start and stop times are attached to qITest2.
                        qITest2.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, RP8_pkts[1].GlobalPktIndex, RP8_pkts[1].dStartTime, RP8_pkts[1].dStopTime);
                        qITest.AddTest(qITest2, true);
                    }
                    else
                    {
                        qITest2.UpdateTestResult(TestResult.FAIL);
                        qITest2.UpdateTestDesc("Tester unable to send second RP8 packet");
                        qITest.AddTest(qITest2, true);
                    }
                    // Check correct Neg bit value
                    QIPhaseControl configphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.RelaxPhase, Powertransfer.index);
                    QIMsg _CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Configuration, 1);
                   if (_CFG != null)
                    {
                        ObjComm.objhelper.VerifyConfigurationPacket(qITest3, _CFG, -1, -1, 1);
                        qITest.AddTest(qITest3, true);
                    }
                    else
                    {
                        qITest3.UpdateTestResult(TestResult.FailedPing);
                        qITest3.UpdateTestDesc("Tester unable to send configuration packet ,Verify the set and rerun");
                        qITest.AddTest(qITest3, true);
                    }
                }
                else
                {
                    // Without a power-transfer phase, sub-tests 2 and 3 are never added.
                    qITest1.UpdateTestResult(TestResult.FailedPing);
                    qITest1.UpdateTestDesc("Tester unable to enter Power Transfer phase with RP8 packet, Verify the setup and rerun.");
                    qITest.AddTest(qITest1, true);
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; sub-results added before the throw
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, testCase.TestId + " --> " + "ValidateTest()" + ex.ToString());
            }

            return flag;
        }
        /// <summary>
        /// Add test case specific status message for user control
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MSGlst = new List<StatusMessageElement>();

            StatusMessageElement SatusMessageElement1 = new StatusMessageElement(MsgType.SPT, false, 1);
            SatusMessageElement1.strReceivedExpData = "Tester established communication with BSUT.";
            SatusMessageElement1.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            MSGlst.Add(SatusMessageElement1);

            StatusMessageElement SatusMessageElement3 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2);
            SatusMessageElement3.strReceivedExpData = "Tester sent RP8 packet, Monitor for second RP8 packet.";
            SatusMessageElement3.strNotreceivedExpData = "Tester yet to send RP8 packet, please adjust the coil!";
            MSGlst.Add(SatusMessageElement3);

            // Two elements are listed, SPT numbered 1 and RP8 numbered 2, and the StatusMessage is
            // built with 2.
            StatusMessage s2 = new StatusMessage(MSGlst, 2);
            return s2;
        }
    }
}
