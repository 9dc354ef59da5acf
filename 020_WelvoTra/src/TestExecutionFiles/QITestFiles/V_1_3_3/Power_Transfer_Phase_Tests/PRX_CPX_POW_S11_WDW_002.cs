/*
 * Runs the extended S11 window-check on the TPT_EPP coil and checks the timing of RP4756_Extended
 * packets against the window from the Configuration packet. The control flow matches the BPP case:
 * ExecuteTestcase captures messages into one helper, ValidateTest hands the first helper to
 * ValidateSubtest, and VerifyRP8Mesaurement checks the packet count and tmeasured. Here tDelay is
 * taken from MeasureTdelay's return value before the timing check. The first-packet mapping goes
 * through ModuleHelperTPT.Map_TestResult_Index_Timing. AddStatusMsgs lists no expected packets.
 */
using System;
using System.Text;
using System.Reflection;
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests;
using System.IO;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_WDW_002 : TCExecutionAbstract
    {
        #region Constructor
        /// <summary>
        /// pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck becomes true at construction and
        /// stays so for everything this class runs.
        /// </summary>
        public PRX_CPX_POW_S11_WDW_002()
        {
            
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Execute
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service below runs on every path, and a capture is added only when m_IsSelected
            // is true.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)frmNameUtilities.TestValidateCodes.cRunnerFrm);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Selects the _Ext window-check status and the TPT_EPP coil for the S11 section.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Messaging__Test_S11, (int)_ComplianceTestStatus_KTK_Rev_Ext.S11_WindowCheck_Ext, 1, CoilType.TPT_EPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay
                    , ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is kept without checking the wait's outcome, and it is wrapped with
                // ComplianceSubtestEnum.NONE and the result object's coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                    , ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            
            return retVal;
        }
        #endregion

        #region Validate
        public override bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // Only qIvalidationhelpers[0] is read. An empty list gives NotCompleted instead of
                // running the subtests.
                if (qIvalidationhelpers.Count > 0)
                {                    
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else 
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {
                // Logging instead of rethrowing keeps the result state as it was when the
                // exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ViewMode, string.Format("{0} {1}"
                    , MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult iTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 0);
            QITestResult iTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that a Power Receiver ensures no communications occur during the time window reserved for Received Power measurements", 1);
            QITestResult iTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure toffset and twindow from Configuration packet", 2);
            QITestResult iTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure tdelay", 3);
            List<iMsg> askList;
            try
            {
                // A null list is reported under iTest1 as NotCompleted, and none of the other
                // subtests are added.
                askList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (askList != null)
                {
                    var RPresList = askList.FindAll(m => m.msgCategory == MsgCategory.RP);
                    int countRP = RPresList.Count;
                    // The first Configuration_0x51 packet among the RP messages supplies the
                    // window values. If there is none, only iTest3 is added.
                    iMsg confignPkt = RPresList.Find(l => (l.msgType == MsgType.Configuration_0x51));
                    // 5 is only what MeasureTdelay receives. Its return value replaces tDelay
                    // before VerifyRP8Mesaurement uses it.
                    double tWindow = 0, tOffset = 0, tDelay = 5;
                    if (confignPkt != null)
                    {
                        // extract twindow and toffset from Configuration packet
                        tWindow = ((QIMsg)confignPkt).iMsgElements.GetMsgElement(MsgDecodedEnum.WindowSizeCalculatedMS).DecodedVal;
                        tOffset = ((QIMsg)confignPkt).iMsgElements.GetMsgElement(MsgDecodedEnum.WindowOffsetCalculatedMS).DecodedVal;

                        iTest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(iTest3, (QIMsg)confignPkt, $"Measured twindow {tWindow.ToString("0.###")}ms , toffset {tOffset.ToString("0.###")}ms");
                        testobj.AddTest(iTest3);
                        tDelay = ModuleHelperTPT.MeasureTdelay(iTest4, RPresList, QiPktData.qIMsgs, tDelay, testCase.m_MeasurementObj);
                        testobj.AddTest(iTest4);
                        // twindow and toffset are recorded at the Configuration packet's start
                        // time with a milli-second unit.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.TwindowInMs, confignPkt.dStartTime, tWindow, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ToffsetInMs, confignPkt.dStartTime, tOffset, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        VerifyRP8Mesaurement(RPresList, iTest2, tWindow, tOffset, tDelay);
                    }
                    else
                    {                        
                        iTest3.UpdateTestResult(TestResult.NotCompleted);
                        iTest3.UpdateTestDesc("TPT didn't logged Configuration packet");
                        testobj.AddTest(iTest3);
                    }
                }
                else
                {
                    iTest1.UpdateTestResult(TestResult.NotCompleted);
                    iTest1.UpdateTestDesc("TPT didn't logged atleast one RP packet");
                    testobj.AddTest(iTest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ViewMode, string.Format("{0} {1}"
                    , MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        /// <summary>
        /// Counts RP4756_Extended packets, maps up to the first 50 onto subTest2, then runs
        /// ValidateTmeasured_MInMax on that range and the full list and adds itest afterwards.
        /// </summary>
        private void VerifyRP8Mesaurement(List<iMsg> askList, QITestResult itest, double tWindow, double tOffset, double tDelay)
        {
            try
            {
                // If the property cannot be unboxed to bool, the exception goes to the catch and
                // no result is added by this method.
                bool isSavetoFile = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SaveCurrentMeasure);
                StringBuilder tMeasured = new StringBuilder();

                QITestResult subTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minimum RP packets", 2);
                List<iMsg> rngMsg = new List<iMsg>();

                // RP8List here holds RP4756_Extended packets.
                List<iMsg> RP8List = askList.FindAll(m => m.msgType == MsgType.RP4756_Extended) ?? new List<iMsg>();

                // Exactly 50 packets already pass with rngMsg covering all of them. With 49, the
                // range holds all 49 and subTest2 is NotCompleted.
                if (RP8List.Count >= 50)
                {
                    rngMsg = RP8List.GetRange(0, 50);
                    subTest2.UpdateTestResult(TestResult.PASS);
                    subTest2.UpdateTestDesc("TPT logged more than 50 RP packets");
                }
                else
                {
                    rngMsg.AddRange(RP8List);
                    subTest2.UpdateTestResult(TestResult.NotCompleted);
                    subTest2.UpdateTestDesc($"TPT logged {RP8List.Count} RP packets");
                }

                if (rngMsg.Count > 0)
                {
                    // Maps subTest2 to the first packet's index and start time and to the last
                    // packet's stop time in the range.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(subTest2, rngMsg.FirstOrDefault()?.GlobalPktIndex ?? 0
                        , (rngMsg.FirstOrDefault()?.dStartTime ?? 0), (rngMsg.LastOrDefault()?.dStopTime ?? 0));
                }
                testCase.TestResultObject.AddTest(subTest2);

                // With twindow 10 ms, toffset 4 ms and tdelay 7 ms, the titled bounds are 45 ms
                // and 20 ms.
                QITestResult subTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tmeasured ≥ tdelay + twindow + toffset + 24 ms", 0);
                QITestResult subTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tmeasured ≥ twindow + toffset + 6 ms", 1);
                QITestResult subTestMeasure = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure tmeasured", 2);

                ObjComm.objhelper.ValidateTmeasured_MInMax(subTest1, subTest3, subTestMeasure, itest, askList, tWindow, tOffset, tDelay, tMeasured, rngMsg, RP8List, testCase.m_MeasurementObj);

                testCase.TestResultObject.AddTest(itest);

                if (isSavetoFile)
                {
                    // Uses the same file name pattern as the BPP test, so the test case short name
                    // keeps the two files apart. An existing file with that name is overwritten.
                    string SavedFilePath = $"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum)}_tMeasured.csv";
                    using (StreamWriter MeasureTMWriter = new StreamWriter(SavedFilePath))
                    {
                        MeasureTMWriter.WriteLine("RP Preceding packet (sec), RP Header start (sec), tMeasured (msec)");
                        MeasureTMWriter.WriteLine(tMeasured);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ViewMode, string.Format("{0} {1}"
                            , MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        #endregion

        #region OtherFunction
        /// <summary>
        /// Passes an empty list with 1, so no specific packets are named for the wait in
        /// ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> validateMsgTypes = new List<StatusMessageElement>();
            
            return new StatusMessage(validateMsgTypes, 1);
        }
        public override void PreExecutionCheck()
        {
            //Do Nothing
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without any checks; the real subtests run in ValidateSubtest, which differs
        /// from this name only by case.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            // Do Nothing
        }
        #endregion
    }
}
