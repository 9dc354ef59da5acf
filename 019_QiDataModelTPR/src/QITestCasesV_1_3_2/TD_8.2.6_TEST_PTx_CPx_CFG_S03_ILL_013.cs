/*
 * Runs one configuration-phase illegal-packet test on the primary coil: the tester sends a
 * proprietary packet, and the code checks how the device reacts. ExecuteTestcase starts the
 * service and, only when the test is selected, sends the packet bytes, prompts the user for no
 * load and then full load, and waits for the packet to be seen. It then stores the captured
 * messages in a validation helper. Stop_Service runs after that branch whether or not the test was
 * selected. ValidateTest later reads the first stored helper and records up to three sub-results:
 * packet sent, identification extension field, and termination time.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so a caller must assign it
    /// before calling either one.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013 : iTestCase
    {
        #region Private Fields
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one validation helper per captured run; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region public Variables
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        /// <summary>
        /// Replaced by UpdatePayload on each selected run, so its initial empty list is never sent.
        /// </summary>
        List<byte> payload = new List<byte>();


        #region Constructor
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_013()
        {
            // Every Start, Stop and helper call in this class goes through the comm object fetched
            // here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Public methods
        public bool ExecuteTestcase()
        {
            bool _res = false;

            // Start_Service is called before the selection check so that the Stop_Service at the
            // end pairs with it even when the test is skipped.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The bytes sent are the proprietary type byte followed by the payload, so a
                // two-byte payload gives a three-byte list with the type byte first.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.propietary);
                List<byte> data = new List<byte>();
                data.Add((byte)MsgType.propietary);
                data.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary, SectionID.Section03, false, true, data, false, -1, true, 0);
                // The user is prompted for no load and then full load before the capture wait
                // begins.
                ObjComm.Pol_UserInteractions(TestAction.NoLoad, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.FullLoad, CoilType.Primary);
                // Waits, with the one-minute delay parameter, for the status element built by
                // AddStatusMsgs, so the operator can see whether the packet has appeared yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are stored in a helper tagged Full_Power_Transfer for the
                // primary coil; this helper is the only input ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Full_Power_Transfer, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return _res;
        }
        public bool ValidateTest()
        {
            bool _res = false;

            // An empty list means the test was not selected or nothing was stored, so the result
            // becomes Not_Evaluated with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                _res = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the current TestResult back through UpdateTestResult after the sub-tests
                // have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _res;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _res = false;


            // There are three sub-results numbered 1 to 3, and each is added to qITest only when
            // its branch is reached.
            QITestResult QI_Illegalpacket, QI_Illegalpacket_ExtFrame, QI_TerminationTime;
            double TerminationTime = 0;

            try
            {
                QI_Illegalpacket = new QITestResult("TD_8_2_6 : Verify Prop/1o packet", 1);
                QI_Illegalpacket_ExtFrame = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QI_TerminationTime = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                TerminationTime = 0;

                // Looks for a PT_Start phase from index 0, with 2 passed unchanged. If no phase is
                // found, the else branch runs a generic termination check sized by the proprietary
                // message length.
                QIPhaseControl ExpectedQIphase_config = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Start, 0, 2, default(MsgType));
                if (ExpectedQIphase_config != null)
                {
                    // The start time of the proprietary packet is the reference point for both
                    // later searches for the device's reaction.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase_config, MsgType.propietary);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_Illegalpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QI_Illegalpacket.UpdateTestResult(TestResult.PASS);
                        QI_Illegalpacket.UpdateTestDesc("Tester sent Prop/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(QI_Illegalpacket, true);
                        QIMsg IdenphasePkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase_config, MsgType.Identification);
                        // The identification packet from the same phase is checked for its
                        // extension field, with 1 passed unchanged.
                        ObjComm.objhelper.VerifyIdentificationPacket(QI_Illegalpacket_ExtFrame, IdenphasePkt, 1);
                        qITest.AddTest(QI_Illegalpacket_ExtFrame, true);

                        // Uses the first voltage assertion after the packet if there is one,
                        // otherwise the first term packet after it. If neither exists, the timing
                        // sub-result fails with the 28 ms note.
                        AssersionMsg coildropped = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.voltage && x.dStartTime > Illegal_pkt.dStartTime);
                        if (coildropped != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(QI_TerminationTime, coildropped, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg bsutfwasserionMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.term && x.dStartTime > Illegal_pkt.dStartTime);
                            if (bsutfwasserionMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(QI_TerminationTime, bsutfwasserionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }

                            else
                            {
                                QI_TerminationTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                QI_TerminationTime.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(QI_TerminationTime, true);
                    }
                    else
                    {
                        QI_Illegalpacket.UpdateTestResult(TestResult.Not_Evaluated);
                        QI_Illegalpacket.UpdateTestDesc("Tester unable to send Prop/1o packet, Verify the setup and rerun");
                        qITest.AddTest(QI_Illegalpacket, true);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(QI_Illegalpacket, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.propietary));
                    qITest.AddTest(QI_Illegalpacket, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Sub-results added before the exception stay in qITest,
                // and any later ones are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return _res;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Builds a one-element status list for the proprietary packet, with the texts shown when
        /// it has and has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsg = new List<StatusMessageElement>();
            StatusMessageElement mEle = new StatusMessageElement(MsgType.propietary, false, 1, MsgDecodedEnum.MSG_PR_1O, null);
            mEle.strReceivedExpData = "Tester sent Prop/1o data packet.";
            mEle.strNotreceivedExpData = "Tester yet to send Prop/1o data packet, please adjust the coil!";
            lstStatusMsg.Add(mEle);
            return new StatusMessage(lstStatusMsg, 1);
        }
        #endregion
    }
}
