/*
 * Grades a negotiation-phase case where the tester is set to insert an SRQ/FSK packet after an SRQ
 * packet, here with 9 as the second appended byte. ExecuteTestcase runs inside Start_Service and
 * Stop_Service, sends the SRQFSK_Checks bytes, waits for the packets named by AddStatusMsgs and
 * stores the capture in one QIvalidationhelper. ValidateTest depends on that call. It passes the
 * first helper to ValidateSubTest, which adds the negotiation-phase, inserted-packet and response
 * sub-results in that order, stopping early when a lookup finds nothing.
 */
using AppFrameWork;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S08_FSK_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Stop_Service is reached whether or not the case is selected; only a selected case
            // adds a helper for ValidateTest.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddData = new List<byte>();
                // Replaces the empty list with the SRQFSK_Checks bytes, so the two bytes appended
                // next sit at its end when StartTestCase_V_1_3 receives it.
                AddData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQFSK_Checks);
                AddData.Add(Convert.ToByte(3));
                AddData.Add(Convert.ToByte(9));
                //3 0 >  9 }}[FSK, Power Class 3, inserted SRQ/FSK packet
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(16), CoilType.Tester, SectionID.H20Test, false, true, AddData);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Bsut);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Tester);
                // The captured messages are collected only after this wait for the AddStatusMsgs
                // packets returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.Tester));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            // With no helper, ValidateSubTest is never called and the case fails with a hint to
            // check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the TestResult that the object carries after ValidateSubTest has
                // appended its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return functionReturnValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionReturnValue = false;
            try
            {
                QITestResult _1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 1);
                QITestResult _2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify inserted SRQ/FSK packet", 2);
                QITestResult _3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of SRQ/FSK packet", 3);

                // Step 1 passes only when a negotiation phase with an SRQFSK message is found,
                // with 1 passed as the extra lookup argument; otherwise only _1 is added.
                QIPhaseControl _QIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQFSK, 1); ;
                if (_QIPhaseControl != null)
                {
                    _1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_1);

                    // Anchor SRQ, looked up in the phase's messages by type, power-class element
                    // and the value 2; if it is missing, step 2 fails and step 3 is not added.
                    QIMsg _SRQqiMsgSent = ObjComm.objhelper.GetExpectedQIMessage(_QIPhaseControl.qIMsgs, MsgType.SRQFSK, MsgDecodedEnum.SRQFSK_Power_Class, 2);
                    if (_SRQqiMsgSent != null)
                    {
                        // Step 2 is only examined further when the next packet after the anchor is
                        // an SRQFSK packet with power class 3.
                        QIMsg _qIMsgTemp = ObjComm.objhelper.GetImmediateQImsg(_QIPhaseControl.qIMsgs, _SRQqiMsgSent, true, MsgDecodedEnum.SRQFSK_Power_Class);
                        if (_qIMsgTemp != null && _qIMsgTemp.msgType == MsgType.SRQFSK)
                        {
                            QIMsgElement _SRQFSKpktElbySpecRqstElidx = ObjComm.objhelper.GetQIdecodedElement(_qIMsgTemp.iMsgElements, MsgDecodedEnum.SRQFSK_Power_Class);
                            if (_SRQFSKpktElbySpecRqstElidx.DecodedVal == 3)
                            {
                                // VerifySpecificRequest_V2_0 sets step 2's outcome here with the
                                // arguments 3, -1, 1, 0 and 1. The packet's start and stop times
                                // are mapped with its global index.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(_2, _qIMsgTemp, 3, -1, 1, 0, 1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_2, _qIMsgTemp.GlobalPktIndex, _qIMsgTemp.dStartTime, _qIMsgTemp.dStopTime);
                            }
                            else
                            {
                                _2.UpdateTestResult(TestResult.FAIL);
                                _2.UpdateTestDesc($"SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            _2.UpdateTestResult(TestResult.FAIL);
                            // If no packet followed, the null-conditional access leaves the type
                            // blank in this description instead of throwing.
                            _2.UpdateTestDesc($"Tester sent {_qIMsgTemp?.msgType} as next immediate packet to SRQ/rpr packet");
                        }
                        // Any following packet, even one that failed step 2, is used as the start
                        // of the response search.
                        if (_qIMsgTemp != null)
                        {
                            // Looks through all messages of the helper, not just the phase, for
                            // the reply to that packet.
                            QIMsg _SRQrqiMsgRecd = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _qIMsgTemp, MsgDecodedEnum.upcomingMsg2Recd);
                            if (_SRQrqiMsgRecd != null)
                            {
                                // A NEACK reply passes step 3, and CHGRQ, EOC or
                                // End_Power_Transfer give NA; the reply type and timing are
                                // recorded in every case where a reply exists.
                                if (_SRQrqiMsgRecd.msgType == MsgType.NEACK)
                                {
                                    _3.UpdateTestResult(TestResult.PASS);
                                }
                                else if ((_SRQrqiMsgRecd.msgType == MsgType.CHGRQ)
                                    || (_SRQrqiMsgRecd.msgType == MsgType.EOC)
                                    || (_SRQrqiMsgRecd.msgType == MsgType.End_Power_Transfer))
                                {
                                    _3.UpdateTestResult(TestResult.NA);
                                }

                                _3.UpdateTestDesc($"Response for SRQ/FSK packet is {_SRQrqiMsgRecd.msgType}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_3, _SRQrqiMsgRecd.GlobalPktIndex, _SRQrqiMsgRecd.dStartTime, _SRQrqiMsgRecd.dStopTime);
                            }
                            else
                            {
                                _3.UpdateTestResult(TestResult.FAIL);
                                _3.UpdateTestDesc($"No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // No following packet means no response search; step 2 only receives
                            // this extra description.
                            _2.UpdateTestDesc($"Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            _2.UpdateTestResult(TestResult.FAIL);
                        }
                        // Steps 2 and 3 are added together on every path where the anchor SRQ was
                        // found.
                        qITest.AddTest(_2);
                        qITest.AddTest(_3);
                    }
                    else
                    {
                        _2.UpdateTestDesc($"Tester unable to send Specific request packet,Verify the set up and rerun");
                        _2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(_2);
                    }
                }
                else
                {
                    _1.UpdateTestDesc($"Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    _1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the test id, and sub-results already on qITest are
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds the wait target from two elements, NEGFSK then SRQFSK, each tied to
        /// upcomingMsg2Recd with texts for the received and not-yet-received cases; StatusMessage
        /// is given 2, the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.NEGFSK, false, 1, MsgDecodedEnum.upcomingMsg2Recd);
            element1.strReceivedExpData = $"BSUT entered into Negotiation Phase."; ;
            element1.strNotreceivedExpData = $"BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            StatusMessageElement element2 = new StatusMessageElement(MsgType.SRQFSK, false, 2, MsgDecodedEnum.upcomingMsg2Recd);
            element2.strReceivedExpData = $"Tester sent SRQ data packet.";
            element2.strNotreceivedExpData = $"Tester yet to send SRQ data packet, please adjust the coil!";
            elements.Add(element1);
            elements.Add(element2);
            return new StatusMessage(elements, 2);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always lets validation go ahead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
