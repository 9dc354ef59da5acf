/*
 * Checks how the unit answers a proprietary packet type that it does not list as supported, sent
 * by the tester during negotiation. ExecuteTestcase derives the unsupported types from
 * QIHelper.supportedProps and picks one at random into RandomProp. It then builds and sends that
 * packet through the same coil-place, contact-break and capture sequence, storing one validation
 * helper. If no unsupported type exists, the test is failed at once and isprevalidationfail makes
 * ValidateTest skip validation. ValidateSubTest finds the injected packet after a qualifying
 * load-modulation request and grades the reply. AddStatusMsgs also reads RandomProp.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{

    /// <summary>
    /// Validates whether the power sink is able to respond to PTx's negotiation packet
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_RNP_005 : TCExecutionAbstract
    {
        #region Public functions

        public TEST_PTX_CPX_NEG_S08_RNP_005()
        {

        }

        public override bool ExecuteTestcase()
        {
            #region Other Initializations

            bool Status = false;
            // The session is opened and later closed whether or not the test is selected or a
            // packet type is available.
            ObjComm.Start_Service(testCase.TestId, null);

            #endregion

            if (testCase.TestResultObject.m_IsSelected)
            {
                var supportedList = QIHelper.supportedProps;
                // The unsupported types are the proprietary packet bytes that
                // getUnsupportedPropPacketLists returns for the supported list.
                unSupportedProp = ObjComm.objhelper.getUnsupportedPropPacketLists(supportedList);
                // An empty list means every proprietary type is supported, so there is nothing to
                // inject and the else branch fails the test.
                if (unSupportedProp.Count > 0)
                {
                    // Picks one byte at random from the unsupported types; only its first element
                    // is used afterwards.
                    RandomProp = ObjComm.objhelper.getrandomFromListOfBytes(1, unSupportedProp);
                    List<byte> reservedPkt = new List<byte>();
                    // The packet is the chosen byte as its header, followed by the payload bytes
                    // that UpdatePayload builds for that byte.
                    reservedPkt.Add(RandomProp.First());
                    reservedPkt.AddRange(ObjComm.objhelper.UpdatePayload(RandomProp.First()));
                    // Hands the packet to the tester for the negotiation section; the other
                    // arguments are fixed for this test.
                    ObjComm.StartTestCase_V_1_3(Convert.ToInt32(22), CoilType.Defaultel, SectionID.ptu_neg, false, true, reservedPkt, false, -1, true, orginalTestConfiguration.PSCDeviceID, false, false, -1, orginalTestConfiguration.QISpecVersion);
                    // The operator places the coil first and then breaks contact, before the wait
                    // begins.
                    ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Defaultel, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.BreakCoilContact, CoilType.Defaultel, true, true, false);
                    // Waits for the capture using the one-minute delay parameter, while showing
                    // the prompt for the chosen type.
                    ObjComm.waitforvalidMsgs((int)QIQPoints.DefaultTime, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Adds the single helper that ValidateTest reads at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum)));
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
                    // Marks that no capture was attempted, so ValidateTest keeps the FAIL set here
                    // instead of reporting a missing capture.
                    isprevalidationfail = true;
                }
            }
            #region stop service
            ObjComm.Stop_Service(testCase.TestId);
            #endregion
            #region ReturnStatusProcedure
            // Status is never changed, so false is returned on every path; the verdict lives on
            // the test result object.
            return Status;
            #endregion
        }

        public override bool ValidateTest()
        {
            #region Other Initializations

            bool Status = false;
            // The #endregion between this if and its block is only a directive, so the block below
            // is still the body of this if.
            if (!isprevalidationfail)
            #endregion
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result object's current overall result back to it after
                    // ValidateSubTest has added its subtests.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return Status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never reassigned; the outcome reaches callers only through qITest.
            bool status = false;
            try
            {
                QITestResult TC1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary packet", 1);
                QITestResult TC2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary packet", 2);
                QIMsg Qiprop = null;
                // The message type is compared as an int with the chosen byte. If RandomProp is
                // empty, First throws and the catch block fails the test.
                List<QIMsg> lstQiprop = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == RandomProp.First());
                foreach (var qiprop in lstQiprop)
                {
                    // Finds the Start_DC_Load_Mod_Pkt request located before this candidate's
                    // message index.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, qiprop.iMsgInd);
                    // Only a packet directly after a load-modulation request with wait value 2 is
                    // treated as the injected one; a packet with no such request before it is skipped.
                    if(Qinegsend?.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                    {
                        QIMsgElement DC_Load_Mod_Pkt = ObjComm.objhelper.GetQIdecodedElement(Qinegsend.iMsgElements, MsgDecodedEnum.doubleDc_Load_Mod_Wait_T);
                        if (DC_Load_Mod_Pkt?.DecodedVal == 2)
                        {
                            // The break keeps the earliest qualifying packet in capture order.
                            Qiprop = qiprop;
                            break;
                        }
                    }
                }
                if (Qiprop != null)
                {
                    TC1.UpdateTestResult(TestResult.PASS);
                    TC1.UpdateTestDesc("Tester sent Proprietary data packet at " + StaticHelpers.FormatTime(Qiprop.dStartTime));
                    // Repeats the loop's lookup with the same arguments for the accepted packet,
                    // to choose the placement note added to subtest 1.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, Qiprop.iMsgInd);
                    if (Qinegsend.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                        TC1.UpdateTestDesc("Proprietary data packet is sent next immediate to SRQ/rpr packet");
                    else
                        TC1.UpdateTestDesc("Proprietary data packet is not sent next immediate to SRQ/rpr packet");
                    // Links subtest 1 to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC1, Qiprop.GlobalPktIndex, Qiprop.dStartTime, Qiprop.dStopTime);
                    qITest.AddTest(TC1, true);

                    if (Qiprop != null)
                    {
                        // Gets the reply paired with the injected packet, matched through the
                        // decoded data packet ID.
                        QIMsg Qisend = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Qiprop, MsgDecodedEnum.doubleData_Pkt_Id);

                        if (Qisend != null)
                        {
                            // Undefined_Pkt_Id passes. Configuration_Pkt_Id, New_Config_Supported
                            // and Extended_Identification_Pkt_Id give a Warning. Any other reply
                            // type fails; for example, an Extended_Identification_Pkt_Id reply
                            // yields Warning.
                            if (Qisend.msgType == MsgType.Undefined_Pkt_Id)
                                TC2.UpdateTestResult(TestResult.PASS);
                            else if (Qisend.msgType == MsgType.Configuration_Pkt_Id || Qisend.msgType == MsgType.New_Config_Supported || Qisend.msgType == MsgType.Extended_Identification_Pkt_Id)
                                TC2.UpdateTestResult(TestResult.Warning);
                            else
                                TC2.UpdateTestResult(TestResult.FAIL);
                            TC2.UpdateTestDesc("Response for Proprietary packet is " + Qisend.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TC2, Qisend.GlobalPktIndex, Qisend.dStartTime, Qisend.dStopTime);
                        }
                        else
                        {
                            // If no reply is found, subtest 2 fails.
                            TC2.UpdateTestResult(TestResult.FAIL);
                            TC2.UpdateTestDesc("No response was generated for Proprietary packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TC2.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun");
                        TC2.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(TC2, true);
                }
                else
                {
                    // Without a qualifying packet only subtest 1 is added, as FAIL, and subtest 2
                    // is not reported.
                    TC1.UpdateTestDesc("Could not find Proprietary data packet next immediate to SRQ/rpr packet");
                    TC1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TC1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and fail the result; subtests already added stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }
            return status;
        }

        #endregion

        #region StatusWindow
        /// <summary>
        /// Builds the one-element waiting prompt, with the chosen byte cast to MsgType so it can be
        /// tracked and displayed by type. It requires RandomProp to be filled first.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            var RPP = new StatusMessageElement(((MsgType)RandomProp.First()), false, 1);
            RPP.strReceivedExpData = $"Tester sent {((MsgType)RandomProp.First())} data packet.";
            RPP.strNotreceivedExpData = $"Tester yet to send {((MsgType)RandomProp.First())} data packet, please adjust the coil!";
            elements.Add(RPP);
            StatusMessage st = new StatusMessage(elements, 1);
            return st;
        }
        #endregion

        #region Private members
        /// <summary>
        /// The unsupported proprietary types found for this run; an empty list triggers the
        /// immediate FAIL path.
        /// </summary>
        private List<byte> unSupportedProp = new List<byte>();
        /// <summary>
        /// The single randomly chosen unsupported type, read by AddStatusMsgs and ValidateSubTest.
        /// </summary>
        private List<byte> RandomProp = new List<byte>();
        /// <summary>
        /// Set only when no unsupported type exists; it makes ValidateTest return false without
        /// validating.
        /// </summary>
        private bool isprevalidationfail = false;
        #endregion

        #region Not Implemented functions

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
