/*
 * Runs one tester session and then checks the messages it captured. ExecuteTestcase sends a
 * payload to start section Optional_18 on the HPP coil, switches the coil on and then off after a
 * 500 ms wait, and stores the captured messages in a validation helper. ValidateTest must be
 * called afterwards, because it reads only the first stored helper. Validation finds the power
 * transfer phase that holds an RP/0 packet, then finds the calibration and identification phases
 * relative to that phase's index. It adds up to three sub-results: RP/0, the PROP/6 count, and the
 * ID packet minor version.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using PacketModuleLib;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// A single object carries state from execution to validation, through the helper list and the
    /// shared comm config it holds.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_010: iTestCase
    {
        #region Test Object
        /// <summary>
        /// Taken from GetTesterCommCfgObject in the constructor, and every tester call in this
        /// class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before either entry point runs, since both read TestId
        /// and TestResultObject from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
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
        #endregion

        /// <summary>
        /// ExecuteTestcase adds one entry per selected run, and ValidateTest looks only at index 0,
        /// so any later entries are never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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

        #region Constructor
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region iTestCase implementation
        #region Execute test case
        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the case is not selected. When
        /// it is not selected, nothing is stored and ValidateTest takes its error branch. The
        /// return value stays false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            this.ObjComm.Start_Service(testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Payload parameters
                List<Byte> lstpayload = new List<byte>();
                // The same byte is both the first payload element and the argument that produces
                // the remaining bytes.
                lstpayload.Add(0x68);
                //--------------------------------Load Payload Values--------------------------------------
                lstpayload.AddRange(ObjComm.objhelper.UpdatePayload(0x68));
                // The previous test case is cleared before StartTestCase_V_1_3, so this order has
                // to be kept.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(0x35, CoilType.HPP_Coil, SectionID.Optional_18, false, false, lstpayload);
                // The coil is powered on, held for 500 ms, then powered off, and message capture
                // follows only after this cycle.
                ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.HPP_Coil, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.POWER_OFF, CoilType.HPP_Coil, true, true);
                // The prompts from AddStatusMsgs are passed in so the operator sees beacon and
                // PROP/6 progress during the wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are tagged with subtest _5kc and the HPP coil, and
                // validation later reads their QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._5kc, CoilType.HPP_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        #endregion

        #region Validation

        /// <summary>
        /// If nothing was captured, the whole case is marked Error_OperationCancelledManually and
        /// asks for a re-run instead of failing.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's own TestResult after the detailed sub-results have been
                // added to it.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error_OperationCancelledManually);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetval;
        }


        #region Data Validation
        /// <summary>
        /// Sub-results carry indices 0, 1 and 2. Any exception is logged and swallowed, so the
        /// sub-results added before the throw stay in qITest and the method still returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetval = false;
            try
            {
                QITestResult qITestResult = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult qITestResult2 = new QITestResult("TD_8_4_7 : Verify PROP/6 Packet", 1);
                QITestResult qITestResult3 = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);
                var qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Resonant_Freq_Phase_RP0);
                if (qIPhaseControl != null)
                {
                    // PASS is set as soon as the phase is found. If the RP/0 packet itself is then
                    // missing, this is overwritten with FAIL below.
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    var packet = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Resonant_Freq_Phase_RP0);
                    if (packet != null)
                    {
                        qITestResult.UpdateTestDesc("Tester sent RP/0 packet at " + packet.dStartTime.ToString("0.##"));
                        qITest.AddTest(qITestResult);
                        // The calibration phase is looked up relative to the RP/0 phase's index,
                        // not from the start of the capture.
                        var qIPhaseControl1 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIPhaseControl.index);
                        if (qIPhaseControl1 != null)
                        {
                            var allprops6 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl1.qIMsgs, MsgType.UserDefined_6);
                            // At least three PROP/6 packets are required. Two packets give Error
                            // and the text "Tester sent 2 PROP/6 packets". Three packets give
                            // PASS, and the timing is mapped to the first packet's index, with its
                            // start time used as both start and end.
                            if (allprops6.Count >= 3)
                            {
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, allprops6.First().GlobalPktIndex, allprops6.First().dStartTime, allprops6.First().dStartTime);
                            }
                            else
                                qITestResult2.UpdateTestResult(TestResult.Error_OperationCancelledManually);
                            qITestResult2.UpdateTestDesc("Tester sent " + allprops6.Count.ToString() + " PROP/6 packets");
                        }
                        else
                        {
                            qITestResult2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qITestResult2.UpdateTestResult(TestResult.Error_OperationCancelledManually);
                        }
                        // Sub-result 1 is added whether or not the calibration phase was found.
                        qITest.AddTest(qITestResult2);
                        var qIPhaseControl2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhaseControl.index);
                        if (qIPhaseControl2 != null)
                        {
                           // Find yields null when the phase has no Identification message, and
                           // that null is handed to VerifyIdentificationPacket as is.
                           ObjComm.objhelper.VerifyIdentificationPacket(qITestResult3, qIPhaseControl2.qIMsgs.Find(x => x.msgType == MsgType.Identification), -1, 2);
                        }
                        else
                        {
                            qITestResult3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qITestResult3.UpdateTestResult(TestResult.Error_OperationCancelledManually);
                        }
                        qITest.AddTest(qITestResult3);
                    }
                    else
                    {
                        // On this path only the RP/0 sub-result is recorded, and the PROP and ID
                        // checks are never added.
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qITestResult);
                    }
                }
                else
                {
                    // Without the power transfer phase nothing else is checked, and only
                    // sub-result 0 is added as FAIL.
                    qITestResult.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetval;
        }
        #endregion
        #endregion

        /// <summary>
        /// Builds the prompts shown while waiting: a Beacon element with 1 and a UserDefined_6
        /// element with 2, each with received and not-received texts, wrapped in a StatusMessage
        /// given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objList = new List<StatusMessageElement>();
            StatusMessageElement s = new StatusMessageElement(MsgType.Beacon, false, 1);
            s.strReceivedExpData = "Tester establishes Communication with BSUT.";
            s.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            objList.Add(s);
            StatusMessageElement ss = new StatusMessageElement(MsgType.UserDefined_6, false, 2);
            ss.strReceivedExpData = "Tester sent Prop/6 data packet.";
            ss.strNotreceivedExpData = "Tester yet to send Prop/6 data packet, please adjust the coil!";
            objList.Add(ss);
            return new StatusMessage(objList, 2);
        }
        #endregion
    }
}
