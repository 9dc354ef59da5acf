/*
 * Captures a power-transfer run at the CE_StrengthNoLoad setting and checks three things. First,
 * that no NAK-category message directly follows an attach/detach, ADT or control-status packet.
 * Second, that at least 100 CE packets were logged. Third, the CE packet interval rate.
 * ExecuteTestcase stores the capture in qIvalidationhelpers, and ValidateTest passes the first
 * entry to ValidateSubtest. ValidateSubtest narrows the capture with
 * ModuleHelperTPT.GetAttachDetachPairMaxMsgs, has ValidateFSKResponse count responses into
 * m_fskResponseCount, reads that field back, and adds the subtests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using AppFrameWork;
using static AppFrameWork.ExtensionMethods;

using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;

using Microsoft.CSharp.RuntimeBinder;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_24_PRX_CPX_POW_S11_TCE_003 : iTestCase
    {
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Result slot written by ValidateFSKResponse. It is overwritten on each call, and
        /// ValidateSubtest reads it right after the call.
        /// </summary>
        int m_fskResponseCount = 0;

        /// <summary>
        /// Gets one entry per ExecuteTestcase run. ValidateTest only reads index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Sets the static pTPhaseCheck flag reached through ModuleHelperTPT to true. Nothing in
        /// this class clears it.
        /// </summary>
        public TD_8_4_24_PRX_CPX_POW_S11_TCE_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Service start and stop always run. The capture happens only for a selected test, so an
        /// unselected one leaves qIvalidationhelpers empty and ValidateTest reports INCOMPLETE.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Drives the tester into power transfer with the CE_StrengthNoLoad setting, fixed
                // mode and coil impedance 32.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, (ushort)AppFrameWork.CEPower.CE_StrengthNoLoad, (int)PowerTransmissionModes.Fixed, CoilType.CoilImpedance_32);
                // The wait is given the status message from AddStatusMsgs, whose single element
                // names the Control_Error packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false, null);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // An empty list means ExecuteTestcase captured nothing. Exceptions are logged and
                // not rethrown.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, ex));
            }
            return retVal;

        }


        /// <summary>
        /// TD_8_4_24 - Verify that a 9.4 Power Receiver, sends 100 CE packets ( Dynamic change during validation)
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            // When a narrowed range exists, the subtests are added in this order: response check,
            // CE count, then interval rate. When it is null, only the count subtest is added, as
            // INCOMPLETE.
            QITestResult test1_subtest1_24 = new QITestResult("TD_8_4_24 : Do not respond ADC,ADT and DSR ");
            QITestResult test1_subtest2 = new QITestResult("TD_8_4_24 : Verify 100 CE packets received ");
            QITestResult test1_subtest3_24 = new QITestResult("TD_8_4_24 : Verify 95% of CE packets satisfies tinterval <= 350 ms", 2);
            try
            {
                // 100 is both the minimum CE count for the count subtest and the count handed to
                // ValidateCEDataPacketRate. 350 is the interval bound in milliseconds.
                int minPRxControlErrorHistory = 100;
                int maxCE_Interval = 350;

                // Narrows the full capture to one attach/detach range. A null result sends the
                // test to the INCOMPLETE branch at the end.
                List<iMsg> msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);
                if (msgs != null)
                {

                    //When a PRx doesn't respond any, but only logged the Control Error packet, we take first attach & detach as Max messages, which contains only the Control Error packets in it
                    #region Validate PRx does not respond to ADC, ADT and DSR
                    int responseCount = 0;
                    // responseCount is passed by value, so the counted total is read back from
                    // m_fskResponseCount after the call.
                    ValidateFSKResponse(msgs, responseCount);
                    responseCount = m_fskResponseCount;
                    string finalMesg = "";
                    // Any counted response makes this subtest INCOMPLETE rather than FAIL; a count
                    // of zero gives PASS.
                    if (responseCount > 0)
                    {
                        test1_subtest1_24.UpdateTestResult(TestResult.INCOMPLETE);
                        finalMesg = "TPT Responded to ADC , ADT and DSR packets";
                    }
                    else
                    {
                        test1_subtest1_24.UpdateTestResult(TestResult.PASS);
                        finalMesg = "TPT didn't Responded to ADC , ADT and DSR packets";
                    }
                    // The mapping covers the whole capture, from the first to the last message of
                    // allmgs, not just the narrowed range.
                    ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest1_24, qiPktData.allmgs.First().GlobalPktIndex, qiPktData.allmgs.First().dStartTime, qiPktData.allmgs.Last().dStopTime, finalMesg);
                    testobj.AddTest(test1_subtest1_24, true);
                    #endregion

                    //Filter CE packets.
                    List<iMsg> controlErrorMsgs = msgs.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();
                    #region Validate PRx logs 100 CE packets History 
                    // Example: 99 CE packets give INCOMPLETE, with the count in the description;
                    // 100 or more give PASS. The list is not truncated here.
                    if (controlErrorMsgs.Count < minPRxControlErrorHistory)
                    {
                        test1_subtest2.UpdateTestResult(TestResult.INCOMPLETE);
                        test1_subtest2.UpdateTestDesc(string.Format("TPT logged {0} CE data packets in Power Transfer phase", controlErrorMsgs.Count));
                    }
                    else
                    {
                        test1_subtest2.UpdateTestResult(TestResult.PASS);

                        test1_subtest2.UpdateTestDesc("TPT logged more than 100 CE data packets in Power Transfer phase");
                    }

                    // Mapping needs at least one CE packet; without one the subtest is added unmapped.
                    if (controlErrorMsgs.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(test1_subtest2, controlErrorMsgs.First().GlobalPktIndex, controlErrorMsgs.First().dStartTime, controlErrorMsgs.Last().dStopTime, "");
                    testobj.AddTest(test1_subtest2, true);
                    #endregion

                    #region Validate CE packets satisfies tinterval <= 350 ms

                    // The rate check receives the whole narrowed list rather than only the CE
                    // packets, along with the 350 ms bound and the 100-packet minimum. Nothing
                    // here sets this subtest's result before it is added.
                    ObjComm.objhelper.ValidateCEDataPacketRate(test1_subtest3_24, msgs, maxCE_Interval, minPRxControlErrorHistory);
                    testobj.AddTest(test1_subtest3_24, true);
                    #endregion
                }
                else
                {
                    // No narrowed range was found, so neither the response check nor the rate
                    // check is added.
                    test1_subtest2.UpdateTestResult(TestResult.INCOMPLETE);
                    test1_subtest2.UpdateTestDesc("TPT didn't logged Control error packet");
                    testobj.AddTest(test1_subtest2, true);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed. Subtests already added remain, and the rest are missing
                // from the results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Counts messages of the attach/detach type, of any type in allADTpackets, or of
        /// PRx_ControlStatus type whose immediate successor has NAK category. The loop stops one
        /// short of the end because each check needs a following message, so the last message never
        /// counts. Example: ControlStatus, NAK-category message, Control_Error, ControlStatus,
        /// NAK-category message gives 2. An empty or one-message list leaves the starting value
        /// unchanged.
        /// </summary>
        public void ValidateFSKResponse(List<iMsg> attachdetach, int responseCount)
        {
            for (int index = 0; index < attachdetach.Count - 1; index++)
            {
                iMsg msg = attachdetach[index];
                if (msg.msgType == MsgType.AttachDetachCondition_BPP || allADTpackets.Contains(msg.msgType) || msg.msgType == MsgType.PRx_ControlStatus)
                {
                    if (attachdetach[index + 1].msgCategory == MsgCategory.NAK)
                    {
                        responseCount = responseCount + 1;
                    }
                }
            }
            m_fskResponseCount = responseCount;
        }

        /// <summary>
        /// Builds the status message waitforvalidMsgs uses: one Control_Error element whose two
        /// texts are shown when that packet has been received and when it has not yet been
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement CE_Packt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.StateTransitionReason);
            CE_Packt.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            CE_Packt.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMsgs.Add(CE_Packt);

            return new StatusMessage(statusMsgs, 1);
        }
    }
}
