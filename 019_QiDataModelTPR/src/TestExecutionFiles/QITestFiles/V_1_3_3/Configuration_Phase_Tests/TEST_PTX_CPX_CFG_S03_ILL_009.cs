/*
 * Runs one configuration-phase test in which the tester sends a DSR data packet, then checks how
 * the device under test reacts to it. ExecuteTestcase drives the tester through ObjComm and
 * appends the captured messages to qIvalidationhelpers. ValidateTest later hands the first stored
 * capture to ValidateSubTest. ValidateSubTest finds the ID header, the DSR data packet sent after
 * it and the message marking termination, and fills up to three numbered sub-results.
 * AddStatusMsgs supplies the status texts for the capture wait in ExecuteTestcase.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_009 : TCExecutionAbstract
    {
        #region Properties

        #endregion

        #region Methods

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {         
            bool retstatus = false;
            this.ObjComm.Start_Service(testCase.TestId.ToString(),null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> TestCasesToExecuteLN = new List<byte>();
                // The byte list is decoded from this test's enum entry rather than built by hand,
                // and it replaces the empty list created on the line before.
                TestCasesToExecuteLN = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTX_CPX_CFG_S03_ILL_009, -1);
                // Starts the CFG subtest on a LEGACY_NONUNIFORM_WPT coil in ChargingSectionA with
                // the decoded bytes; the boolean flags and -1 values are passed as they stand.
                this.ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.CFG,
                                                                               CoilType.LEGACY_NONUNIFORM_WPT,SectionID.ChargingSectionA,
                                                                               false, true,
                                                                               TestCasesToExecuteLN, false,
                                                                               -1, true, 0, false, false, -1);
                // The Start call precedes the Stop call, and both return before waitforvalidMsgs
                // begins collecting messages.
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Start, AppFrameWork.CoilType.LEGACY_NONUNIFORM_WPT, true, true, false);
                this.ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Stop, AppFrameWork.CoilType.LEGACY_NONUNIFORM_WPT, true, true, false);
                // Waits for the DSR_data message described by AddStatusMsgs, passing 10, the
                // one-minute delay parameter and the current iFWmsupdateCount; the gathered
                // messages are read on the next line.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Each run appends one helper. ValidateTest reads only index 0, so the helper from
                // the first run is the one validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.LN));
             }
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return retstatus;
        }

        //Validation Area
        public override bool ValidateTest()
        {
            bool retstatus = false;
            // An empty list means no capture was stored, for example when the test was not
            // selected. The result becomes NotDone with a setup hint instead of running the
            // sub-checks.
            if (qIvalidationhelpers.Count > 0)
            {
                retstatus = this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]
                                                                          );
                // ValidateSubTest adds its sub-results to this same TestResultObject, whose
                // current TestResult is then passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retstatus;
        }
        #endregion
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retstatus = false;
            try
            {
                // The sub-results are numbered 1 to 3: the DSR packet check, the Ext bit field
                // check and the T_terminate measurement.
                QITestResult qIVerify_Illegal_DSR_Packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Data stream Response packet", 1);
                QITestResult qIVerify_Ext_bitfield = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult qItestresult_throw = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double MsgTime = 0;
                List<QIMsg> IllegalTerm_packets = new List<QIMsg>();
                List<MsgType> msgTypes = new List<MsgType> { MsgType.IdReq, MsgType.IDReq_BSUT_id_header, MsgType.DSR_data };

                // Splits the capture into sequences built from IdReq, IDReq_BSUT_id_header and
                // DSR_data; an empty result leads to the fallback check at the end.
                List<List<QIMsg>> allMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgTypes);
                QIMsg validQIMsg = null;
                if(allMsgs.Count > 0)
                {
                    // Only the first sequence containing an IDReq_BSUT_id_header is copied into
                    // IllegalTerm_packets. Example: sequence A has no header, and sequence B has
                    // the header at 2.0 s and DSR_data at 1.5 s and 2.3 s, so B is copied.
                    foreach (List<QIMsg> list in allMsgs)
                    {
                        validQIMsg = list.Find(x => x.msgType == MsgType.IDReq_BSUT_id_header);
                        if (validQIMsg != null)
                        {
                          IllegalTerm_packets.AddRange(list);
                             break;
                       }
                    }
                
                    // Takes the first DSR_data starting strictly after the header, so in the
                    // example above the packet at 2.3 s is chosen and not the one at 1.5 s.
                    QIMsg Illegal_pkt = IllegalTerm_packets.Find(x => x.msgType == MsgType.DSR_data && x.dStartTime > validQIMsg.dStartTime);
                    if(Illegal_pkt != null)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Payload);
                        // Records the packet's global index and its start and stop times on
                        // sub-result 1 before the verdict is set.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIVerify_Illegal_DSR_Packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // A payload of 255 passes, and any other value gives NotDone rather than
                        // FAIL. The value is printed in hex, so 255 shows as 0xFF.
                        if (element.ParamValue == 255)
                        {
                            qIVerify_Illegal_DSR_Packet.UpdateTestResult(TestResult.PASS);
                            qIVerify_Illegal_DSR_Packet.UpdateTestDesc("Tester sent DSR data packet with payload as 0x" + element.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            qITest.AddTest(qIVerify_Illegal_DSR_Packet);
                        }
                        else
                        {
                            qIVerify_Illegal_DSR_Packet.UpdateTestResult(TestResult.NotDone);
                            qIVerify_Illegal_DSR_Packet.UpdateTestDesc("Tester sent DSR data packet with payload as 0x" + element.ParamValue.ToString("X"));
                            qITest.AddTest(qIVerify_Illegal_DSR_Packet);
                        }
                        // Sub-result 2 is derived from the header message in the chosen sequence,
                        // not from the DSR packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qIVerify_Ext_bitfield, validQIMsg, 1);
                        qITest.AddTest(qIVerify_Ext_bitfield);

                        // T_terminate is looked for in order: first a firmware assertion of type
                        // code 4105 after the illegal packet, measured from coil voltage. Failing
                        // that, a captured message of type code 4066 after it is used. If neither
                        // exists, the sub-result fails with a detach message.
                        AssersionMsg sAssersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (sAssersionMsg != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItestresult_throw, sAssersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        else
                        {
                            QIMsg validresistuser = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (validresistuser != null)
                                ObjComm.objhelper.GetT_terminate(qItestresult_throw, validresistuser, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                qItestresult_throw.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItestresult_throw.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Sub-result 3 is added in every branch where the illegal packet was
                        // found.
                        qITest.AddTest(qItestresult_throw);
                    }
                    else
                    {
                        // With no DSR_data after the header, only sub-result 1 is added, as
                        // NotDone; sub-results 2 and 3 are left out.
                        qIVerify_Illegal_DSR_Packet.UpdateTestResult(TestResult.NotDone);
                        qIVerify_Illegal_DSR_Packet.UpdateTestDesc("Tester unable to send DSR packet, Verify the setup and rerun");
                        qITest.AddTest(qIVerify_Illegal_DSR_Packet);
                    }
                }
                else
                {
                    // When no matching sequence exists, the whole capture goes to
                    // ValidateIllegalPacketsTermination with the expected length of a DSR_data
                    // message, and only sub-result 1 is filled.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qIVerify_Illegal_DSR_Packet, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.DSR_data));
                    qITest.AddTest(qIVerify_Illegal_DSR_Packet);

                }
                }
            catch (Exception e)
            {

                // An exception during validation is logged with the test ID. Sub-results already
                // added to qITest remain, and the method still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }


            return retstatus;
        }
        /// <summary>
        /// Builds a one-element status list for the capture wait: a DSR_data entry with texts for
        /// the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement messageElement;
            messageElement = new StatusMessageElement(MsgType.DSR_data, false, 1, MsgDecodedEnum.Description);
            messageElement.strReceivedExpData = "Tester sent DSR/ack data packet."; messageElement.strNotreceivedExpData = "Tester yet to send DSR/ack data packet, please adjust the coil!";
            statusMessageElements.Add(messageElement);

            return new StatusMessage(statusMessageElements);
        }
    }
}
