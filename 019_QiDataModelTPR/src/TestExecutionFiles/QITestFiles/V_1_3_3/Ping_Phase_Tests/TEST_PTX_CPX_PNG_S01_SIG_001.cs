/*
 * Runs a ping-phase signalling test that starts the EPT_ID_CONF action on the primary coil, steps
 * through the EPT and LPT_ITX_OVRHT_NC interactions, and waits for an Identification packet.
 * ExecuteTestcase stores the captured messages in qIvalidationhelpers. ValidateTest then checks
 * the first entry, or marks the run INCOMPLETE when nothing was captured. ValidateSubTest first
 * finds the Identification and Configuration phase in the capture, then the Identification packet
 * within it. It records one PASS or FAIL sub-result with timing on the test's result object.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_SIG_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is opened and closed with the same test id, and the close runs whether
            // or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            
            if (testCase.TestResultObject.m_IsSelected)
            {
                // No payload is passed; the two unnamed flags follow named arguments, so C#
                // requires them to stay in their declared positions.
                var testId = ObjComm.StartTestCase_V_1_3(TestAction.EPT_ID_CONF, coilFilter: CoilType.PRI, wptSectionsEnum: SectionID.IdentificationConfiguration,
                    false, true);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.EPT, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);//EPT
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.LPT_ITX_OVRHT_NC, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);
                // The wait limit is the literal 180, and the element from AddStatusMsgs tells the
                // loop to expect an Identification packet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated, since one run adds at most one entry.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest set through AddTest, because the
                // returned flag does not carry the verdict.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the run is INCOMPLETE rather than failed, and the description
                // asks for a setup check.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;          
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Created before the lookups so that all three outcomes below reach the same
                // AddTest call.
                QITestResult VerifyIDdata = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 1);
                // A null phase means the capture has no Identification and Configuration phase, so
                // the check fails without searching for the packet.
                var PhaseControlIDConfigPing = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (PhaseControlIDConfigPing != null)
                {
                    // The Identification packet is looked up inside the phase object found above,
                    // not across the whole capture.
                    var IDPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PhaseControlIDConfigPing, MsgType.Identification);
                    if (IDPkt != null)
                    {
                        VerifyIDdata.UpdateTestResult(TestResult.PASS);
                        // The start time is formatted in milliseconds for the description, and the
                        // next call ties the sub-result to the packet's global index and its start
                        // and stop times.
                        VerifyIDdata.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(IDPkt.dStartTime, Units.Milli_Seconds));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyIDdata, IDPkt.GlobalPktIndex, IDPkt.dStartTime, IDPkt.dStopTime);
                    }
                    else
                    {
                        VerifyIDdata.UpdateTestResult(TestResult.FAIL);
                        VerifyIDdata.UpdateTestDesc("Tester unable to send ID packet, Verify the setup and re-run.");
                    }
                }
                else
                {
                    // Fails with a message naming the base station, since the phase itself was
                    // never reached.
                    VerifyIDdata.UpdateTestDesc($"BSUT unable to enter into Identification and configuration phase , verify the setup and re-run.");
                    VerifyIDdata.UpdateTestResult(TestResult.FAIL);
                }
                // Adds the single identification sub-result to qITest, which is
                // testCase.TestResultObject when the call comes from ValidateTest.
                qITest.AddTest(VerifyIDdata, true);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            // Returns false on every path; the verdict lives in qITest, and any exception before
            // AddTest is logged and leaves no sub-result.
            return result;
        }

        public StatusMessage AddStatusMsgs()
        {
            var msgelements = new List<StatusMessageElement>();
            // Keyed by MsgType.Identification, the same type ValidateSubTest searches for inside
            // the phase.
            StatusMessageElement smgElement = new StatusMessageElement(MsgType.Identification);
            smgElement.strReceivedExpData = "Tester sent ID packet.";
            smgElement.strNotreceivedExpData = "Tester yet to send ID packet!";
            msgelements.Add(smgElement);
            return (new StatusMessage(msgelements));
        }
    }
}
