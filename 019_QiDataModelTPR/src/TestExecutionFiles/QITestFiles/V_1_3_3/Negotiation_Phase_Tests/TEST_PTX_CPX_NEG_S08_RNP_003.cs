/*
 * Runs a negotiation-phase check in which the tester injects one randomly chosen reserved packet
 * and the unit's reply is graded. ExecuteTestcase stores the chosen type in the reserved field,
 * builds the packet bytes, starts a tester session, has the operator place and then lift the coil,
 * and saves the captured traffic as a single validation helper. ValidateTest passes that helper to
 * ValidateSubTest, which finds the injected packet (subtest 1) and grades the reply (subtest 2).
 * AddStatusMsgs also reads the reserved field, so it must run after the type is chosen.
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
    class TEST_PTX_CPX_NEG_S08_RNP_003 : TCExecutionAbstract
    {
        #region Public functions

        public TEST_PTX_CPX_NEG_S08_RNP_003()
        {

        }

        public override bool ExecuteTestcase()
        {
            #region Other Initializations

            bool Status = false;
            // The service is opened before the selection check and closed after it, so an
            // unselected test still starts and stops a session but stores no capture, leaving
            // qIvalidationhelpers empty.
            ObjComm.Start_Service(testCase.TestId, null);
            #endregion
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One random reserved type is requested, and only the first entry of the returned
                // list is used here and during validation.
                reserved = ObjComm.objhelper.getRandomReservedPacket(1);
                // The packet is built as the type value in its first byte, followed by the payload
                // bytes that UpdatePayload returns for that same type.
                List<byte> reservedPkt = new List<byte>();
                reservedPkt.Add((byte)reserved.First());
                reservedPkt.AddRange(ObjComm.objhelper.UpdatePayload((byte)reserved.First()));
                // The built packet is handed to the tester together with the negotiation section
                // ID; the other arguments are fixed settings for this test.
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(22), CoilType.Defaultel, SectionID.ptu_neg, false, true, reservedPkt, false, -1, true, orginalTestConfiguration.PSCDeviceID, false, false, -1, orginalTestConfiguration.QISpecVersion);
                // The operator is prompted to place the coil and then to break contact, in that
                // order, before the capture wait begins.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Defaultel, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.BreakCoilContact, CoilType.Defaultel, true, true, false);
                // Waits for valid messages using the one-minute delay parameter, while showing the
                // prompt that AddStatusMsgs builds for the chosen type.
                ObjComm.waitforvalidMsgs((int)QIQPoints.DefaultTime, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become the only helper, which ValidateTest reads at index
                // 0; the subtest enum is left at its default value.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum)));
            }
            #region stop service
            ObjComm.Stop_Service(testCase.TestId);
            #endregion
            #region ReturnStatusProcedure
            // Status is never changed in this method, so it returns false on every path; the
            // outcome is carried by the test result object.
            return Status;
            #endregion
        }

        public override bool ValidateTest()
        {
            #region Other Initializations

            bool Status = false;
            #endregion
            // The list is empty when nothing was captured, for example when the test was not
            // selected.
            if (qIvalidationhelpers.Count > 0)
            {
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current overall result after ValidateSubTest has
                // added its subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // This local is never reassigned; the verdict reaches callers only through qITest and
            // the subtests added to it.
            bool status = false;
            try
            {
                QITestResult TC1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult TC2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Reserved packet", 2);
                QIMsg Qireserved = null;
                // The candidates are all captured messages of the chosen reserved type, kept in
                // capture order. If reserved is still empty, First throws and the catch block
                // fails the test.
                List<QIMsg> lstQIreserved = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == reserved.First());
                foreach (var qIreserved in lstQIreserved)
                {
                    // Looks up the Start_DC_Load_Mod_Pkt request that GetPrevQImessage finds
                    // before this packet's message index.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, qIreserved.iMsgInd);
                    // A packet with no such request before it is skipped.
                    if(Qinegsend?.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                    {
                        QIMsgElement DC_Load_Mod_Pkt = ObjComm.objhelper.GetQIdecodedElement(Qinegsend.iMsgElements, MsgDecodedEnum.doubleDc_Load_Mod_Wait_T);
                        // The packet is accepted only if the request's decoded Dc_Load_Mod_Wait_T
                        // element equals 2. A missing element gives null, which never equals 2.
                        // The break keeps the earliest accepted packet in capture order.
                        if (DC_Load_Mod_Pkt?.DecodedVal == 2)
                        {
                            Qireserved = qIreserved;
                            break;
                        }
                    }
                    
                }
                if (Qireserved != null)
                {
                    TC1.UpdateTestResult(TestResult.PASS);
                    TC1.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(Qireserved.dStartTime));
                    // Repeats the loop's lookup with the same arguments for the accepted packet,
                    // to add a note to subtest 1 about where the packet sits.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, Qireserved.iMsgInd);
                    if(Qinegsend.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                        TC1.UpdateTestDesc("Reserved data packet is sent next immediate to SRQ/rpr packet");
                    else
                        TC1.UpdateTestDesc("Reserved data packet is not sent next immediate to SRQ/rpr packet");
                    // Links subtest 1 to the packet's global index and to its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC1, Qireserved.GlobalPktIndex, Qireserved.dStartTime, Qireserved.dStopTime);
                    qITest.AddTest(TC1, true);


                    // The reply is the message that GetQImessageResponse pairs with the injected
                    // packet, matched through the decoded data packet ID.
                    QIMsg Qisend = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Qireserved, MsgDecodedEnum.doubleData_Pkt_Id);
                    if (Qisend != null)
                    {
                        // An Undefined_Pkt_Id reply passes. A Configuration_Pkt_Id,
                        // New_Config_Supported or Extended_Identification_Pkt_Id reply gives a
                        // Warning. Any other type fails, so for example a Configuration_Pkt_Id
                        // reply yields Warning.
                        if (Qisend.msgType == MsgType.Undefined_Pkt_Id)
                            TC2.UpdateTestResult(TestResult.PASS);
                        else if (Qisend.msgType == MsgType.Configuration_Pkt_Id || Qisend.msgType == MsgType.New_Config_Supported || Qisend.msgType == MsgType.Extended_Identification_Pkt_Id)
                            TC2.UpdateTestResult(TestResult.Warning);
                        else
                            TC2.UpdateTestResult(TestResult.FAIL);
                        TC2.UpdateTestDesc("Response for Reserved packet is " + Qisend.msgType);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TC2, Qisend.GlobalPktIndex, Qisend.dStartTime, Qisend.dStopTime);
                    }
                    else
                    {
                        // If no reply is found, subtest 2 fails.
                        TC2.UpdateTestResult(TestResult.FAIL);
                        TC2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                    }
                    qITest.AddTest(TC2, true);
                }
                else
                {
                    // If no packet was accepted, only subtest 1 is added, as FAIL, and subtest 2
                    // is never reported.
                    TC1.UpdateTestDesc("Could not find Reserved data packet next immediate to SRQ/rpr packet");
                    TC1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TC1, true);
                }

            }
            catch (Exception ex)
            {
                // An exception is logged and fails the result; subtests added before the throw
                // remain and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }
            return status;
        }

        #endregion

        #region StatusWindow
        /// <summary>
        /// Builds the one-element prompt shown while waiting. The element tracks the chosen
        /// reserved type and holds the text for the received and not-yet-received states. Calling
        /// it before ExecuteTestcase fills reserved makes First throw.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            var RPP = new StatusMessageElement(reserved.First(), false, 1);
            RPP.strReceivedExpData = $"Tester sent {reserved.First()} data packet.";
            RPP.strNotreceivedExpData = $"Tester yet to send {reserved.First()} data packet, please adjust the coil!";
            elements.Add(RPP);
            StatusMessage st = new StatusMessage(elements, 1);
            return st;
        }
        #endregion

        #region Private members
        /// <summary>
        /// Holds the reserved type chosen for this run. It starts empty, is filled by
        /// ExecuteTestcase, and is then read by AddStatusMsgs and ValidateSubTest.
        /// </summary>
        private List<MsgType> reserved = new List<MsgType>();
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
