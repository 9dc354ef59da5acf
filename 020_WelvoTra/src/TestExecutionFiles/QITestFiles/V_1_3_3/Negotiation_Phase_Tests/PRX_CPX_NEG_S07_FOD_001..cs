/*
 * Checks that the tester logged, during the negotiation phase, an FOD data packet whose type value
 * matches the one expected for the selected compliance test. ExecuteTestcase captures the messages
 * and stores them as one QIvalidationhelper in qIvalidationhelpers. ValidateTest later reads the
 * first helper, so execution must come first. The overload maps the test enum to a field name and
 * value, and VerifyFOD searches the negotiation messages and records a pass, a fail or an error.
 * The constructor also sets the static MPP_Helper.isMultipleCondition flag.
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
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_FOD_001 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_FOD_001()
        {
            // Asks the shared testSpecificPhaseCheck object for the negotiation-phase check.
            testSpecificPhaseCheck.negPhaseCheck = true;
            // MPP_Helper.isMultipleCondition is static, so setting it affects every reader of
            // MPP_Helper, not only this instance.
            MPP_Helper.isMultipleCondition = true;
        }

        public override bool ExecuteTestcase()
        {
            // The returned flag stays false; the outcome of a run is recorded only through the
            // result objects.
            var bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Runs the MPP section on a single coil, using the sub-test id held in
                // MPP_Helper.subTestId. Nothing is captured when the test is not selected, and
                // ValidateTest then reports an error because no helper was added.
                ObjComm.startTestCase_V201(SectionID_V201.MPP, 5,MPP_Helper.subTestId, CoilType.singCoil);
                // The wait limit scales with the number of selected test cases: with
                // noOfTestCaseSel of 2 it is twice _5_MinutesDelay. The status message passed in
                // has no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay*MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWR_Default, testCase.TestResultObject.TestCoilType));
            
            }
            // Stop_Service runs whether or not the test was selected, which pairs it with the
            // Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            var bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the overload left on the object, so the final outcome
                // is whatever VerifyFOD wrote there.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRet;

        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // Placeholder title; it is replaced once the requested field is known.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/qf data packet ", 1);
            try
            {
                var respectiveReqField = GetRespectiveRequestField(testCase.TestCaseEnum);
                string reqField = respectiveReqField.reqField;
                int reqValue = respectiveReqField.reqVal;
                // The title names the field, e.g. "Verify FOD/qf is logged" for the SEQ_01 test.
                testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + @" : Verify " + reqField + " is logged", 1);
                VerifyFOD(testobj, QiPktData, testResult1, reqField, reqValue);
            }
            catch (Exception ex)
            {
                // An exception is only logged, with this method's name; the result objects keep
                // whatever was written before it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bRet;
        }

        /// <summary>
        /// Writes an error on testobj when the negotiation group or its data packets are missing.
        /// Otherwise it sets PASS or FAIL on itest1 and adds itest1 to testobj.
        /// </summary>
        private void VerifyFOD(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1, string FOD_status, int FOD_Value)
        {
            //Part I: To check whether TPT has entered Negotiation phase
            QIPhaseControl negPhaseMsgsGrp = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);
            // A null group means no negotiation phase was found, which is reported as a setup
            // error rather than a fail.
            if (negPhaseMsgsGrp is not null)
            {
                //Part II: To check whether TPT sent request SRQ/en followed by the logging of FOD/val
                QIMsg endSrqPkt = negPhaseMsgsGrp.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqVal).DecodedVal == (int)TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Constant.PRxSpecificRequestParameters.End_negotiation);
                // Without an SRQ/en, every DATA packet of the group is taken. The filter is on
                // category, so the list can hold data packets of other types, and the fail span
                // below covers all of them.
                List<QIMsg> FODPkts = endSrqPkt is not null ? negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DATA && x.dStartTime < endSrqPkt.dStartTime) : negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DATA);

                if (FODPkts.Count > 0)
                {
                    //Part III: To check whether the logged packet is FOD
                    QIMsg valPkt = FODPkts.Find(e => e.msgType == MsgType.FOD_Status && e.iMsgElements != null && e.iMsgElements.Count > 0 && e.iMsgElements.GetMsgElement(MsgDecodedEnum.FodReqVal).DecodedVal == FOD_Value);

                    if (valPkt is not null)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        // Maps the pass to the matching packet and reports that packet's start
                        // time in milliseconds.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, valPkt, "TPT logged " + FOD_status + " packet at " + StaticHelpers.FormatTime(valPkt.dStartTime, Units.milliSec));
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        // A fail has no single packet to point to, so it is mapped from the first
                        // data packet's start to the last one's stop.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, FODPkts.First().GlobalPktIndex, FODPkts.First().dStartTime, FODPkts.Last().dStopTime, "TPT failed to log the " + FOD_status + " packet");
                    }
                    testobj.AddTest(itest1);
                }
                else
                {
                    testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            else
            {
                testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                testobj.UpdateTestResult(TestResult.Error);
            }
        }

        /// <summary>
        /// Returns the field name used in the result text and the FodReqVal value that VerifyFOD
        /// must find. An enum outside the two cases gives an empty name and -1.
        /// </summary>
        private (string reqField, int reqVal) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string reqField = string.Empty;
            int reqValue = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.ENHANCED_INTENDED_SEQ_01_MPP_NEG_09_FOD_001:
                    reqField = "FOD/qf";
                    reqValue = 0;
                    break;
                case ComplianceTestEnum.ENHANCED_INTENDED_SEQ_02_MPP_NEG_09_FOD_001:
                    reqField = "FOD/rf ";
                    reqValue = 1;
                    break;
            }
            return (reqField, reqValue);
        }

        /// <summary>
        /// Returns a StatusMessage with no elements; its only use here is as an argument to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageStrings = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageStrings);
        }

        /// <summary>
        /// This and the remaining overrides do nothing or return true, so pre-checks and sub-test
        /// validation do not alter this test's result.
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
