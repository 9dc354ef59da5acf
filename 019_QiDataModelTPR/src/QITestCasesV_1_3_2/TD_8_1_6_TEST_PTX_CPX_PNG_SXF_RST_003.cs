/*
 * Runs a tester session that starts with extra test bytes decoded from AV_9_1_28, captures the
 * messages, and grades them in two parts: whether a data or inband packet follows the GRQ/cap
 * request in negotiation, and T_nopower, from the power transfer error packet to the next ping.
 * ExecuteTestcase must run first on the same instance, because it adds the single helper that
 * ValidateTest() later passes to the two-argument overload. The wait ends on an EPT status element
 * instead of an ID packet. When the case is not selected, ValidateTest reports Regression_WOW
 * because the helper list is empty.
 */
using System.Collections.Generic;
using System;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the captured helpers between ExecuteTestcase and ValidateTest, so both calls must use
    /// the same object, and testCase must be assigned first.
    /// </summary>
    internal class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_003 : iTestCase
    {
        public TestCaseDetails testCase { get { return this.testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Validation reads only index 0 of this list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm;
        private TestCaseDetails testObj;
        private List<QIvalidationhelper> _qivalidation;

        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_003()
        {
            // testCase is not set here and stays null until a caller assigns it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool breturn = false;

            // The service is started and stopped on every call, whether the case is selected or
            // not.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test Case Implementation
                List<byte> additional = new List<byte>();
                // The decoded byte list is passed on unchanged as the additional argument of
                // StartTestCase_V_1_3. The empty list created just above is replaced.
                additional = ObjComm.EnumDecodeV_1_3( AppFrameWork.AdditionalTestcasesEnum_V_1_3.AV_9_1_28, -1);

                // The numeric and boolean arguments go to the tester as they stand.
                // PowerTransmitter here matches the coil type given to QIvalidationhelper below.
                ObjComm.StartTestCase_V_1_3(8, CoilType.PowerTransmitter, SectionID.PowerTransmitter, false, true, additional , true);
                // Power is switched off for the simplex receiver coil and then on for the power
                // transmitter coil, in that order.
                ObjComm.Pol_UserInteractions(TestAction.PowerDeActive, CoilType.SimplexPowerReceiver);
                ObjComm.Pol_UserInteractions(TestAction.PowerActive, CoilType.PowerTransmitter);
                // The wait uses the current firmware update count and the EPT status list from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount , AddStatusMsgs());
                //Validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PowerTransmitter));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return breturn;
        }

        public bool ValidateTest()
        {
            bool breturn = false;
            // An empty list means no capture happened, and the whole test becomes Regression_WOW.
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
                QITestResult QI_DATA = new QITestResult("TD_8_1_6 : Verify not to send data packets after GRQ/cap packet", 1);
                QITestResult QI_T_nopower = new QITestResult("TD_8_1_6 : Measure T_nopower", 2);
                double dtnopower = 0;
                //For Negotiation phase.
                QIPhaseControl qiphase_GRQ_CAP = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Request, 49, MsgDecodedEnum.GRQ_CAP);
                // Without such a phase, only QI_DATA is added, as Regression_WOW.
                if (qiphase_GRQ_CAP != null)
                {
                    //For GRQ/cap packet.
                    QIMsg qimsg_grq_capacity = ObjComm.objhelper.GetExpectedQIMessage(qiphase_GRQ_CAP.qIMsgs, MsgType.Request, MsgDecodedEnum.GRQ_CAP, 49);

                    if (qimsg_grq_capacity != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_DATA, qimsg_grq_capacity.GlobalPktIndex, qimsg_grq_capacity.dStartTime, qimsg_grq_capacity.dStopTime);
                        // The extra true argument is what sets this lookup apart from the one in
                        // the ID packet variant. A null result leaves QI_DATA unchanged here.
                        QIMsg qidatapkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qimsg_grq_capacity,true);
                        if (qidatapkt?.msgType == MsgType.Data)
                        {
                            QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                            QI_DATA.UpdateTestDesc("Data Packets are sent after GRQ/cap packet");
                        }
                        else if (qidatapkt?.msgCategory == MsgCategory.Inband)
                        {
                            QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                            QI_DATA.UpdateTestDesc("Data Packets are sent after GRQ/cap packet");
                        }


                        // The search for the power transfer phase is given the GRQ/cap phase's
                        // index.
                        QIPhaseControl qitfrphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qiphase_GRQ_CAP.index);

                        if (qitfrphase != null)
                        {
                            // Finding a power transfer phase sets Pass, unless Regression_WOW was
                            // set above.
                            if (QI_DATA.TestResult != TestResult.Regression_WOW)
                            {
                                QI_DATA.UpdateTestResult(TestResult.PASS);
                                QI_DATA.UpdateTestDesc("No Data Packets are sent after GRQ/cap Packet");
                            }
                            qITest.AddTest(QI_DATA);
                            /* For TFR ERR packet.
                             * Because sometimes power transfer is so quick, so even before validating this testing, 
                             * it goes to power transfer and sends ERR/DET/ENB packets, so better to use ERR packet.
                             */
                            QIMsg qimsg_errpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qitfrphase, MsgType.ErrEvent);
                            // T_nopower runs from the error packet's stop to the next valid ping's
                            // start.
                            QIMsg qiping = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, qimsg_errpacket.dStopTime);
                            if (qiping != null)
                            {
                                dtnopower = qiping.dStartTime - qimsg_errpacket.dStopTime;
                                // The limit is 32 ms. For example, a stop at 2.000 s and a ping at
                                // 2.031 s gives 31 ms and passes, while a ping at 2.032 s fails.
                                if (dtnopower >= 0.032)
                                    QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                else
                                    QI_T_nopower.UpdateTestResult(TestResult.PASS);
                                // The recorded span covers exactly the measured interval, from the
                                // error packet's index and stop time to the ping start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_T_nopower, qimsg_errpacket.GlobalPktIndex, qimsg_errpacket.dStopTime, qiping.dStartTime);
                                QI_T_nopower.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(dtnopower, Units.mSec));
                                qITest.AddTest(QI_T_nopower);
                            }
                            else
                            {
                                // With no ping message, the first PhaseStart firmware assertion
                                // from the first stored helper gives the ping time.
                                AssersionMsg assersionMsg_ping = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.PhaseStart);
                                if (assersionMsg_ping != null)
                                {
                                    double dt = assersionMsg_ping.dStartTime - qimsg_errpacket.dStopTime;
                                    // A gap of exactly 0.032 s fails here too.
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
                                    // With neither a ping nor a PhaseStart assertion, T_nopower
                                    // fails.
                                    QI_T_nopower.UpdateTestResult(TestResult.FAIL);
                                    QI_T_nopower.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packets from GRQ/cap packet");
                                    qITest.AddTest(QI_T_nopower);
                                }
                            }

                        }
                        else
                        {
                            // With no power transfer phase, QI_DATA becomes Regression_WOW even if
                            // no data packet was seen, and T_nopower is not added.
                            QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                            QI_DATA.UpdateTestDesc("BSUT failed to detach after sending GRQ/cap packet");
                            qITest.AddTest(QI_DATA);
                        }
                    }
                    else
                    {
                        // The phase was found but the GRQ/cap request was not, so only QI_DATA is
                        // recorded.
                        QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                        QI_DATA.UpdateTestDesc("Tester unable to send GRQ/cap data packet, Verify the setup and rerun");
                        qITest.AddTest(QI_DATA);
                    }
                }
                else
                {
                    QI_DATA.UpdateTestResult(TestResult.Regression_WOW);
                    QI_DATA.UpdateTestDesc("BSUT could not enter into negotiation phase with GRQ/cap packet,Verify the setup and rerun");
                    qITest.AddTest(QI_DATA);
                }
            }
            catch (Exception e)
            {
                // An exception stops grading and is only logged, so sub-results already added stay
                // on qITest.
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
