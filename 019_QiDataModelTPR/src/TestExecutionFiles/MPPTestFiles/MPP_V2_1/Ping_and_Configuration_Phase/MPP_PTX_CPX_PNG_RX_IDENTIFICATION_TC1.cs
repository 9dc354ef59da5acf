/*
 * Runs one MPP ping-and-configuration compliance case on a QIA12 coil and grades the captured
 * packet trace in up to three sub-tests. ExecuteTestcase opens the service, drives the test
 * sequence and user prompts, waits for messages, and stores one QIvalidationhelper built from the
 * captured messages in the inherited qIvalidationhelpers list. ValidateTest must run afterwards,
 * because it reads only the first entry of that list. ValidateSubTest finds an identification
 * phase, checks its ID and XID packets, and then requires a removal phase directly after it. Every
 * method here returns false on every path, so outcomes are carried only by the QITestResult
 * objects.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1 : TCExecutionAbstract
    {
        #region Public_properties

        #endregion
        #region Private_variables
        #endregion
        #region Constructors

        #endregion
        #region Public_methods
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always lets validation proceed; no precondition is checked.
        /// </summary>
        public override bool PreValidationCheck()
        {
            bool ret = true;
            return ret;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is started before the selection check and stopped at the end in both
            // cases. An unselected case therefore still opens and closes it, but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This one variable supplies the coil to the sequence start, both user
                // interactions and the helper, so changing it keeps them consistent.
                CoilType testCoil = CoilType.QIA12;
                // Test case number 1 is passed with the ping/configuration negotiation phase. The
                // sibling cases in this folder differ at this call only by the number.
                ObjComm.startTestCase_MPP(1, testCoil, (MPP_TestCase_Phase)MPP_TestCase_Phase.MPP_PING_CFGPKT_NEGOTIATION);
                // The prompts run in this order: power supply on, then receiver placement. Both
                // happen before any waiting for traffic.
                ObjComm.Pol_UserInteractions(TestAction.PS_ON, testCoil);
                ObjComm.Pol_UserInteractions(TestAction.PRx_Placement, testCoil);
                List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
                // Blocks with the arguments 10 and 180 and the current firmware message update
                // count. The status message it receives carries an empty element list.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(messageElements, (int)eMessageType.Information));
                // The helper is built from the messages gathered so far and tagged
                // MSTR_PKT_PREAMBLE_PTx. It is added only when the case is selected, so an
                // unselected run leaves the list empty.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MSTR_PKT_PREAMBLE_PTx, testCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty list means nothing was captured, for example because the case was not
            // selected. In that case the whole case becomes NotCompleted with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-tests are attached, the object's own current TestResult is passed
                // back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            try
            {
                // Sub-test numbers 1 to 3 order the three checks. Each one is added to testobj
                // only on the paths that reach it.
                QITestResult SubTestResult_IdentificationSent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult SubTestResult_XIDRestricted = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted fields", 2);
                QITestResult SubTestResult_UroDeassert = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Uro dropping below 200 mV (pk-pk)", 3);

                // Searches from index 0 for an Identification_Negotiation phase that contains an
                // Identification message. Its index anchors the removal-phase lookup further down.
                QIPhaseControl PrevIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_Negotiation, 0, 0, MsgType.Identification);
                if (PrevIDPhase != null)
                {
                    QIMsg IDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PrevIDPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);
                    if (IDMsg != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(SubTestResult_IdentificationSent, IDMsg, true, ignprot: true, ignerrflag: true, mppsup: true);
                    else
                    {
                        SubTestResult_IdentificationSent.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_IdentificationSent.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    // Sub-test 1 is added whether it was verified or marked NotCompleted.
                    testobj.AddTest(SubTestResult_IdentificationSent);
                    // Besides the decoded packet kind, the XID lookup passes 254. The verification
                    // below receives 254 again, together with 1.
                    QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PrevIDPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.EXTENDED_IDENTIFICATION_PACKET, 254);
                    if (XID != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(SubTestResult_XIDRestricted,XID, 254 ,1, true, ignpartrev:true, ignmanfcode:true, ignManfDatecode:true, ignpowerclass:true, ignhwversmaj:true, ignhwversmin:true,ignfwver1:true, ignfwver2:true, ignmmpverminmax:true);
                        // Sub-test 2 is added only on this path, and the Uro check that follows is
                        // reached only when the XID was found.
                        testobj.AddTest(SubTestResult_XIDRestricted);
                        // Only the phase whose index is exactly one more than the ID phase counts.
                        // With an ID phase at index 5, a Removal phase at 6 is used, but if the
                        // only removal phase is at 7 it is not found and the result is FAIL.
                        QIPhaseControl uro = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Removal && x.index == PrevIDPhase.index+1);
                        if (uro != null)
                        {
                            // The reported time and the logged coil-channel window both come from
                            // the NearField_Power_Reduction message inside that removal phase.
                            QIMsg rmpk = uro.qIMsgs.Find(x => x.msgType == MsgType.NearField_Power_Reduction);
                            SubTestResult_UroDeassert.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_UroDeassert, rmpk, "Uro dropped below 200mV (pk-pk) at " + StaticHelpers.FormatTime(rmpk.dStartTime, Units.MILLI) + ".");
                            ObjComm.obj_MPPhelper.LogCoilChnlData(rmpk.dStartTime, rmpk.dStopTime);
                        }
                        else
                        {
                            // With no following removal phase, the failure is mapped to the XID
                            // packet, which is the last packet located.
                            SubTestResult_UroDeassert.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_UroDeassert,XID,"PTx did not remove the power signal after setting the restricted bit to 1.");
                        }
                        testobj.AddTest(SubTestResult_UroDeassert);
                    }
                    else
                    {
                        // When the XID is missing, sub-test 3 is never added, so the case carries
                        // only two sub-tests.
                        SubTestResult_XIDRestricted.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_XIDRestricted.UpdateTestDesc("XID packet was not found. Verify setup and rerun.");
                        testobj.AddTest(SubTestResult_XIDRestricted);
                    }
                }
                else
                {
                    // With no identification phase at all, only sub-test 1 is recorded, as
                    // NotCompleted.
                    SubTestResult_IdentificationSent.UpdateTestResult(TestResult.NotCompleted);
                    SubTestResult_IdentificationSent.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    testobj.AddTest(SubTestResult_IdentificationSent);
                }                
            }
            catch (Exception e)
            {
                // Any exception is logged with the test id and swallowed. Sub-tests already added
                // to testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return ret;
        }

        #endregion

    }
}
