/*
 * Sends the base an RP data packet with mode 4 during power transfer and checks how the base
 * reacts. ExecuteTestcase builds a data list for test 18 from the case's enum and three appended
 * bytes, runs the place-and-remove coil sequence and stores the captured traffic. ValidateTest
 * reports three sub-results. qITest1 covers the RP packet's mode and whether it directly follows
 * the configuration packet, qITest2 covers T_terminate after that packet, and qITest3 covers the
 * configuration packet found in the preceding relax phase. Without a power-transfer phase,
 * validation falls back to a generic illegal-packet termination check.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using QiDataResultsModel;
    using LordeLix;
    using AppFrameWork;
    using System.Windows.Forms;

    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025 : iTestCase
    {
        #region private properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025()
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

            // Start_Service receives TestId as is here, where the other cases pass
            // TestId.ToString().
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
               
                List<byte> ary_Data = new List<byte>();
                // The returned list becomes the data passed to StartTestCase_V_1_3 below.
                ary_Data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025,-1);
                // Three fixed bytes are appended after the decoded bytes, so their order matters.
                ary_Data.Add(4);
                ary_Data.Add(0x3a);
                ary_Data.Add(18);

                // Unlike cases that pass null, the data list built above is sent with test 18.
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx,
                  SectionID.NotSpecified, false, true, ary_Data, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoilsOnTop, CoilType.PTx, true, true, false);  
                //Remove the Tx Coil from the Rx Coil 
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilsFromTop, CoilType.PTx, true, true, false);
                // Waits with the one-minute timing parameter for the elements listed by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The snapshot stored here is the only input ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }

        /// <summary>
        /// Validates the test results with events and updates the results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool flag = false;
            // An empty list means no capture, and the case is marked FailedPing.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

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
                #region TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025 added TD_8_2_18_TEST_PTX_CPX_CFG_EPT_025
                QITestResult qITest1 = new QITestResult("TD_8_2_18 : Verify RP/4 packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult qITest3 = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);
                double t_Terminate = 0;

                #region GetIllegal PktData
                // Finds a power-transfer phase; the arguments 0 and 1 are passed through to the
                // helper unchanged.
                QIPhaseControl ExpectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1);
                if (ExpectedPhase != null)
                {
                    // Picks the first packet classified as Illegal in that phase, which this case
                    // treats as the RP packet.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedPhase, MsgType.Illegal, 1);
                    if (Illegal_pkt != null)
                    {
                        // VerifyRPP sets qITest1 from the packet with 4 as the expected argument,
                        // and the mode check below overrides its result.
                        ObjComm.objhelper.VerifyRPP(qITest1, Illegal_pkt, 4);

                        // The configuration packet is looked up in the relax phase before the
                        // power-transfer phase, as in the other cases.
                        QIPhaseControl Cfg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.RelaxPhase, ExpectedPhase.index);
                        if (Cfg != null)
                        {
                            QIMsg _CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Cfg, MsgType.Configuration, 1);
                            if (_CFG != null)
                            {
                                QIMsgElement RP_mode = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Mode);
                                // Mode 4 passes; any other decoded mode gives FailedPing, and the
                                // description records the mode seen.
                                if (RP_mode.ParamValue == 4)
                                {
                                    qITest1.UpdateTestResult(TestResult.PASS);
                                    qITest1.UpdateTestDesc("Tester sent RP data packet with mode as " + RP_mode.ParamValue.ToString());
                                }
                                else
                                {
                                    qITest1.UpdateTestResult(TestResult.FailedPing);
                                    qITest1.UpdateTestDesc("Tester sent RP data packet with mode as " + RP_mode.ParamValue.ToString());
                                }


                                // Fetches the message immediately after the configuration packet
                                // in the flat message list, to confirm that the RP packet follows
                                // it directly.
                                QIMsg check = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, _CFG, true, MsgDecodedEnum.Reserved);
                                if(check.msgType == Illegal_pkt.msgType)
                                {
                                    qITest1.UpdateTestResult(TestResult.PASS);
                                    qITest1.UpdateTestDesc("RP packet is sent next after to CFG packet");
                                    qITest.AddTest(qITest1, true);
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (qITest1.TestResult != TestResult.FAIL)
                                        qITest1.TestResult = TestResult.FailedPing;
                                    qITest1.UpdateTestDesc("RP packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITest1, true);
                                }

                                // Timing starts at the RP packet: the first Interface_Cfg
                                // assertion after it is measured from coil voltage.
                                AssersionMsg intf_pkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Interface_Cfg && x.dStartTime > Illegal_pkt.dStartTime);
                                if (intf_pkt != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, intf_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Without an assertion, the first EOI after the RP packet is
                                    // taken from the whole message list, not from a specific
                                    // phase.
                                    QIMsg eoi = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EOI && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (eoi != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITest2, eoi, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With no assertion and no EOI the base is treated as
                                        // never detaching, and qITest2 fails.
                                        qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                      qITest2.UpdateTestResult(TestResult.FAIL);

                                    }
                                }
                                // qITest2 is added once here, whichever of the three branches set
                                // it.
                                qITest.AddTest(qITest2, true);

                                // The configuration packet is checked last, using the same -1, -1,
                                // 1 arguments as the other case that verifies it.
                                ObjComm.objhelper.VerifyConfigurationPacket(qITest3, _CFG, -1, -1, 1);
                                qITest.AddTest(qITest3, true);


                            }
                            else
                            {
                                // Only qITest3 is added on this path, although VerifyRPP already
                                // set qITest1.
                                qITest3.UpdateTestResult(TestResult.FailedPing);
                                qITest3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITest3, true);
                            }
                        }
                        else
                        {
                            // No relax phase precedes the power-transfer phase, so only qITest3 is
                            // reported.
                            qITest3.UpdateTestResult(TestResult.FailedPing);
                            qITest3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITest3, true);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.FailedPing);
                        qITest1.UpdateTestDesc("Tester unable to send RP/4 data packet");
                        qITest.AddTest(qITest1, true);
                    }
                }
                else
                {
                    // Without a power-transfer phase, termination is judged by the helper against
                    // the Illegal message length, and the result goes into qITest1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITest1, qIvalidationhelper, MsgType.Illegal.GetMsgLengthfromEnum());
                    qITest.AddTest(qITest1, true);
                }
              
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions, such as from a missing mode element or next message, are logged;
                // sub-results already added remain.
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

            StatusMessageElement SatusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1);
            SatusMessageElement1.strReceivedExpData = "Tester sent Configuration packet.";
            SatusMessageElement1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            MSGlst.Add(SatusMessageElement1);

            // The Illegal packet is numbered 2, after the configuration packet, matching the order
            // in which the tester sends them.
            StatusMessageElement SatusMessageElement2 = new StatusMessageElement(MsgType.Illegal, false, 2);
            SatusMessageElement2.strReceivedExpData = "Tester sent RP data packet.";
            SatusMessageElement2.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            MSGlst.Add(SatusMessageElement2);
            // Built with 2, matching the two elements listed.
            StatusMessage s2 = new StatusMessage(MSGlst, 2);


            return s2;
        }
    }
}
