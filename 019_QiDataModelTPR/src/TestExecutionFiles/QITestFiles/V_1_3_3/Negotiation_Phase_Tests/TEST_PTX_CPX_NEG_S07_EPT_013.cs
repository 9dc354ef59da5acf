/*
 * Runs and grades a test in which the tester, configured with the decoded Voltage_Droop byte list,
 * sends FoDPrTPacket packets and the base station under test must terminate, which is timed as
 * T-terminate. ExecuteTestcase follows the same start, R action, wait, P action and capture
 * sequence as the other tests, waiting up to one minute for the first FoDPrTPacket.
 * ValidateSubTest picks a Ping phase, checks the decoded Message value of its first FoDPrTPacket,
 * checks the spacing of all FoDPrTPackets in that phase, and times termination from the last one.
 * Up to three child results are added.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;

using System.Windows.Forms;

using AppFrameWork;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S07_EPT_013 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId, null, false, (int)Common_AppCmds.INIT_NOTIFS_MSGS);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> voltageDroopList = new List<byte>();
                // The decoded Voltage_Droop bytes go to StartTestCase_V_1_3 as its sixth argument,
                // the slot the NFC test leaves null.
                voltageDroopList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Voltage_Droop, -1);
                ObjComm.StartTestCase_V_1_3(3, CoilType.TX5_Coil, SectionID.Sec_2_6_X_Terminate, false, true, voltageDroopList, false,
                  -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                ObjComm.Pol_UserInteractions(TestAction.R, CoilType.Open_Coil, true, true, false);

                ObjComm.WaitFor(500, null, false, 0, null);

                ObjComm.Pol_UserInteractions(TestAction.P, CoilType.TX5_Coil, true, true, false);

                // Waits for the single FoDPrTPacket element from AddStatusMsgs, with a one-minute
                // timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the messages and do validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX5_Coil));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // There is no SKIPPED check on this branch, so an empty capture, a skipped test
                // included, is marked INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult qITestResultEPTConsecutiveAsst1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/ptxnfc packet", 1);
                QITestResult qITestResulttTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qITestResultconsecutivePacktes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

                // If an Identification_And_Configuration phase with a QiSpecificDataPacket is
                // found, the Ping phase before it (looked up by its index) is used; if not, the
                // code asks GetExpectedQIphase for a Ping_Phase with the arguments 1 and 0.
                QIPhaseControl identificationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.QiSpecificDataPacket);
                if (identificationPhase == null)
                    identificationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 1, 0, MsgType.QiSpecificDataPacket);

                else
                    identificationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, identificationPhase.index);

                if (identificationPhase != null)
                {

                    // Takes the FoDPrTPacket at position 0 in the chosen phase; when there is
                    // none, only the first child is added, as INCOMPLETE.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(identificationPhase, MsgType.FoDPrTPacket, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement msgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Message);
                        // The first child passes only when the decoded Message element equals 14;
                        // any other value marks it INCOMPLETE, but the spacing and T-terminate
                        // checks still run.
                        if (msgElement.ParamValue == 14)
                        {
                            qITestResultEPTConsecutiveAsst1.UpdateTestResult(TestResult.PASS);
                            qITestResultEPTConsecutiveAsst1.UpdateTestDesc("Tester sent EPT/ptxnfc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                        else
                        {
                            qITestResultEPTConsecutiveAsst1.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResultEPTConsecutiveAsst1.UpdateTestDesc("Tester unable to send EPT/ptxnfc data packet.");
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultEPTConsecutiveAsst1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(qITestResultEPTConsecutiveAsst1);

                        // Collects every FoDPrTPacket in the same phase; the last one replaces
                        // Illegal_pkt, so termination is timed from the final packet rather than
                        // from the first.
                        var sPTXEPTMessages = identificationPhase.qIMsgs.FindAll(x => x.msgType == MsgType.FoDPrTPacket);
                        if(sPTXEPTMessages.Count>0)
                        {
                            Illegal_pkt = sPTXEPTMessages.Last();
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qITestResultconsecutivePacktes, sPTXEPTMessages);
                        // Both helpers write into the same child, the description first and then
                        // the timing verdict with the values 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestResultconsecutivePacktes, sPTXEPTMessages, 60, 20);
                        qITest.AddTest(qITestResultconsecutivePacktes);

                        // Looks for the first framework assertion with message type value 4105
                        // that starts after the last packet; when one exists, T-terminate is taken
                        // from the coil voltage through GetT_terminatefromCoilVtg.
                        AssersionMsg SendT_Term_FW = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (SendT_Term_FW != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResulttTerminate, SendT_Term_FW, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first captured message of type value 4066 after the
                            // last packet is used, and GetT_terminate measures from it.
                            QIMsg EPT0 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (EPT0 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResulttTerminate, EPT0, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event follows the last packet, the T-terminate
                                // child fails with a fixed description.
                                qITestResulttTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResulttTerminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestResulttTerminate);
                    }
                    else
                    {
                        qITestResultEPTConsecutiveAsst1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResultEPTConsecutiveAsst1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(qITestResultEPTConsecutiveAsst1);
                    }
                }
                else
                {
                    // When no phase is found, only the first child is added, marked INCOMPLETE.
                    qITestResultEPTConsecutiveAsst1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    qITestResultEPTConsecutiveAsst1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(qITestResultEPTConsecutiveAsst1);
                }
            }
            catch (Exception ex)
            {

                // The exception is logged with the test id; any children already added stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }


        /// <summary>
        /// Watches only for the FoDPrTPacket, so the StatusMessage is built with a single element
        /// and the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element_1 = new StatusMessageElement(MsgType.FoDPrTPacket,false, 1, MsgDecodedEnum.NA);
            element_1.strReceivedExpData = "Tester sent EPT data packet.";
            element_1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(element_1);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }
    }
}
