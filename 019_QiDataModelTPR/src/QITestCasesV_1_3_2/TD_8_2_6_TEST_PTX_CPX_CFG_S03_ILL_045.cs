/*
 * Runs a configuration-phase test in which the tester sends a reserved packet type picked by
 * getRandomReservedPacket, then grades the response of the unit under test. ExecuteTestcase picks
 * the type, builds the payload from it, prompts for configuration and activation, waits for the
 * packet, and stores the captured messages as a QIvalidationhelper. AddStatusMsgs and both
 * ValidateTest methods read randomPacket.First(), so they depend on ExecuteTestcase having filled
 * randomPacket first. ValidateTest grades the first stored capture into up to three sub-results:
 * packet sent, identification Ext bit, and T_terminate. Called with nothing stored, ValidateTest
 * marks the test NT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045 : iTestCase
    {

        #region Data Members

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Each selected run appends one entry. Only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties

        /// <summary>
        /// Shared state between the calls. ExecuteTestcase assigns it, and every later use takes
        /// only its first element. While it is empty, First() throws InvalidOperationException.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;

            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        #endregion

        #region

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_045()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region iTestcase
        /// <summary>
        /// Stop_Service runs at the end even when the test is not selected. In that case
        /// randomPacket stays empty and no capture is stored.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            m_ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // Must happen before AddStatusMsgs is called on the wait line below, because that
                // method reads the chosen type.
                randomPacket = m_ObjComm.objhelper.getRandomReservedPacket(1);
                // The chosen enum value, cast to byte, leads the payload, followed by the
                // UpdatePayload bytes for the same value. For example, two returned bytes give a
                // three-byte payload.
                payload.Add((byte)(randomPacket.First()));
                payload.AddRange(m_ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                m_ObjComm.StartTestCase_V_1_3(6, CoilType.OPEN, SectionID.Section_8, false, true, payload);
                m_ObjComm.Pol_UserInteractions(TestAction.CONFIGURATION, CoilType.OPEN, true);
                m_ObjComm.Pol_UserInteractions(TestAction.ACTIVATION, CoilType.OPEN, true);
                // Waits for the packets named by AddStatusMsgs and passes in the one-minute delay
                // from QITimingParameters.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._1_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is stored whether or not the wait saw the reserved packet.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CFG_Ph_002, CoilType.OPEN));

            }
            m_ObjComm.Stop_Service(testCase.TestId.ToString());

            return blnRetVal;
        }



        /// <summary>
        /// Delegates to the overload below when a capture exists; otherwise the test is NT with a
        /// re-run message.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own TestResult back into UpdateTestResult after the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetVal;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Validation for valid messages
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            try
            {
                QITestResult badPktTest = new QITestResult("TD_8_2_6 : Verify Reserved packet", 1);
                QITestResult extField = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult tTerm = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Looks up the PHASE_D phase. If it is missing, the final else grades termination
                // from the whole capture.
                QIPhaseControl qiPhCtrl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_D, 0, 2);
                if (qiPhCtrl != null)
                {
                    // Looks for the same reserved type that was sent. That packet's start time
                    // bounds both later searches.
                    QIMsg Illegal_pkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhCtrl, randomPacket.First(), 1);
                    if (Illegal_pkt != null)
                    {
                        //TD_8_2_6 : Verify Illegal packet 
                        ModuleHelperTPR.Map_TestResult_Index_Timing(badPktTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        badPktTest.UpdateTestResult(TestResult.PT);
                        badPktTest.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(badPktTest);

                        //TD_8_2_6 : Verify Ext field

                        QIMsg identpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhCtrl, MsgType.Identification, 1);
                        // Sub-result 2 is filled from the Identification packet of the same phase,
                        // even if that lookup returned nothing.
                        m_ObjComm.objhelper.VerifyIdentificationPacket(extField, identpkt, 1);
                        qITest.AddTest(extField);

                        // The earliest COIL_A_VOLTAGE assertion message, in list order, that
                        // starts after the packet is the first choice for T_terminate.
                        AssersionMsg coilA_V = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_A_VOLTAGE && x.dStartTime > Illegal_pkt.dStartTime);
                        if (coilA_V != null)
                        {
                            m_ObjComm.objhelper.GetT_terminatefromCoilVtg(tTerm, coilA_V, Illegal_pkt, m_ObjComm.m_MeasurementObj);

                        }
                        //TD_8_2_6 : Verify T_Terminate
                        else
                        {
                            // Fallback is the first QIA_START_OF_DETECT message after the packet.
                            // With neither message, sub-result 3 becomes FT.
                            QIMsg vt_1031 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QIA_START_OF_DETECT && x.dStartTime > Illegal_pkt.dStartTime);
                            if (vt_1031 != null)
                            {
                                m_ObjComm.objhelper.GetT_terminate(tTerm, vt_1031, Illegal_pkt, m_ObjComm.m_MeasurementObj);
                            }
                            //Failed as 1A not found and 1031 is not having resonse

                            else
                            {
                                tTerm.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                tTerm.UpdateTestResult(TestResult.FT);

                            }
                        }
                        qITest.AddTest(tTerm);

                    }

                    else
                    {
                        // The phase holds no packet of the chosen reserved type, so only
                        // sub-result 1 is recorded, as NT.
                        badPktTest.UpdateTestResult(TestResult.NT);
                        badPktTest.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                        qITest.AddTest(badPktTest);
                    }

                }
                else
                {
                    // The expected length comes from EnumHelper for the randomly chosen type.
                    m_ObjComm.objhelper.ValidateIllegalPacketsTermination(badPktTest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));
                    qITest.AddTest(badPktTest);

                }
            }
            catch (Exception ex)
            {
                // Logs any exception, including one from an empty randomPacket, with the TestId.
                // Sub-results already added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnRetVal;
        }


        /// <summary>
        /// Reads randomPacket, so it is only valid after ExecuteTestcase has chosen the type. It
        /// builds the single status element the wait watches for.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            //Col1   Col2     
            //Msg#   Rxed      
            List<StatusMessageElement> statusMsgList = new List<StatusMessageElement>();

            StatusMessageElement strMsg = new StatusMessageElement(randomPacket.First(), false, 1);
            strMsg.strReceivedExpData = "Tester sent Reserved data packet.";
            strMsg.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";

            statusMsgList.Add(strMsg);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
