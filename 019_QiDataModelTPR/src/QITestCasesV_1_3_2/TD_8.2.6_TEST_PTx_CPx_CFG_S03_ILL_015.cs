/*
 * Runs one illegal-packet test on the primary coil in which the tester sends an FOD packet. The
 * device is then checked for a reaction. ExecuteTestcase decodes the test bytes from
 * Illegal_FOD_QF, starts the test, prompts for no load and then full load, waits for the packet,
 * and stores the captured messages in a validation helper. ValidateTest first finds a PT_Start
 * phase and then a High_Power_Transfer_Phase after it that contains an FOD_Status packet. It
 * grades the FOD support value, the identification extension field, and the termination time. If
 * either phase is missing, a different fallback result is recorded.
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
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015 : iTestCase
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
        #region Constructor
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_015()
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
                List<byte> lstTestIds = new List<byte>();
                // The bytes sent come from decoding Illegal_FOD_QF with -1 passed unchanged; the
                // empty list created on the line above is discarded.
                lstTestIds = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_FOD_QF, -1);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary, SectionID.Section03, false, true, lstTestIds, false, -1, true, 0);
                // The user is prompted for no load and then full load before the capture wait
                // begins.
                ObjComm.Pol_UserInteractions(TestAction.NoLoad, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.FullLoad, CoilType.Primary);
                // Waits, with the one-minute delay parameter, for the status element from
                // AddStatusMsgs so the operator can see whether the FOD packet has appeared.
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
                QI_Illegalpacket = new QITestResult("TD_8_2_6 : Verify FOD packet", 1);
                QI_Illegalpacket_ExtFrame = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QI_TerminationTime = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                TerminationTime = 0;

                // Looks for a PT_Start phase from index 0, with 1 passed unchanged. If none is
                // found, the outer else records Not_Evaluated because the configuration phase was
                // not entered.
                QIPhaseControl ExpectedQIphase_config = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Start, 0, 1, default(MsgType));
                if (ExpectedQIphase_config != null)
                {
                    // The search for the high-power phase starts at the configuration phase's
                    // index and looks for an FOD_Status packet. If none is found, the else branch
                    // runs a generic termination check sized by the FOD_Status message length.
                    QIPhaseControl ExpectedQIphase_hp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.High_Power_Transfer_Phase, ExpectedQIphase_config.index, 1, MsgType.FOD_Status);
                    if (ExpectedQIphase_hp != null)
                    {

                        // The start time of the FOD packet is the reference point for both later
                        // searches for the device's reaction.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase_hp, MsgType.FOD_Status);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_Illegalpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // If no support element were returned, the DecodedVal access below
                            // would throw into the catch, and no packet sub-result would be added.
                            QIMsgElement fodElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MSG_FOD_SUPPORT);
                            // Only a decoded support value of exactly 57 passes. Any other value
                            // is Not_Evaluated, and the raw parameter is shown in hex; for
                            // example, 57 is shown as 39.
                            if (fodElement.DecodedVal == 57)
                            {
                                QI_Illegalpacket.UpdateTestResult(TestResult.PASS);
                                QI_Illegalpacket.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + fodElement.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                                qITest.AddTest(QI_Illegalpacket, true);
                            }
                            else
                            {
                                QI_Illegalpacket.UpdateTestResult(TestResult.Not_Evaluated);
                                QI_Illegalpacket.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + fodElement.ParamValue.ToString("X"), -1);
                                qITest.AddTest(QI_Illegalpacket, true);
                            }
                            // The identification packet is taken from the configuration phase, not
                            // the high-power phase, and is checked for its extension field with 1
                            // passed unchanged.
                            QIMsg IdenphasePkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase_config, MsgType.Identification);
                            ObjComm.objhelper.VerifyIdentificationPacket(QI_Illegalpacket_ExtFrame, IdenphasePkt, 1);
                            qITest.AddTest(QI_Illegalpacket_ExtFrame, true);

                            // Uses the first voltage assertion after the FOD packet if there is
                            // one, otherwise the first term packet after it. If neither exists,
                            // the timing sub-result fails with the 28 ms note.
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
                            QI_Illegalpacket.UpdateTestDesc("Tester unable to send FOD packet, Verify the setup and rerun");
                            qITest.AddTest(QI_Illegalpacket, true);
                        }
                    }
                    else
                    {
                        // Reached when the configuration phase exists but no high-power phase with
                        // an FOD_Status packet follows it.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(QI_Illegalpacket, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                        qITest.AddTest(QI_Illegalpacket, true);
                    }
                }
                else
                {
                    QI_Illegalpacket.UpdateTestResult(TestResult.Not_Evaluated);
                    QI_Illegalpacket.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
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
        /// Builds a one-element status list keyed on FOD_Status, with the texts shown when the
        /// FOD/qf packet has and has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsg = new List<StatusMessageElement>();
            StatusMessageElement mEle = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.MSG_PR_1O, null);
            mEle.strReceivedExpData = "Tester sent FOD/qf data packet.";
            mEle.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
            lstStatusMsg.Add(mEle);
            return new StatusMessage(lstStatusMsg, 1);
        }
        #endregion
    }
}
