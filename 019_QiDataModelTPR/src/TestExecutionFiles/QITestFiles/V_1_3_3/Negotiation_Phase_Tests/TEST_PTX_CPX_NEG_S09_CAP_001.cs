/*
 * Checks the power transmitter capability packet that the tester returns to a general request in
 * the negotiation phase. ExecuteTestcase runs a coupling sequence like the one in the case above
 * and stores the capture. ValidateTest passes the capture to ValidateSubTest, which finds the
 * negotiation phase holding the request and locates the response to that request. When the
 * response is a PTC packet, each decoded field is checked against fixed values, values read from
 * the ESDF configuration, or the transmitter design held in ptxDesign. Each check is a separate
 * numbered sub-result added to the case result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_CAP_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Read once when the object is built. The ESDF transmitter design is turned into its enum
        /// description string, which the NRS check compares with reference design descriptions.
        /// </summary>
        string ptxDesign = EnumHelper.GetEnumDescription(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<TransmitterType>(ESDFElement.TransmitterDesign));

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            var bRet = false;

            // Started before the selection check and stopped at the end either way, so an
            // unselected case still opens and closes the service.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the case for Section 9.0 of QI v1.3.3 with the resonant coil; the
                // remaining positional arguments are framework options passed as they stand.
                ObjComm.StartTestCase_V_1_3(29, CoilType.RESONANT, SectionID.SECTION_9_0,
                    false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.QIv1_3_3);

                // The operator couples the standard BSUT1 coil and then removes the resonant coil
                // before the wait for packets begins.
                ObjComm.Pol_UserInteractions(TestAction.SetCoupling, CoilType.STD_BSUT1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoupling, CoilType.RESONANT, true, true, false);

                // Passes a literal 180 in the timing position, together with the configuration and
                // PTC prompts from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest relies on this entry; an unselected case adds none.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NI, CoilType.RESONANT));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bRet;
        }

        public override bool ValidateTest()
        {
            var bRet = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, a result still at NONE becomes EXECUTED without a description.
                // Any result already set is replaced by Aborted with a rerun hint.
                if (testCase.TestResultObject.TestResult == TestResult.NONE)
                    testCase.TestResultObject.TestResult = TestResult.EXECUTED;
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return bRet;
        }

        /// <summary>
        /// Validates Sub Test 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns success/failure></returns>        
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Sub-results are numbered 2 to 12 (0x2 to 0xc); only the ones reached by the
                // branches below are added to qITest.
                var negPhaseResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 0x2);
                var grqvalidationresult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/CAP packet", 0x3);
                var negotiablecheckTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Negotiable Load power in GRQ/CAP packet", 0x4);
                var potentialLoadTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Potential Load Power in GRQ/CAP packet", 0x5);
                var compareNegandPotTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check Potential Load >= Negotiable Load", 0x6);
                var potentialCheckTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check Potential Load Power", 0x7);
                var ARTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate AR bit", 0x8);
                var OBTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate OB bit", 0x9);
                var WPIDTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate WPID bit", 0xa);
                var NRSTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate NRS bit", 0xb);
                var ReservedBitsTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Reserved bits", 0xc);

                // Finds the negotiation phase containing a general request with request value
                // 0x31. If there is none, only the phase sub-result is reported, as Aborted.
                var phaseNegotiation = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.General_Request, 0x31, MsgDecodedEnum.Request);

                if (phaseNegotiation != null)
                {
                    negPhaseResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negPhaseResult1);
                    // The same request is looked up again inside the found phase to get the packet
                    // itself, which supplies the timing and the starting point for the response.
                    var fCMsg = ObjComm.objhelper.GetExpectedQIMessage(phaseNegotiation.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Request, 0x31);

                    if (fCMsg != null)
                    {
                        grqvalidationresult.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(grqvalidationresult, fCMsg.GlobalPktIndex, fCMsg.dStartTime, fCMsg.dStopTime);
                    }
                    else
                    {
                        grqvalidationresult.UpdateTestResult(TestResult.FAIL);
                        grqvalidationresult.UpdateTestDesc("GRQ_cap data packet is not observed.");
                    }

                    qITest.AddTest(grqvalidationresult);

                    if (fCMsg != null)
                    {
                        // The response is searched in the whole capture, not only in the
                        // negotiation phase.
                        var fResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fCMsg , MsgDecodedEnum.QI_PROTOCOL);

                        if (fResponse != null)
                        {
                            // All nine field checks share the response packet's index and timing,
                            // and they are added only when the response is PTC. Any other response
                            // type is reported through the negotiable load sub-result alone, as
                            // FAIL.
                            if (fResponse.msgType == MsgType.PTC)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(negotiablecheckTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(potentialLoadTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(compareNegandPotTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(potentialCheckTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ARTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(OBTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(WPIDTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(NRSTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ReservedBitsTestResult, fResponse.GlobalPktIndex, fResponse.dStartTime, fResponse.dStopTime);

                                var powerClassElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.PC);
                                // The raw PC value must be 10, 16, 24 or 30 to pass; the
                                // description shows the decoded value in watts, not the raw value.
                                if(powerClassElement.ParamValue == 10 || 
                                    powerClassElement.ParamValue == 16 ||
                                    powerClassElement.ParamValue == 24 ||
                                    powerClassElement.ParamValue == 30)
                                    negotiablecheckTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    negotiablecheckTestResult.UpdateTestResult(TestResult.FAIL);
                                negotiablecheckTestResult.UpdateTestDesc("Negotiable Load Power of Power Transmitter Capability packet is " + powerClassElement.DecodedVal.ToString() + " W");

                                var potPowerElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.PTP);
                                // The raw PTP value is checked against the same four accepted
                                // values.
                                if(potPowerElement.ParamValue == 10 || 
                                    potPowerElement.ParamValue == 16  ||
                                    potPowerElement.ParamValue == 24 ||
                                    potPowerElement.ParamValue == 30)
                                    potentialLoadTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    potentialLoadTestResult.UpdateTestResult(TestResult.FAIL);
                                potentialLoadTestResult.UpdateTestDesc("Potential Load Power of Power Transmitter Capability packet is " + potPowerElement.DecodedVal.ToString() + " W");
                                
                                // Compares decoded values, so equal powers pass. For example, PC
                                // decoded as 15 W with PTP at 12 W gives FAIL, while 15 W and 15 W
                                // gives PASS.
                                if(powerClassElement.DecodedVal > potPowerElement.DecodedVal)
                                {
                                    compareNegandPotTestResult.UpdateTestResult(TestResult.FAIL);
                                    compareNegandPotTestResult.UpdateTestDesc("The Potential Load Power is Lesser than or equal to the Negotiable Load Power");
                                }
                                else
                                {
                                    compareNegandPotTestResult.UpdateTestResult(TestResult.PASS);
                                    compareNegandPotTestResult.UpdateTestDesc("The Potential Load Power is greater than or equal to the Negotiable Load Power.");
                                }
                                
                                // The decoded potential power must equal
                                // QIHelper.PotentialPowerValue exactly; any difference fails.
                                if(QIHelper.PotentialPowerValue != potPowerElement.DecodedVal)
                                    potentialCheckTestResult.UpdateTestResult(TestResult.FAIL);
                                else
                                    potentialCheckTestResult.UpdateTestResult(TestResult.PASS);
                                potentialCheckTestResult.UpdateTestDesc("Measured Potential Load Power: " + potPowerElement.DecodedVal.ToString() +
                                     "W, Listed on Self-Declaration Form is: " + QIHelper.PotentialPowerValue.ToString() + "W");

                                bool arBit;
                                // AR is expected to be 1 when the ESDF QIv1_2_4_support flag reads
                                // true, and 0 otherwise.
                                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.QIv1_2_4_support, out arBit);
                                var arBitElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.AR);
                                if (arBitElement.ParamValue == (arBit== true? 1:0))
                                    ARTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    ARTestResult.UpdateTestResult(TestResult.FAIL);
                                ARTestResult.UpdateTestDesc("AR of Power Transmitter Capability packet is "
                                    + arBitElement.DecodedVal.ToString() + ", Listed on Self-Declaration Form is: " + (arBit==true? "1" : "0"));

                                var OBBitElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.OB);
                                // OB must be 0 to pass.
                                if (OBBitElement.ParamValue == 0)
                                    OBTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    OBTestResult.UpdateTestResult(TestResult.FAIL);
                                OBTestResult.UpdateTestDesc("Out of Band of Power Transmitter Capability packet is "
                                    + OBBitElement.DecodedVal.ToString() + ", Expected is 0");

                                bool wpidBit;
                                // WPID is compared with the ESDF WPID flag in the same way as AR:
                                // true expects 1 and false expects 0.
                                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.WPID, out wpidBit);
                                var WPIDBitElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.WPID);
                                if (WPIDBitElement.ParamValue == (wpidBit ? 1 : 0))
                                    WPIDTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    WPIDTestResult.UpdateTestResult(TestResult.FAIL);
                                WPIDTestResult.UpdateTestDesc("WPID of Power Transmitter Capability packet is "
                                    + WPIDBitElement.DecodedVal.ToString() + ", Listed on Self-Declaration Form is: " + (wpidBit ? "1" : "0"));

                                var NRSBitElement = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.NRS);

                                // For the two reference designs named in this condition, NRS
                                // passes whatever its value; only the description records it.
                                if (ptxDesign.Equals(EnumHelper.GetEnumDescription(TransmitterType.PowerMat_TX_Low_Power_Reference_Design)) ||
                                    ptxDesign.Equals(EnumHelper.GetEnumDescription(TransmitterType.PowerMat_TX_Medium_Power_Reference_Design)))
                                {
                                    NRSTestResult.UpdateTestResult(TestResult.PASS);
                                    NRSTestResult.UpdateTestDesc("NRS of Power Transmitter Capability packet is "
                                                         + NRSBitElement.DecodedVal.ToString());
                                }
                                else
                                {
                                    // For any other design, the expected bit comes from
                                    // CheckNRSBitforPtxDesign, mapped to 1 or 0, and the decoded
                                    // NRS must match it.
                                    int NRSBit = ObjComm.objhelper.CheckNRSBitforPtxDesign(ptxDesign) ? 1 : 0;

                                    if (NRSBitElement.ParamValue == NRSBit)
                                    NRSTestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        NRSTestResult.UpdateTestResult(TestResult.FAIL);
                                    NRSTestResult.UpdateTestDesc("NRS of Power Transmitter Capability packet is "
                                        +NRSBitElement.DecodedVal.ToString() + ", As per ESDF PTx reference design NRS bit is: "+ (NRSBit==1? "1" : "0"));
                                }

                                // Both reserved fields report into the single
                                // ReservedBitsTestResult. RSRVD1 comes first and RSRVD2 second,
                                // each setting a result and a description, so the RSRVD2 update is
                                // the last one applied.
                                var RsrvdBit1 = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.RSRVD1);

                                if (RsrvdBit1.ParamValue == 0)
                                    ReservedBitsTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    ReservedBitsTestResult.UpdateTestResult(TestResult.FAIL);
                                ReservedBitsTestResult.UpdateTestDesc("Bits b6 and b7 of byte B0 of Power Transmitter capability packet is "
                                    + RsrvdBit1.DecodedVal.ToString() + " Expected is 0");

                                var RsrvdBit2 = ObjComm.objhelper.GetQIdecodedElement(fResponse.iMsgElements, MsgDecodedEnum.RSRVD2);

                                if (RsrvdBit2.ParamValue == 0)
                                    ReservedBitsTestResult.UpdateTestResult(TestResult.PASS);
                                else
                                    ReservedBitsTestResult.UpdateTestResult(TestResult.FAIL);
                                ReservedBitsTestResult.UpdateTestDesc("Reserved bits of Power Transmitter Capability packet is "
                                    + RsrvdBit2.DecodedVal.ToString() + ", Expected is 0");


                                // These nine are added in a fixed order, after every field has
                                // been decoded and judged.
                                qITest.AddTest(negotiablecheckTestResult);
                                qITest.AddTest(potentialLoadTestResult);
                                qITest.AddTest(compareNegandPotTestResult);
                                qITest.AddTest(potentialCheckTestResult);
                                qITest.AddTest(ARTestResult);
                                qITest.AddTest(OBTestResult);
                                qITest.AddTest(WPIDTestResult);
                                qITest.AddTest(NRSTestResult);
                                qITest.AddTest(ReservedBitsTestResult);
                            }
                            else
                            {
                                negotiablecheckTestResult.UpdateTestDesc("Received response for GRQ/cap packet is " + fResponse.msgType.ToString());
                                negotiablecheckTestResult.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(negotiablecheckTestResult);
                            }
                        }
                        else
                        {
                            // A request with no logged response is marked Aborted rather than
                            // FAIL.
                            negotiablecheckTestResult.UpdateTestResult(TestResult.Aborted);

                            negotiablecheckTestResult.UpdateTestDesc("No response is logged for GRQ_cap packet, Verify the setup and rerun.");

                            qITest.AddTest(negotiablecheckTestResult);
                        }
                    }
                    else
                    {
                        // Reached when the phase matched the request but the packet lookup inside
                        // it returned null; reported as Aborted.
                        negotiablecheckTestResult.UpdateTestResult(TestResult.Aborted);

                        negotiablecheckTestResult.UpdateTestDesc("Tester unable to send GRQ_cap packet, Verify the setup and rerun.");
                        
                        qITest.AddTest(negotiablecheckTestResult);
                    }
                }
                else
                {
                    negPhaseResult1.UpdateTestResult(TestResult.Aborted);

                    negPhaseResult1.UpdateTestDesc("Could not find GRQ/cap packet");

                    qITest.AddTest(negPhaseResult1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OPERATIONAL, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bRet;
        }
        /// <summary>
        /// Builds the two prompts shown while waiting, one for the configuration packet and one for
        /// the PTC packet. They are numbered 1 and 2, and 2 is given to StatusMessage along with
        /// the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ObjstatusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement strMsgs1 = new StatusMessageElement(MsgType.Configuration, false, 0x1, MsgDecodedEnum.QI_PROTOCOL);

            strMsgs1.strReceivedExpData = "Tester sent configuration data packet.";
            strMsgs1.strNotreceivedExpData = "Tester yet to send configuraton data packet, please adjust the coil!";

            ObjstatusMessageElements.Add(strMsgs1);

            StatusMessageElement strMsgs2 = new StatusMessageElement(MsgType.PTC, false, 0x2, MsgDecodedEnum.QI_PROTOCOL);

            strMsgs2.strReceivedExpData = "Tester sent PTC data packet.";
            strMsgs2.strNotreceivedExpData = "Tester yet to send PTC data packet, please adjust the coil!";

            ObjstatusMessageElements.Add(strMsgs2);

            return new StatusMessage(ObjstatusMessageElements, 2);
        }
    }
}
