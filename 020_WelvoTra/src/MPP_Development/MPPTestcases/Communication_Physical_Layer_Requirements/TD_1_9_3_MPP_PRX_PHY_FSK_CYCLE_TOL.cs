/*
 * Captures one MPP receiver test run with a fixed wait, then grades it with the same
 * assertion-then-step-3 flow as the dither test. The constructor turns on the static
 * multiple-condition and firmware-assertion flags. ExecuteTestcase snapshots the MPP memory bank
 * to a file, starts the tester sequence, waits and stores the messages as one QIvalidationhelper.
 * ValidateTest grades only that first capture, and marks the test incomplete when nothing was
 * captured.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    public class TD_1_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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
        public TD_1_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Static flags on MPP_Helper. Setting them here affects every later test case that
            // reads them until something resets them.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool Retval = false;
            ObjComm.Start_Service(testCase.TestId);
            // The memory bank is written to MemBankData.bin in the signal directory before the
            // sequence starts, so the file holds the state from before this run.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.NONE);
            // Unlike the other cases, the wait here is a fixed 180. It does not scale with the
            // number of selected test cases.
            ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);
            return Retval;
        }

        public bool ValidateTest()
        {
            bool Retval = false;
            // An empty capture list means ExecuteTestcase did not run or stored nothing, which
            // gives an INCOMPLETE result with a rerun hint.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Retval;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Retval = false;
            QITestResult subtestResults = new QITestResult("Verify Receiver Product proceeds to " + " MPP power transfer phase", 1);
            QITestResult tstNego = new QITestResult("Verify power transfer phase", 2);
            QITestResult tstIDconfig = new QITestResult("Verify power control stabilize", 3);
            try
            {
                AssersionMsg _128kHzasertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzasertion = QiPktData.tcParams._360kHzAssertion;
                // PositionInd moves forward through the ref assertion checks. The step-3
                // validation then scans from there up to TestStopInd.
                int PositionInd = 0, StopInd = QiPktData.tcParams.TestStopInd;
                bool IsAssertionValid = false;
                // Either assertion failing returns early, skipping step 3. The finally block still
                // records the three sub-results.
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(tstNego, _128kHzasertion, ref PositionInd, "128kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(tstNego, _360kHzasertion, ref PositionInd, "360kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                // Fills all three sub-results from the message window once both assertions have
                // passed.
                ObjComm.obj_MPPhelper.Phy_TC_ValidateStep3_191_192(PositionInd, StopInd, QiPktData, subtestResults, tstNego, tstIDconfig);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on every exit path, including after a logged exception, so the main result
                // always gets these three sub-results.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { subtestResults, tstNego, tstIDconfig });
            }
            return Retval;
        }
    }
}
