/*
 * Runs and scores a transmitter negotiation-phase test in which progression to power transfer is
 * prohibited and the tester requests identification. ExecuteTestcase starts the test with that
 * additional test case code, starts binary messaging and waits on the single GRQ frame from
 * AddStatusMsgs. It then stores the capture in a validation helper. ValidateTest passes the first
 * helper to ValidateSubTest, which expects no GRQ/cap, a GRQ/id, and an Identification reply. That
 * reply's major version, minor version and manufacturer code are compared with expected values and
 * with the ESDF configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_IDX_001 : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Returns false on every path; the stored helper is its output. Stop_Service is called
        /// even when the test is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool PTX_AddAnalysis = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Unlike a byte-list setup, no extra bytes are passed; the test case code alone
                // selects the prohibit-progression behaviour.
                ObjComm.StartTestCase_V_1_3((byte)AdditionalTestcasesEnum_V_1_3.ProhibitProgressionToPowerTransferPhase, CoilType.QiMagCoil1a, SectionID.Negotiation_Phase, false, true);


                // Runs before Start_Binary_Messages so the default binary message is removed
                // first, and uses QiDual3CoilFlex although the test uses QiMagCoil1a.
                ObjComm.Pol_UserInteractions(TestAction.Check_if_PT, CoilType.QiDual3CoilFlex, true, true); //to remove binary default message
                ObjComm.Pol_UserInteractions(TestAction.Start_Binary_Messages, CoilType.QiMagCoil1a, true, true);               //to start Stimulate Binary messageings

                // The wait outcome is not checked; the capture is stored anyway and missing
                // packets surface as inconclusive sub-results.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is added per run, and validation reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx1, CoilType.QiMagCoil1a));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return PTX_AddAnalysis;
        }

        /// <summary>
        /// With nothing captured, the test is marked InconclusiveWithERR with a rerun hint instead
        /// of being validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool PTX_AddAnalysis = false;
            //----- Mapping----
            if (qIvalidationhelpers.Count > 0)
            {
                PTX_AddAnalysis = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current result after ValidateSubTest has added its entries.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.InconclusiveWithERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return PTX_AddAnalysis;
        }

        /// <summary>
        /// Adds sub-results for the phase, GRQ/cap, GRQ/id and the GRQ/id response. A missing phase
        /// or GRQ/id adds one InconclusiveWithERR entry and stops. Any exception is logged and then
        /// adds a FAIL response entry with the same label and number as OBSGRQ_id, so a thrown hex
        /// parse still yields a response verdict.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool PTX_AddAnalysis = false;
            try
            {
                QITestResult NegoPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);
                QITestResult GRQ_cap = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 3);
                QITestResult GRQ_id = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/id packet", 4);
                QITestResult OBSGRQ_id = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);

                // The phase is chosen by containing a General_Request whose decoded type request
                // is the PT ID value, so a capture without GRQ/id fails here rather than at the
                // GRQ/id step.
                QIPhaseControl NegoPhaseResult = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.General_Request, (byte)MsgDecodedEnum.GRQ_Data_PT_ID, MsgDecodedEnum.Decoded_Type_Request, false);
                if (NegoPhaseResult != null)
                {
                    NegoPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegoPhase, true);


                    List<QIMsg> LGrqMistersList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NegoPhaseResult.qIMsgs, MsgType.General_Request);

                    // Both lookups search only the found phase; GRQ/cap and GRQ/id are told apart
                    // by the decoded type request value.
                    QIMsg GRQ_CAP = ObjComm.objhelper.GetExpectedQIMessage(NegoPhaseResult.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Decoded_Type_Request, (byte)MsgDecodedEnum.GRQ_Data_Capabilities_and_Requirements);
                    QIMsg GRQ_ID = ObjComm.objhelper.GetExpectedQIMessage(NegoPhaseResult.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Decoded_Type_Request, (byte)MsgDecodedEnum.GRQ_Data_PT_ID);

                    // In this test GRQ/cap is not expected: finding one makes the entry
                    // InconclusiveWithERR with its time, while its absence passes.
                    if (GRQ_CAP != null)
                    {
                        GRQ_cap.UpdateTestResult(TestResult.InconclusiveWithERR);
                        GRQ_cap.UpdateTestDesc("GRQ/cap data packet is observed at " + StaticHelpers.FormatTime(GRQ_CAP.dStartTime, Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(GRQ_cap, GRQ_CAP.GlobalPktIndex, GRQ_CAP.dStartTime, GRQ_CAP.dStopTime);
                    }
                    else
                    {
                        GRQ_cap.UpdateTestResult(TestResult.PASS);
                        GRQ_cap.UpdateTestDesc("No GRQ_cap data packet is observed.");
                    }
                    qITest.AddTest(GRQ_cap, true);
                    if (GRQ_ID != null)
                    {
                        GRQ_id.UpdateTestDesc("GRQ/id data packet is observed at " + StaticHelpers.FormatTime(GRQ_ID.dStartTime, Units.MICRO));
                        GRQ_id.UpdateTestResult(TestResult.PASS);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(GRQ_id, GRQ_ID.GlobalPktIndex, GRQ_ID.dStartTime, GRQ_ID.dStopTime);
                        qITest.AddTest(GRQ_id, true);

                        // The reply is searched for in the full capture, not only in the
                        // negotiation phase.
                        QIMsg PT_ID_rev = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQ_ID);
                        if (PT_ID_rev != null)
                        {
                            if (PT_ID_rev.msgType == MsgType.Identification)
                            {
                                QIMsgElement major_decode = ObjComm.objhelper.GetQIdecodedElement(PT_ID_rev.iMsgElements, MsgDecodedEnum.Major_Version);

                                // Major must be 2 and minor 0; all three checks, including the
                                // manufacturer code below, update the same OBSGRQ_id entry in
                                // turn.
                                if (major_decode.ParamValue == 2)
                                    OBSGRQ_id.UpdateTestResult(TestResult.PASS);
                                else
                                    OBSGRQ_id.UpdateTestResult(TestResult.FAIL);
                                OBSGRQ_id.UpdateTestDesc("Major version of Power Transmitter identification packet is " + major_decode.DecodedVal.ToString() + " Expected is 2");
                                QIMsgElement minorVersion = ObjComm.objhelper.GetQIdecodedElement(PT_ID_rev.iMsgElements, MsgDecodedEnum.Minor_Version);
                                if (minorVersion.ParamValue == 0)
                                    OBSGRQ_id.UpdateTestResult(TestResult.PASS);
                                else
                                    OBSGRQ_id.UpdateTestResult(TestResult.FAIL);
                                OBSGRQ_id.UpdateTestDesc("Minor version of Power Transmitter identification packet is " + minorVersion.DecodedVal.ToString() + " Expected is 0");

                                QIMsgElement PTMC = ObjComm.objhelper.GetQIdecodedElement(PT_ID_rev.iMsgElements, MsgDecodedEnum.Manufacture_Code);
                                // The manufacturer code expected from the ESDF configuration, read
                                // as text.
                                string SdfPTMCVal = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.TX_MANUFACTURER);
                                // An empty configured value makes the response inconclusive
                                // without any comparison or timing mapping.
                                if (SdfPTMCVal != "")
                                {
                                    // Hex parse after removing "0x": for example "0x1A" gives 26.
                                    // Text that is not hex throws, and the catch below adds a
                                    // failed response result.
                                    Int32 decimalNum = Convert.ToInt32(SdfPTMCVal.Replace("0x", ""), 16);
                                    if (decimalNum == PTMC.ParamValue)
                                    {
                                        OBSGRQ_id.UpdateTestResult(TestResult.PASS);
                                        OBSGRQ_id.UpdateTestDesc(" Manufacturer code in the Identification data packet and the self declaration form are equal");
                                    }
                                    else
                                    {
                                        OBSGRQ_id.UpdateTestResult(TestResult.FAIL);
                                        OBSGRQ_id.UpdateTestDesc("Manufacturer code in the Identification data packet and the self declaration form are different");
                                    }
                                    // Timing is mapped only when a manufacturer code was compared.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(OBSGRQ_id, PT_ID_rev.GlobalPktIndex, PT_ID_rev.dStartTime, PT_ID_rev.dStopTime);
                                }
                                else
                                {
                                    OBSGRQ_id.UpdateTestResult(TestResult.InconclusiveWithERR);
                                    OBSGRQ_id.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase");
                                }
                                qITest.AddTest(OBSGRQ_id, true);
                            }
                            else
                            {
                                // Any reply type other than Identification fails, and its enum
                                // description is shown in the text.
                                OBSGRQ_id.UpdateTestResult(TestResult.FAIL);
                                OBSGRQ_id.UpdateTestDesc("Observed Response for GRQ PT-ID data packet is " + EnumHelper.GetEnumDescription(PT_ID_rev.msgType, true) + ", Expected response is Power Transmitter identification packet");

                                qITest.AddTest(OBSGRQ_id, true);
                            }
                        }
                        else
                        {
                            OBSGRQ_id.UpdateTestResult(TestResult.InconclusiveWithERR);
                            OBSGRQ_id.UpdateTestDesc("No response is logged for GRQ/id packet, Verify the setup and rerun.");
                            qITest.AddTest(OBSGRQ_id, true);
                        }
                    }
                    else
                    {
                        GRQ_id.UpdateTestResult(TestResult.InconclusiveWithERR);
                        GRQ_id.UpdateTestDesc("Could not find GRQ/id packet");
                        qITest.AddTest(GRQ_id, true);
                    }
                }
                else
                {
                    // Reached when no phase holds a GRQ/id, so the text refers to that packet.
                    NegoPhase.UpdateTestResult(TestResult.InconclusiveWithERR);
                    NegoPhase.UpdateTestDesc("Could not find GRQ/id packet");
                    qITest.AddTest(NegoPhase, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                QITestResult OBSGRQ_idError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/id packet", 5);
                OBSGRQ_idError.UpdateTestResult(TestResult.FAIL);
                OBSGRQ_idError.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun");
                qITest.AddTest(OBSGRQ_idError, true);
            }
            return PTX_AddAnalysis;
        }
        #region Helpers

        /// <summary>
        /// A single frame tells waitforvalidMsgs to wait for the tester's General_Request, with
        /// prompts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgLst = new List<StatusMessageElement>();
            StatusMessageElement Frame_1 = new StatusMessageElement(MsgType.General_Request, false, 1);
            Frame_1.strReceivedExpData = "Tester sent GRQ/ID data packet.";
            Frame_1.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            StsMsgLst.Add(Frame_1);
            return new StatusMessage(StsMsgLst, 1);
        }
        #endregion
    }
}
