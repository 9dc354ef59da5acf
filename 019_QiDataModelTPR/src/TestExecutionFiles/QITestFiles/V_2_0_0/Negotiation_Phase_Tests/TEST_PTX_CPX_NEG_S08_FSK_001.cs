/*
 * Drives a negotiation-phase case in which the tester inserts an SRQ/FSK packet right after an SRQ
 * packet, then grades the capture. ExecuteTestcase sends the check bytes between Start_Service and
 * Stop_Service, waits for the NEGFSK and SRQFSK packets listed by AddStatusMsgs and keeps the
 * capture as a single QIvalidationhelper. ValidateTest, run afterwards, passes that helper to
 * ValidateSubTest. ValidateSubTest records up to three numbered sub-results: the negotiation
 * phase, the inserted packet and the BSUT's response to it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S08_FSK_001 : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // The service is started and stopped on both sides of the selection check, so an
            // unselected case still stops it but leaves no helper for validation.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddData = new List<byte>();
                // The list from EnumDecodeV_1_3 replaces the empty one; the two bytes appended
                // after the SRQFSK_Checks bytes go with it into StartTestCase_V_1_3.
                AddData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQFSK_Checks);
                AddData.Add(Convert.ToByte(3));
                AddData.Add(Convert.ToByte(1));
                //3 0 >  1 }}[FSK, Power Class 3, inserted SRQ/FSK packet], 
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(16), CoilType.Tester, SectionID.H20Test, false, true, AddData);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Bsut); ;
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Tester);
                // Getupdatedmsgs is read only after this wait for the AddStatusMsgs packets
                // returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.Tester));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            // Without a helper there is nothing to grade, so the case fails directly with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The TestResult left on the object once the sub-results are added is written back
                // through UpdateTestResult.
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

                // The trailing 1 is passed with the phase lookup. A null result fails step 1 and
                // ends validation with only _1 added.
                QIPhaseControl _QIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQFSK, 1); ;
                if (_QIPhaseControl != null)
                {
                    _1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_1);

                    // The anchor is looked up in the phase's messages by SRQFSK type, its
                    // power-class element and the value 2; without it only _1 and a failed _2 are
                    // added.
                    QIMsg _SRQqiMsgSent = ObjComm.objhelper.GetExpectedQIMessage(_QIPhaseControl.qIMsgs, MsgType.SRQFSK, MsgDecodedEnum.SRQFSK_Power_Class, 2);
                    //Class 3 implies-3 0 >  1 }}[FSK, Power Class 3, inserted SRQ/FSK packet]
                    if (_SRQqiMsgSent != null)
                    {
                        // The packet right after the anchor must be an SRQFSK packet with power
                        // class 3 for step 2 to be checked further.
                        QIMsg _qIMsgTemp = ObjComm.objhelper.GetImmediateQImsg(_QIPhaseControl.qIMsgs, _SRQqiMsgSent, true, MsgDecodedEnum.SRQFSK_Power_Class);
                        if (_qIMsgTemp != null && _qIMsgTemp.msgType == MsgType.SRQFSK)
                        {
                            QIMsgElement _SRQFSKpktElbySpecRqstElidx = ObjComm.objhelper.GetQIdecodedElement(_qIMsgTemp.iMsgElements, MsgDecodedEnum.SRQFSK_Power_Class);
                            if (_SRQFSKpktElbySpecRqstElidx.DecodedVal == 3)
                            {
                                // Step 2's verdict comes from VerifySpecificRequest_V2_0 with the
                                // arguments 3, -1, 0, 0 and 1, since no PASS is set here. The
                                // timing map uses the packet's start and stop times.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(_2, _qIMsgTemp, 3, -1, 0, 0, 1);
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
                            // The null-conditional access avoids a throw when no packet followed;
                            // the type then prints as an empty value in the description.
                            _2.UpdateTestDesc($"Tester sent {_qIMsgTemp?.msgType} as next immediate packet to SRQ/rpr packet");
                        }


                        // The response is looked up whenever any packet followed the anchor, even
                        // one that failed step 2, so step 3 can still be graded.
                        if (_qIMsgTemp != null)
                        {
                            // Searched in the helper's full message list, starting from the packet
                            // that followed the anchor.
                            QIMsg _SRQrqiMsgRecd = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _qIMsgTemp, MsgDecodedEnum.upcomingMsg2Recd);
                            if (_SRQrqiMsgRecd != null)
                            {
                                // NEACK passes step 3, and CHGRQ, EOC or End_Power_Transfer make
                                // it NA; the type that arrived is written to the description
                                // either way.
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
                            // When nothing followed the anchor, step 2 gets a second description
                            // and no response lookup is made.
                            _2.UpdateTestDesc($"Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            _2.UpdateTestResult(TestResult.FAIL);
                        }
                        // Steps 2 and 3 are both added once the anchor exists, whichever path was
                        // taken above.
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
                // Only logged, with the test id; sub-results added before the exception remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Two elements in order, NEGFSK first and then SRQFSK, each with upcomingMsg2Recd and
        /// texts for the seen and not-yet-seen cases. The 2 given to StatusMessage equals the
        /// element count.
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
    }
}
