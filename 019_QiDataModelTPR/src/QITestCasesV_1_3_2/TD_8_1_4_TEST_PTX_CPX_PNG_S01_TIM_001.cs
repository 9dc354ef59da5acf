/*
 * Runs a power-transfer compliance timing case that checks two things: when the tester answers the
 * ping, and whether it sends an Identification packet. ExecuteTestcase starts the case with no
 * payload, drives the prompt and start steps, waits up to 180 for the ID status and stores the
 * captured messages. ValidateTest works on the first capture. It finds the first Power phase and
 * the Ping phase before it, times the gap from the ping frame to the Signal_Strength header, and
 * checks that the gap falls in a narrow window. It also looks for an Identification packet in that
 * Power phase and adds up to two sub-results to the test's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using MsgPhase = AppFrameWork.QIPhaseControl;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The framework sets testCase and then calls ExecuteTestcase followed by ValidateTest.
    /// </summary>
    class TD_8_1_4_TEST_PTX_CPX_PNG_S01_TIM_001 : iTestCase
    {
        #region Private
        /// <summary>
        /// Communication object for the tester and for the phase and packet lookups in objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; only the first one is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        /// <constructor>
        /// <b>Type         : TD_8_1_4_TEST_PTX_CPX_PNG_S01_TIM_001<para> </para></b>
        /// <para>Description  : Constructor of TD_8_1_4_TEST_PTX_CPX_PNG_S01_TIM_001</para>
        /// </constructor>
        public TD_8_1_4_TEST_PTX_CPX_PNG_S01_TIM_001()
        {
            // Creating both up front lets the methods call them directly.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            // The service is started and stopped with the test id, even for unselected cases.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {


                // Passes 4 as the first argument and null as the payload, so no extra bytes are
                // sent with the start.
                ObjComm.StartTestCase_V_1_3(4, CoilType.L_CoilType, SectionID.CompliancePowerTransfer, false, true, null, false, -1);
                // Prompt before START, as in the sibling cases.
                ObjComm.Pol_UserInteractions(TestAction.PROMPT, CoilType.L_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.L_CoilType, true, true);
                // Uses a literal 180 as the wait bound instead of the one-minute timing parameter
                // used by the other cases. The messages are collected whatever the wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores one capture per run for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bReturn;
        }

        public bool ValidateTest()
        {

            bool bReturn = false;

            // Without a capture the case is marked FAIL with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's TestResult after the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {

                // The sub-result indices 1 and 2 fix the order of the two checks on qITest.
                QITestResult wake_power = new QITestResult("TD_8_1_4 : Verify T_wake", 1);
                QITestResult id_Packet = new QITestResult("TD_8_1_4 : Verify Identification packet", 2);


                // Looks up the first Power phase in the captured phase list; the T_wake timing and
                // the ID check are both anchored on it.
                QIPhaseControl SPpower = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, 0, 1, MsgType.NONE);
                // When no Power phase exists, only the ID sub-result is recorded (as FAIL), and no
                // T_wake result is added.
                if (SPpower != null)
                {

                    // Searches backwards from the Power phase's index for the Ping phase just
                    // before it, so the measured ping is the one that led into power transfer.
                    QIPhaseControl Ping = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, SPpower.index);
                    if (Ping != null)
                    {
                        // The first Signal_Strength packet in the ping phase marks the end of the
                        // interval (its header start time).
                        QIMsg idpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Ping, MsgType.Signal_Strength, 1);
                        // The first SPPINGFRAME in the same phase marks the start of the interval
                        // (its start time).
                        QIMsg thetime = ObjComm.objhelper.GetExpectedPacketfromPhase(Ping, MsgType.SPPINGFRAME, 1);
                        // If either packet is missing, nothing is added for T_wake in this branch.
                        if (idpacket != null && thetime != null)
                        {
                            // The gap runs from the ping frame's start to the Signal_Strength
                            // header's start.
                            double diff = idpacket.dStartheaderTime - thetime.dStartTime;
                            // Rounds to four decimals before the window test: 0.06392 becomes
                            // 0.0639, which passes, while 0.06412 becomes 0.0641, which fails.
                            diff = Math.Round(diff, 4);
                            // PASS only when the rounded gap lies inclusively between 0.0638 and
                            // 0.064, in the units of the packet timestamps.
                            if (diff >= 0.0638 && diff <= 0.064) wake_power.UpdateTestResult(TestResult.PASS); else wake_power.UpdateTestResult(TestResult.FAIL);
                            // Ties the result to the ping frame's packet index and to the two
                            // timestamps that bound the measured interval.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(wake_power, thetime.GlobalPktIndex, thetime.dStartTime, idpacket.dStartheaderTime);
                            wake_power.UpdateTestDesc("Tester set Twake as " + StaticHelpers.FormatTime(diff, Units.MILLI));
                            qITest.AddTest(wake_power);
                        }
                    }
                    else
                    {
                        // Reached when a Power phase exists but no Ping phase precedes it.
                        wake_power.UpdateTestResult(TestResult.FAIL);
                        wake_power.UpdateTestDesc("Tester unable to send SS packet, Verify the setup and rerun");
                        qITest.AddTest(wake_power);
                    }

                    // The ID packet is searched for inside the Power phase, not in the Ping phase.
                    QIMsg id = ObjComm.objhelper.GetExpectedPacketfromPhase(SPpower, MsgType.Identification, 1);
                    if (id != null)
                    {
                        id_Packet.UpdateTestResult(TestResult.PASS);
                        // Links the ID sub-result to the packet's index and its start and stop
                        // times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(id_Packet, id.GlobalPktIndex, id.dStartTime, id.dStopTime);
                        id_Packet.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(id.dStartTime, Units.MILLI));
                        qITest.AddTest(id_Packet);
                    }
                    else
                    {
                        id_Packet.UpdateTestResult(TestResult.FAIL);
                        id_Packet.UpdateTestDesc("TPR fails to send ID packet.");
                        qITest.AddTest(id_Packet);
                    }

                }
                else
                {
                    // No Power phase was found, so the ID check is recorded as failed with the
                    // description set before the result.
                    id_Packet.UpdateTestDesc("TPR fails to send ID packet.");
                    id_Packet.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(id_Packet);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; sub-results already added stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bReturn;
        }
        #region StatusMessagesVoid
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The wait tracks the Identification message, with operator texts for sent and not yet
            // sent.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Echoed_Response, null);
            element1.strReceivedExpData = "Tester sent ID packet.";
            element1.strNotreceivedExpData = "Tester yet to send ID packet!";
            statusMessageElements.Add(element1);

            return new StatusMessage(statusMessageElements);

        }
        #endregion

    }
}
