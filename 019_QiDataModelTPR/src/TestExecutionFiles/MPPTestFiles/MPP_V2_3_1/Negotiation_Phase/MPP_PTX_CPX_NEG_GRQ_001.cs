/*
 * Checks the negotiation phase of an MPP power transmitter at both 128 kHz and 360 kHz. In each,
 * the tester must send a General Request for the PTx ID, and the reply must be an ID data packet
 * that reports version 2.3. ExecuteTestcase captures a negotiation session into one validation
 * helper. ValidateTest passes the first helper to ValidateSubTest, which builds two sub-results
 * and runs Validate_TR1 once per frequency. Each run goes from finding the phase, to the request,
 * to its response, and then to the version check. It stops at the first missing item and leaves
 * the sub-result FAIL or Undefined. Both sub-results are merged into the main result even if an
 * exception occurs.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
    ///MPP-PTX-NEG-GRQ-001
    public class MPP_PTX_CPX_NEG_GRQ_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The capture mates with the EPP coil type but negotiates and stores data under the design
        /// 150 coil type. Both user-interaction calls pass false as their last flag.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isExecuted_DuringExecution = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 10);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CoilDesignName150; //2325G3201-01
                ObjComm.startTestCase_MPP_25W(19, coilType, MPP_TestCase_Phase_25W.Negotiation_Phase, true, true); //clear qi data pkts
                // Mate here 
                ObjComm.Pol_UserInteractions(TestAction.MateTest, CoilType.EPP_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Negotiation, coilType, true, true, false);
                // wait for valid qi packets (rep == 0, not last pkt) to be captured for time out of 20 sec, this guarantee that data selector is in valid window. A (min/min) should be negotiated
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));//wait 20s for valid identification message
                // Update data collection
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return isExecuted_DuringExecution;
        }
        /// <summary>
        /// If nothing was stored, the case fails here and ValidateSubTest is never called.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isBestSubtestErrorCode = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");// Pre/post validation error
            }
            return isBestSubtestErrorCode;
        }

        /// <summary>
        /// Both sub-results are created before the try block. Because the merge is in finally, a
        /// sub-result that a thrown exception left untouched is still passed to UpdateMainTestRes.
        /// The method always returns false, so callers cannot tell success from failure by its
        /// return value.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            /*1.1.1 Check in 128 kHz MPP negotiation, tester is sending General request for PTx ID and its response includes PTx ID data 
	        1.1.2 Check in 360kHz MPP negotiation, tester is sending General request for PTx ID and its response includes PTx ID data*/

            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 128kHz sequence", 1); //1.1.1 									
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 360kHz sequence", 1); //1.1.2															  							             

            try
            {
                //validate 1.1.1											
                Validate_TR1(itest1, QiPktData);

                //validate 1.1.2
                Validate_TR1(itest2, QiPktData, is360kHz: true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ToFile, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }

            return false;
        }

        /// <summary>
        /// For 128 kHz, the phase is the negotiation phase searched from the start of the capture
        /// for a General Request response packet. For 360 kHz, the first lookup still runs but its
        /// result is replaced by the helper's 360 kHz search. A null phase gives FAIL with a text
        /// description and no packet mapping.
        /// </summary>
        private void Validate_TR1(QITestResult itest, QIvalidationhelper QiPktData, bool is360kHz = false)
        {
            string sequenceString = is360kHz ? "360kHz" : "128kHz";

            //Get sequence
            QIPhaseControl negPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MPP_GeneralRequestResponsePacket);
            if (is360kHz)
            {
                negPhase = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
            }

            if (negPhase == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("TPR unable to find " + sequenceString + " Negotiation phase sequence with Power Transmitter ID data packet");
                return;
            }

            //Get GRQ
            QIMsg grqID = GetGRQIDDatapacket(negPhase);
            // A missing request is FAIL, and the description is mapped to the phase's first
            // message. If the phase has no messages, FirstOrDefault passes null to the mapping
            // call.
            if (grqID == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, negPhase.qIMsgs.FirstOrDefault(), "TPR unable to find General Request PTxID data packet in " + sequenceString + " Negotiation phase");
                return;
            }

            // The expected version is 2.3. For example, a packet that logs MajorVer 2 and MinorVer
            // 3 passes, while 2 and 2 gives Undefined.
            double expectedMajorVer = 2, expectedMinorVer = 3;

            //Get ID data packet and compare values
            GetPtxIDDataPacket(negPhase, itest, grqID, expectedMajorVer, expectedMinorVer, sequenceString);
        }

        /// <summary>
        /// Takes the last matching General Request, passing 48 as given. If the tester sent several
        /// such requests, only the latest one's response is checked.
        /// </summary>
        private QIMsg GetGRQIDDatapacket(QIPhaseControl NegPhase)
        {
            return ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.MPP_NegotiationPowerPacket, MsgDecodedEnum.General_Request, 48);
        }

        private void GetPtxIDDataPacket(QIPhaseControl NegPhase, QITestResult itest, QIMsg GrqID, double expectedMajorVer, double expectedMinorVer, string seqString)
        {
            // Here a missing response gives Undefined rather than FAIL, and the message is mapped
            // to the request packet so the log points to where the response was expected.
            QIMsg ptxIDpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, GrqID, MsgDecodedEnum.Power_Transmitter_ID_Data_Packet);
            if (ptxIDpkt == null)
            {
                itest.UpdateTestResult(TestResult.Undefined);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GrqID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");
                return;
            }


            ValidatePtxIDPacket(ptxIDpkt, itest, expectedMajorVer, expectedMinorVer, seqString);


        }

        private void ValidatePtxIDPacket(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer, string seqString)
        {
            // A reply found under the ID decode but with a different message type is also
            // Undefined, with the same text as a missing reply.
            if (PtxID.msgType == MsgType.MPP_GeneralRequestResponsePacket)
            {
                ValidateMajorMinorVer(PtxID, itest, expectedMajorVer, expectedMinorVer);
            }
            else
            {
                itest.UpdateTestResult(TestResult.Undefined);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");
            }


        }

        /// <summary>
        /// Compares the decoded doubles exactly. A mismatch gives Undefined rather than FAIL. The
        /// logged and expected values of both fields are written in either case, so a pass still
        /// shows what was read.
        /// </summary>
        private void ValidateMajorMinorVer(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer)
        {

            // Validate Version Numbers
            double logMajorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.MajorVer).DecodedVal;
            double logMinorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.MinorVer).DecodedVal;

            //Compare with expected Values
            if (logMajorVer == expectedMajorVer && logMinorVer == expectedMinorVer)
            {
                itest.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest.UpdateTestResult(TestResult.Undefined);
            }

            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID, $"Logged Power Transmitter ID data packet with Major Version set to {logMajorVer}, Expected {expectedMajorVer}\n" +
                $"Logged Power Transmitter ID data packet with Minor Version set to {logMinorVer}, Expected {expectedMinorVer}");



        }
    }

}
