/*
 * Runs one power transfer phase compliance test on the TPT_BPP coil and checks the timing of the
 * receiver's RP8 packets against the window set in its Configuration packet. ExecuteTestcase
 * starts the service, runs the S11 window-check section when the case is selected, waits for the
 * packets listed by AddStatusMsgs, and stores the capture as one QIvalidationhelper. ValidateTest
 * later reads the first stored helper and passes it to ValidateSubtest. ValidateSubtest reads
 * twindow and toffset, measures tdelay, records these in testCase.m_MeasurementObj and hands the
 * RP messages to VerifyRP8Mesaurement, which checks the packet count and tmeasured and can write a
 * CSV. Subtest results are added to testCase.TestResultObject, and the outcome is kept there
 * rather than in the bool return values.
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
    public class PRX_CPX_POW_S11_WDW_001 : TCExecutionAbstract
    {
        #region Constructor
        /// <summary>
        /// Sets pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck as soon as the object is
        /// built, before any execute or validate step, and nothing in this class sets it back.
        /// </summary>
        public PRX_CPX_POW_S11_WDW_001()
        {
            
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Execute
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service runs whether or not the case is selected, and Stop_Service below
            // always follows it, so an unselected case opens and closes the service but leaves
            // qIvalidationhelpers empty.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)frmNameUtilities.TestValidateCodes.cRunnerFrm);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Messaging__Test_S11, (int)_ComplianceTestStatus_KTK_Rev_Ext.S11_WindowCheck, 1, CoilType.TPT_BPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay
                    , ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is stored without checking what waitforvalidMsgs saw, so a
                // capture where the expected packets never arrived still reaches validation and is
                // judged there.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                    ,ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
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
                // Only the first helper is validated. An empty list, for example after an
                // unselected run, is reported as NotCompleted with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {                    
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the object's own current result back into UpdateTestResult after
                    // ValidateSubtest has added its subtests.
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
                // The exception is logged with the method name and not rethrown, so any results
                // set before the failure remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ViewMode, string.Format("{0} {1}"
                    , MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult iTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Power Transfer Phase", 0);
            QITestResult iTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that a Power Receiver ensures no communications occur during the time window reserved for Received Power measurements", 1);
            QITestResult iTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure toffset and twindow from Configuration packet", 2);
            QITestResult iTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure tdelay", 3);
            List<iMsg> askList;
            try
            {
                // A null result here is the only case reported under iTest1. All later checks work
                // on the RP-category messages from the returned list.
                askList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (askList != null)
                {
                    var RPresList = askList.FindAll(m => m.msgCategory == MsgCategory.RP);
                    int countRP = RPresList.Count;
                    // Only the first Configuration packet among the RP messages is used. Without
                    // one, no tdelay, measurement or RP8 checks run, and iTest3 alone is reported
                    // as NotCompleted.
                    iMsg confignPkt = RPresList.Find(l => (l.msgType == MsgType.Configuration_0x51));
                    double tWindow = 0, tOffset = 0, tDelay = 5;
                    if (confignPkt != null)
                    {
                        // extract twindow and toffset from Configuration packet
                        tWindow = ((QIMsg)confignPkt).iMsgElements.GetMsgElement(MsgDecodedEnum.WindowSizeCalculatedMS).DecodedVal;
                        tOffset = ((QIMsg)confignPkt).iMsgElements.GetMsgElement(MsgDecodedEnum.WindowOffsetCalculatedMS).DecodedVal;

                        iTest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(iTest3, (QIMsg)confignPkt, $"Measured twindow {tWindow.ToString("0.###")}ms , toffset {tOffset.ToString("0.###")}ms");
                        testobj.AddTest(iTest3);
                      
                        // MeasureTdelay's return value is not stored here, so VerifyRP8Mesaurement
                        // receives tDelay as the initial 5.
                        ModuleHelperTPT.MeasureTdelay(iTest4, RPresList, QiPktData.qIMsgs, tDelay, testCase.m_MeasurementObj);
                        testobj.AddTest(iTest4);
                        // Both window values are recorded at the Configuration packet's start
                        // time, in milliseconds.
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
                    iTest1.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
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
        /// Takes up to the first 50 RP8 packets as the range for subTest2. It then gives both that
        /// range and the full RP8 list to ValidateTmeasured_MInMax together with itest, and adds
        /// itest after that call.
        /// </summary>
        private void VerifyRP8Mesaurement(List<iMsg> askList, QITestResult itest, double tWindow, double tOffset, double tDelay)
        {
            try
            {
                // Unboxing throws if the property is null or not a bool. The catch below then logs
                // it, and this method adds no subtests.
                bool isSavetoFile = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SaveCurrentMeasure);
                StringBuilder tMeasured = new StringBuilder();

                QITestResult subTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minimum RP8 packets", 2);
                List<iMsg> rngMsg = new List<iMsg>();

                List<iMsg> RP8List = askList.FindAll(m => m.msgType == MsgType.RP8_AskList) ?? new List<iMsg>();

                // With 73 RP8 packets, rngMsg holds the first 50 and subTest2 passes. With 12,
                // rngMsg holds all 12 and subTest2 is NotCompleted.
                if (RP8List.Count >= 50)
                {
                    rngMsg = RP8List.GetRange(0, 50);
                    subTest2.UpdateTestResult(TestResult.PASS);
                    subTest2.UpdateTestDesc("TPT logged more than 50 RP8 packets");
                }
                else
                {
                    rngMsg.AddRange(RP8List);
                    subTest2.UpdateTestResult(TestResult.NotCompleted);
                    subTest2.UpdateTestDesc($"TPT logged {RP8List.Count} RP8 packets");
                }

                // With no RP8 packets nothing is mapped, but subTest2 is still added as
                // NotCompleted.
                if (rngMsg.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(subTest2, rngMsg.FirstOrDefault()?.GlobalPktIndex ?? 0
                        , (rngMsg.FirstOrDefault()?.dStartTime ?? 0), (rngMsg.LastOrDefault()?.dStopTime ?? 0));
                }
                testCase.TestResultObject.AddTest(subTest2);

                // The titles state the bounds. For twindow 8 ms, toffset 2 ms and tdelay 5 ms they
                // read 39 ms and 16 ms.
                QITestResult subTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tmeasured ≥ tdelay + twindow + toffset + 24 ms", 0);
                QITestResult subTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tmeasured ≥ twindow + toffset + 6 ms", 1);
                QITestResult subTestMeasure = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure tmeasured", 2);

                ObjComm.objhelper.ValidateTmeasured_MInMax(subTest1, subTest3, subTestMeasure, itest, askList, tWindow, tOffset, tDelay, tMeasured, rngMsg, RP8List, testCase.m_MeasurementObj);

                testCase.TestResultObject.AddTest(itest);

                if (isSavetoFile)
                {
                    // The CSV goes to ReferenceData under the temporary report directory and is
                    // named from the test case's short name. StreamWriter replaces any earlier
                    // file with that path.
                    string SavedFilePath = $"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum)}_tMeasured.csv";
                    using (StreamWriter MeasureTMWriter = new StreamWriter(SavedFilePath))
                    {
                        MeasureTMWriter.WriteLine("RP8 Preceding packet (sec), RP8 Header start (sec), tMeasured (msec)");
                        // WriteLine on a StringBuilder writes its text, so the rows are whatever
                        // tMeasured holds after ValidateTmeasured_MInMax.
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
        /// Names the Configuration and Control Error packets, in that order, each with text for the
        /// received and not-yet-received states, and passes 2 along with the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> validateMsgTypes = new List<StatusMessageElement>();
            validateMsgTypes.Add(new StatusMessageElement(MsgType.Configuration_0x51, false, (short)1, MsgDecodedEnum.ReqPower_watts)
                { strReceivedExpData = "TPT logged Configuration packet.", strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!" });
            validateMsgTypes.Add(new StatusMessageElement(MsgType.Control_Error_0x03, false, (short)2, MsgDecodedEnum.ReqPower_watts)
                { strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase", strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!" });

            return new StatusMessage(validateMsgTypes, 2);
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
        /// This override, which differs from ValidateSubtest above only by case, returns true
        /// without looking at its arguments.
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
