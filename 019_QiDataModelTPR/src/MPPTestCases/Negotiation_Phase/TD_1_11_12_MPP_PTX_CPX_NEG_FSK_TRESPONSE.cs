/*
 * Runs one MPP negotiation-phase case on the TX2 coil and checks the capture afterwards.
 * ExecuteTestcase drives the tester through a remove-then-place sequence, waits for messages and
 * stores the snapshot in the shared _qivalidation list. ValidateTest reads only the first stored
 * snapshot and hands it to ValidateSubtest, which records whether a communications phase with a
 * FreqSelect message exists and then checks response timing to a GET request. ExecuteTestcase must
 * run first: if the case was not selected the list stays empty and validation reports an error
 * instead.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_12_MPP_PTX_CPX_NEG_FSK_TRESPONSE : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; only the element at index 0 is ever
        /// validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #region - public Variables - 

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

        #endregion
        public TD_1_11_12_MPP_PTX_CPX_NEG_FSK_TRESPONSE()
        {
            // The comm object comes from the factory at construction, so the capture and the later
            // parsing through obj_MPPhelper go through the same instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service runs before the selection check, so the Stop_Service call below pairs
            // with it whether or not the case runs.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case skips the hardware steps and adds no helper, which makes
            // ValidateTest take its Comp_ERROR branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TX2;
                // Starts case number 7 on TX2 in the negotiation phase; the two boolean flags are
                // passed as they stand.
                ObjComm.startTestCase_MPP(7, coilType, MPP_TestCase_Phase.Phase_negotiaion, true, true);
                // Removing the object and then placing it on coilType means the capture that
                // follows covers a placement on that coil.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Object, CoilType.None);
                ObjComm.Pol_UserInteractions(TestAction.Place_Object, coilType);
                // Waits using the current firmware message update count as the baseline, with an
                // empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ElectricalValidation, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);


            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;

            // An empty list means nothing was captured, so the case is marked Comp_ERROR with a
            // rerun hint.
            if (_qivalidation.Count > 0)
            {

                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Comp_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return ret;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                QITestResult subTest1 = new QITestResult("TD_1_11_12 : Verify BSUT entering Negotiation Phase", 1);
                QITestResult subTest2 = new QITestResult("TD_1_11_12 : Verify tResponse for data request packet in 128KHz sequence", 2);

                // Searches from phase index 0 for a communications phase containing a FreqSelect
                // message; null means the negotiation phase was never reached and only subtest 1
                // is recorded.
                QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Phase_Communications, 0, 0, MsgType.FreqSelect);

                if (NegPhase != null)
                {
                    subTest1.UpdateTestResult(TestResult.Comp_Pass);
                    subTest1.UpdateTestDesc("BSUT entered Negotiation Phase", -1);
                    testobj.AddTest(subTest1);

                    /*Mpp mode, get request message*/

                    QIMsg GetFormatMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.msgDesReq_ExtendedIdFormat);

                    if (GetFormatMsg != null) //Sending  Get request for ID & Ext ID Format 
                    {

                        // The helper measures the reply timing against GetFormatMsg and writes the
                        // outcome into subTest2; the final false flag is passed as it stands.
                        ObjComm.obj_MPPhelper.Verify_tResponse(NegPhase.qIMsgs, subTest2, GetFormatMsg, MsgDecodedEnum.msgDesReq_ExtendedIdFormat, false);

                    }
                    else
                    {
                        subTest2.UpdateTestResult(TestResult.Comp_ERROR);
                        subTest2.UpdateTestDesc("GET Request PTx Extended identification packet was not found, Verify & rerun", -1);

                    }
                    // subTest2 is added whether it passed through the helper or was marked
                    // Comp_ERROR because the GET request was missing.
                    testobj.AddTest(subTest2);
                }
                else
                {

                    subTest1.UpdateTestResult(TestResult.Comp_ERROR);
                    subTest1.UpdateTestDesc("BSUT failed to enter Negotiation Phase", -1);
                    testobj.AddTest(subTest1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; subtests added before the throw stay
                // in the result and the rest are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return ret;
        }
    }
}
