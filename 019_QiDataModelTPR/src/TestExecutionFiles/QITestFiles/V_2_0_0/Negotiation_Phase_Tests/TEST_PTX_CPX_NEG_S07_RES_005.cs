/*
 * Drives one negotiation-phase case in which the tester sends an SRQ/FSK packet immediately after
 * another SRQ packet, then grades what was captured. ExecuteTestcase wraps the run in
 * Start_Service and Stop_Service, sends the check bytes, waits for the packets listed by
 * AddStatusMsgs and stores the capture as one QIvalidationhelper. ValidateTest must run
 * afterwards. It hands that first helper to ValidateSubTest, which appends up to three numbered
 * sub-results to the case's TestResultObject, each step reached only when the one before it found
 * its packet.
 */
using AppFrameWork;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S07_RES_005 : TCExecutionAbstract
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
            // Start_Service and Stop_Service bracket the run on both paths of the selection check,
            // so the service is stopped even for an unselected case.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case adds no helper, and ValidateTest then fails the whole case
            // because no messages were captured.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddData = new List<byte>();
                // The empty list is replaced by the bytes returned for SRQFSK_Checks; the two
                // bytes appended after them must be in place before StartTestCase_V_1_3 receives
                // the list.
                AddData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQFSK_Checks);
                AddData.Add(Convert.ToByte(3));
                AddData.Add(Convert.ToByte(224));
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(7),CoilType.Tester,SectionID.H20Test,false,true,AddData);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Bsut); ;
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Tester);
                // Waits for the packets described by AddStatusMsgs, passing the current
                // iFWmsupdateCount along with them; Getupdatedmsgs is read only after this call
                // returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per run, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.Tester));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return functionReturnValue;
        }

        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            // No helper means nothing was captured, so the case fails with a setup hint instead of
            // calling ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest appends its sub-results to this same TestResultObject, whose
                // resulting TestResult is then written back through UpdateTestResult.
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return functionReturnValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionReturnValue = false; ;
            try
            {
                // The sub-results are numbered 1 to 3 and labelled with the spec test id. A
                // failure at step 1 adds only _1, and a missing anchor SRQ adds only _1 and _2.
                QITestResult _1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 1);
                QITestResult _2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ packet", 2);
                QITestResult _3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify the Response of SRQ packet", 3);

                // Null means no negotiation phase holding an SRQFSK message was found, which fails
                // step 1 and skips every later check.
                QIPhaseControl _QIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQFSK);
                if (_QIPhaseControl != null)
                {
                    _1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_1);

                    QIMsg _SRQqiMsgSent = null;
                    QIMsg _SRQFSKqiMsgSent = null;
                    // Anchor SRQ for the search below, looked up by the SRQFSK type, its
                    // power-class element and the value 2.
                    _SRQqiMsgSent = ObjComm.objhelper.GetExpectedLastQIMessage(_QIPhaseControl.qIMsgs, MsgType.SRQFSK, MsgDecodedEnum.SRQFSK_Power_Class, 2);
                    // 2 implies Class 3- { 3 0 >  !}[FSK, Power Class 3]
                    if (_SRQqiMsgSent != null)
                    {
                        QIMsg _qIMsgTemp = null;
                        // Only an SRQFSK packet directly following the anchor can pass step 2; any
                        // other type, or no packet at all, fails it with the same description.
                        _qIMsgTemp = ObjComm.objhelper.GetImmediateQImsg(_QIPhaseControl.qIMsgs, _SRQqiMsgSent, true, MsgDecodedEnum.SRQFSK_Power_Class);
                        if (_qIMsgTemp != null && _qIMsgTemp.msgType == MsgType.SRQFSK)
                        {
                            QIMsgElement _SRQFSKpktElbySpecRqstElidx = ObjComm.objhelper.GetQIdecodedElement(_qIMsgTemp.iMsgElements, MsgDecodedEnum.SRQFSK_Power_Class);
                            // The following packet must carry power class 3. Only then is it kept
                            // in _SRQFSKqiMsgSent, the value that decides whether step 3 looks for
                            // a response.
                            if (_SRQFSKpktElbySpecRqstElidx.DecodedVal == 3)
                            {
                                _SRQFSKqiMsgSent = _qIMsgTemp;

                                // Checks the packet's fields on _2 with the arguments 3 and 7,
                                // after which step 2 is marked PASS and its send time is added to
                                // the description.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(_2, _SRQFSKqiMsgSent, 3, 7);
                                _2.UpdateTestResult(TestResult.PASS);
                                _2.UpdateTestDesc($"Tester sent SRQ/fsk data packet at {_SRQFSKqiMsgSent.dStartTime.FormatTime(Units.mS)}");
                                _2.UpdateTestDesc($"SRQ/fsk is sent next immediate to SRQ/rpr packet");

                                // Links step 2 to the packet's global index, with its start time
                                // given for both timing values.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_2, _SRQFSKqiMsgSent.GlobalPktIndex, _SRQFSKqiMsgSent.dStartTime, _SRQFSKqiMsgSent.dStartTime);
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
                            _2.UpdateTestDesc($"SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                        }
                        qITest.AddTest(_2);
                        if (_SRQFSKqiMsgSent != null)
                        {
                            // The response is searched in the helper's full message list rather
                            // than in the phase's list, starting from the SRQ/FSK packet.
                            QIMsg _SRQrqiMsgRecd = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _SRQFSKqiMsgSent, MsgDecodedEnum.upcomingMsg2Recd);
                            if (_SRQrqiMsgRecd != null)
                            {
                                // NEACK passes step 3, and CHGRQ, EOC or End_Power_Transfer set it
                                // to NA; the description and timing below record whatever type
                                // arrived.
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

                                _3.UpdateTestDesc($"Response for SRQ/fsk packet is {_SRQrqiMsgRecd.msgType}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_3, _SRQrqiMsgRecd.GlobalPktIndex, _SRQrqiMsgRecd.dStartTime, _SRQrqiMsgRecd.dStartTime);
                            }
                            else
                            {
                                _3.UpdateTestResult(TestResult.FAIL);
                                _3.UpdateTestDesc($"No response was generated for SRQ/fsk packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            _3.UpdateTestDesc($"Tester unable to send SRQ/fsk packet ,Verify the setup and rerun");
                            _3.UpdateTestResult(TestResult.FAIL);
                        }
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
                    _1.UpdateTestDesc($"BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    _1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. Sub-results added before it stay on qITest, and
                // false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Describes what waitforvalidMsgs waits for: one SRQFSK element with texts for the seen
        /// and not-yet-seen cases, and a count of 1 equal to the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.SRQFSK, false, 1);
            element1.strReceivedExpData = $"Tester sent SRQ/FSK data packet.";
            element1.strNotreceivedExpData = $"Tester yet to send SRQ/FSK data packet, please adjust the coil!";
            elements.Add(element1);
            return new StatusMessage(elements, 1);
        }
    }
}
