/*
 * Runs the TD_1_10_6 capture on the tester and grades the FSK eye of the response against limits
 * around 128 kHz. ExecuteTestcase repeats the service start, MPP setup, operator prompts, wait and
 * message capture used by TD_1_10_5, here with case number 6 on COIL3. ValidateTest grades the
 * first FSK eye data set from the stream service. It starts from a threshold of 7900, checks 1/uLo
 * instead of 1/uHi, and checks uHi minus uLo instead of the reverse. Each graded result is added
 * to the test's result object, and the eye diagram is plotted at the end.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// Data model for test : TD_1_10_6  MPP PTx PHY FSK_MOD_TC3

    public class TD_1_10_6_MPP_PTX_PHY_FSK_MOD_TC3 : iTestCase
    {
        #region private declarations
        /// <summary>
        /// All tester calls go through this object, taken from GetTesterCommCfgObject(false) in the
        /// constructor and replaceable through ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        #endregion
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Must be set through testCase before either public method runs, because both dereference
        /// it.
        /// </summary>
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Filled by ExecuteTestcase with one helper per selected run; ValidateTest here reads
        /// FormatFSKEyeData rather than this list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_6_MPP_PTX_PHY_FSK_MOD_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Steps run in a fixed order: open the stream, configure case 6 in the power transfer
        /// phase, prompt for connection and then placement, wait for messages, and only then read
        /// Getupdatedmsgs; Stop_Service is reached even when the test is not selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            //start test case
            ObjComm.Start_Service(testCase.TestId, null);

            //if sub test is selected..
            if (testCase.TestResultObject.m_IsSelected)
            {
                //choose coiltype
                CoilType coilType = CoilType.COIL3;

                //configure and start test case in power transfer phase
                ObjComm.startTestCase_MPP(6, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);

                //wait for power transfer phase
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_BSUT, CoilType.COIL_COMMON);

                //place bsut
                ObjComm.Pol_UserInteractions(TestAction.PLACE_BSUT, coilType);

                ///wait for smarpower transfer and capture maximum 180 seconds..
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);


                //validate the test result,add test results to QITestResults,but do not update final test result
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, coilType));





            }
            //stop the test case stream
            ObjComm.Stop_Service(testCase.TestId);


            return retVal;
        }

        /// <summary>
        /// Twelve sub-results are created; 1 and 4 to 10 are graded and added to
        /// testObj.TestResultObject, each against inclusive bounds.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;


            try
            {
                //create sub tests for this testcases
                QITestResult tempResultObject1 = new QITestResult("TD_1_10_6: Capture MPP-ACK Response Pattern", 1);
                QITestResult tempResultObject2 = new QITestResult("TD_1_10_6: Capture Other FSK Response Pattern", 2);
                QITestResult tempResultObject3 = new QITestResult("TD_1_10_6: Capture Eye Diagram", 3);
                QITestResult tempResultObject4 = new QITestResult("TD_1_10_6: Evaluate Fop", 4);
                QITestResult tempResultObject5 = new QITestResult("TD_1_10_6: Evaluate (1/Ulo)", 5);
                QITestResult tempResultObject6 = new QITestResult("TD_1_10_6: Evaluate (uhi_ulo)", 6);
                QITestResult tempResultObject7 = new QITestResult("TD_1_10_6: Evaluate SNR", 7);
                QITestResult tempResultObject8 = new QITestResult("TD_1_10_6: Evaluate (Ut2-Ut1)", 8);
                QITestResult tempResultObject9 = new QITestResult("TD_1_10_6: Evaluate σt1", 9);
                QITestResult tempResultObject10 = new QITestResult("TD_1_10_6 : Evaluate σt2", 10);
                QITestResult tempResultObject11 = new QITestResult("TD_1_10_6 : Check MPPACKpass", 11);
                QITestResult tempResultObject12 = new QITestResult("TD_1_10_6: Evaluate Npass", 12);


                //get all the period samples
                List<FSKEyeData> _FSKSamples = m_ObjComm.m_StrmSrv.FormatFSKEyeData();
                // One data set is enough here because index 0 is evaluated; an empty list records
                // result 1 as FAIL and grades nothing else.
                if (_FSKSamples.Count > 0)
                {
                    tempResultObject1.UpdateTestResult(TestResult.PASS);
                    tempResultObject1.UpdateTestDesc("Captured MPP-ACK Response", -1);
                    testObj.TestResultObject.AddTest(tempResultObject1);



                    // The first captured set is graded.
                    FSKEyeData obj = _FSKSamples[0];
                    //save signal to file
                    string QiFileToSave = FWAppObj.FWHost.AppDataFolder +
                        @"SampleFiles\" +
                        "QiSignalCapture.csv";

                    // A write failure is swallowed, and evaluation continues from the in-memory
                    // periods.
                    try
                    {
                        // The old capture file is removed if possible; a failed delete is ignored,
                        // and the StreamWriter below overwrites the file anyway.
                        if (File.Exists(QiFileToSave))
                        {
                            try
                            {
                                File.Delete(QiFileToSave);
                            }
                            catch
                            {

                            }
                        }

                        using (StreamWriter outputFile = new StreamWriter(QiFileToSave))
                        {
                            string _fileContent = string.Empty;

                            // Periods are joined one per line, so [7807, 7823] becomes
                            // "7807\n7823\n" before WriteLine adds a final line ending.
                            for (int counter = 0; counter < obj.Timeperiods.Count; counter++)
                            {
                                _fileContent += (obj.Timeperiods[counter].ToString() + "\n");
                            }

                            outputFile.WriteLine(_fileContent);
                        }
                    }
                    catch (Exception)
                    {

                    }

                    //read file from output
                    QISignalLane slane = new QISignalLane();
                    // Only the object comes from the path; its buffer, maximum, minimum and length
                    // are then overwritten from obj.
                    slane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(QiFileToSave);
                    slane.m_Signal.DataChunkBuffer = obj.Timeperiods.ToArray();
                    slane.m_Signal.MaxValue = obj.MaxTimeperiod;
                    slane.m_Signal.MinValue = obj.MinTimeperiod;
                    slane.m_Signal.RecordLength = obj.Timeperiods.Count;
                    // This reads MaxValue, MinValue and RecordLength, so they have to be assigned
                    // above it; the range covers the whole record.
                    slane.UpdateEdgeCrossings(slane.m_Signal.MaxValue, slane.m_Signal.MinValue, 0, slane.m_Signal.RecordLength);
                    slane.m_Signal.ChunkStartIndex = 0;
                    slane.m_Signal.ChunkEndIndex = obj.Timeperiods.Count;



                   
                    //call evaluation..
                    EyeSignalData _eyeData = new EyeSignalData(slane, false);
                    // Starting threshold for splitting the eye data into sHi and sLo; TD_1_10_5
                    // starts from 2750.
                    double yth = 7900.0;

                    List<double> sHi, sLo;
                    _eyeData.Get_SHi_SLo_FSK(yth, out sHi, out sLo);
                    // Provides uHi, uLo and SNR for checks 2 to 4, plus the Yth reused for the
                    // horizontal measurement.
                    _eyeData.VerticalEyeMeas = new EyeVerticalMeasurements(16, 25, yth, sHi, sLo);
                    


                    yth = _eyeData.VerticalEyeMeas.Yth;                       // will be used for computing horizontal parameters

                    List<double> sLeft, sRight;
                    _eyeData.Get_SLeft_SRight_FSK(yth, out sLeft, out sRight);
                    // Provides ut1, ut2, Sigmat1 and Sigmat2 for checks 5 to 7.
                    _eyeData.HorizontalEyeMeas = new EyeHorizontalMeasurements(yth, sLeft, sRight);

                    //passcase 1: Fop Center frequency (kHz). Limits : 127.644 ≤ fop ≤ 128.128
                    double fOP = Math.Round((Math.Pow(10, 6) / ((slane.m_Signal.MinValue + slane.m_Signal.MaxValue) / 2)), 4);
                    tempResultObject4.UpdateTestDesc(String.Format("Logged Frequency is {0}Khz, Limits : 127.644 ≤ fop ≤ 128.128",fOP), -1);
                    if (fOP >= 127.644 && fOP <= 128.128)
                    {
                        tempResultObject4.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject4.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject4);


                    //passcase 2: 1/Ulo Low voltage signaling frequency (kHz). Limits : 127.644 ≤ (1/μLO)  ≤  127.901
                    double signaluLo = 1.0 / _eyeData.VerticalEyeMeas.uLo;
                    signaluLo = signaluLo * 1000000.0;
                    tempResultObject5.UpdateTestDesc(String.Format("Logged 1/µlo is {0} , Limits : 127.644 ≤ (1/μLO) ≤ 127.901", signaluLo), -1);
                    if (signaluLo >= 127.644 && signaluLo <= 127.901)
                    {
                        tempResultObject5.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject5.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject5);

                    //passcase 3: (µhi-µlo) Duty Cycle (%). Limits : 124  ≤  (μHI - μLO)  ≤  157
                    double signalDutyCycle  = (_eyeData.VerticalEyeMeas.uHi - _eyeData.VerticalEyeMeas.uLo);
                    tempResultObject6.UpdateTestDesc(String.Format("Logged (µlo-µhi) is {0}, Limits : 124 ≤ (μHI-μLO) ≤ 157", signalDutyCycle), -1);
                    if (signalDutyCycle >= 124.0 && signalDutyCycle <= 157.0)
                    {
                        tempResultObject6.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject6.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject6);

                    //passcase 4: SNR (dB). Limits : ≥ 11.5
                    double snr = _eyeData.VerticalEyeMeas.SNR;
                    tempResultObject7.UpdateTestDesc(String.Format("Logged SNR is {0}, Limits : ≥ 11.5",snr), -1);
                    // Exactly 11.5 passes.
                    if (snr >= 11.5)
                    {
                        tempResultObject7.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject7.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject7);

                    //passcase 5: 
                    double halfPeriodTime = _eyeData.HorizontalEyeMeas.ut2 - _eyeData.HorizontalEyeMeas.ut1;
                    tempResultObject8.UpdateTestDesc(String.Format("Logged µt2-µt1 is {0}, Limits : 254 ≤ (μt2 - μ1) ≤ 258", halfPeriodTime), -1);
                    if (halfPeriodTime >= 254.0 && halfPeriodTime <= 258.0)
                    {
                        tempResultObject8.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject8.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject8);



                    //passcase 6: Gating Condition on Uhi Crossing Requirements.
                    double sigmaM1 = _eyeData.HorizontalEyeMeas.Sigmat1;
                    tempResultObject9.UpdateTestDesc(String.Format("Logged σt1 is {0}, Limits : ≤ 2", sigmaM1), -1);
                    // σt1 equal to 2 passes; the σt2 check below uses the same bound.
                    if (sigmaM1 <= 2)
                    {
                        tempResultObject9.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject9.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject9);


                    //passcase 7: Gating Condition on Ulo Crossing Requirement
                    double sigmaM2 = _eyeData.HorizontalEyeMeas.Sigmat2;
                    tempResultObject10.UpdateTestDesc(String.Format("Logged σt2 is {0}, Limits : ≤ 2", sigmaM2), -1);
                    if (sigmaM2 <= 2)
                    {
                        tempResultObject10.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        tempResultObject10.UpdateTestResult(TestResult.FAIL);
                    }
                    testObj.TestResultObject.AddTest(tempResultObject10);

                    //passcase 8 : MPPACKpass
                    if (tempResultObject4.TestResult == TestResult.PASS && tempResultObject5.TestResult == TestResult.PASS && tempResultObject6.TestResult == TestResult.PASS
                        && tempResultObject7.TestResult == TestResult.PASS && tempResultObject8.TestResult == TestResult.PASS && tempResultObject9.TestResult == TestResult.PASS
                        && tempResultObject10.TestResult == TestResult.PASS)
                    {
                        tempResultObject11.UpdateTestResult(TestResult.PASS);
                        tempResultObject11.UpdateTestDesc("MPPACKpass = True", -1);
                    }
                    else
                    {
                        tempResultObject11.UpdateTestResult(TestResult.NONE);
                        tempResultObject11.UpdateTestDesc("MPPACKpass = False", -1);
                    }


                    //plot the eyeplot
                    EYETestModule eye = new EYETestModule(QiFileToSave, _eyeData);
                    eye.PlotFSKEyeDiagram(EyeCrossPoint.CrossPt_Mid);


                }
                else
                {
                    // With no data set, no file, measurement or plot is produced.
                    tempResultObject1.UpdateTestResult(TestResult.FAIL);
                    tempResultObject1.UpdateTestDesc("Tester unable to capture MPP-ACK Response", -1);
                    testObj.TestResultObject.AddTest(tempResultObject1);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; results already added stay, and the
                // checks not yet reached are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INTERNAL,
                   testCase.TestId + " --> ValidateSubtest()" + ex);

            }
            return retVal;
        }
    }
}
