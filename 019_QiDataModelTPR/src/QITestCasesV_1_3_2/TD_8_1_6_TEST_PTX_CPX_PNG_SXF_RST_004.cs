/*
 * Runs a tester session that first loops one queued packet and adds extra bytes decoded from
 * AV_9_1_28, then grades the capture on two points. The first is when the tester's last message
 * before the power transfer error packet starts, relative to the configuration packet. The second
 * is T_nopower, from that error packet to the next ping. ExecuteTestcase must run first on the
 * same instance, and ValidateTest() grades only the first stored helper. Both sub-results are
 * added only when configuration and power transfer phases are both found. Otherwise a single
 * Regression_WOW sub-result explains which step was missing.
 */
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The stored helpers link ExecuteTestcase and ValidateTest, so both calls must use one
    /// instance, and testCase must be assigned first.
    /// </summary>
    internal class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004 : iTestCase
    {
        public TestCaseDetails testCase { get { return this.testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm;
        private TestCaseDetails testObj;
        private List<QIvalidationhelper> _qivalidation;

        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004()
        {
            // testCase stays null until a caller assigns it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool breturn = false;

            // The service is started and stopped on every call, selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test Case Implementation
                List<byte> additional = new List<byte>();
                // The decoded bytes are not used later in this method. Only the packet loop below
                // and StartTestCase_V_1_3 go to the tester.
                additional = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.AV_9_1_28, -1);

                // A one-packet list is built from the constructor values as they stand.
                List<QiPacket> lstpackets = new List<QiPacket>();
                QiPacket Packet = new QiPacket(2, 0x00, 0x00, 0x00, false, false);
                lstpackets.Add(Packet);


                // The loop is set up with its first flag false and a default ModeFieldValues
                // before the test case starts, so it is already in place when the session begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, default(ModeFieldValues), lstpackets);


                // The numeric argument and flag go to the tester as they stand.
                ObjComm.StartTestCase_V_1_3(9, CoilType.PowerTransmitter, SectionID.PowerTransmitter, true);
                // The simplex receiver coil is switched off, and then the power transmitter coil
                // is switched on.
                ObjComm.Pol_UserInteractions(TestAction.PowerDeActive, CoilType.SimplexPowerReceiver);
                ObjComm.Pol_UserInteractions(TestAction.PowerActive, CoilType.PowerTransmitter);
                // The wait stops on the EPT status element from AddStatusMsgs, using the current
                // firmware update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PowerTransmitter));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return breturn;
        }

        public bool ValidateTest()
        {
            bool breturn = false;
            // An empty helper list means nothing was captured, and the whole test becomes
            // Regression_WOW.
            if (qIvalidationhelpers.Count > 0)
            {
                breturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's own TestResult after the overload has added its
                // sub-results.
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

                // Here T_nopower is numbered 1 and the data check 2, in the opposite order to the
                // other variants.
                QITestResult QI_T_nopower = new QITestResult("TD_8_1_6 : Measure T_nopower", 1);
                QITestResult QI_T_DATA = new QITestResult("TD_8_1_6 : Verify not to send data packets after CFG packet (3000 ± 500)ms", 2);
                double dtnopower = 0;
                // The phase must be an identification and configuration phase that contains a
                // Configuration message.
                QIPhaseControl qiconfig_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Configuration);
                if (qiconfig_phase != null)
                {
                    // Its stop time anchors the 2.5 s to 3.5 s window checked below.
                    QIMsg qicfg_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qiconfig_phase, MsgType.Configuration);
                    if (qicfg_msg != null)
                    {
                        // The search for the power transfer phase is given the configuration
                        // phase's index.
                        QIPhaseControl qitfrphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qiconfig_phase.index);
                        if (qitfrphase != null)
                        {
                            //For TFR ERR packet.
                            QIMsg qimsg_errpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qitfrphase, MsgType.ErrEvent);
                            // The message just before the error packet in the full capture is
                            // taken as the point where the tester stopped sending data.
                            QIMsg qidata_msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, qimsg_errpacket);

                            // A stop between 2.5 s and 3.5 s after the configuration packet ends
                            // marks Pass, and anything else marks Regression_WOW. For example,
                            // with the stop at 10.0 s, the window runs from 12.5 s to 13.5 s.
                            if (qidata_msg.dStartTime < qicfg_msg.dStopTime + 3.500 && qidata_msg.dStartTime > qicfg_msg.dStopTime + 2.500)
                                QI_T_DATA.UpdateTestResult(TestResult.PASS);
                            else
                                QI_T_DATA.UpdateTestResult(TestResult.Regression_WOW);
                            // The description gives the measured start and both window limits, all
                            // formatted in milliseconds.
                            QI_T_DATA.UpdateTestDesc("Tester stopped sending data packets from " + StaticHelpers.FormatTime(qidata_msg.dStartTime, AppFrameWork.Units.mSec) + " Limits[ " + StaticHelpers.FormatTime((qicfg_msg.dStopTime + 2.500), AppFrameWork.Units.mSec) + "~" + StaticHelpers.FormatTime((qicfg_msg.dStopTime +3.500), AppFrameWork.Units.mSec) + " ]");

                            // T_nopower runs from the error packet's stop to the next valid ping's
                            // start.
                            QIMsg qiping = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, qimsg_errpacket.dStopTime);
                            if (qiping != null)
                            {
                                dtnopower = qiping.dStartTime - qimsg_errpacket.dStopTime;
                                // The limit is 32 ms. For example, a stop at 5.000 s and a ping at
                                // 5.020 s gives 20 ms and passes, while a ping at 5.050 s fails.
                                if (dtnopower >= 0.032)
                                    QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                else
                                    QI_T_nopower.UpdateTestResult(TestResult.PASS);
                                QI_T_nopower.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(dtnopower, Units.mSec));
                                // The recorded span covers the error packet's index and runs from
                                // its stop to the ping start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_T_nopower, qimsg_errpacket.GlobalPktIndex, qimsg_errpacket.dStopTime, qiping.dStartTime);

                            }
                            else
                            {
                                // With no ping message, the first PhaseStart firmware assertion
                                // from the first stored helper gives the ping time.
                                AssersionMsg assersionMsg_ping = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.PhaseStart);
                                if (assersionMsg_ping != null)
                                {
                                    double dt = assersionMsg_ping.dStartTime - qimsg_errpacket.dStopTime;
                                    // A gap of exactly 0.032 s fails.
                                    if (dt >= 0.032)
                                    {
                                        QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                        QI_T_nopower.UpdateTestDesc("Tnopower is > 32ms");
                                    }
                                    else
                                    {
                                        QI_T_nopower.UpdateTestResult(TestResult.PASS);
                                        QI_T_nopower.UpdateTestDesc("Tnopower is < 32ms");
                                    }
                                }
                                else
                                {
                                    // With neither a ping nor a PhaseStart assertion, T_nopower
                                    // fails.
                                    QI_T_nopower.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packet");
                                    QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            // Every branch of the ping check reaches this point, so both
                            // sub-results are added together, with T_nopower first.
                            qITest.AddTest(QI_T_nopower);
                            qITest.AddTest(QI_T_DATA);
                        }
                        else
                        {
                            // With no power transfer phase, only the data check is added, as
                            // Regression_WOW.
                            QI_T_DATA.UpdateTestResult(TestResult.Regression_WOW);
                            QI_T_DATA.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run");
                            qITest.AddTest(QI_T_DATA);
                        }

                    }
                    else
                    {
                        // The configuration phase was found without a Configuration message, so
                        // only T_nopower is recorded.
                        QI_T_nopower.UpdateTestResult(TestResult.Regression_WOW);
                        QI_T_nopower.UpdateTestDesc("Tester unable to send configuration packet, Verify the setup and rerun");
                        qITest.AddTest(QI_T_nopower);
                    }
                }
                else
                {
                    // With no configuration phase, only T_nopower is recorded, as Regression_WOW.
                    QI_T_nopower.UpdateTestResult(TestResult.Regression_WOW);
                    QI_T_nopower.UpdateTestDesc("BSUT couldnot enter into configuration phase,Verify the setup and rerun");
                    qITest.AddTest(QI_T_nopower);
                }

            }
            catch (Exception e)
            {
                // An exception stops grading and is only logged. Because sub-results are added at
                // the end of each branch, an exception before those points leaves qITest without
                // them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e); ;
            }

            return breturn;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            // The wait tracks an End_Power_Transfer packet, with texts for the received and
            // not-yet-received states.
            StatusMessageElement statusmsgelement = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1);
            statusmsgelement.strReceivedExpData = "Tester sent EPT packet.";
            statusmsgelement.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statuslist.Add(statusmsgelement);

            return new StatusMessage(statuslist, 1);
        }
    }
}
