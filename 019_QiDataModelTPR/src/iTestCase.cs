using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    /// <summary>
    /// Enum for different error types
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// No_Error is last, so code that treats these as ordered values must keep it after the
        /// real error kinds.
        /// </summary>
        DUT_Error,
        Tester_Error,
        TestSetup_Error,
        No_Error
    }
    // Enum for Introcuing more acquisition Modes that can be supported by DC200
    public enum AcqMode
    {
        SAMPLE_RTIME,
        PEAK_DETECT,
        HIGH_RES
    }
    // Enum for Introcuing Edge modes that can be supported during measurements
    public enum TriggerSlope
    {
        RISE,
        FALL
    }
    /// <summary>
    /// Implementations run ExecuteTestcase to capture traffic, then ValidateTest to check the
    /// captured data in qIvalidationhelpers.
    /// </summary>
    public interface iTestCase
    {
        QI_TesterCommCfg ObjComm { get; set; }
        TestCaseDetails testCase { get; set; }
        List<QIvalidationhelper> qIvalidationhelpers { get; set; }
        /// <summary>
        /// To Excute the testcase
        /// </summary>
        bool ExecuteTestcase();
        /// <summary>
        /// To Validate the resultsof Excute testcase
        /// </summary>
        bool ValidateTest();
    }
}
