/*
 * Checks that the BSUT keeps power transfer going with 8-bit received power packets.
 * ExecuteTestcase runs test case 14 on the primary coil, waits with the three-minute delay for a
 * signal-strength packet and an RP8 packet, and stores the capture. ValidateTest takes the first
 * stored capture and picks the power phase with the most RP8 messages. It passes only when that
 * phase holds more than four of them. Labels change to TD_8_4_15 in MP_AFD_D1 and MP_dualF modes.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Windows.Forms;
using PacketModuleLib;
using LordeLix;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_4_14 : The following test case verifies the RP8 packet sent by BSUT 
    /// </summary>
    class TD_8_4_14_TEST_PTX_CPX_POW_S11_RP8_001 : iTestCase
    {

        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject, used for service control,
        /// capture and phase lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// discribe the testcase Details
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;


        /// <summary>
        /// discribe the testcase Details for each testcase
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Class Object for Packet Communication
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }



        /// <summary>
        /// One entry is added per selected ExecuteTestcase run; ValidateTest reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// List of validation helpers for the captured messages
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }





        public TD_8_4_14_TEST_PTX_CPX_POW_S11_RP8_001()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        ///<summary>
        /// The method will execute all the coils together.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Isexecuted = false;
            // Start_Service and Stop_Service run whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Unlike TD_8_4_13, both the test start and the user interactions here use the
                // primary coil.
                ObjComm.StartTestCase_V_1_3(14, CoilType.Primary, SectionID.Section_10);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Primary);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with subtest s00_CR01_None and the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.s00_CR01_None, CoilType.Primary));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return Isexecuted;
        }


        /// <summary>
        /// The method will validate the captured messages.
        /// </summary>
        public bool ValidateTest()
        {
            bool IsValidationSuceeded = false;
            // Without a capture, the overall result is set to INCOMPLETE and the overload is not
            // called.
            if (qIvalidationhelpers.Count > 0)
            {
                IsValidationSuceeded = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return IsValidationSuceeded;
        }

        /// <summary>
        /// QI validations can be done here for this test case. TEE will be pass or fail
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IsValidationSuceeded = false;
            try
            {
                QITestResult QI_powertransfer = new QITestResult("TD_8_4_14 : Verify Power Transfer Phase", 1);
                QITestResult verifyTrev_RP4_single_Cal = new QITestResult("TD_8_4_14 : Verify RP8 packet", 2);

                // In MP_AFD_D1 and MP_dualF modes both checks are relabelled TD_8_4_15.
                if (QIHelper.QIAppmode == QIAppMode.MP_AFD_D1 || QIHelper.QIAppmode == QIAppMode.MP_dualF)
                {
                    QI_powertransfer = new QITestResult("TD_8_4_15 : Verify Power Transfer Phase", 1);
                    verifyTrev_RP4_single_Cal = new QITestResult("TD_8_4_15 : Verify RP8 packet", 2);
                }

                // check if phase is power transfer
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power, MsgType._8_bit_Received_Power);
                // A null phase means no power phase with RP8 messages was found. This fails the
                // power transfer check rather than leaving it INCOMPLETE.
                if (qIPhaseControl != null)
                {
                    var dataCountVar = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
                    // At least five RP8 messages must be in the phase. Five passes, while four
                    // fails the power transfer check with the five-packet message and skips the
                    // RP8 result.
                    if (dataCountVar?.Count() > 4)
                    {
                        QI_powertransfer.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(QI_powertransfer);
                        // check if RP8 packet is present or not
                        List<QIMsg> list_RP8 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType._8_bit_Received_Power);
                        // The RP8 result applies the same more-than-four threshold to the list
                        // from GetListOfSimilarPacketsinPhase, and its description records the
                        // count either way.
                        if (list_RP8.Count > 4) verifyTrev_RP4_single_Cal.UpdateTestResult(TestResult.PASS);
                        else verifyTrev_RP4_single_Cal.UpdateTestResult(TestResult.FAIL);
                        verifyTrev_RP4_single_Cal.UpdateTestDesc("tester sent " + list_RP8.Count.ToString() + " RP8 packets", -1);
                        // Timing is mapped to the first RP8 packet only when at least one exists.
                        if (list_RP8.Count > 0) ModuleHelperTPR.Map_TestResult_Index_Timing(verifyTrev_RP4_single_Cal, list_RP8[0].GlobalPktIndex, list_RP8[0].dStartTime, list_RP8[0].dStopTime);
                        qITest.AddTest(verifyTrev_RP4_single_Cal);
                    }
                    else
                    {
                        QI_powertransfer.UpdateTestDesc("BSUT could not withstand in Power Transfer phase with five RP8 data packets.", -1);
                        QI_powertransfer.UpdateTestResult(TestResult.FAIL); qITest.AddTest(QI_powertransfer);
                    }

                }
                else
                {
                    QI_powertransfer.UpdateTestDesc("BSUT could not withstand in Power Transfer phase with RP8 data packets.", -1);
                    QI_powertransfer.UpdateTestResult(TestResult.FAIL); qITest.AddTest(QI_powertransfer);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return IsValidationSuceeded;
        }

        /// <summary>
        /// Adding status msg for adjust coil
        /// Establish communication with BSUT
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Status list for waitforvalidMsgs. Entry 1 is a signal-strength packet and entry 2 an
            // 8-bit received power packet, both decoded with MsgSigStrVal_12 and with no expected
            // value given.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();

            StatusMessageElement msgs = new StatusMessageElement(MsgType.MSG_SIG_STR, false,
                1, MsgDecodedEnum.MsgSigStrVal_12);
            msgs.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgs.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(msgs);


            StatusMessageElement msgs2 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.MsgSigStrVal_12);
            msgs2.strReceivedExpData = "Tester sent RP8 data packet.";
            msgs2.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            statusMessages.Add(msgs2);

            return new StatusMessage(statusMessages, statusMessages.Count);
        }


    }
}
