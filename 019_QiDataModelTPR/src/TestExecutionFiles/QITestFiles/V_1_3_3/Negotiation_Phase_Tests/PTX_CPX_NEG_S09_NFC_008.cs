/*
 * Runs and scores a negotiation-phase check for a transmitter whose ESDF configuration declares
 * NFC object protection. ExecuteTestcase has the operator place the coil with NFC-A and NFC-B
 * reference tags. It then moves the tester onto the pad, waits for the GRQ/XCAP exchange that
 * AddStatusMsgs describes, and stores the captured messages as one validation helper. ValidateTest
 * later passes that first helper to ValidateSubTest, which adds up to six sub-results: GRQ/CAP
 * absence, the XCAP reply, and the reply's reserved bits, TPS, TDE and TDS. Without the ESDF flag
 * the case is marked NA and nothing is captured.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PTX_CPX_NEG_S09_NFC_008 : TCExecutionAbstract
    {
        /// <summary>
        /// The service opened at the start is stopped at the end on both the supported and the NA
        /// paths, so an early return between them would skip Stop_Service.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId.ToString());


            bool bNFCObjectProtection;
            // The lookup must succeed and the value must be true, so a missing ESDF entry is
            // handled like an unsupported feature and leads to NA.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.NFCObjectProtectionSupport_131, out bNFCObjectProtection) && bNFCObjectProtection) // Check For NFC Objects
            {
                // When the case is not selected, no messages are captured and no result is set
                // here, so ValidateTest later finds no helper and reports INCOMPLETE rather than
                // NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3();
                    // The tester starts on the table with the PRU_Mod coil, and the tag setup
                    // below happens before it is put on the pad.
                    ObjComm.Pol_UserInteractions(TestAction.OnTable, CoilType.PRU_Mod);

                    ObjComm.WaitFor(500);

                    // This prompt sits between the table and pad steps, so the tags are placed
                    // before the NFC_TagDetection_C2 coil is put on the BSUT.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A & NFC-B Reference Tags centred with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); // User Interaction  

                    ObjComm.Pol_UserInteractions(TestAction.OnPad, CoilType.NFC_TagDetection_C2, false);
                    // The wait uses the two-step status list from AddStatusMsgs and the two-minute
                    // timing parameter; the 10 and the update count are passed through as they
                    // stand.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Whatever was captured is stored, even if the wait ended without both
                    // messages, and ValidateSubTest then works out what is missing; ValidateTest
                    // reads only this first helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.NFC_TagDetection_C2));

                }
            }
            else
            {
                // Setting NA here is what stops ValidateTest from turning the result into
                // INCOMPLETE, because no helper is added on this path.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }

        /// <summary>
        /// ExecuteTestcase must run first, because this method reads the helper list that it fills.
        /// </summary>
        public override bool ValidateTest()
        {
             bool ret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Reached with an empty helper list: an NA verdict is kept, and any other state,
                // such as a case that was not selected, becomes INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

          /// <summary>
          /// The checks form a chain in which each later sub-result is built only if the earlier
          /// step succeeded, and each QITestResult gets its own index from 0 to 5.
          /// </summary>
          public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
                    {
                        QITestResult qt_Exp_GRQRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Replace GRQ/CAP with GRQ/XCAP", 0);
                        QITestResult qt_Exp_XCAPRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for GRQ/XCAP", 1);
                        QITestResult qt_Exp_XCAP_Reserved = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved bits in XCAP", 2);
                        QITestResult qt_Exp_XCAP_TPS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPS in XCAP", 3);
                        QITestResult qt_Exp_XCAP_TDE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDE in XCAP", 4);
                        QITestResult qt_Exp_XCAP_TDS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDS in XCAP", 5);


                        // List.Find returns the first GRQ whose first element is 49, which this
                        // method reports as GRQ/CAP; a GRQ with an empty element list would throw
                        // here and land in the catch below.
                        QIMsg objGRQ_CAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GRQ_28 && x.iMsgElements[0].ParamValue == 49);
                        // The first sub-result passes on the absence of GRQ/CAP alone. If GRQ/CAP
                        // is seen, that sub-result is INCOMPLETE with the packet's timing, and all
                        // remaining checks are skipped.
                        if (objGRQ_CAP == null)
                        {
                            qt_Exp_GRQRes.UpdateTestResult(TestResult.PASS);
                            qt_Exp_GRQRes.UpdateTestDesc(string.Format("GRQ/CAP is replaced with GRQ/XCAP"));
                            qITest.AddTest(qt_Exp_GRQRes);

                            // The value 50 selects the request reported as GRQ/XCAP, again taking
                            // the first match in capture order.
                            QIMsg objGRQ_XCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GRQ_28 && x.iMsgElements[0].ParamValue == 50);
                            if (objGRQ_XCAP != null)
                            {

                                qt_Exp_XCAPRes.UpdateTestDesc(string.Format("Tester sent GRQ/XCAP packet at " + objGRQ_XCAP.dStartTime.FormatTime(Units.mSec)));

                                // The helper looks up the reply to this request. A reply of
                                // another type is still returned and is scored FAIL below, while
                                // no reply at all gives null.
                                QIMsg objMsgXCAP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objGRQ_XCAP, MsgDecodedEnum.XCAP);
                                if (objMsgXCAP != null)
                                {
                                    if (objMsgXCAP.msgType == MsgType.XCAP_65330)
                                    {

                                        qt_Exp_XCAPRes.UpdateTestResult(TestResult.PASS);
                                        qt_Exp_XCAPRes.UpdateTestDesc(string.Format("Response received for GRQ/XCAP packet is XCAP at " + objMsgXCAP.dStartTime.FormatTime(Units.mSec)));



                                        // The field checks run only when the reply really is XCAP,
                                        // so a FAIL or INCOMPLETE reply leaves the reserved, TPS,
                                        // TDE and TDS sub-results out of the report.
                                        ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qt_Exp_XCAP_Reserved, objMsgXCAP, 0);
                                        qITest.AddTest(qt_Exp_XCAP_Reserved);

                                        // Only the final argument changes between the field
                                        // checks, and the leading -1 values are passed as they
                                        // stand.
                                        ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TPS, objMsgXCAP, -1, 1);
                                        qITest.AddTest(qt_Exp_XCAP_TPS);

                                        // The TagFound element selects the values checked for TDE
                                        // and TDS. With TagFound equal to 1, TDE is checked
                                        // against 1 and TDS against 2; if the element is missing
                                        // or holds any other value, both are checked against 0.
                                        QIMsgElement objTagFound = ObjComm.objhelper.GetQIdecodedElement(objMsgXCAP.iMsgElements, MsgDecodedEnum.TagFound);
                                        if (objTagFound != null && objTagFound.ParamValue == 1)
                                        {
                                            ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TDE, objMsgXCAP, -1, -1, 1);
                                            qITest.AddTest(qt_Exp_XCAP_TDE);

                                            ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TDS, objMsgXCAP, -1, -1, -1, 2);
                                            qITest.AddTest(qt_Exp_XCAP_TDS);
                                        }
                                        else
                                        {
                                            ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TDE, objMsgXCAP, -1, -1, 0);
                                            qITest.AddTest(qt_Exp_XCAP_TDE);

                                            ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TDS, objMsgXCAP, -1, -1, -1, 0);
                                            qITest.AddTest(qt_Exp_XCAP_TDS);
                                        }
                                    }
                                    else
                                    {
                                        qt_Exp_XCAPRes.UpdateTestResult(TestResult.FAIL);
                                        qt_Exp_XCAPRes.UpdateTestDesc(string.Format("XCAP Response is not received for GRQ/XCAP packet at " + objGRQ_XCAP.dStartTime.FormatTime(Units.mSec)));
                                    }
                                    // Timing is mapped from the reply for both PASS and FAIL, and
                                    // this sub-result is added after the field checks, so it comes
                                    // last in the list.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt_Exp_XCAPRes, objMsgXCAP.GlobalPktIndex, objMsgXCAP.dStartTime, objMsgXCAP.dStopTime);
                                    qITest.AddTest(qt_Exp_XCAPRes);
                                }
                                else
                                {
                                    qt_Exp_XCAPRes.UpdateTestResult(TestResult.INCOMPLETE);
                                    qt_Exp_XCAPRes.UpdateTestDesc(string.Format("No Response received for GRQ/XCAP packet at " + objGRQ_XCAP.dStartTime.FormatTime(Units.mSec)));

                                    // With no reply, the timing is taken from the GRQ/XCAP request
                                    // instead.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt_Exp_XCAPRes, objGRQ_XCAP.GlobalPktIndex, objGRQ_XCAP.dStartTime, objGRQ_XCAP.dStopTime);
                                    qITest.AddTest(qt_Exp_XCAPRes);
                                }
                            }
                            else
                            {
                                // With no GRQ/XCAP request there is no packet to map timing from,
                                // and the verdict is INCOMPLETE rather than FAIL.
                                qt_Exp_XCAPRes.UpdateTestResult(TestResult.INCOMPLETE);
                                qt_Exp_XCAPRes.UpdateTestDesc(string.Format("Tester failed to send GRQ/XCAP packet"));
                                qITest.AddTest(qt_Exp_XCAPRes);
                            }
                        }
                        else
                        {
                            qt_Exp_GRQRes.UpdateTestResult(TestResult.INCOMPLETE);
                            qt_Exp_GRQRes.UpdateTestDesc(string.Format("GRQ/CAP is observed at " + objGRQ_CAP.dStartTime.FormatTime(Units.mSec)));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qt_Exp_GRQRes, objGRQ_CAP.GlobalPktIndex, objGRQ_CAP.dStartTime, objGRQ_CAP.dStopTime);
                            qITest.AddTest(qt_Exp_GRQRes);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception is only logged, under the ValidateTest label, and
                        // sub-results added before it stay in qITest.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_0, testCase.TestId + " --> ValidateTest()" + ex);
                    }

                    return ret;
        }
            
       /// <summary>
       /// Builds the progress list that waitforvalidMsgs watches: the GRQ request numbered 1, then
       /// the XCAP reply numbered 2, both decoded as XCAP. The 2 passed to StatusMessage matches
       /// the two records added.
       /// </summary>
       public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qIMsgStatusRecords = new List<StatusMessageElement>();
            StatusMessageElement objGetTransRange = new StatusMessageElement(MsgType.GRQ_28, false, 1, MsgDecodedEnum.XCAP);
            objGetTransRange.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            objGetTransRange.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            qIMsgStatusRecords.Add(objGetTransRange);


            StatusMessageElement objGetTransRangeResp = new StatusMessageElement(MsgType.XCAP_65330, false, 2, MsgDecodedEnum.XCAP);
            objGetTransRangeResp.strReceivedExpData = "BSUT sent XCAP packet.";
            objGetTransRangeResp.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            qIMsgStatusRecords.Add(objGetTransRangeResp);


            StatusMessage objStatusMessage = new StatusMessage(qIMsgStatusRecords, 2);

            return objStatusMessage;
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }

    }
}
