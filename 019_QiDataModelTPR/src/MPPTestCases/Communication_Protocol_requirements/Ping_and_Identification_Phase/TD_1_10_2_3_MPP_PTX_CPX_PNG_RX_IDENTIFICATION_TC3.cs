/*
 * Runs and judges one MPP identification test case. ExecuteTestcase drives the tester through the
 * pad steps, waits for traffic and stores the captured messages as one QIvalidationhelper.
 * ValidateTest later checks that capture, so it only gives a real verdict after ExecuteTestcase
 * has added a helper; with an empty list the whole case is Invalid. ValidateSubtest finds the
 * identification and configuration phase and records three subtests on the passed result: the ID
 * packet, the XID packet and the reply to the configuration packet. The public methods return
 * false on every path, and the outcome is kept in testCase.TestResultObject.
 */
#region Import Directives

using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;

#endregion Import Directives

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    /// <summary>
    /// Shares the tester link, the test details and the captured helpers between the execution step
    /// and the validation step.
    /// </summary>
    public class TD_1_10_2_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3 : QiDataModelTPR.iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; entries are only added, and only the
        /// first entry is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Properties

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Communication link  to share events and properties
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// FOD QI validation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Public Properties

        #region Private Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_10_2_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3()
        {
            // Each instance fetches its tester link here; the ObjComm setter can replace it before
            // ExecuteTestcase runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes test steps
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retValue = false;

            //// Start stopwatchforiteration
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected nothing is captured, so the helper list stays empty
            // and ValidateTest marks the case Invalid; the service is still stopped below.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Get Coil Type
                CoilType coilType = CoilType.TXCOILTESTPAD;

                // Test number 3 is what sets this case apart; TC4 and TC5 make the same call with
                // 4 and 5.
                ObjComm.startTestCase_MPP(3, coilType, MPP_TestCase_Phase.Idenfication, true, true, null, 0, 0,false,true);
                // Set the Power Off
                ObjComm.Pol_UserInteractions(TestAction.RemovePTL, CoilType.TPR_MP1, true, true, false);
                // Set the Coil On
                ObjComm.Pol_UserInteractions(TestAction.DisplayCoilMessage, coilType, true, true, false);

                // waitforvalidmsgs   
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Store the QT funtional message validation helper into final testResult list.This will be sent to verification part. 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest0, coilType));
            }

            //// Stop Stopwatch service for iteration
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // retValue is never changed, so the result of the run is read from the test result
            // object, not from this value.
            return retValue;
        }

        /// <summary>
        /// Validate the no failrue in msg operating packets
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is checked, and its subtests are attached to the
                // test's own result object.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back into UpdateTestResult after
                // the subtests have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase added nothing, for example when the case was not
                // selected or was never executed.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return retValue;
        }

        /// <summary>
        /// Subtest0 for major version, minor Version and Extended packets
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            try
            {
                // Sub test 1 for IDT                
                QiDataResultsModel.QITestResult _subtest1 = new QiDataResultsModel.QITestResult("TD_1_10_2_3 : Verify Major, Minor versions and Ext field", 1);
                // Sub test 2 for XID request
                QiDataResultsModel.QITestResult _subtest2 = new QiDataResultsModel.QITestResult("TD_1_10_2_3 : Verify XID selector, restricted and frequency change request bits", 2);
                // Sub test 3 for command packet response
                QiDataResultsModel.QITestResult _subtest3 = new QiDataResultsModel.QITestResult("TD_1_10_2_3 : Verify MPP ACK FSK pattern", 3);
                // Every later lookup depends on this phase; when it is missing only subtest 1 is
                // recorded, as Invalid, and subtests 2 and 3 are not added at all.
                QIPhaseControl qIPhase_Identification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (qIPhase_Identification != null)
                {
                    // Looks for an ID packet decoded with known major version, minor version and
                    // Ext values; if none matches, subtest 1 is Invalid rather than NonCompliant.
                    QIMsg idt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Identification.qIMsgs, MsgType.IDPACKET, MsgDecodedEnum.IDPRMRYVRSNMNRVRSNEXTKWN);
                    if (idt != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_subtest1, idt);
                    else
                    {
                        _subtest1.UpdateTestResult(TestResult.Invalid);
                        _subtest1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.", -1);
                    }
                    // Each subtest is added as soon as it is decided, so an exception in a later
                    // step still leaves the earlier subtests on the result.
                    testobj.AddTest(_subtest1, true);
                    QIMsg xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Identification.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_XID_PACKET);
                    // The 0xFE argument is passed to the XID check as written.
                    if (xid != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_subtest2, xid, 0xFE);
                    else
                    {
                        _subtest2.UpdateTestResult(TestResult.Invalid);
                        _subtest2.UpdateTestDesc("XID packet was not found. Verify Setup and rerun.", -1);
                    }
                    testobj.AddTest(_subtest2, true);
                    // Gets the message sent in reply to the configuration packet; the verdict
                    // below depends only on its type: ACK is Compliant, any other reply
                    // NonCompliant, no reply Invalid.
                    QIMsg cfg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Identification.qIMsgs, MsgType.Configuration, 0);
                    if (cfg != null)
                    {
                        if (cfg.msgType == MsgType.ACK)
                            _subtest3.UpdateTestResult(TestResult.Compliant);
                        else
                            _subtest3.UpdateTestResult(TestResult.NonCompliant);
                        // The mapping text quotes the reply type and its start time whichever
                        // verdict was chosen.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest3, cfg, string.Format("BSUT responded with {0} message at {1}.", cfg.msgType, StaticHelpers.FormatTime(cfg.dStartTime)));
                    }
                    else
                    {
                        _subtest3.UpdateTestResult(TestResult.Invalid);
                        _subtest3.UpdateTestDesc("Response message for the configuration packet is not found. Verify setup and rerun.", -1);
                    }
                    testobj.AddTest(_subtest3, true);
                }
                else
                {
                    _subtest1.UpdateTestResult(TestResult.Invalid);
                    _subtest1.UpdateTestDesc("Identification phase sequence was not found. Verify setup and rerun.", -1);
                    testobj.AddTest(_subtest1, true);
                }
            }
            catch (Exception err)
            {
                // Exceptions are only logged with the test id; nothing is set on testobj here, so
                // the case keeps whatever subtests were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, testCase.TestId + " --> ValidateSubtest()" + err);
            }

            return retValue;
        }

        #endregion Private Functions
    }
}
