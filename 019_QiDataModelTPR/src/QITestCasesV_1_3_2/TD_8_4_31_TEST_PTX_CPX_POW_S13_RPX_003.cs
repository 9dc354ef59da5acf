/*
 * Grades a Qi scenario in which the tester switches its 24-bit Received Power packets to RP value
 * 6. The flow matches the RP value 5 variant, with 6 used in the sent bytes, the status
 * expectations and every check. ExecuteTestcase opens the service, sends the bytes, steps the user
 * from the default coil to the medium coil, waits on AddStatusMsgs and stores one capture.
 * ValidateTest grades only the first stored capture. It adds the phase result, the RP value 0 then
 * 6 transition found by ReplacementOfRPPacket when at least two RP packets exist, and the BSUT
 * responses to the last five RP/6 packets. A missing capture fails the test.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_003 : iTestCase
    {
        #region Public

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase appends to this list only for a selected test, and ValidateTest grades
        /// index 0 alone.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion


        #region Private

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion


        #region MEMBER_FUNCTIONS

        /// <summary>
        /// The capture list starts empty, so validation before execution takes the FAIL branch with
        /// the setup hint.
        /// </summary>
        public TD_8_4_31_TEST_PTX_CPX_POW_S13_RPX_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Stop_Service is reached on both the selected and unselected paths.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> bytedata = new List<byte>();
                // The value appended after the scenario bytes is the RP value 6 that validation
                // later filters on, followed by two random bytes.
                bytedata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReplacementOfRPPacket_S13);
                bytedata.Add(6);
                bytedata.AddRange(ObjComm.objhelper.getrandomData(2));
                var CoilSelection = CoilType.Medium;
                ObjComm.StartTestCase_V_1_3(31, CoilSelection, SectionID.SID_10, false, true, bytedata, false);
                ObjComm.Pol_UserInteractions(TestAction.BackToDefaultCoil, CoilType.Default);
                ObjComm.Pol_UserInteractions(TestAction.Adjustcoil, CoilSelection);
                // Waits on the expectations built by AddStatusMsgs within the two-minute delay.
                // The capture is stored afterwards regardless of how the wait ended.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Positive, CoilSelection));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Only the first capture is graded. Exceptions are logged rather than rethrown, keeping
        /// the result set up to that point.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    status = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ExecuteTestCase()" + ex);
            }
            return status;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult Phasetest = new QiDataResultsModel.QITestResult("TD_8_4_31 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult RPPackettest = new QiDataResultsModel.QITestResult("TD_8_4_31 : Verify RP/6 packet", 2);
                QiDataResultsModel.QITestResult RPResponsetest = new QiDataResultsModel.QITestResult("TD_8_4_31 : Verify Response of RP/6 packets", 3);
                // In Wbc and Wbc_minus_minus modes the three sub-results are rebuilt with
                // TD_8_4_32 labels and the same numbers 1 to 3.
                if (QIHelper.QIAppmode == QIAppMode.Wbc || QIHelper.QIAppmode == QIAppMode.Wbc_minus_minus)
                {
                    Phasetest = new QiDataResultsModel.QITestResult("TD_8_4_32 : Verify Power Transfer Phase", 1);
                    RPPackettest = new QiDataResultsModel.QITestResult("TD_8_4_32 : Verify RP/6 packet", 2);
                    RPResponsetest = new QiDataResultsModel.QITestResult("TD_8_4_32 : Verify Response of RP/6 packets", 3);
                }
                // The RP value is read from the ReceivedPowerPacketValueRP_5 element and here
                // compared with 6. Without such a phase, only the failed phase result is added.
                QIPhaseControl qIPhase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Phase, MsgType._24_bit_Received_Power, 6, MsgDecodedEnum.ReceivedPowerPacketValueRP_5);
                if (qIPhase != null)
                {
                    // Later checks read the phase returned by GetMaxPhaseMsgs rather than the one
                    // just found.
                    qIPhase = this.ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PTx_Phase, MsgType._24_bit_Received_Power);
                    Phasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Phasetest, true);
                    // Checks for an RP value 0 packet directly followed by RP value 6.
                    ReplacementOfRPPacket(RPPackettest, qIPhase, 0, 6, qITest);

                    // Only packets decoding to 6 are kept, so other RP values in the phase are
                    // ignored when counting and walking.
                    List<QIMsg> msgs = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType._24_bit_Received_Power);
                    var Filltermsgs = new List<QIMsg>();
                    foreach (QIMsg qIMsg in msgs)
                    {
                        QIMsgElement DecodedMode = this.ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReceivedPowerPacketValueRP_5);
                        if (DecodedMode != null && DecodedMode.DecodedVal == 6)
                            Filltermsgs.Add(qIMsg);
                    }

                    if (Filltermsgs.Count >= 5)
                    {
                        // Counts down from the end. With 5 kept, i runs 5 to 1 and reads indices 4
                        // to 0, so every kept packet is checked. A warning or a missing response
                        // stops the walk at that packet.
                        for (int i = Filltermsgs.Count; i > (Filltermsgs.Count) - 5; i--)
                        {
                            // A null result means no response was found for this packet among the
                            // phase messages.
                            QIMsg qmsg = this.ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, Filltermsgs[i - 1], MsgDecodedEnum.CommandsInAck_Control_Error);
                            if (qmsg != null)
                            {
                                // A NAK or UNDEFINED answer passes and any other answer only
                                // warns. The walk stops at the first packet that does not pass, so
                                // its warning, or the fail of a missing response, is kept.
                                if (qmsg != null && qmsg.msgType == MsgType.NAK || (qmsg != null && qmsg.msgType == MsgType.Unknown))
                                    RPResponsetest.UpdateTestResult(TestResult.PASS);
                                else
                                    RPResponsetest.TestResult = TestResult.Warning;
                                RPResponsetest.UpdateTestDesc("Response observed for RP/6 packet at " + qmsg.dStartTime.FormatTime(Units.mSec) + " is " + qmsg.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RPResponsetest, qmsg.GlobalPktIndex, qmsg.dStartTime, qmsg.dStopTime);
                                if (RPResponsetest.TestResult != TestResult.PASS) break;
                            }
                            else
                            {
                                RPResponsetest.UpdateTestResult(TestResult.FAIL);
                                RPResponsetest.UpdateTestDesc("BSUT failed to send response for RP/6 packet at " + Filltermsgs[i - 1].dStartTime.FormatTime(Units.mSec));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With fewer than five RP/6 packets, no response is examined.
                        RPResponsetest.UpdateTestResult(TestResult.FAIL);
                        RPResponsetest.UpdateTestDesc("Tester failed to send atleast 5 RP/6 data packets.");
                    }

                    // Added on every path where the phase was found.
                    qITest.AddTest(RPResponsetest, true);
                }
                else
                {
                    Phasetest.UpdateTestResult(TestResult.FAIL);
                    Phasetest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with atleast one RP/6 packet.");
                    qITest.AddTest(Phasetest, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return status;
        }

        #region replacementOfRP
        /// <summary>
        /// Checks each RP packet in order. Where one holds First_Mode and the next holds
        /// Second_Mode, it records a pass and stops. Any other packet marks the step failed.
        /// One sub-result is added, the match or else the last step; the last packet never starts a pair.
        /// </summary>
        public bool ReplacementOfRPPacket(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase, int First_Mode, int Second_Mode, QiDataResultsModel.QITestResult mainObj)
        {
            bool status = false;

            // Every 24-bit Received Power packet in the phase, whatever its RP value, takes part
            // in the pair search.
            List<QIMsg> Rpmsgs = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType._24_bit_Received_Power);

            // Stops one short of the end so that Rpmsgs[i + 1] exists. For RP values 0, 5, 0, 6,
            // step 0 fails on the missing 6 and step 1 fails on the missing 0. Step 2 then finds 0
            // followed by 6, passes and stops.
            for (int i = 0; i < Rpmsgs.Count - 1; i++)
            {
                QIMsgElement qIMsgElements = this.ObjComm.objhelper.GetQIdecodedElement(Rpmsgs[i].iMsgElements, MsgDecodedEnum.ReceivedPowerPacketValueRP_5);
                //To differentiate WBC to mitigate an already existing object constaining the same test id with version 1.1
                testobj = new QiDataResultsModel.QITestResult("TD_8_4_31 : Verify RP/6 packet", 2);
                if (QIHelper.QIAppmode == QIAppMode.Wbc || QIHelper.QIAppmode == QIAppMode.Wbc_minus_minus)
                    testobj = new QiDataResultsModel.QITestResult("TD_8_4_32 : Verify RP/6 packet", 2);

                if (qIMsgElements != null && qIMsgElements.DecodedVal == First_Mode)
                {
                    QIMsgElement nextMsgElements = this.ObjComm.objhelper.GetQIdecodedElement(Rpmsgs[i + 1].iMsgElements, MsgDecodedEnum.ReceivedPowerPacketValueRP_5);
                    if (nextMsgElements != null && nextMsgElements.DecodedVal == Second_Mode)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester sent RP/" + Second_Mode + " at " + Rpmsgs[i + 1].dStartTime.FormatTime(Units.mSec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testobj, Rpmsgs[i+1].GlobalPktIndex, Rpmsgs[i + 1].dStartTime, Rpmsgs[i + 1].dStopTime);
                        // Stops at the first matched pair.
                        break;
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester failed to send RP/" + Second_Mode + " packet, Verify the set up and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester failed to send RP/" + First_Mode + " packet, Verify the set up and rerun.");
                }
            }
            // A single RP packet never enters the loop, so no sub-result is added for it.
            if (Rpmsgs.Count > 1)
                mainObj.AddTest(testobj, true);
            return status;
        }
        #endregion

        /// <summary>
        /// Two expectations for ExecuteTestcase to wait on: an SSPP packet read through the
        /// CommandsInAck_Control_Error element with no value, and a 24-bit Received Power packet
        /// whose RP value decodes to 6. Each carries texts for the received and still-missing
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var sts = new List<StatusMessageElement>();
            var sts1 = new StatusMessageElement(MsgType.SSPP, false, 1, MsgDecodedEnum.CommandsInAck_Control_Error, null);
            sts1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sts1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            sts.Add(sts1);
            var sts2 = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.ReceivedPowerPacketValueRP_5, 6);
            sts2.strReceivedExpData = "Tester sent RP/6 data packet.";
            sts2.strNotreceivedExpData = "Tester yet to send RP/6 data packet, please adjust the coil!";
            sts.Add(sts2);

            return new StatusMessage(sts, 2);
        } 
        #endregion
    }
}
