/*
 * Runs an MPP test case that drives a charging session and captures the logged messages. It then
 * checks, in both the 128kHz and 360kHz Negotiation phase sequences, that a General Request for
 * PTxID is answered by a Power Transmitter ID data packet with major version 2 and minor version
 * 0. ExecuteTestcase fills qIvalidationhelpers, and ValidateTest must run after it because it
 * reads only the first helper. ValidateSubTest runs the chain from Validate_TR1 down to
 * ValidateMajorMinorVer once per frequency, then attaches both sub-results to the main result.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Valmedex_251219_3
{
    public class MPP_PTX_CPX_NEG_GRQ_001 : TCExecutionAbstract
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
            bool ret = false;
            Notals valmedex;
            // The test runs only when the configuration has a valmedex map with a Valmedex_251219
            // entry that is active. Otherwise the else branch records a message asking for the
            // self-declaration form to be updated and runs no session.
            if (QIHelper.qIConfiguration.valmedex != null && QIHelper.qIConfiguration.valmedex.TryGetValue(ValmedexNumber.Valmedex_251219, out valmedex) && valmedex.isActive)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // Data is collected only for a selected test, but Stop_Service below runs either
                // way, so the service started above is always stopped.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    CoilType coilType = CoilType.MPPt;
                    //Start The App for Detection only.
                    ObjComm.startTestCase_MPP(19, coilType, MPP_TestCase_Phase.DetectionOBSERVED, true);

                    //Start Charging.
                    ObjComm.Pol_UserInteractions(TestAction.Pad2Drive, CoilType.PPt);
                    ObjComm.Pol_UserInteractions(TestAction.Pad1Drive, coilType);

                    // The snapshot returned by Getupdatedmsgs after this wait is the only data
                    // ValidateTest later checks, wrapped as a Required subtest for the MPPt coil.
                    ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Required, coilType));
                    //End Charging
                }

                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This is Valmedex Testcase. Please update the self-declaration form and rerun.");
                ObjComm.obj_MPPhelper.UpdateSDF_TestResults(testCase.TestResultObject);
            }
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            // Nothing is validated when ExecuteTestcase added no helper, such as on the inactive
            // valmedex path or for an unselected test.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            return ret;
        }

        //Can be override by child classes.

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Two separate sub-results let the 128kHz and 360kHz checks reach their own verdicts
            // and messages.
            QITestResult iTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 128kHz sequence", 1);
            QITestResult iTest360kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 360kHz sequence", 1);

            try
            {
                Validate_TR1(iTest, QiPktData);
                Validate_TR1(iTest360kHz, QiPktData, true);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Both sub-results are attached in finally, so they reach testobj even when a
                // check throws and only the error is logged.
                UpdateMainTestRes(testobj, new List<QITestResult> { iTest, iTest360kHz });
            }
            return false;
        }

        /// <summary>
        /// Verify Power Transmitter ID data packet in 128kHz or 360kHz sequence
        /// </summary>
        private void Validate_TR1(QITestResult itest, QIvalidationhelper QIPktData, bool is360kHz = false)
        {
            double expectedMajorVer = 2, expectedMinorVer = 0;
            string tst = is360kHz ? "360kHz" : "128kHz";
            // The 128kHz phase is looked up first; for the 360kHz run this value is replaced by
            // the phase chosen by the 360kHz lookup below.
            QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.GRQ_PTX_ID, 0);

            if (is360kHz)
            {
                //Get 360kHz NEG frequency based NEG power phase
                NegPhase = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
            }

            // A missing phase gives NA rather than FAIL, because the log lacks the sequence
            // instead of showing a wrong packet.
            if (NegPhase == null)
            {
                itest.UpdateTestResult(TestResult.NA);
                itest.UpdateTestDesc("TPR unable to find " + tst + " Negotiation phase sequence with Power Transmitter ID data packet");
                return;

            }

            QIMsg GrqID;

            // A missing PTxID request also gives NA; FirstOrDefault supplies the phase's first
            // message, or null for an empty list, to map the result to.
            if ((GrqID = GetGRQIDDatapacket(NegPhase)) == null)
            {
                itest.UpdateTestResult(TestResult.NA);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, NegPhase.qIMsgs.FirstOrDefault(), "TPR unable to find General Request PTxID data packet in " + tst + " Negotiation phase");
                return;
            }

            GetPtxIDDataPacket(NegPhase, itest, GrqID, expectedMajorVer, expectedMinorVer, tst);

        }

        private QIMsg GetGRQIDDatapacket(QIPhaseControl NegPhase)
        {
            // Filters the phase's messages by General_Request type and by a requested-message
            // field equal to the PTxID code.
            QIMsg qimsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.General_Request_data_Requested_Message_PTxID, (double)QIMsgs.General_Request.PTxID);
            return qimsg;
        }

        private void GetPtxIDDataPacket(QIPhaseControl NegPhase, QITestResult itest, QIMsg GrqID, double expectedMajorVer, double expectedMinorVer, string seqString)
        {

            // Looks for the response tied to GrqID. A missing response is FAIL, unlike a missing
            // request, because the request was logged and went unanswered.
            QIMsg PtxID = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, GrqID
                    , MsgDecodedEnum.Power_Transmitter_ID_data_packet_data_Message_PTxID);

            if (PtxID == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GrqID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");
                return;
            }
            ValidatePtxIDPacket(PtxID, itest, expectedMajorVer, expectedMinorVer, seqString);
        }

        private void ValidatePtxIDPacket(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer, string seqString)
        {
            // A response that carries any message type other than GRQ_PTX_ID also fails, with the
            // same text as a missing response.
            if (PtxID.msgType == MsgType.GRQ_PTX_ID)
            {
                ValidateMajorMinorVer(PtxID, itest, expectedMajorVer, expectedMinorVer);
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");

            }

        }

        private void ValidateMajorMinorVer(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer)
        {
            double actualMajorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Transmitter_ID_data_packet_Major_Version).DecodedVal;
            double actualMinorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Transmitter_ID_data_packet_Minor_Version).DecodedVal;
            // Both values are compared exactly with the expected 2 and 0; for example, logged
            // versions 2 and 1 give FAIL. The mapping text below is written for a pass and a fail
            // alike.
            if (actualMajorVer == expectedMajorVer && actualMinorVer == expectedMinorVer)
                itest.UpdateTestResult(TestResult.PASS);
            else
                itest.UpdateTestResult(TestResult.FAIL);
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID, string.Format("Logged Power Transmitter ID data packet with Major Version set to {0}, Expected {1}\n", actualMajorVer, expectedMajorVer)
                                            + string.Format("Logged Power Transmitter ID data packet with Minor Version set to {0}, Expected {1}", actualMinorVer, expectedMinorVer));

        }

        /// <summary>
        /// Adds the sub-results to the main result in list order, so 128kHz comes before 360kHz.
        /// </summary>
        public void UpdateMainTestRes(QITestResult mainTestRes, List<QITestResult> lstTestRes)
        {
            foreach (QITestResult item in lstTestRes)
            {
                mainTestRes.AddTest(item);
            }
        }
    }
}
