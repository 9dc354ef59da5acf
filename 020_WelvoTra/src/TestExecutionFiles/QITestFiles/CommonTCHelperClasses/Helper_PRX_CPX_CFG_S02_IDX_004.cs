/*
 * Checks the version and manufacturer fields decoded from an Identification packet against
 * expected values, and records each check as a sub-result. Each validator reads fields from the
 * supplied QIMsg and appends the raw values as measurements to the shared test case. It then sets
 * PASS, FAIL or Untested with a description on a sub-result the caller created, maps it to the
 * packet's index and timing, and adds it to the parent result. An exception is logged and stops
 * the method, so any sub-result not yet added is dropped. AddStatusMsgs supplies the wait prompt
 * for the Identification packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses
{
    class Helper_PRX_CPX_CFG_S02_IDX_004
    {
        public QI_TesterCommCfg ObjComm = null;
        /// <summary>
        /// Test case whose measurement list receives the decoded values; when it or its list is
        /// null, the null-conditional calls skip the measurements and validation still runs.
        /// </summary>
        public TestCaseDetails testCase = null;
        public Helper_PRX_CPX_CFG_S02_IDX_004(QI_TesterCommCfg objComm, TestCaseDetails testcase)
        {
            ObjComm = objComm;
            testCase = testcase;
        }
        /// <summary>
        /// Checks major and minor independently, producing two sub-results: itest1 passes when the
        /// major version is any member of expectedMajorVersion, and itest2 likewise for the minor.
        /// An empty expected list makes that check always fail. Example: expected majors [1, 2] and
        /// decoded major 2 gives PASS; decoded 3 gives FAIL and lists "1, 2".
        /// </summary>
        public void ValidateMajorAndMinorVersions(QITestResult testobj, QITestResult itest1, QITestResult itest2, QIMsg ID, List<int> expectedMajorVersion, List<int> expectedMinorVersion)
        {
            try
            {
                // DecodedVal is cast to int; if reading either field throws, the catch logs it
                // before any sub-result has been added.
                int minorVersion = (int)ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IDT_MinorVersion).DecodedVal;
                int majorVersion = (int)ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IDT_MajorVersion).DecodedVal;
                // Both values are recorded as measurements stamped with the packet start time
                // before any comparison, so they are logged whether the checks pass or fail.
                testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Negotiation__MajorVersion, ID.dStartTime, majorVersion, Measurement_Unit.Decimal, Measurement_Unit_Prefix.milli));
                testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Negotiation__MinorVersion, ID.dStartTime, minorVersion, Measurement_Unit.Decimal, Measurement_Unit_Prefix.milli));

                // Check the Major version value
                if (expectedMajorVersion.Contains(majorVersion))
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc($"The Major Version is set to {majorVersion}.");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"The Major Version is set to any value other than [{string.Join(", ", expectedMajorVersion)}]. Obtained Major Version is {majorVersion}.");
                }
                // Ties the sub-result to the packet's global index and start/stop times so the
                // report can point at the Identification packet.
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest1, ID.GlobalPktIndex, ID.dStartTime, ID.dStopTime);
                testobj.AddTest(itest1, true);
                // Check the Minor version value
                if (expectedMinorVersion.Contains(minorVersion))
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc($"The Minor Version is set to {minorVersion}.");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc($"The Minor Version is set to any value other than [{string.Join(", ", expectedMinorVersion)}]. Obtained Minor Version is {minorVersion}.");
                }
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest2, ID.GlobalPktIndex, ID.dStartTime, ID.dStopTime);
                testobj.AddTest(itest2, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Checks the pair rather than each value alone; the dictionary maps each allowed major
        /// version to its allowed minors, and one sub-result is produced. Example with {2: [0, 1]}:
        /// major 2 and minor 1 passes; major 2 and minor 3 fails; major 3 fails and lists the keys,
        /// "2".
        /// </summary>
        public void ValidateMajorMinorVersionsCombo(QITestResult testobj, QITestResult itest1, QIMsg ID, Dictionary<int, List<int>> MajorMinorVersionCombo)
        {
            try
            {
                int minorVersion = (int)ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IDT_MinorVersion).DecodedVal;
                int majorVersion = (int)ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IDT_MajorVersion).DecodedVal;
                testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Negotiation__MajorVersion, ID.dStartTime, majorVersion, Measurement_Unit.Decimal, Measurement_Unit_Prefix.milli));
                testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Negotiation__MinorVersion, ID.dStartTime, minorVersion, Measurement_Unit.Decimal, Measurement_Unit_Prefix.milli));
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest1, ID.GlobalPktIndex, ID.dStartTime, ID.dStopTime);
                if (MajorMinorVersionCombo.TryGetValue(majorVersion, out List<int> minorVersionList))
                {
                    // Adds "either" to the pass text only when more than one minor is allowed: [0]
                    // reads "set to 0", while [0, 1] reads "set to either 0, 1".
                    string oneorbothStr = minorVersionList.Count > 1 ? "either " : "";
                    if (minorVersionList.Contains(minorVersion))
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc($"The Major Version is set to {majorVersion} and the Minor Version is set to {oneorbothStr}{string.Join(", ", minorVersionList)}." + $"\n Obtained Major Version: {majorVersion}, Minor Version: {minorVersion}");
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc($"The Major Version is set to {majorVersion} and the Minor Version is set to any value other than {string.Join(", ", minorVersionList)}." + $"\n Obtained Major Version: {majorVersion}, Minor Version: {minorVersion}");
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"TPT received Major version field as {majorVersion}, Expected Major Versions are {string.Join(", ", MajorMinorVersionCombo.Keys)}");
                }
                testobj.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Compares the decoded manufacturer code with the ManufacturerId hex string read from the
        /// project's self-declaration configuration. A null or empty configured value gives
        /// Untested and a request to rerun, instead of a failure.
        /// </summary>
        public void ValidateManufacturereCode(QITestResult testobj, QITestResult itest3, QIMsg ID)
        {
            try
            {
                int ManufacturerCode = (int)ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IDT_ManufacturerCode).DecodedVal;
                testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Negotiation__ManufacturerCode, ID.dStartTime, ManufacturerCode, Measurement_Unit.Decimal, Measurement_Unit_Prefix.milli));

                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ManufacturerId, out string ExpectedManufacturerIdHexStr);
                if (ExpectedManufacturerIdHexStr != null && ExpectedManufacturerIdHexStr != "")
                {
                    // Strips "0x" and parses the rest as base 16, so "0x1A2B" becomes 6699. Text
                    // that is not valid hex throws; the catch logs it and itest3 is never added.
                    int ExpectedManufacturerCode = Convert.ToInt32(ExpectedManufacturerIdHexStr.Replace("0x", ""), 16);
                    if (ExpectedManufacturerCode == ManufacturerCode)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        itest3.UpdateTestDesc($"Manufacturer ID is set to the value on the Self-Declaration Form.");
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc($"Manufacturer ID is set to a value other than the one on the Self-Declaration Form.");
                        // On mismatch, both codes are printed as four-digit uppercase hex, e.g.
                        // 6699 as 0x1A2B.
                        itest3.UpdateTestDescWithoutDecimalRounding($"Manufacturer ID obtained is 0x{ManufacturerCode:X4} but value in the Self-Declaration Form is 0x{ExpectedManufacturerCode:X4}.");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.Untested);
                    itest3.UpdateTestDesc($"Manufacturer ID field is empty in SDF, Verify and Rerun testcase.");
                }
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest3, ID.GlobalPktIndex, ID.dStartTime, ID.dStopTime);
                testobj.AddTest(itest3, true);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Builds the wait prompt from one Identification-type element with the texts shown before
        /// and after the packet arrives, wrapped together with the value 1 in a StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp;
            temp = new StatusMessageElement(MsgType.IDT, false, 1, MsgDecodedEnum.CFG_Month, null);
            temp.strReceivedExpData = "TPT logged Identification packet.";
            temp.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            statusMessageElements.Add(temp);

            return new StatusMessage(statusMessageElements, 1);
        }
    }


}
