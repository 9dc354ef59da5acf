/*
 * Checks that every FOD data packet logged in the negotiation phase before the first SRQ/en has a
 * type field of 0 (FOD/qf) or 1 (FOD/rf), and that both kinds appear. ExecuteTestcase stores the
 * captured messages as one QIvalidationhelper, which ValidateTest reads afterwards. The overload
 * uses three sub-results: number 1 for a bad type field or a missing kind, 2 for FOD/qf, and 3 for
 * FOD/rf. It adds to testobj only the sub-results that received a verdict.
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
    public class PRX_CPX_NEG_S07_FOD_004 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_FOD_004()
        {
            // Requests the negotiation-phase check only.
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Same capture as the reserved-bit test: MPP section, arguments 3 and 1, single
                // coil, one five-minute delay.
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
                // Only the first captured helper is validated; the result that the overload left
                // is then re-applied.
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when the test was not selected and no capture took place.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRet;

        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // Sub-result 1 is added only on a bad type value or when a kind is missing.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify FOD data packet", 1);
            QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify FOD/qf packets", 2);
            QITestResult testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify FOD/rf packets", 3);
            try
            {
                //Part I: To check whether TPT has entered Negotiation phase
                QIPhaseControl negPhaseMsgsGrp = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.FOD_Status);
                if (negPhaseMsgsGrp is not null)
                {//Part II: To check whether TPT sent request SRQ/en followed by the logging of FOD/val
                    // Only the first SRQ/en found marks the end of the search window.
                    QIMsg endSrqPkt = negPhaseMsgsGrp.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqVal).DecodedVal == (int)TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Constant.PRxSpecificRequestParameters.End_negotiation);
                    List<QIMsg> FODPkts = endSrqPkt is not null ? negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.dStartTime < endSrqPkt.dStartTime) : negPhaseMsgsGrp.qIMsgs.FindAll(e => e.msgType == MsgType.FOD_Status);
                    if (FODPkts.Count > 0)
                    {
                        // testResult2 is mapped to the negotiation span up front. The pass below
                        // remaps it to the FOD/qf packet; if no FOD/qf is found, testResult2 is
                        // not added.
                        ObjComm.objhelper.UpdateTestResultswithMapping(testResult2, negPhaseMsgsGrp.qIMsgs.First().GlobalPktIndex, negPhaseMsgsGrp.qIMsgs.First().dStartTime, negPhaseMsgsGrp.qIMsgs.Last().dStopTime);
                        //Part III: To check whether the logged packet is FOD/qf or FOD/rf
                        QIMsg FOD_qf = null, FOD_rf = null;
                        // A later packet of the same type replaces an earlier one, so the packets
                        // reported are the last FOD/qf and the last FOD/rf.
                        foreach (QIMsg packet in FODPkts)
                        {
                            QIMsgElement valuefield = ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.FodReqVal);
                            if (valuefield.DecodedVal == 0)
                            {
                                FOD_qf = packet;
                            }
                            else if (valuefield.DecodedVal == 1)
                            {
                                FOD_rf = packet;
                            }
                            else
                            {
                                //neither qf nor rf
                                testResult1.UpdateTestResult(TestResult.FAIL);
                                // The first packet with a type other than 0 or 1 fails
                                // testResult1, and the method returns at once. For example, a type
                                // of 2 ends the check at that packet, and no FOD/qf or FOD/rf
                                // sub-result is added even if such packets came earlier.
                                ObjComm.objhelper.UpdateTestResultswithMapping(testResult1, packet, string.Format("Type field set to {0} in FOD data packet at {1}", valuefield.DecodedVal, StaticHelpers.FormatTime(packet.dStartTime, Units.milliSec)));
                                testobj.AddTest(testResult1);
                                return bRet;
                            }
                        }
                        // Collects the missing-kind texts. They are joined with no separator, so
                        // with both kinds missing, "FOD/qf is not logged" is directly followed by
                        // "FOD/rf is not logged".
                        string FODpktResult = "";
                        if (FOD_qf is not null)
                        {
                            testResult2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(testResult2, FOD_qf, "TPT logged FOD/qf data packet at " + StaticHelpers.FormatTime(FOD_qf.dStartTime, Units.milliSec));
                            testobj.AddTest(testResult2);
                        }
                        else
                        {
                            FODpktResult += "FOD/qf is not logged";
                        }

                        if (FOD_rf is not null)
                        {
                            testResult3.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(testResult3, FOD_rf, "TPT logged FOD/rf data packet at " + StaticHelpers.FormatTime(FOD_rf.dStartTime, Units.milliSec));
                            testobj.AddTest(testResult3);
                        }
                        else
                        {
                            FODpktResult += "FOD/rf is not logged";
                        }

                        // testResult2 and testResult3 become PASS only in the branches above, so
                        // this runs exactly when at least one kind is missing, and it reports that
                        // as Error rather than FAIL.
                        if (testResult2.TestResult != TestResult.PASS || testResult3.TestResult != TestResult.PASS)
                        {
                            testResult1.UpdateTestResult(TestResult.Error);
                            testResult1.UpdateTestDesc(FODpktResult);
                            testobj.AddTest(testResult1);

                        }
                    }
                    else
                    {
                        // Same error text as the null-group branch below; no sub-result is added.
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
                // An exception is only logged; sub-results added before it stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRet;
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
