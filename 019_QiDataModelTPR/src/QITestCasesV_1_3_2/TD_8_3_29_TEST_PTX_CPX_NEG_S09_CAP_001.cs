/*
 * Runs one tester-driven check of a power transmitter's capability reply and grades it field by
 * field. ExecuteTestcase goes ahead only when QIHelper.PotentialPowerValue is 5, 8, 12 or 15. It
 * starts the tester service, takes the user through coil insert and removal, waits for the packets
 * listed by AddStatusMsgs and stores the captured messages in qIvalidationhelpers. ValidateTest
 * must run afterwards: it reads the first stored helper, finds the negotiation phase and the
 * Configuration message whose Type is 49, locates the transmitter's reply and adds one sub-result
 * per checked field to the test's result object. The form values in QIHelper.objgetCap supply the
 * expected AR, WPID and NRS bits.
 */
using System;
using System.Security.AccessControl;
using System.Windows.Forms;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
using LordeLix;
using QiDataModelTPR.QITestCases;

using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_29_TEST_PTX_CPX_NEG_S09_CAP_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_3_29_TEST_PTX_CPX_NEG_S09_CAP_001()
        {
            // The comm object comes from the static QI_TesterCommCfg.GetTesterCommCfgObject call,
            // and the ObjComm setter can replace it. Every tester call in ExecuteTestcase and
            // every message lookup in ValidateTest goes through this one object and its objhelper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            Boolean ret = false;

            // Only these four declared potential load powers make the case applicable. Any other
            // value skips the tester entirely and marks the case STATUS_NA with an explanatory
            // description, which ValidateTest later turns into STATUS_TEST_EXCLUDED.
            if (QIHelper.PotentialPowerValue == 15 || QIHelper.PotentialPowerValue == 5 || QIHelper.PotentialPowerValue == 12 || QIHelper.PotentialPowerValue == 8)
            {

                // Start_Service and Stop_Service bracket the capture, and Stop_Service at the end
                // runs whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId, isubsample: 223);

                // When the case is not selected, no helper is added here, so ValidateTest finds
                // the list empty and reports STATUS_INCONCLUSIVE.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(29, CoilType.TX2, SectionID.GRQ, false, true, null, false, -1, true, 0, false, false, -1);
                    // The user first inserts the coil and waits for setup configuration (passed
                    // with TX1), then removes it and waits for negotiation to start (passed with
                    // TX2); the capture and the coil recorded with it use TX2.
                    ObjComm.Pol_UserInteractions(TestAction.ColInsertAndWaitForSetupConfig, CoilType.TX1, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ColRemoveAndWaitForNegStart, CoilType.TX2, true, true);
                    // Waits on the packets described by AddStatusMsgs. The messages gathered are
                    // then read through Getupdatedmsgs and stored with the RECOMMENDED subtest and
                    // the TX2 coil, and they form ValidateTest's only input.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Adding validation parameter
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RECOMMENDED, CoilType.TX2));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.STATUS_NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP and EPP5  PTx having potential load power set to either 5 W, 8 W, 12 W, or 15 W)", -1);
            }

            // ret is never changed, so every path returns false; the outcome is carried by the
            // TestResultObject and by qIvalidationhelpers instead.
            return ret;
        }
        public Boolean ValidateTest()
        {
            Boolean ret = false;
            // There are three outcomes. With captured data, the detailed check runs and the
            // accumulated result is re-applied through UpdateTestResult. With a STATUS_NA left by
            // ExecuteTestcase, the case becomes STATUS_TEST_EXCLUDED by direct assignment rather
            // than through UpdateTestResult. Otherwise nothing was captured and the case is
            // inconclusive. Only the first helper in the list is ever validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testObj.TestResultObject.TestResult == TestResult.STATUS_NA)
            {
                testObj.TestResultObject.TestResult = TestResult.STATUS_TEST_EXCLUDED;
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return ret;
        }
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;
            try
            {

                // Each sub-result gets a fixed title and a number from 2 to 12. They are created
                // up front but added to qITest only on the branch that sets their status, so an
                // early miss adds fewer rows.
                QiDataResultsModel.QITestResult test_negotiationPhase = new QITestResult("TD_8_3_29 : Verify Negotiation Phase", 2);
                QiDataResultsModel.QITestResult test_GRQCAP = new QITestResult("TD_8_3_29 : Verify GRQ/CAP packet", 3);
                QiDataResultsModel.QITestResult test_NegotiableLoadPower = new QITestResult("TD_8_3_29 : Validate Negotiable Load power in GRQ/CAP packet", 4);
                QiDataResultsModel.QITestResult test_PotentialLoadPower = new QITestResult("TD_8_3_29 : Validate Potential Load Power in GRQ/CAP packet", 5);
                QiDataResultsModel.QITestResult test_Negotiable_Potnetial_Comp = new QITestResult("TD_8_3_29 : Check Potential Load > Negotiable Load", 6);
                QiDataResultsModel.QITestResult test_StatedPotnetialLoad = new QITestResult("TD_8_3_29 : Check Potential Load Power", 7);
                QiDataResultsModel.QITestResult test_AR = new QITestResult("TD_8_3_29 : Validate AR bit", 8);
                QiDataResultsModel.QITestResult test_OB = new QITestResult("TD_8_3_29 : Validate OB bit", 9);
                QiDataResultsModel.QITestResult test_WPID = new QITestResult("TD_8_3_29 : Validate WPID bit", 10);
                QiDataResultsModel.QITestResult test_NRS = new QITestResult("TD_8_3_29 : Validate NRS bit", 11);
                QiDataResultsModel.QITestResult test_ReserBits = new QITestResult("TD_8_3_29 : Validate Reserved bits", 12);

                // Looks through the captured phases for the negotiation phase that holds a
                // Configuration message with value 49. If none is found, only the negotiation row
                // is added, marked inconclusive.
                QIPhaseControl qIPhaseControlNeg = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Configuration, 49);

                if (qIPhaseControlNeg != null)
                {
                    test_negotiationPhase.UpdateTestResult(TestResult.STATUS_PASS);
                    qITest.AddTest(test_negotiationPhase, true);

                    // The same value 49 picks the message itself out of that phase. Its packet
                    // index and start and stop times are attached to the row so the report can
                    // point at that packet.
                    QIMsg qIMsg_GRQCAP = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlNeg.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Type, 49);

                    if (qIMsg_GRQCAP != null)
                    {
                        test_GRQCAP.UpdateTestResult(TestResult.STATUS_PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_GRQCAP, qIMsg_GRQCAP.GlobalPktIndex, qIMsg_GRQCAP.dStartTime, qIMsg_GRQCAP.dStopTime);
                    }
                    else
                    {
                        test_GRQCAP.UpdateTestResult(TestResult.STATUS_FAIL);
                        test_GRQCAP.UpdateTestDesc("GRQ_cap data packet is not observed.", -1);
                    }

                    qITest.AddTest(test_GRQCAP, true);

                    if (qIMsg_GRQCAP != null)
                    {
                        // GetQImessageResponse searches the whole captured list, not only the
                        // negotiation phase, for the reply to the GRQ/cap message. Only a
                        // COIL_POWER_PTC_CAPABILITIES reply is graded field by field. Any other
                        // reply type adds a single failed row naming that type, and no reply adds
                        // a single inconclusive row.
                        QIMsg qIMsg_capResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg_GRQCAP, MsgDecodedEnum.RawHexData);
                        if (qIMsg_capResponse != null)
                        {
                            if (qIMsg_capResponse.msgType == MsgType.COIL_POWER_PTC_CAPABILITIES)
                            {
                                // All nine field rows point at the same capability packet, so each
                                // links to its index and timing in the report.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_NegotiableLoadPower, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_PotentialLoadPower, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_Negotiable_Potnetial_Comp, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_StatedPotnetialLoad, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_AR, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_OB, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_WPID, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_NRS, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_ReserBits, qIMsg_capResponse.GlobalPktIndex, qIMsg_capResponse.dStartTime, qIMsg_capResponse.dStopTime);



                                QIMsgElement decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.Negotiable_Load_Power);
                                // The Negotiable Load Power ParamValue passes only for 10, 16, 24
                                // or 30. The description reports DecodedVal, not ParamValue. The
                                // Potential Load Power check below uses the same four accepted
                                // values.
                                if (decodedelem.ParamValue == 10 || decodedelem.ParamValue == 16 || decodedelem.ParamValue == 24 ||
                                    decodedelem.ParamValue == 30)
                                    test_NegotiableLoadPower.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_NegotiableLoadPower.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_NegotiableLoadPower.UpdateTestDesc("Negotiable Load Power of Power Transmitter Capability packet is " + decodedelem.DecodedVal);

                                QIMsgElement pLoadelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.LoadPOWER);
                                if (pLoadelem.ParamValue == 10 || pLoadelem.ParamValue == 16 || pLoadelem.ParamValue == 24 ||
                                pLoadelem.ParamValue == 30)
                                    test_PotentialLoadPower.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_PotentialLoadPower.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_PotentialLoadPower.UpdateTestDesc("Potential Load Power of Power Transmitter Capability packet is " + pLoadelem.DecodedVal);




                                // Only a strictly larger negotiable value fails, so equal values
                                // pass. For example, decoded values 24 and 24 pass, while a
                                // negotiable 30 against a potential 24 fails.
                                if (decodedelem.DecodedVal > pLoadelem.DecodedVal)
                                {
                                    test_Negotiable_Potnetial_Comp.UpdateTestResult(TestResult.STATUS_FAIL);
                                    test_Negotiable_Potnetial_Comp.UpdateTestDesc("The Potential Load Power is Lesser than or equal to the Negotiable Load Power");
                                }
                                else
                                {
                                    test_Negotiable_Potnetial_Comp.UpdateTestResult(TestResult.STATUS_PASS);
                                    test_Negotiable_Potnetial_Comp.UpdateTestDesc("The Potential Load Power is greater than or equal to the Negotiable Load Power.");
                                }

                                // The decoded potential load power is halved before it is compared
                                // with the declared watts. For example, a decoded 30 matches a
                                // declared 15 and a decoded 24 matches 12. The description prints
                                // the same halved figure.
                                if ((pLoadelem.DecodedVal / 2) == QIHelper.PotentialPowerValue)
                                    test_StatedPotnetialLoad.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_StatedPotnetialLoad.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_StatedPotnetialLoad.UpdateTestDesc("Measured Potential Load Power: " + (pLoadelem.DecodedVal / 2) + "W, Listed on Self-Declaration Form is: " + QIHelper.PotentialPowerValue + "W");



                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.TxAR);
                                // AR, WPID and NRS are each compared with a form boolean mapped to
                                // 1 for true and 0 for false, so a form value of true needs
                                // ParamValue 1. AR is compared with QIHelper.objgetCap.AI. The
                                // descriptions show DecodedVal 1 as True and anything else as
                                // False.
                                if ((decodedelem.ParamValue == (QIHelper.objgetCap.AI == true ? 1 : 0)))
                                    test_AR.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_AR.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_AR.UpdateTestDesc("AR of Power Transmitter Capability packet is " + (decodedelem.DecodedVal == 1 ? "True" : "False") + ", Listed on Self-Declaration Form is: " + QIHelper.objgetCap.AI);

                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.TxOF);
                                // Out of Band must be 0 whatever the form says.
                                if (decodedelem.ParamValue == 0)
                                    test_OB.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_OB.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_OB.UpdateTestDesc("Out of Band of Power Transmitter Capability packet is " + decodedelem.DecodedVal + ", Expected is 0");

                                // The WPID row is graded from the PRODUCTINFO element of the
                                // capability packet.
                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.PRODUCTINFO);
                                if ((decodedelem.ParamValue == (QIHelper.objgetCap.wpid == true ? 1 : 0)))
                                    test_WPID.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_WPID.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_WPID.UpdateTestDesc("WPID of Power Transmitter Capability packet is " + (decodedelem.DecodedVal == 1 ? "True" : "False") + ", Listed on Self-Declaration Form is: " + QIHelper.objgetCap.wpid);



                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.NRS);
                                if ((decodedelem.ParamValue == (QIHelper.objgetCap.NRS == true ? 1 : 0)))
                                    test_NRS.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_NRS.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_NRS.UpdateTestDesc("NRS of Power Transmitter Capability packet is " + (decodedelem.DecodedVal == 1 ? "True" : "False") + ", Listed on Self-Declaration Form is: " + QIHelper.objgetCap.NRS);



                                // Reserved_1 and Reserved_2 are both graded onto the single
                                // test_ReserBits row, Reserved_1 first. Each must be 0, and the
                                // row's status and description are set once for each.
                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.Reserved_1);
                                if (decodedelem.ParamValue == 0)
                                    test_ReserBits.UpdateTestResult(TestResult.STATUS_PASS);
                                else
                                    test_ReserBits.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_ReserBits.UpdateTestDesc("Bits b6 and b7 of byte B0 of Power Transmitter capability packet is " + decodedelem.DecodedVal + " Expected is 0");

                                decodedelem = ObjComm.objhelper.GetQIdecodedElement(qIMsg_capResponse.iMsgElements, MsgDecodedEnum.Reserved_2);
                                if (decodedelem.ParamValue == 0) test_ReserBits.UpdateTestResult(TestResult.STATUS_PASS);
                                else test_ReserBits.UpdateTestResult(TestResult.STATUS_FAIL);
                                test_ReserBits.UpdateTestDesc("Reserved bits of Power Transmitter Capability packet is " + decodedelem.DecodedVal + ", Expected is 0");

                                // The nine field rows are added only after every check has run, in
                                // this fixed order. An exception in any check skips all of them.
                                qITest.AddTest(test_NegotiableLoadPower, true);
                                qITest.AddTest(test_PotentialLoadPower, true);
                                qITest.AddTest(test_Negotiable_Potnetial_Comp, true);
                                qITest.AddTest(test_StatedPotnetialLoad, true);
                                qITest.AddTest(test_AR, true);
                                qITest.AddTest(test_OB, true);
                                qITest.AddTest(test_WPID, true);
                                qITest.AddTest(test_NRS, true);
                                qITest.AddTest(test_ReserBits, true);

                            }
                            else
                            {
                                test_NegotiableLoadPower.UpdateTestDesc("Received response for GRQ/cap packet is " + qIMsg_capResponse.msgType);
                                test_NegotiableLoadPower.UpdateTestResult(TestResult.STATUS_FAIL);
                                qITest.AddTest(test_NegotiableLoadPower, true);
                            }

                        }
                        else
                        {
                            test_NegotiableLoadPower.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                            test_NegotiableLoadPower.UpdateTestDesc("No response is logged for GRQ_cap packet, Verify the setup and rerun.", -1);
                            qITest.AddTest(test_NegotiableLoadPower, true);
                        }
                    }
                    else
                    {
                        // Reached when GetExpectedQIMessage found no value-49 message in the
                        // phase. In that case the GRQ/cap row has already been added as failed
                        // above.
                        test_NegotiableLoadPower.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                        test_NegotiableLoadPower.UpdateTestDesc("Tester unable to send GRQ_cap packet, Verify the setup and rerun.", -1);
                        qITest.AddTest(test_NegotiableLoadPower, true);
                    }


                }
                else
                {
                    test_negotiationPhase.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                    test_negotiationPhase.UpdateTestDesc("Could not find GRQ/cap packet", -1);
                    qITest.AddTest(test_negotiationPhase, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception is only written to the debug log and then swallowed. Rows added
                // before it stay in qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Builds the list of packets the wait in ExecuteTestcase looks for: a
            // CONFIGURATION_DATA packet as element 1 and a COIL_POWER_PTC_CAPABILITIES packet as
            // element 2. Each carries the text for when it has and has not yet been seen. The 2
            // passed to StatusMessage equals the number of elements.
            List<StatusMessageElement> sTMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sTMsgelem = new StatusMessageElement(MsgType.CONFIGURATION_DATA, false, 1, MsgDecodedEnum.RawHexData);
            sTMsgelem.strReceivedExpData = "Tester sent configuration data packet.";
            sTMsgelem.strNotreceivedExpData = "Tester yet to send configuraton data packet, please adjust the coil!";
            sTMsgElements.Add(sTMsgelem);

            StatusMessageElement sTMsgelem1 = new StatusMessageElement(MsgType.COIL_POWER_PTC_CAPABILITIES, false, 2, MsgDecodedEnum.RawHexData);
            sTMsgelem1.strReceivedExpData = "Tester sent PTC data packet.";
            sTMsgelem1.strNotreceivedExpData = "Tester yet to send PTC data packet, please adjust the coil!";
            sTMsgElements.Add(sTMsgelem1);

            return new StatusMessage(sTMsgElements, 2);
        }
    }
}
