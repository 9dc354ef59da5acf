/*
 * Runs a foreign-object-detection check before power transfer. The operator removes the receiver,
 * then the tester is polled for a coil removal followed by a coil placement, and the messages
 * captured across that sequence are stored as one validation helper. ValidateTest hands that
 * helper to ValidateSubtest. ValidateSubtest averages Q_OBSERVED over the last three or fewer
 * Q-open measurement assertions, once for the window between removal and placement (Qopen) and
 * once for the window after placement (QPRX), and passes when the Q deflection exceeds 20 percent.
 * The Qopen and QPRX fields carry those averages from Update_Qopen_QPRX to ValidateSubtest, so
 * ExecuteTestcase must run before ValidateTest.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using PacketModuleLib;
using QiDataResultsModel;

#endregion

namespace WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.Pre_Power_transfer_test
{
    public class TD_1_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Averages written by Update_Qopen_QPRX, which start at -1. ValidateSubtest reads them
        /// only after both calls in the same run have set proceed to true.
        /// </summary>
        private double Qopen = -1, QPRX = -1;


        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Both are static MPP_Helper settings, so they stay changed after this object is
            // built. Assertion capture is switched on because ValidateSubtest works only from
            // FWassersionMsgs.
            MPP_Helper.enableFWAssertion = true;
            MPP_Helper.validateSeqFlow = false;
            // There is no fix expected packet sequence.
        }
        public bool ExecuteTestcase()
        {
            bool bReturn = false;


            // Asks the operator to take the receiver off before capture starts, so the first Q
            // readings are taken with no receiver on the transmitter.
            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Please remove the Receiver DUT from Transmitter and click Ok.", FWAppObj.FWHost.AppDisplayName,
                         MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                         MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            m_ObjComm.Start_Service(testCase.TestId, null);

            // The wait budget scales with how many test cases are selected. For example, a
            // constant of 30 with three selected cases gives 90.
            int waitTimeAftCplOff = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType ct = CoilType.MP_A13;
                // Start the test case with one of the Tx coil(placed coil) and Rx(upstream) values

                m_ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TEST_CASE_EXECUTING_PHASE_FOD);

                // Initial value only, because Pol_UserInteractions overwrites it through the out
                // parameter.
                TestAction testAction = TestAction.Pol_CoilVerification_X;

                //placement confirmation
                m_ObjComm.Pol_UserInteractions(out testAction, TestAction.Pol_CoilVerification_X);

                // The first poll must report a removal and the second poll, with the extra true
                // argument, must report a placement. This is the same removal-then-placement order
                // that ValidateSubtest looks for among the assertions.
                if (testAction == TestAction.Coil_Remove_From_Base_Station)
                {
                    //removal confirmation
                    m_ObjComm.Pol_UserInteractions(out testAction, TestAction.Pol_CoilVerification_X, true);

                    if (testAction == TestAction.Coil_Place_On_Base_Station)
                    {
                        // Waits for messages and then stores every updated message, assertions
                        // included, as the single helper that ValidateTest reads.
                        m_ObjComm.waitforvalidMsgs(10, waitTimeAftCplOff, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // allow assertion messages also to be captured
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.GetallUpdatedmsgs(), ComplianceSubtestEnum.Power_control_Reserved_for_future_Tx_PID_subtest, ct));
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testCase.TestResultObject.UpdateTestDesc("Tester failed to poll Coil_Place_On_Base_Station action");
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Tester failed to poll Coil_Remove_From_Base_Station action");
                }
            }

            // Now stop the service once all messages of required testcase are captured.
            m_ObjComm.Stop_Service(testCase.TestId, null);
            return bReturn;
        }
        public bool ValidateTest()
        {
            bool bReturn = false;
            // Only the first helper is validated. The list is empty when the test was not selected
            // or either poll returned the wrong action, because a helper is added only on the
            // success path.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the object's current TestResult after ValidateSubtest has handed
                // itest1 to UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // validation of the Sub test case.
            QITestResult itest1 = new QITestResult("Validate Q-deflection", 1);
            try
            {
                double q_Def = -1;
                var proceed = false;
                // assert message
                AssersionMsg ams = QiPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.Coil_Remove_From_Base_Station);
                if (ams != null)
                {
                    // Message indices order the search, so the placement used is the first
                    // Coil_Place_On_Base_Station assertion whose index is above this removal's
                    // index.
                    int coilRemoveIndex = ams.iMsgInd;
                    AssersionMsg amsafter = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > coilRemoveIndex && x.testAction == TestAction.Coil_Place_On_Base_Station);
                    if (amsafter != null)
                    {
                        int coilAfterIndex = amsafter.iMsgInd;
                        int stop_index = QiPktData.allmgs.Count;
                        // Open-coil samples lie strictly between the removal and placement
                        // indices, and placed-coil samples lie after the placement, up to the
                        // count of allmgs. Both lists filter the same Q-open measurement assertion
                        // type, so only the index window separates Qopen from QPRX.
                        List<AssersionMsg> QopenAsser = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilRemoveIndex && x.iMsgInd < coilAfterIndex && x.msgType == MsgType.RPP_ASSERTION_GENERAL_QOPENMEAS);
                        List<AssersionMsg> QPRXAsser = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilAfterIndex && x.iMsgInd <= stop_index && x.msgType == MsgType.RPP_ASSERTION_GENERAL_QOPENMEAS);
                        Update_Qopen_QPRX(itest1, QopenAsser, ref proceed, true, "Qopen"); //open coil
                        // QPRX is averaged only when Qopen succeeded, and proceed must still be
                        // true afterwards for the deflection to be computed.
                        if (proceed) Update_Qopen_QPRX(itest1, QPRXAsser, ref proceed, false, "QPRX"); //placed coil 
                        if (proceed)
                        {
                            // Deflection as a percentage. For example, Qopen 50 and QPRX 35 give
                            // (1 - 0.7) * 100 = 30, which passes, while QPRX 45 gives 10, which
                            // fails. Exactly 20 also fails because the check is strict.
                            q_Def = (1 - (QPRX / Qopen)) * 100;
                            //perform validation of the value captured is similar to testcase requirement if yes pass
                            if (q_Def > 20)
                                itest1.UpdateTestResult(TestResult.PASS);
                            else
                                itest1.UpdateTestResult(TestResult.FAIL);

                            var mapRes1 = "Expected Range (> 20%) Measured Q-Def: " + q_Def.ToString() + Environment.NewLine + $"Qopen: {Qopen}" + $"\nQPRX: {QPRX}";
                            // QPRXAsser is non-empty here because proceed is true only after a
                            // successful average, so Last() always has an element.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QPRXAsser.Last(), mapRes1);
                        }
                    }
                    else
                    {
                        // Missing-assertion branches mark the parent result INCOMPLETE directly.
                        // itest1 keeps its initial state and is still passed on in finally.
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Coil place assertion message was not found.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("Coil remove assertion message was not found.");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on every path, including exceptions and missing assertions, so itest1
                // always reaches UpdateMainTestRes.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return ret;

        }


        /// <summary>
        /// Averages Q_OBSERVED over the last three or fewer assertions and stores the result in
        /// Qopen when isOpen is true, otherwise in QPRX. proceed reports success to the caller, and
        /// on an empty list or all-failed decodes itest1 becomes INCOMPLETE, with type naming the
        /// quantity.
        /// </summary>
        private void Update_Qopen_QPRX(QITestResult itest1, List<AssersionMsg> QopenAsser, ref bool proceed, bool isOpen, string type)
        {
            try
            {
                List<AssersionMsg> temp_Assersions = null;
                double temp = 0; int count = -1;
                if (QopenAsser.Count == 0)
                {
                    proceed = false;
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("Couldn't measure " + type + " value");
                }
                else
                {
                    if (QopenAsser.Count >= 3)
                    {
                        // Keeps the newest three. For example, with 5 assertions it skips 2 and
                        // takes indices 2 to 4.
                        temp_Assersions = QopenAsser.Skip(Math.Max(0, QopenAsser.Count - 3)).Take(3).ToList();
                        count = 3;
                    }
                    else
                    {
                        temp_Assersions = QopenAsser;
                        count = QopenAsser.Count;
                    }

                    foreach (AssersionMsg qAssertion in temp_Assersions)
                    {
                        // A failed decode is left out of the sum and the sample count.
                        var (result, something) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(qAssertion.assertionMsgElements, MsgDecodedEnum.Q_OBSERVED);
                        if (something) temp = temp + result;
                        else count--;
                    }

                    // Reached when every chosen sample failed to decode. For example, three
                    // samples that all fail bring count from 3 down to 0, which avoids dividing by
                    // zero.
                    if (count <= 0)
                    {
                        proceed = false;
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("Couldn't measure " + type + " value");
                        return;
                    }
                    // For example, samples 40, a failed decode, and 44 give temp 84 and count 2,
                    // so the average is 42.
                    if (isOpen) Qopen = temp / count;
                    else QPRX = temp / count;
                    proceed = true;
                }
            }
            catch (Exception ex)
            {
                // An exception sets proceed false.
                proceed = false;
                // Unlike the empty-list paths, this path does not update itest1, so the caller
                // sees only proceed as false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }


    }
}
