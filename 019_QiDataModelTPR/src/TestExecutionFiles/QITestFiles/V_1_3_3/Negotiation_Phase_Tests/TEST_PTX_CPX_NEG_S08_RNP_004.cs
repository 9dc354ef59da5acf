/*
 * Sends a randomly picked reserved packet during negotiation and checks how the unit answers it.
 * ExecuteTestcase picks the type into the reserved field, turns it into packet bytes, and drives
 * one capture: session start, coil placed, contact broken, message wait. The capture is stored as
 * one validation helper. ValidateTest forwards that helper to ValidateSubTest, which locates the
 * injected packet after a qualifying load-modulation request and then classifies the unit's reply.
 * Both the status prompt and validation depend on reserved having been set by ExecuteTestcase
 * first.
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
    class TEST_PTX_CPX_NEG_S08_RNP_004 : TCExecutionAbstract
    {
        #region Public functions

        public TEST_PTX_CPX_NEG_S08_RNP_004()
        {

        }

        public override bool ExecuteTestcase()
        {
            #region Other Initializations

            bool Status = false;
            // Started unconditionally and stopped unconditionally further down, so the session is
            // opened and closed even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null);

            #endregion

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Asks for a single random reserved type; all later code uses only the first
                // element of this list.
                reserved = ObjComm.objhelper.getRandomReservedPacket(1);
                // The first byte is the reserved type itself, and UpdatePayload supplies the
                // remaining bytes for that header.
                List<byte> reservedPkt = new List<byte>();
                reservedPkt.Add((byte)reserved.First());
                reservedPkt.AddRange(ObjComm.objhelper.UpdatePayload((byte)reserved.First()));
                // Hands the packet bytes to the tester for the negotiation section; the remaining
                // arguments are fixed for this test.
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(22), CoilType.Defaultel, SectionID.ptu_neg, false, true, reservedPkt, false, -1, true, orginalTestConfiguration.PSCDeviceID, false, false, -1, orginalTestConfiguration.QISpecVersion);
                // The two operator steps run in order: the coil is placed first, then contact is
                // broken.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Defaultel, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.BreakCoilContact, CoilType.Defaultel, true, true, false);
                // Blocks until messages arrive or the one-minute delay parameter is reached,
                // showing the prompt for the chosen type.
                ObjComm.waitforvalidMsgs((int)QIQPoints.DefaultTime, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum)));
            }
            #region stop service
            ObjComm.Stop_Service(testCase.TestId);
            #endregion
            #region ReturnStatusProcedure
            // False is returned on every path because Status is never set; the verdict is stored
            // on the test result object.
            return Status;
            #endregion
        }

        public override bool ValidateTest()
        {
            #region Other Initializations

            bool Status = false;
            #endregion
            // No stored capture, for example when the test was not selected, leads straight to
            // FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current overall result back to itself after the
                // subtests have been added.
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
            // Never reassigned; callers learn the verdict only from qITest.
            bool status = false;
            try
            {
                QITestResult TC1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult TC2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Reserved packet", 2);
                QIMsg Qireserved = null;
                // Collects, in capture order, every message whose type equals the chosen reserved
                // type. An empty reserved list makes First throw, which the catch block turns into
                // FAIL.
                List<QIMsg> lstQIreserved = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == reserved.First());
                foreach (var qIreserved in lstQIreserved)
                {
                    // Finds the Start_DC_Load_Mod_Pkt request located before this candidate's
                    // message index.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, qIreserved.iMsgInd);
                    // A packet with no such request before it is skipped.
                    if(Qinegsend?.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                    {
                        QIMsgElement DC_Load_Mod_Pkt = ObjComm.objhelper.GetQIdecodedElement(Qinegsend.iMsgElements, MsgDecodedEnum.doubleDc_Load_Mod_Wait_T);
                        // A candidate qualifies only when the decoded Dc_Load_Mod_Wait_T equals 2.
                        // If the element is absent, the comparison is false. The first qualifying
                        // candidate wins.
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
                    // Same lookup as in the loop, now for the accepted packet; it decides which
                    // placement note is added to subtest 1.
                    QIMsg Qinegsend = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Start_DC_Load_Mod_Pkt, MsgCategory.REQ_MSG, 0, Qireserved.iMsgInd);
                    if (Qinegsend.msgType == MsgType.Start_DC_Load_Mod_Pkt)
                        TC1.UpdateTestDesc("Reserved data packet is sent next immediate to SRQ/rpr packet");
                    else
                        TC1.UpdateTestDesc("Reserved data packet is not sent next immediate to SRQ/rpr packet");
                    // Attaches the packet's global index and its start and stop times to subtest
                    // 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC1, Qireserved.GlobalPktIndex, Qireserved.dStartTime, Qireserved.dStopTime);
                    qITest.AddTest(TC1, true);


                    // Gets the reply paired with the injected packet through the decoded data
                    // packet ID.
                    QIMsg Qisend = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Qireserved, MsgDecodedEnum.doubleData_Pkt_Id);
                    if (Qisend != null)
                    {
                        // Undefined_Pkt_Id passes. Configuration_Pkt_Id, New_Config_Supported and
                        // Extended_Identification_Pkt_Id give a Warning. Anything else fails; for
                        // example, a New_Config_Supported reply produces Warning.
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
                        // A missing reply counts as a failure of subtest 2.
                        TC2.UpdateTestResult(TestResult.FAIL);
                        TC2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                    }
                    qITest.AddTest(TC2, true);
                }
                else
                {
                    // With no qualifying packet, subtest 1 fails and subtest 2 is never added.
                    TC1.UpdateTestDesc("Could not find send Reserved data packet next immediate to SRQ/rpr packet");
                    TC1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TC1, true);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and fail the result; the return value stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }
            return status;
        }

        #endregion

        #region StatusWindow
        /// <summary>
        /// Creates a status message with one element that watches for the chosen reserved type. It
        /// reads reserved, so it must not run before ExecuteTestcase assigns it.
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
        /// The reserved type picked for the current run. It is empty until ExecuteTestcase assigns
        /// it, and it is shared with AddStatusMsgs and ValidateSubTest.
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
