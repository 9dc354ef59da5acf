/*
 * Checks that an MPP receiver in the requested-power phase sends its extended identification
 * packet correctly and sends no SRQ/en packet afterwards. The constructor registers an expected
 * packet list built for the Configuration message with the shared MPP helper, for FSK at the
 * REQ_PWR phase. ExecuteTestcase captures one run of tester sequence 3 with a wait scaled by the
 * number of selected cases. ValidateSubtest checks both frequency assertions and validates the XID
 * packet. Only if that passes does VerifySRQ_en_EPTPkt search the rest of the window for an SRQ/en
 * packet.
 */
using AppFrameWork;
using TelroTra;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    class TD_1_9_3_MPP_PRX_PHY_FSK_ENCODING : iTestCase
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
        public TD_1_9_3_MPP_PRX_PHY_FSK_ENCODING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            // The expected ID/configuration packet list is stored in the shared helper at
            // construction. Validation of this test's capture relies on these phase parameters
            // being in place before ExecuteTestcase runs.
            var idConfPktList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Configuration);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.FSK, Phase_Type.REQ_PWR, idConfPktList);

        }

        public bool ExecuteTestcase()
        {
            bool Retval = false;
            ObjComm.Start_Service(testCase.TestId);
            // Scales with the number of selected cases, for example two selected cases give twice
            // the per-case wait.
            int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.NONE);
            ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);
            return Retval;
        }

        public bool ValidateTest()
        {
            bool Retval = false;
            // With no capture stored, the test is marked INCOMPLETE and no sub-results are
            // produced.
            if (_qivalidation.Count > 0)
            {
                //Validating @ position 1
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
            QITestResult subtestResults = new QITestResult("Verify PRx supports Restricted mode", 1);
            QITestResult tstNego = new QITestResult("Verify PRx SRQ/en packet / EPT packet", 2);
            try
            {
                AssersionMsg _128kHzasertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzasertion = QiPktData.tcParams._360kHzAssertion;
                int PositionInd = 0, StopInd = QiPktData.tcParams.TestStopInd;

                bool IsAssertionValid = false;
                // Here the assertion outcomes are written into subtestResults, so a failed
                // assertion shows under "Restricted mode" and leaves tstNego untouched.
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(subtestResults, _128kHzasertion, ref PositionInd, "128kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(subtestResults, _360kHzasertion, ref PositionInd, "360kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                // The XID check can advance PositionInd by ref. The SRQ search therefore starts
                // after the XID packet, and is skipped entirely if the XID check fails.
                Retval = ObjComm.obj_MPPhelper.PhyTC_ValidateMPPXIDPacket(QiPktData, subtestResults, ref PositionInd, StopInd);
                if (Retval == true)
                    VerifySRQ_en_EPTPkt(QiPktData, tstNego, PositionInd, ref StopInd);



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Both sub-results are recorded on every exit. tstNego stays in its initial state
                // when the SRQ check was never reached.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { subtestResults, tstNego });
            }
            return Retval;
        }
        /// <summary>
        /// Searches the messages between StInd and SpInd for a ServiceRequest decoded as SRQ/en.
        /// Finding none is a PASS and returns true. Finding one is a FAIL whose description carries
        /// the packet's start time in seconds.
        /// </summary>
        private bool VerifySRQ_en_EPTPkt(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, ref int SpInd)
        {
            bool Retval = false;
            {
                try
                {
                    // The out element _srqPkt is not used further. Only the returned message
                    // decides the result and supplies the timestamp.
                    QIMsg SRQ_8pktMatchmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ServiceRequest, MsgDecodedEnum.SRQ_en, 0, out QIMsgElement _srqPkt, StInd, SpInd);
                    if (SRQ_8pktMatchmsg == null)
                    {
                        // Absence of the packet in the window is the pass condition.
                        Retval = true;
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc("[PASS] PRx does not send SRQ/en packet", -1);
                    }
                    else
                    {
                        // UpdateTestResultswithMapping receives the found message, so the failure
                        // can be tied to that packet's position in the capture.
                        itest2.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SRQ_8pktMatchmsg, "[FAIL] SRQ/en packet found at " + StaticHelpers.FormatTime(SRQ_8pktMatchmsg.dStartTime, Units.SECONDS));
                    }


                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
                }
            }
            return Retval;
        }
    }
}
