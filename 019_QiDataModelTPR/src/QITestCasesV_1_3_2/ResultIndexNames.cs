namespace QiDataModelTPR
{
    // Names the test cases pass only into parameters that the receiving code does not read: the
    // second argument of new QITestResult(title, index) (Init ignores it), of new
    // StatusMessage(elements, steps) (TotalnumberofSteps is never read) and of
    // QITestResult.UpdateTestDesc(text, reqInd) ("reqInd is not read"). Their numbers therefore
    // change nothing. A number in a name is its value; the rest are numbered in order of use.

    /// <summary>Result tree level passed to new QITestResult.</summary>
    public enum TestTreeLevel { Test = 1, Verification = 2, Parameter = 3 }

    /// <summary>Result category passed to new QITestResult.</summary>
    public enum TestCategoryEnum { TestParam = 1, Response = 2 }

    /// <summary>TD 8.3.3 criteria passed to new QITestResult.</summary>
    public enum CRITERIA_8_3_3 { EPT_TX = 1, TTerminate = 2, EPT_TX_5_PACKETS = 3 }

    /// <summary>Result nesting passed to new QITestResult.</summary>
    public enum ValStatus
    {
        ParentTest_Child = 1,
        ParentTest_verifyTestCaseValsInProgress = 2,
        ParentTest_ReqTest1 = 3,
        ParentTest_ReqTest2 = 4,
        ParentTest_ReqTest3 = 5,
    }

    /// <summary>Result order passed to new QITestResult: TestResultOrder_N is N.</summary>
    public enum TestResultOrder { TestResultOrder_1 = 1, TestResultOrder_2 = 2, TestResultOrder_3 = 3, TestResultOrder_4 = 4 }

    /// <summary>Result group passed to new QITestResult: GroupN is N.</summary>
    public enum GroupID { Group1 = 1, Group2 = 2, Group3 = 3 }

    /// <summary>Measured result passed to new QITestResult: ResultIDN is N.</summary>
    public enum MeasureResultID { ResultID1 = 1, ResultID2 = 2, ResultID3 = 3, ResultID4 = 4 }

    /// <summary>Test step passed to new QITestResult and new StatusMessage: StepN is N.</summary>
    public enum QiTestStep { Step1 = 1, Step2 = 2, Step3 = 3, Step4 = 4 }

    /// <summary>First and last result passed to new QITestResult.</summary>
    public enum TestSeqNumber { First = 1, Last = 2 }

    /// <summary>Step counts passed to new StatusMessage.</summary>
    public enum CriticalIndex { lessThanStartIndex = 0 }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public enum MessgControl { ExactSequenceNonSequential = 0 }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public enum QisCoilType { MAGNET_W1 = 1 }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public enum StatusMsgFlags { ShowMsg = 1 }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public enum SCOPESDISPLAYRANGE { SPDISPLAY_500MS_100MS = 0 }

    /// <summary>Step count passed to new StatusMessage: StatusMessages_1 is 1.</summary>
    public enum TestInfoLevels { StatusMessages_1 = 1 }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public static class STATUS_UPDATE { public const int FIRSTCOMINGPKT = 1; }

    /// <summary>Step count passed to new StatusMessage.</summary>
    public static class MsgChkOrders { public const int Ordered = 0; }

    /// <summary>reqInd of UpdateTestDesc: NONE is the parameter's own default, -1.</summary>
    public static class DEFAULT_PARAMETERS { public const int NONE = -1; }

    /// <summary>reqInd of UpdateTestDesc.</summary>
    public enum resultDescType { TestNotExecuted = 1, MessageNotReceived = 2 }

    /// <summary>reqInd of UpdateTestDesc.</summary>
    public static class TestResultDescrptnPrefix { public const int Message = 1; public const int Comment = 2; }

    /// <summary>reqInd of UpdateTestDesc.</summary>
    public static class FormLabel { public const int Result = 1; }
}
