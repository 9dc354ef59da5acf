/*
 * Runs one tester session in which the simplex power receiver coil is powered off and then on, and
 * grades the captured messages in two parts: whether a data or inband packet directly follows the
 * ID packet, and T_nopower, the gap from the power transfer error packet to the next ping.
 * ExecuteTestcase must run first on the same instance, because it is what adds the captured
 * messages to qIvalidationhelpers. ValidateTest() then grades only the first helper through the
 * two-argument overload, which adds sub-results to the test case's result object. When the case is
 * not selected, nothing is captured, and validation reports Regression_WOW with a capture message.
 */
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Keeps the captured helpers between ExecuteTestcase and ValidateTest, so both calls must be
    /// made on the same object, and testCase must be assigned before either one.
    /// </summary>
    internal class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001 : iTestCase
    {
        public TestCaseDetails testCase { get { return this.testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one helper for each selected run. Validation reads index 0 only, so
        /// a later helper added to the same instance is never graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm;
        private TestCaseDetails testObj;
        private List<QIvalidationhelper> _qivalidation;

        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001()
        {
            // Only the comm object and an empty helper list are set here. testCase stays null
            // until a caller assigns it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool breturn = false;

            // The service is started before the selection check, so every call starts and stops
            // it, even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test Case Implementation

                ObjComm.StartTestCase_V_1_3(6, CoilType.SimplexPowerReceiver, SectionID.PowerTransmitter, true);
                // Power is switched off and then on, in that order, before waiting for messages.
                ObjComm.Pol_UserInteractions(TestAction.PowerDeActive, CoilType.SimplexPowerReceiver);
                ObjComm.Pol_UserInteractions(TestAction.PowerActive, CoilType.SimplexPowerReceiver);
                // The wait is given the current firmware message update count and the ID packet
                // status list from AddStatusMsgs. Getupdatedmsgs then supplies what was captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SimplexPowerReceiver));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return breturn;
        }

        public bool ValidateTest()
        {
            bool breturn = false;
            // An empty list means ExecuteTestcase was not called or the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                breturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This runs after the overload has added its sub-results, and it writes the
                // object's own current TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Regression_WOW);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return breturn;
        }


        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;

            try
            {

                QITestResult QI_DATA = new QITestResult("TD_8_1_6 : Verify not to send data packets after ID packet", 1);
                QITestResult QI_T_nopower = new QITestResult("TD_8_1_6 : Measure T_nopower", 2);
                double dtnopower = 0;
                //For Negotiation phase.
                QIPhaseControl qinego_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,0,1);
                //For ID packet
                QIMsg qiidpacket = ObjComm.objhelper.GetExpectedRSSI2Packet(qinego_phase, Phase__Type_Reporter.None);
                // If no ID packet is found, only QI_T_nopower is recorded, as Regression_WOW, and
                // QI_DATA is never added.
                if (qiidpacket!=null)
                {
                    // Ties QI_DATA to the ID packet's global index and its start and stop times,
                    // so the report points at that packet.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QI_DATA, qiidpacket.GlobalPktIndex, qiidpacket.dStartTime, qiidpacket.dStopTime);
                    // A null result leaves both null-conditional checks below false, so QI_DATA
                    // keeps its initial result until the power transfer check.
                    QIMsg qidatapkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qiidpacket);
                    // A data or inband packet right after the ID packet marks Regression_WOW, and
                    // finding a power transfer phase below keeps that result instead of Pass.
                    if (qidatapkt?.msgType == MsgType.Data)
                    {
                        QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                        QI_DATA.UpdateTestDesc("Data Packets are sent after ID packet");
                    }
                    else if (qidatapkt?.msgCategory == MsgCategory.Inband)
                    {
                        QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                        QI_DATA.UpdateTestDesc("Data Packets are sent after ID packet");
                    }

                    // The search for the power transfer phase is given the negotiation phase's
                    // index.
                    QIPhaseControl qipwr_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qinego_phase.index);

                    if (qipwr_phase!=null)
                    {
                        if (QI_DATA.TestResult != TestResult.Regression_WOW)
                        {
                            QI_DATA.UpdateTestResult(TestResult.PASS);
                            QI_DATA.UpdateTestDesc("No Data Packets are sent after ID Packet");
                        }
                        qITest.AddTest(QI_DATA);
                        /* For TFR ERR packet.
                         * Because sometimes power transfer is so quick, so even before validating this testing, 
                         * it goes to power transfer and sends ERR/DET/ENB packets, so better to use ERR packet.
                        */
                        QIMsg qimsg_errpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qipwr_phase, MsgType.ErrEvent);
                        // Looks for the next valid ping after the error packet's stop time.
                        // T_nopower is the time from that stop to the ping's start.
                        QIMsg qiping = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, qimsg_errpacket.dStopTime);
                        if (qiping != null)
                        {
                            dtnopower = qiping.dStartTime - qimsg_errpacket.dStopTime;
                            // A gap of 32 ms or more fails. For example, an error packet that
                            // stops at 1.000 s with a ping starting at 1.025 s gives 25 ms and
                            // passes, while a ping at 1.040 s gives 40 ms and fails.
                            if (dtnopower >= 0.032)
                                QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                            else
                                QI_T_nopower.UpdateTestResult(TestResult.PASS);
                            // The mapping records the error packet's index and spans from its stop
                            // to the ping's start, which is the measured interval.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_T_nopower, qimsg_errpacket.GlobalPktIndex, qimsg_errpacket.dStopTime, qiping.dStartTime);
                            QI_T_nopower.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(dtnopower, Units.mSec));
                            qITest.AddTest(QI_T_nopower);
                        }
                        else
                        {
                            // With no ping message, the start time of the first firmware assertion
                            // with PhaseStart status is used instead. It is read from the first
                            // stored helper.
                            AssersionMsg assersionMsg_ping = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.PhaseStart);
                            if (assersionMsg_ping != null)
                            {
                                double dt = assersionMsg_ping.dStartTime - qimsg_errpacket.dStopTime;
                                // The same 32 ms limit applies here, and a gap of exactly 0.032 s
                                // takes the FAIL branch.
                                if (dt >= 0.032)
                                {
                                    QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                    QI_T_nopower.UpdateTestDesc("Tnopower is > 32ms");
                                    qITest.AddTest(QI_T_nopower);
                                }
                                else
                                {
                                    QI_T_nopower.UpdateTestResult(TestResult.PASS);
                                    QI_T_nopower.UpdateTestDesc("Tnopower is < 32ms");
                                    qITest.AddTest(QI_T_nopower);
                                }
                            }
                            else
                            {
                                // With neither a ping nor a PhaseStart assertion, T_nopower fails.
                                QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                QI_T_nopower.UpdateTestDesc("BSUT could not enter into Ping Phase after stopping data packets from ID packet");
                                qITest.AddTest(QI_T_nopower);
                            }
                        }

                    }
                    else
                    {
                        // With no power transfer phase after negotiation, QI_DATA becomes
                        // Regression_WOW whatever the earlier check found, and T_nopower is not
                        // added.
                        QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                        QI_DATA.UpdateTestDesc("BSUT failed to detach after sending ID packet");
                        qITest.AddTest(QI_DATA);
                    }
                }
                else
                {
                    QI_T_nopower.UpdateTestResult(TestResult.Regression_WOW);
                    QI_T_nopower.UpdateTestDesc("Tester unable to send ID packet,Verify the setup and re run");
                    qITest.AddTest(QI_T_nopower);
                }
            }
            catch (Exception e)
            {
                // An exception ends grading and is only logged, so any sub-results added before it
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e); ;
            }

            return breturn;
        }

        /// <summary>
        /// Builds the wait's status list with one Identification element and its received and
        /// not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement statusmsgelement = new StatusMessageElement(MsgType.Identification, false, 1);
            statusmsgelement.strReceivedExpData = "Tester sent ID packet.";
            statusmsgelement.strNotreceivedExpData = "Tester yet to send ID packet!";
            statuslist.Add(statusmsgelement);

            return new StatusMessage(statuslist, 1);
        }
    }
}
