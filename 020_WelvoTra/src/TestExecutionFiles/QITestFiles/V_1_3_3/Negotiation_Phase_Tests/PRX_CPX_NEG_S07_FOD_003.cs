/*
 * Checks that the reserved bits of each FOD data packet logged in the negotiation phase are zero,
 * and that both an FOD/qf (type 0) and an FOD/rf (type 1) packet were logged. ExecuteTestcase
 * captures the messages into one QIvalidationhelper, and ValidateTest then reads that first
 * helper, so the two must run in that order. The overload collects the FOD packets sent before the
 * first SRQ/en and sets pass or fail from their reserved bits. VerifyFODqf then marks an error for
 * each packet type that is missing. Outcomes are recorded in result objects; the boolean returns
 * stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using TelroTra;
using ComplianceSubtestEnum = AppFrameWork.ComplianceSubtestEnum;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_FOD_003 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_FOD_003()
        {
            // Only the negotiation-phase check is requested; the static MPP_Helper flag is not set
            // here.
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Runs the MPP section on a single coil with the fixed arguments 3 and 1, then
                // waits up to one five-minute delay for messages.
                ObjComm.startTestCase_V201(SectionID_V201.MPP, 3, 1, CoilType.singCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWR_Default, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            var bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the overload left on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                // This branch is reached when ExecuteTestcase skipped the capture because the test
                // was not selected.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRet;

        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // Sub-result number 2. The same object carries both the reserved-bit verdict and the
            // qf/rf presence check.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the reserved bits in FOD data packet", 2);
            try
            {
                //Part I: To check whether TPT has entered negotiation phase
                QIPhaseControl negPhaseMsgsGrp = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.FOD_Status);
                if (negPhaseMsgsGrp is not null)
                {
                    //Part II: To check whether TPT sent request SRQ/en followed by the logging of FOD/val
                    QIMsg endSrqPkt = negPhaseMsgsGrp.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqVal).DecodedVal == ((int)TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Constant.PRxSpecificRequestParameters.End_negotiation));
                    // Keeps only FOD_Status packets: those starting before the first SRQ/en when
                    // there is one, otherwise all of them.
                    List<QIMsg> FODPkts = endSrqPkt is not null ? negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.dStartTime < endSrqPkt.dStartTime) : negPhaseMsgsGrp.qIMsgs.FindAll(e => e.msgType == MsgType.FOD_Status);
                    if (FODPkts.Count > 0)
                    {
                           // Maps the result to the span of the whole negotiation group before any
                           // verdict is set; a later fail remaps it to the offending packet.
                           ObjComm.objhelper.UpdateTestResultswithTimeMapping(testResult1, negPhaseMsgsGrp.qIMsgs.First().dStartTime, negPhaseMsgsGrp.qIMsgs.Last().dStopTime);
                        //Part III: To check whether the logged packet is FOD/qf or FOD/rf
                        QIMsg FOD_qf=null, FOD_rf=null, packetnotstartingwith00 = null;
                        bool reservedFail = false;
                        // When several packets share a type, the last one seen stays in FOD_qf or
                        // FOD_rf. A value other than 0 or 1 is left unclassified, but that
                        // packet's reserved bits are still checked.
                        foreach (QIMsg packet in FODPkts)
                        {
                            QIMsgElement valuefield = ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.FodReqVal);
                            if (valuefield.DecodedVal == 0)
                                FOD_qf = packet;

                            else if (valuefield.DecodedVal == 1)
                                FOD_rf = packet;

                            //Part IV: To check the reserved bits
                            QIMsgElement valueofreservedbit = ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.resbits);
                            // Result flips to pass per packet until the first nonzero reserved
                            // field fails; that fail is kept while later packets are still classified.
                            if (valueofreservedbit.DecodedVal == 0)
                            {
                                //package without error/specific cases
                                testResult1.UpdateTestResult(TestResult.PASS);
                            }
                            else if (!reservedFail)
                            {
                                //invaled packet logged
                                testResult1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(testResult1, packet, string.Format("Reserved bits set to {0} in FOD packet at {1}", valueofreservedbit.DecodedVal, StaticHelpers.FormatTime(packet.dStartTime, Units.milliSec)));
                                // reservedFail limits the FAIL mapping and its message to the
                                // first packet with a nonzero reserved field.
                                reservedFail = true;
                            }
                        }

                        // Runs after the reserved bit check and adds a not-logged line for each
                        // missing packet type; a pass or a fail is kept, not turned into error.
                        VerifyFODqf(testResult1, FOD_qf, FOD_rf);
                        // The pass description is written only when the result is still PASS after
                        // VerifyFODqf has run.
                        if (testResult1.TestResult == TestResult.PASS)
                            testResult1.UpdateTestDesc("Reserved bits in all logged FOD data packet are set to zero");
                        else if (testResult1.TestResult == TestResult.FAIL)
                        {
                        }
                        // testResult1 is added in every path that found FOD packets, whatever its
                        // verdict.
                        testobj.AddTest(testResult1);
                    }
                    else
                    {
                        // No FOD packets and no negotiation group give the same error text on
                        // testobj, and in both cases testResult1 is not added.
                        testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                        testobj.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; testResult1 is then not added to testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bRet;
        }

        /// <summary>
        /// Sets Error with a not-logged description for FOD/qf and for FOD/rf when the loop found
        /// no packet of that type. When both are missing, both calls run, qf first; when both are
        /// present, nothing changes.
        /// </summary>
        private static void VerifyFODqf(QITestResult itest1, QIMsg FOD_qf, QIMsg FOD_rf)
        {
            string additionalMsg = "";
            if (FOD_qf is null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("FOD/qf is not logged");
            }
            if (FOD_rf is null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("FOD/rf is not logged");
            }
        }

        /// <summary>
        /// Returns an empty StatusMessage for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageStrings = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageStrings);
        }

        /// <summary>
        /// This and the remaining overrides do nothing or return true.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }
}
