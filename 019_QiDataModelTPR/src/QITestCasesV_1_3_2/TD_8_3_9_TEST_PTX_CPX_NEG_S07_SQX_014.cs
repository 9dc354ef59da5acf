/*
 * Runs a tester session that sends an SRQ/proprietary packet with request byte 0xF5 and one byte
 * from getrandomData, then grades the captured messages. ExecuteTestcase starts the service. Only
 * when the result object is selected does it build the payload, start the test case, prompt for
 * the coils, wait for the status message from AddStatusMsgs and store the capture as a
 * QIvalidationhelper. ValidateTest must run afterwards. It passes the first stored helper to the
 * two-argument overload, which records one step for the packet and one for its response.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_014 : iTestCase
    {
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

        /// <summary>
        /// Backing fields for the three properties; testObj stays null until a caller sets
        /// testCase, which both ExecuteTestcase and ValidateTest dereference.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_014()
        {
            // The helper list starts empty so ValidateTest can report a capture failure when
            // ExecuteTestcase added nothing.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool rVal = false;

            // Start_Service and Stop_Service use the same test id and run whether or not the test
            // is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the bytes returned for QI_VPT_SRQ_PROP_DATA followed by 0xF5 and
                // one byte from getrandomData(1); ValidateTest later searches for this same 0xF5
                // in the SRQ_Request field.
                List<byte> lstSRQPropData = new List<byte>();
                lstSRQPropData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_VPT_SRQ_PROP_DATA);
                lstSRQPropData.Add(0xF5);
                lstSRQPropData.Add(ObjComm.objhelper.getrandomData(1)[0]);

                // The payload must be complete before this call, which enables the SRQ/proprietary
                // request for the PTx coil in section BP_Closed.
                ObjComm.StartTestCase_V_1_3(9, CoilType.PTx, SectionID.BP_Closed, isSRQPROPreq: true, lstsrqprop: lstSRQPropData);

                // The user is asked to adjust the CPx coil and then place the PTx coil before the
                // wait starts.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.CPx);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTx);

                // The result of waitforvalidMsgs is not checked, so a helper is stored even when
                // the expected packet never arrived and validation has to check the capture
                // itself.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.notdefinedvalue, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return rVal;
        }

        public bool ValidateTest()
        {
            bool rVal = false;

            // Only the first helper is validated; an empty list fails the whole test with a
            // capture message.
            if (qIvalidationhelpers.Count > 0)
            {
                rVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after the
                // steps have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rVal;
        }

        /// <summary>
        /// Any exception is written to the debug logger, and steps added to qITest before it stay
        /// there.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rVal = false;

            try
            {
                QITestResult objtstep1 = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult objtstep2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg Qimsg = null;

                // Packets are tried in capture order, and the loop keeps the first whose
                // SRQ_Request decodes to 0xF5 and for which GetPrevQImessage returns a
                // PARAMETER_FOR_CURRENT_SET message; for example, if only the second of two 0xF5
                // packets meets this, the second is chosen.
                List<QIMsg> ObjLstQIMsg_srqProp = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.SRQ_PROPRIETARY);

                foreach (QIMsg ObjQiMsg in ObjLstQIMsg_srqProp)
                {
                    QIMsgElement SrqReqVal = ObjComm.objhelper.GetQIdecodedElement(ObjQiMsg.iMsgElements, MsgDecodedEnum.SRQ_Request);
                    if (SrqReqVal.DecodedVal == 0xF5)
                    {
                        QIMsg Prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PARAMETER_FOR_CURRENT_SET, MsgCategory.VOLATILE, 0, ObjQiMsg.iMsgInd);

                        // A null previous message counts as no match and the loop moves on.
                        if (Prevmsg != null ? Prevmsg.msgType == MsgType.PARAMETER_FOR_CURRENT_SET : false)
                        {
                            Qimsg = ObjQiMsg;
                            break;
                        }
                    }
                }

                // With no match, only a failed step 1 is added and step 2 is never recorded.
                if (Qimsg != null)
                {
                    QIMsgElement Rqfield = ObjComm.objhelper.GetQIdecodedElement(Qimsg.iMsgElements, MsgDecodedEnum.SRQ_Request);

                    // The description shows ParamValue in hexadecimal and the packet start time in
                    // milliseconds.
                    if (Rqfield.DecodedVal == 0xF5)
                    {
                        objtstep1.UpdateTestResult(TestResult.PASS);
                        objtstep1.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + Rqfield.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Qimsg.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        objtstep1.UpdateTestResult(TestResult.FAIL);
                        objtstep1.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }
                    // Links step 1 to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(objtstep1, Qimsg.GlobalPktIndex, Qimsg.dStartTime, Qimsg.dStopTime);
                    // Repeats the lookup from the search loop only to add a description about the
                    // preceding message; step 1's result is left as set above.
                    QIMsg Immediatemsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PARAMETER_FOR_CURRENT_SET, MsgCategory.VOLATILE, 0, Qimsg.iMsgInd);

                    if (Immediatemsg.msgType == MsgType.PARAMETER_FOR_CURRENT_SET)
                        objtstep1.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        objtstep1.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(objtstep1);

                    if (Qimsg != null)
                    {
                        // ACK_SUCCESS_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN passes, the three
                        // listed NACK types give Warning, any other type fails, and no response
                        // fails with a rerun hint.
                        QIMsg Rspmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Qimsg, MsgDecodedEnum.ACK_With_ExtendedStatus);

                        if (Rspmsg != null)
                        {
                            if ((MsgType)Rspmsg.msgType == MsgType.ACK_SUCCESS_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN)
                                objtstep2.UpdateTestResult(TestResult.PASS);
                            else if ((MsgType)Rspmsg.msgType == MsgType.NACK_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN || (MsgType)Rspmsg.msgType == MsgType.NACK_NONSPECIFIC_MEMORY_FAILURE || (MsgType)Rspmsg.msgType == MsgType.NACK_NONSPECIFIC_NOT_ALLOWED)
                                objtstep2.UpdateTestResult(TestResult.Warning);
                            else
                                objtstep2.UpdateTestResult(TestResult.FAIL);

                            objtstep2.UpdateTestDesc("Response for SRQ/prop packet is " + Rspmsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(objtstep2, Rspmsg.GlobalPktIndex, Rspmsg.dStartTime, Rspmsg.dStopTime);
                        }
                        else
                        {
                            objtstep2.UpdateTestResult(TestResult.FAIL);
                            objtstep2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        objtstep2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        objtstep2.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(objtstep2);
                }
                else
                {
                    objtstep1.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    objtstep1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(objtstep1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return rVal;
        }


        /// <summary>
        /// Builds the status message waitforvalidMsgs watches: one SRQ_PROPRIETARY element checked
        /// with Request_Valid, carrying the texts shown when the packet has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();

            StatusMessageElement stMsg = new StatusMessageElement(MsgType.SRQ_PROPRIETARY, false, 1, MsgDecodedEnum.Request_Valid);
            stMsg.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            stMsg.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            lst.Add(stMsg);

            return new StatusMessage(lst, 1);
        }
    }
}
