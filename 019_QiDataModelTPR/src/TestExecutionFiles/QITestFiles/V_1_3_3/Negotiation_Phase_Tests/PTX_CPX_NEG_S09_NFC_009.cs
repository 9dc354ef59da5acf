/*
 * Runs and scores a negotiation-phase check for a transmitter whose ESDF configuration declares
 * NFC object protection, using NFC-B and NFC-F reference tags placed with the coil.
 * ExecuteTestcase prompts the operator, moves the tester from the table to the pad, waits for the
 * GRQ/XCAP exchange listed by AddStatusMsgs, and stores the captured messages as one validation
 * helper. ValidateTest passes that first helper to ValidateSubTest. ValidateSubTest records up to
 * six sub-results: GRQ/CAP absence, the XCAP reply, and the reply's reserved bits, TPS, TDE and
 * TDS. If the ESDF flag is absent or false, the case is marked NA and no capture happens.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PTX_CPX_NEG_S09_NFC_009 : TCExecutionAbstract
    {
        /// <summary>
        /// The service started here is stopped at the end on every path through the method, so an
        /// early return between the two calls would skip Stop_Service.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId.ToString());


            bool bNFCObjectProtection;
            // The lookup has to succeed and the value has to be true, so a missing ESDF entry
            // counts as unsupported and leads to NA.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.NFCObjectProtectionSupport_131, out bNFCObjectProtection) && bNFCObjectProtection) // Check For NFC Objects
            {
                // An unselected case captures nothing and sets no result, so ValidateTest later
                // reports it as INCOMPLETE, not NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3();
                    // The tester begins on the table with the PRU_Mod coil, and the tags are
                    // placed before it is moved onto the pad.
                    ObjComm.Pol_UserInteractions(TestAction.OnTable, CoilType.PRU_Mod);

                    ObjComm.WaitFor(500);

                    // This prompt comes between the table and pad steps so the operator places the
                    // tags before the NFC_TagDetection_C2 coil goes onto the BSUT.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-B & NFC-F Reference Tags centred with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk); // User Interaction   

                    ObjComm.Pol_UserInteractions(TestAction.OnPad, CoilType.NFC_TagDetection_C2, false);
                    // The wait tracks the two records from AddStatusMsgs against the two-minute
                    // timing parameter; the 10 and the update count are passed as they stand.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The capture is stored whether or not both messages arrived, and
                    // ValidateSubTest decides what is missing; ValidateTest uses only this first
                    // helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.NFC_TagDetection_C2));

                }
            }
            else
            {
                // This NA is what keeps ValidateTest from replacing the result with INCOMPLETE,
                // since no helper is added here.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }

        /// <summary>
        /// Depends on ExecuteTestcase having filled the helper list first.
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
                // Reached with an empty helper list: NA is kept, and anything else, such as an
                // unselected case, becomes INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

          /// <summary>
          /// Each later sub-result is built only when the earlier step succeeded, and the integers
          /// 0 to 5 give each QITestResult its own index.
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
                        // method reports as GRQ/CAP; a GRQ with no elements would throw here and
                        // be caught below.
                        QIMsg objGRQ_CAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GRQ_28 && x.iMsgElements[0].ParamValue == 49);
                        // The first sub-result passes simply because GRQ/CAP is absent. If GRQ/CAP
                        // is present, that sub-result is INCOMPLETE with the packet's timing and
                        // nothing else is checked.
                        if (objGRQ_CAP == null)
                        {
                            qt_Exp_GRQRes.UpdateTestResult(TestResult.PASS);
                            qt_Exp_GRQRes.UpdateTestDesc(string.Format("GRQ/CAP is replaced with GRQ/XCAP"));
                            qITest.AddTest(qt_Exp_GRQRes);

                            // The value 50 picks the request reported as GRQ/XCAP, taking the
                            // first match in capture order.
                            QIMsg objGRQ_XCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GRQ_28 && x.iMsgElements[0].ParamValue == 50);
                            if (objGRQ_XCAP != null)
                            {

                                qt_Exp_XCAPRes.UpdateTestDesc(string.Format("Tester sent GRQ/XCAP packet at " + objGRQ_XCAP.dStartTime.FormatTime(Units.mSec)));

                                // A reply of any type is returned here and a non-XCAP one is
                                // scored FAIL below; no reply at all yields null and INCOMPLETE.
                                QIMsg objMsgXCAP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objGRQ_XCAP, MsgDecodedEnum.XCAP);
                                if (objMsgXCAP != null)
                                {
                                    if (objMsgXCAP.msgType == MsgType.XCAP_65330)
                                    {

                                        qt_Exp_XCAPRes.UpdateTestResult(TestResult.PASS);
                                        qt_Exp_XCAPRes.UpdateTestDesc(string.Format("Response received for GRQ/XCAP packet is XCAP at " + objMsgXCAP.dStartTime.FormatTime(Units.mSec)));



                                        // The reserved, TPS, TDE and TDS sub-results exist only
                                        // when the reply is XCAP, and they are omitted on FAIL or
                                        // INCOMPLETE.
                                        ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qt_Exp_XCAP_Reserved, objMsgXCAP, 0);
                                        qITest.AddTest(qt_Exp_XCAP_Reserved);

                                        // The field checks differ only in their last argument, and
                                        // the leading -1 values are passed unchanged.
                                        ObjComm.objhelper.VerifyXCAP(qt_Exp_XCAP_TPS, objMsgXCAP, -1, 1);
                                        qITest.AddTest(qt_Exp_XCAP_TPS);

                                        // TagFound equal to 1 means TDE is checked against 1 and
                                        // TDS against 2; a missing TagFound element or any other
                                        // value checks both against 0.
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
                                    // Timing comes from the reply for PASS and FAIL alike, and
                                    // this sub-result is added after the field checks, so it is
                                    // last.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt_Exp_XCAPRes, objMsgXCAP.GlobalPktIndex, objMsgXCAP.dStartTime, objMsgXCAP.dStopTime);
                                    qITest.AddTest(qt_Exp_XCAPRes);
                                }
                                else
                                {
                                    qt_Exp_XCAPRes.UpdateTestResult(TestResult.INCOMPLETE);
                                    qt_Exp_XCAPRes.UpdateTestDesc(string.Format("No Response received for GRQ/XCAP packet at " + objGRQ_XCAP.dStartTime.FormatTime(Units.mSec)));

                                    // Without a reply, the timing is taken from the GRQ/XCAP
                                    // request.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt_Exp_XCAPRes, objGRQ_XCAP.GlobalPktIndex, objGRQ_XCAP.dStartTime, objGRQ_XCAP.dStopTime);
                                    qITest.AddTest(qt_Exp_XCAPRes);
                                }
                            }
                            else
                            {
                                // A missing GRQ/XCAP request is INCOMPLETE rather than FAIL, and
                                // there is no packet whose timing could be mapped.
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
                        // Exceptions are only logged, labelled as ValidateTest, and sub-results
                        // added earlier remain in qITest.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_0, testCase.TestId + " --> ValidateTest()" + ex);
                    }

                    return ret;
        }
            
        /// <summary>
        /// Supplies the progress list that waitforvalidMsgs follows: the GRQ request numbered 1,
        /// then the XCAP reply numbered 2, both decoded as XCAP, with a count of 2 matching the
        /// records added.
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
