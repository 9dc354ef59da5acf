using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Numeric values are not contiguous and the declaration order does not follow them, so persist
    /// or compare results by value or name, never by position or range.
    /// </summary>
    public enum TestResult
    {
        /// <summary>
        /// Description text is the display form; look-ups by description must match these strings
        /// exactly, including case and spacing.
        /// </summary>
        [Description("Fail")]
        FAIL = 0,
        [Description("Fail")]
        Fail = FAIL,
        [Description("Fail")]
        Failed = FAIL,
        [Description("Fail")]
        TestFail = FAIL,
        [Description("Fail")]
        TEST_RESULT_FAIL = FAIL,
        [Description("Fail")]
        FAILED = FAIL,
        [Description("Fail")]
        FAILURE = FAIL,
        [Description("Fail")]
        Failure = FAIL,
        [Description("Fail")]
        TestFailed = FAIL,
        [Description("Fail")]
        TEST_FAILED = FAIL,
        [Description("Fail")]
        fail = FAIL,
        [Description("Fail")]
        Test_Failed = FAIL,
        [Description("Fail")]
        FAIL_RESULT = FAIL,
        [Description("Fail")]
        FAIL_ = FAIL,
        [Description("Fail")]
        eFAIL = FAIL,
        [Description("Fail")]
        _Fail = FAIL,
        [Description("Fail")]
        TEST_RESULT_FAILED = FAIL,
        [Description("Fail")]
        eFail = FAIL,
        [Description("Fail")]
        을_FAILED = FAIL,
        [Description("Fail")]
        NOK = FAIL,
        [Description("Fail")]
        Test_Result_Failed = FAIL,
        [Description("Fail")]
        RESULT_FAIL = FAIL,
        [Description("Fail")]
        TEST_FAIL = FAIL,
        [Description("Fail")]
        Test_FAILED = FAIL,
        [Description("Fail")]
        fAIL = FAIL,
        [Description("Fail")]
        failure = FAIL,
        [Description("Fail")]
        Test_Fail = FAIL,
        [Description("Fail")]
        NOTOK = FAIL,
        [Description("Fail")]
        eFailed = FAIL,
        [Description("Fail")]
        FAIL_TEST_RESULT = FAIL,
        [Description("Fail")]
        _FAIL = FAIL,
        [Description("Fail")]
        _Failed = FAIL,
        [Description("Fail")]
        TestFailure = FAIL,
        [Description("Fail")]
        TestResult_Fail = FAIL,
        [Description("Fail")]
        EnumFailed = FAIL,
        [Description("Fail")]
        eTest_Failed = FAIL,
        [Description("Fail")]
        Result_Fail = FAIL,
        [Description("INCOMPLETE")]
        INCOMPLETE = 1,
        [Description("INCOMPLETE")]
        Incomplete = INCOMPLETE,
        [Description("INCOMPLETE")]
        InComplete = INCOMPLETE,
        [Description("INCOMPLETE")]
        TestIncomplete = INCOMPLETE,
        [Description("INCOMPLETE")]
        INC = INCOMPLETE,
        [Description("INCOMPLETE")]
        TEST_INCOMPLETE = INCOMPLETE,
        [Description("INCOMPLETE")]
        eIncomplete = INCOMPLETE,
        [Description("INCOMPLETE")]
        Test_Incomplete = INCOMPLETE,
        [Description("INCOMPLETE")]
        TEST_RESULT_INCOMPLETE = INCOMPLETE,
        [Description("INCOMPLETE")]
        TEST_RESULT_INC = INCOMPLETE,
        [Description("SKIPPED ")]
        SKIPPED = 2,
        [Description("SKIPPED ")]
        Skip = SKIPPED,
        [Description("SKIPPED ")]
        TestSkipped = SKIPPED,
        [Description("SKIPPED ")]
        Skipped = SKIPPED,
        [Description("SKIPPED ")]
        SKIP_RESULT = SKIPPED,
        [Description("SKIPPED ")]
        SKIP = SKIPPED,
        [Description("SKIPPED ")]
        RESULT_SKIP = SKIPPED,
        [Description("SKIPPED ")]
        _SKIP = SKIPPED,
        [Description("SKIPPED ")]
        skip = SKIPPED,
        [Description("Pass")]
        PASS = 4,
        [Description("Pass")]
        Pass = PASS,
        [Description("Pass")]
        Passed = PASS,
        [Description("Pass")]
        TestPass = PASS,
        [Description("Pass")]
        TEST_RESULT_PASS = PASS,
        [Description("Pass")]
        PASSED = PASS,
        [Description("Pass")]
        SUCCESS = PASS,
        [Description("Pass")]
        TEST_PASSED = PASS,
        [Description("Pass")]
        pass = PASS,
        [Description("Pass")]
        Test_Passed = PASS,
        [Description("Pass")]
        PASS_RESULT = PASS,
        [Description("Pass")]
        TestPassed = PASS,
        [Description("Pass")]
        _Pass = PASS,
        [Description("Pass")]
        TEST_RESULT_PASSED = PASS,
        [Description("Pass")]
        eSuccess = PASS,
        [Description("Pass")]
        을_PASSED = PASS,
        [Description("Pass")]
        OK = PASS,
        [Description("Pass")]
        RESULT_PASS = PASS,
        [Description("Pass")]
        Test_Result_Passed = PASS,
        [Description("Pass")]
        TEST_SUCCESS = PASS,
        [Description("Pass")]
        Success = PASS,
        [Description("Pass")]
        ePass = PASS,
        [Description("Pass")]
        TEST_PASS = PASS,
        [Description("Pass")]
        Test_PASSED = PASS,
        [Description("Pass")]
        pASS = PASS,
        [Description("Pass")]
        TEST_SUCCESSFUL = PASS,
        [Description("Pass")]
        Test_Pass = PASS,
        [Description("Pass")]
        ePassed = PASS,
        [Description("Pass")]
        PASS_TEST_RESULT = PASS,
        [Description("Pass")]
        _PASS = PASS,
        [Description("Pass")]
        _Passed = PASS,
        [Description("Pass")]
        TestSuccess = PASS,
        [Description("Pass")]
        TestResult_Pass = PASS,
        [Description("Pass")]
        TestSucceeded = PASS,
        [Description("Pass")]
        Pass_ = PASS,
        [Description("Pass")]
        eTest_Passed = PASS,
        [Description("Pass")]
        Result_Pass = PASS,
        [Description("RUNNING")]
        RUNNING = 6,
        [Description("RUNNING")]
        Running = RUNNING,
        [Description("RESERVED")]
        RESERVED = 7,
        [Description("RESERVED")]
        Reserved = RESERVED,
        [Description("NotRun")]
        NOT_RUN = 9,
        [Description("NotRun")]
        NOTRUN = NOT_RUN,
        [Description("NotRun")]
        NotRun = NOT_RUN,
        [Description("NotRun")]
        Notrun = NOT_RUN,
        [Description("NotRun")]
        Not_Run = NOT_RUN,
        [Description("Inconclusive")]
        INCONCLUSIVE = 11,
        [Description("Inconclusive")]
        Inconclusive = INCONCLUSIVE,
        [Description("Inconclusive")]
        InConclusive = INCONCLUSIVE,
        [Description("Inconclusive")]
        testInconclusive = INCONCLUSIVE,
        [Description("Inconclusive")]
        inconclusive = INCONCLUSIVE,
        [Description("Inconclusive")]
        TEST_INCONCLUSIVE = INCONCLUSIVE,
        [Description("Inconclusive")]
        Test_Inconclusive = INCONCLUSIVE,
        [Description("Inconclusive")]
        TEST_RESULT_INCONCLUSIVE = INCONCLUSIVE,
        [Description("Inconclusive")]
        INCONCLUSIVE_TEST_RESULT = INCONCLUSIVE,
        [Description("Inconclusive")]
        InconclusiveTestResult = INCONCLUSIVE,
        [Description("Inconclusive")]
        Result_Inconclusive = INCONCLUSIVE,
        [Description("NOT EXECUTED")]
        NOT_EXECUTED = 8,
        [Description("NOT EXECUTED")]
        NotExecuted = NOT_EXECUTED,
        [Description("NA")]
        NotApplicable = NA,
        [Description("NOT EXECUTED")]
        Not_Executed = NOT_EXECUTED,
        [Description("NOT EXECUTED")]
        Notexecuted = NOT_EXECUTED,
        [Description("NA")]
        N_A = NA,
        [Description("NA")]
        Not_Applicable = NA,
        [Description("NA")]
        Na = NA,
        [Description("NA")]
        TestNotApplicable = NA,
        [Description("NA")]
        NOT_APPLICABLE_RESULT = NA,
        [Description("NOT EXECUTED")]
        TestNotExecuted = NOT_EXECUTED,
        [Description("NA")]
        TEST_NOT_APPLICABLE = NA,
        [Description("NA")]
        NOT_APPLICABLE = NA,
        [Description("NA")]
        TEST_NA = NA,
        [Description("NA")]
        _Na = NA,
        [Description("NA")]
        RESULT_NOT_APPLICABLE = NA,
        [Description("NOT EXECUTED")]
        TEST_NOT_EXECUTED = NOT_EXECUTED,
        [Description("NA")]
        notApplicable = NA,
        [Description("NOT EXECUTED")]
        Test_Not_Executed = NOT_EXECUTED,
        [Description("NA")]
        na = NA,
        [Description("NA")]
        eNA = NA,
        [Description("NA")]
        RESULT_NA = NA,
        [Description("NOT EXECUTED")]
        TEST_RESULT_NOT_EXECUTED = NOT_EXECUTED,
        [Description("NA")]
        _NA = NA,
        [Description("NA")]
        eNotApplicable = NA,
        [Description("NOT EXECUTED")]
        NOTEXECUTED = NOT_EXECUTED,
        [Description("NA")]
        TEST_RESULT_NA = NA,
        [Description("NA")]
        NA = 5
        , Error = 12
        , ERROR = Error
        , TestError = Error
        , Test_Error = Error
        , ERROR_RESULT = Error
        , TEST_ERROR = Error
        , ERR = Error
        , eTestError = Error
        , TEST_RESULT_ERROR = Error
        , _ERROR = Error
        , eError = Error
        , Err = Error
        , Blocked = 13
        , BLOCKED = Blocked
        , Test_Blocked = Blocked
        , FwError = 14
        , NotTested = 15
        , NOT_TESTED = NotTested
        , TEST_RESULT_NOT_TESTED = NotTested
        , Not_Tested = NotTested
        , NOTTESTED = NotTested
        , 을_NOT_TESTED = NotTested
        , Nottested = NotTested
        , eNotTested = NotTested
        , Troubleshoot = 16
        , Warning = 17
        , WARNING = Warning
        , Warnings = Warning
        , TEST_RESULT_WARNING = Warning
        , eWARNING = Warning
        , WARN = Warning
        , RESULT_WARNING = Warning
        , TestWarning = Warning
        , Test_WARNING = Warning
        , eWarning = Warning
        , Warn = Warning
        , TestResult_Warning = Warning
        , _WARNING = Warning
        , Aborted = 18
        , ABORT = Aborted
        , TestAbort = Aborted
        , Test_Aborted = Aborted
        , ABORTED = Aborted
        , TEST_ABORT = Aborted
        , Abort = Aborted
        , TEST_ABORTED = Aborted
        , Result_Aborted = Aborted
        , eABORTED = Aborted
        , TestAborted = Aborted
        , aborted = Aborted
        , AbortedTest = Aborted
        , TestPhase_Aborted = Aborted
        , AbortTest = Aborted
        , Inprogress = 19
        , INPROGRESS = Inprogress
        , INFORMATION_ONLY = 20
        , Invalid = 21
        , INVALID = Invalid
        , eInvalid = Invalid
        , InvalidTest = Invalid
        , ADDITIONAL_INFO = 22
        , AnalyzingExistingData = 23
        , SKIPBYADMIN = 24
        , Compliant = 25
        , COMPLIANT = Compliant
        , Started = 26
        , Failt = 27
        , Informative = 28
        , TEST_RESULT_ERRORED = 29
        , HardFail = 30
        , Hard_Fail = HardFail
        , ManualCheck = 31
        , TERMINATED = 32
        , Terminated = TERMINATED
        , NONE = 33
        , None = NONE
        , Null = NONE
        , _None = NONE
        , TEST_RESULT_NONE = NONE
        , NotCompleted = 34
        , NOT_COMPLETED = NotCompleted
        , TEST_RESULT_NOT_COMPLETED = NotCompleted
        , Not_Completed = NotCompleted
        , ResultNotFound = 35
        , MSG_NOT_FOUND = ResultNotFound
        , UN = 36
        , NonCompliant = 37
        , NON_COMPLIANT = NonCompliant
        , TestProcedureError = 38
        , ValidationError = 39
        , Undefined = 40
        , UNKNOWN = Undefined
        , Unknown = Undefined
        , UNDEFINED = Undefined
        , TEST_UNDEFINED = Undefined
        , RESULT_UNKNOWN = Undefined
        , Info_11 = 41
        , FAR_INTERNAL_PROC_ERR = 42
        , FAR_PASS = 43
        , FAR_FAIL = 44
        , Indeterminate = 45
        , INDETERMINATE = Indeterminate
        , Verify_Manually = 46
        , ManuallyVerify = Verify_Manually
        , Failed_AbortedTest = 47
        , FailAbortedTest = Failed_AbortedTest
        , Unavailable = 48
        , TestInvalidated = 49
        , RERUN = 50
        , TestRerun = RERUN
        , Comp_ERROR = 51
        , Comp_Pass = 52
        , Comp_Fail = 53
        , TestNotSupported = 54
        , NotSupported = TestNotSupported
        , Not_Supported = TestNotSupported
        , IDEnm_Result_ERROR = 55
        , IDEnm_Result_PASS = 56
        , IDEnm_Result_FAIL = 57
        , TUT_TESTERROR = 58
        , TUT_TESTPASSED = 59
        , TUT_TESTFAILED = 60
        , NotAssessed = 61
        , NotAvailable = 62
        , TEST_RESULT_NOT_AVAILABLE = NotAvailable
        , NOT_AVAILABLE = NotAvailable
        , Not_Available = NotAvailable
        , TEST_NOT_AVAILABLE = NotAvailable
        , NT = 63
        , TEST_EXCEPTION = 64
        , TestException = TEST_EXCEPTION
        , Exception = TEST_EXCEPTION
        , ManualRequired = 65
        , NotDone = 66
        , Not_Done = NotDone
        , TestNotDone = NotDone
        , NOT_DONE = NotDone
        , NOT_PERFORMED = 67
        , Not_Performed = NOT_PERFORMED
        , NotPerformed = NOT_PERFORMED
        , Not_performed = NOT_PERFORMED
        , TestNotPerformed = NOT_PERFORMED
        , Test_Could_Not_Be_Verified = 68
        , Passed_NR = 69
        , NotExecute = 70
        , TR_INCOMPLETE = 71
        , TR_Incomplete = TR_INCOMPLETE
        , TR_PASS = 72
        , tr_Pass = TR_PASS
        , TR_Passed = TR_PASS
        , TR_FAIL = 73
        , tr_Fail = TR_FAIL
        , TR_Failed = TR_FAIL
        , Info = 74
        , INFO = Info
        , Test_Info = Info
        , Information = Info
        , INFORMATION = Info
        , Informational = Info
        , TEST_INFO = Info
        , ValidationFail = 75
        , ValidationFailed = ValidationFail
        , VALIDATION_FAILURE = ValidationFail
        , ValidationPass = 76
        , FieldNA = 77
        , TIME_OUT = 78
        , eTimeOut = TIME_OUT
        , TimeOut = TIME_OUT
        , NOTDEFINED = 79
        , ONGOING = 80
        , EXECUTED = 81
        , TEST_EXECUTED = EXECUTED
        , EnumExecuted = EXECUTED
        , TestRunIncomplete = 82
        , FAIL_CANNOT_EVALUATE = 83
        , TestRerunRequired = 84
        , Gray = 85
        , PENDING = 86
        , Pending = PENDING
        , Failed_due_to_undefined = 87
        , SetupError = 88
        , SETUP_ERROR = SetupError
        , MANUAL = 89
        , Manual = MANUAL
        , DNF = 90
        , MissingMessage = 91
        , Check_ErrorDetails = 92
        , EndTestWithError = 93
        , RETEST = 94
        , Retest = RETEST
        , Unable_to_Complete = 95
        , TestRerunManually = 96
        , TEST_RESULT_NOT_TESTED_NOT_EXECUTED = 97
        , Empty = 98
        , SkippedByUser = 99
        , NotSelected = 100
        , NOT_SELECTED = NotSelected
        , TestNotSelected = NotSelected
        , Not_Selected = NotSelected
        , NoMessagesCapturedInReceiver = 101
        , Completed = 102
        , TEST_COMPLETED = Completed
        , COMPLETED = Completed
        , Sk = 103
        , Ps = 104
        , Fl = 105
        , Tr = 106
        , SKip = 107
        , ForceSkip = 108
        , Fail_NonCritical = 109
        , NON_CRITICAL_FAIL = Fail_NonCritical
        , FAIL_CRITICAL = 110
        , Fail_Critical = FAIL_CRITICAL
        , FailedCritical = FAIL_CRITICAL
        , Critical_Fail = FAIL_CRITICAL
        , NotTested_NotSelected = 111
        , InconclusiveImplementation = 112
        , InconclusiveManual = 113
        , NOT_EXECUTED_YET_RESULT = 114
        , SkipPass = 115
        , Ignore = 116
        , TestCriteriaNotMet = 117
        , TestCriteriaMet = 118
        , COMMUNICATION_ERROR = 119
        , CommunicationError = COMMUNICATION_ERROR
        , SkipByTester = 120
        , Recommended_Skip = 121
        , DONT_KNOW = 122
        , NotValidated = 123
        , NOT_VALIDATED = NotValidated
        , TESTRESULT_SKIP = 124
        , TESTRESULT_UNSPECIFIED = 125
        , TESTRESULT_INVALID_COMM = 126
        , TESTRESULT_PASS = 127
        , TESTRESULT_FAILED = 128
        , Testresult_Failed = TESTRESULT_FAILED
        , Missing = 129
        , NoEvaluation = 130
        , InformationalFail = 131
        , OPTIONAL = 132
        , GreenInformative = 133
        , RedInformative = 134
        , NoTestExecuted = 135
        , ProcedureFailure = 136
        , APPROVED = 137
        , NO_RESPONSE_FROM_BSUT = 138
        , COMPLIES = 139
        , NORESPONSE = 140
        , FW_Not_Executed = 141
        , Testresult_NotFinished = 142
        , Testresult_LegacyPowerIssue = 143
        , Testresult_FOD_Not_Detected = 144
        , Abort_Flow = 145
        , CONDITIONAL_PASS = 146
        , Conditional_Pass = CONDITIONAL_PASS
        , NotSpecified = 147
        , BLOCK = 148
        , EQS_FORCE_STOP = 149
        , EQS_FAIL = 150
        , EQS_INVALID = 151
        , EQS_PASS = 152
        , DigitalPingRetry_Exceeded = 153
        , Overridden_Fail = 154
        , TEST_ERROR_UNSPECIFIED = 155
        , ALLPASS = 156
        , TESTNOTCOMPLETED = 157
        , ALLFAIL = 158
        , CLOSED = 159
        , BENCH_ERROR = 160
        , PARTIAL = 161
        , SystemError = 162
        , COLLECTEDSUCCESFULLY = 163
        , TestErrorMaxReTries = 164
        , INV = 165
        , ERRTR = 166
        , N_Tested = 167
        , TIMEOUT = 168
        , UnExpectedOutput = 169
        , Questionable = 170
        , Halt = 171
        , FailCrit = 172
        , FailNonCrit = 173
        , WR_NA = 174
        , WR_SCRIPT_ERROR = 175
        , WR_FAIL = 176
        , OptionalNotPassed = 177
        , QI_Abort = 178
        , RUN_PASS = 179
        , RUN_FAIL = 180
        , FATALERROR = 181
        , NI = 182
        , WrtCx = 183
        , NO_TEST_MSGS_AVAILABLE = 184
        , OVERRIDE = 185
        , Tester_Fail = 186
        , TesterFailure = Tester_Fail
        , Failure_Tester = Tester_Fail
        , TesterFailed = Tester_Fail
        , TesterFail = Tester_Fail
        , ToBeVerified = 187
        , Unable_To_Test = 188
        , UnableToTest = Unable_To_Test
        , UNABLE_TO_TEST = Unable_To_Test
        , Cancelled = 189
        , BSUTnotinitiatedDigitalPing = 190
        , FAIL_FINISHED = 191
        , ReAttention = 192
        , OutOfScope = 193
        , Resul_Cancelled = 194
        , Resul_Fail = 195
        , Resul_ManualCheck = 196
        , UNVERIFIED = 197
        , STOP = 198
        , TestAbortedByFailure = 199
        , Observed = 200
        , APSkipped = 201
        , Untested = 202
        , Logo = 203
        , Check_Manually = 204
        , CheckManually = Check_Manually
        , Attention = 205
        , FailedToMeasure = 206
        , _Wr = 207
        , Observation = 208
        , Fail_C = 209
        , Pass_C = 210
        , Fail_H = 211
        , FAIL_Fatal = 212
        , INF_ValidationComplete = 213
        , FAIL_ValidationFailure = 214
        , OUTCOME_NA = 215
        , OUTCOME_FAIL = 216
        , OUTCOME_PASS = 217
        , EquipmentError = 218
        , TestEquipmentError = EquipmentError
        , LostCommunication = 219
        , TESTERROR = 220
        , TR_INVALID = 221
        , User_Cancel = 222
        , Tester_ErrorHandling = 223
        , Fluctuation = 224
        , No_Load = 225
        , Not_Evaluated = 226
        , NotEvaluated = Not_Evaluated
        , InconclusiveProcedural = 227
        , OTHER_FAILURE = 228
        , FailOther = OTHER_FAILURE
        , ManualVerify = 229
        , MANUAL_VERIFY = ManualVerify
        , CouldntDetermine = 230
        , TEST_EXECUTION_ERROR = 231
        , MANUAL_EVALUATION_REQUIRED = 232
        , Regression_WOW = 233
        , Tester_NotTested = 234
        , NO_RESULTCODE = 235
        , FailedPing = 236
        , FAIL_INCONCLUSIVE = 237
        , Fail_Inconclusive = FAIL_INCONCLUSIVE
        , FailInconclusive = FAIL_INCONCLUSIVE
        , Failed_Inconclusive = FAIL_INCONCLUSIVE
        , FAIL_LIMIT = 238
        , NOT_COMPLETE = 239
        , NotComplete = NOT_COMPLETE
        , Not_complete = NOT_COMPLETE
        , Not_Complete = NOT_COMPLETE
        , UnDefined = 240
        , CANTELL = 241
        , TestResultinConclusive = 242
        , NotCaptured = 243
        , Test_Other = 244
        , Other = Test_Other
        , INTERR = 245
        , Invalid_Test_Operator_Aborted = 246
        , UserInputWaitTimeout = 247
        , FRPA = 248
        , PT = 249
        , FT = 250
        , TEST = 251
        , TR_INCONCLUSIVE = 252
        , TR_NOTE = 253
        , PRE_MATURE_TEST_END = 254
        , Fail_Tester_Action = 255
        , SELECTED = 256
        , Selected = SELECTED
        , ReviewRequired = 257
        , NoResult = 258
        , No = NoResult
        , NoTestResult = NoResult
        , Test_Excluded = 259
        , STATUS_NA = 260
        , STATUS_TEST_EXCLUDED = 261
        , STATUS_INCONCLUSIVE = 262
        , STATUS_PASS = 263
        , STATUS_FAIL = 264
        , Cannot_Run_Test = 265
        , TEST_INSUFFICIENT_MSGS = 266
        , NotDetected = 267
        , NOT_DETECTED = NotDetected
        , SetupValidationFailed = 268
        , Testererror = 269
        , FAIL_NO_MSGS = 270
        , PARTIALLY_COMPLETE = 271
        , comp_risk = 272
        , Needs_Review = 273
        , UI = 274
        , IS = 275
        , BLOCKED_NORESPONSE = 276
        , FAILED_NORESPONSEAFTERMAXRETRY = 277
        , Need_Inputs = 278
        , Cannot_Determine = 279
        , QI_INVALID = 280
        , QI_PASS = 281
        , QiPass = QI_PASS
        , QI_RESULT_PASS = QI_PASS
        , QiFail = 282
        , QI_FAIL = QiFail
        , QI_RESULT_FAIL = QiFail
        , FAILEDDUETOINSUFFICIENTMESSAGES = 283
        , Not_Determined = 284
        , Test_Result_DNP = 285
        , P = 286
        , F = 287
        , InProgress = 288
        , eTest_InProgress = InProgress
        , FatalError = 289
        , FATAL_ERROR = FatalError
        , DoesNotConformToQi = 290
        , POSTPEND = 291
        , COMPLIANCE = 292
        , PassedWithObservation = 293
        , e_Skip = 294
        , e_Pass = 295
        , E_PassTest = e_Pass
        , E_Fail_ = 296
        , e_Fail = E_Fail_
        , E_FailedTest = E_Fail_
        , Wrn_Rerun_Required = 297
        , ErrorFindings = 298
        , TestCase_Not_Completed = 299
        , eBSUT_NonResponsive = 300
        , NonApplicable = 301
        , NO_DATA = 302
        , UT = 303
        , TR_NOT_EXECUTED = 304
        , TR_Not_Tested = 305
        , TR_NOT_TESTED = TR_Not_Tested
        , Could_Not_Test = 306
        , Review = 307
        , REVIEW = Review
        , FAIL_Conf = 308
        , A_Pass = 309
        , Test_Was_Not_Run = 310
        , Noticed = 311
        , MAN = 312
        , TEST_Invalid_3 = 313
        , TEST_FAIL_5 = 314
        , Pass_2 = 315
        , TEST_PASS_2 = Pass_2
        , Repair = 316
        , FailedWithDiscrepancy = 317
        , FailedNoResponseReceived = 318
        , TestCaseIsNotApplicable = 319
        , TestCasePassed = 320
        , TestCaseFailed = 321
        , Error_OperationCancelledManually = 322
        , NOTAPPLICABLE = 323
        , Notapplicable = NOTAPPLICABLE
        , E_TestFailNotDeterminded = 324
        , NOT_STARTED = 325
        , INVALID_DATA = 326
        , InvalidData = INVALID_DATA
        , FAILDUETOINVALIDDATA = 327
        , Complete = 328
        , InvalidMeasurements = 329
        , NotVerified = 330
        , Not_Verified = NotVerified
        , NotTest = 331
        , TestEngieerReview = 332
        , MarkedAsSkipped = 333
        , FailedBecauseOfAnotherReason = 334
        , NoConfig = 335
        , ManualOverride = 336
        , OptionalNIY = 337
        , Commented = 338
        , FailedDataNotValid = 339
        , TDERROR = 340
        , FailedByTimeOut = 341
        , Justification_Accepted = 342
        , Justification_Rejected = 343
        , Fail_No_or_Incomplete_Data_Capture = 344
        , NOTVERIFIED = 345
        , Completewitherrors = 346
        , FailedMajor = 347
        , NotImplemented = 348
        , NOT_IMPLEMENTED = NotImplemented
        , PUA = 349
        , MANUAL_PASS = 350
        , Manual_Pass = MANUAL_PASS
        , BSUT_ERROR = 351
        , Tool_Error = 352
        , ToolError = Tool_Error
        , TOOL_ERROR = Tool_Error
        , Test_Tool_Error = Tool_Error
        , PassCriteriaNotMet = 353
        , INFORMATIVE_PASS = 354
        , unabletotest = 355
        , UserStopped = 356
        , BSUTStopped = 357
        , LateStop = 358
        , ExpectedTimeout = 359
        , Text_Success = 360
        , Error_ErrorOccured = 361
        , RunMustFollow = 362
        , Suspect = 363
        , Terminate = 364
        , TestCasepassed = 365
        , Not_Valid = 366
        , NotTestedNS = 367
        , IS_SKIPPED = 368
        , IS_FAILED = 369
        , FailitemCriteria = 370
        , Fail_NC = 371
        , CompliantResultsNotVerified = 372
        , INVALID_SETUP = 373
        , NA_ForCOMP = 374
        , Fail1 = 375
        , FAIL1 = Fail1
        , HalfBacked = 376
        , NE = 377
        , eUnableToRunCompleteTest = 378
        , USER_ABORT = 379
        , UserAbort = USER_ABORT
        , UserAborted = USER_ABORT
        , SkippedTestcase = 380
        , DoManually = 381
        , Test_Conditionally_Pass = 382
        , IN_VALID = 383
        , VALID = 384
        , TagTestLog = 385
        , TagFailed = 386
        , TagPassed = 387
        , Warning_Investigate = 388
        , Testcase_Ineffective = 389
        , Tester_Validation_Fail = 390
        , Tester_Validation_Pass = 391
        , Tester_Validation_Normal = 392
        , SubTestA = 393
        , NonOperational = 394
        , BLANK = 395
        , Blank = BLANK
        , _BLANK = BLANK
        , TestHalted = 396
        , FAILED_Default = 397
        , FAILED_FWError = 398
        , NOT_EXECUTED_NOT_QUALIFIED = 399
        , R_NOT_APPL = 400
        , R_NOT_EXEC = 401
        , R_WAIVED = 402
        , R_INSUFFICIENT_DATA = 403
        , R_FAILED = 404
        , R_PASSED = 405
        , Indeterminate_NoStatement = 406
        , NotCertified = 407
        , NS = 408
        , Undetermined = 409
        , Abortbyuser = 410
        , Comment = 411
        , Tool_Problem = 412
        , InValidate = 413
        , Tester_Error = 414
        , Pass1 = 415
        , Pass_1 = Pass1
        , Disabled = 416
        , INCMPLT = 417
        , NACCPTBL = 418
        , TC_INCONCLUSIVE = 419
        , TC_pass = 420
        , TC_FAIL = 421
        , eTCFail = TC_FAIL
        , eLogError = 422
        , LogError = eLogError
        , FAILED_TO_RUN = 423
        , FailedToRun = FAILED_TO_RUN
        , Fail_to_run = FAILED_TO_RUN
        , tr_MarginalPass = 424
        , Error_NotValidated = 425
        , Verified_Pass = 426
        , Verified_Fail = 427
        , NotSure = 428
        , TR_FAIL_COMM = 429
        , FAIL_NORMAL = 430
        , OPERATOR_ABORT = 431
        , tTestFailedError = 432
        , MethodError = 433
        , tTestSuccess = 434
        , tTestFailed = 435
        , INCON = 436
        , Manual_Certification_Test = 437
        , False = 438
        , True = 439
        , Passed_Warning = 440
        , QiLidFod = 441
        , CAPTURE_ERR = 442
        , RAW_INFO = 443
        , ADMIN_REVIEW = 444
        , CouldNotCapture = 445
        , IDLE_VAL = 446
        , Not_Conducted = 447
        , Test_BSUT_Does_Not_Meet_Spec_Criteria = 448
        , Exit = 449
        , Test_BSUT_Meets_Spec_Criteria = 450
        , NOTSELECTED = 451
        , INFO_SKIPPED = 452
        , eTCExecutionError = 453
        , ManualCheckFailed = 454
        , VALIDATED = 455
        , UNABLE_TO_EXECUTE = 456
        , UnableToExecute = UNABLE_TO_EXECUTE
        , AreaOfFocus = 457
        , Verify_Setup = 458
        , COIL_NOT_POSITIONED = 459
        , Tester_Abort = 460
        , NotCompliant = 461
        , TestResultNotCompliant = NotCompliant
        , COMM_ERROR = 462
        , BrivatraNotSupported = 463
        , Could_not_validate = 464
        , N_T = 465
        , S_T = 466
        , F_T = 467
        , CouldnotEvaluate = 468
        , TEST_SETUP_FAIL = 469
        , SETUP_FAIL = TEST_SETUP_FAIL
        , ENGINEER_REVIEW_NEEDED = 470
        , ER = 471
        , FA = 472
        , SEQUENCE_ERROR = 473
        , Complied = 474
        , NotComplied = 475
        , _9_HPP_COIL_DEFAULT = 476
        , TE = 477
        , FailedToExecute = 478
        , TestExecutedandPassed = 479
        , TestExecutedandFailed = 480
        , Admin_Stop = 481
        , UnKnown = 482
        , TEST_RESULT_USER_SKIP = 483
        , SRV_INVALIDTEST = 484
        , FailContinue = 485
        , UNDEF_RESULTS = 486
        , Error_No_Data_Captured = 487
        , HOST_NOT_READY = 488
        , MANUALLY_TEST_FAIL = 489
        , TESTNOTSTARTED = 490
        , NC = 491
        , Aborted_by_tester = 492
        , UserIntervention = 493
        , UnExecuted = 494
        , Torn_off = 495
        , OnGoing = 496
        , NotSet = 497
        , BSUT_NoResponse = 498
        , Asked_To_Stop = 499
        , ChecksumError = 500
        , Unable_to_run = 501
        , UnableToRun = Unable_to_run
        , Tester_Stopped = 502
        , Blocker = 503
        , TesterHwFailure = 504
        , CommunicationFailure = 505
        , Progress = 506
        , EXEC_FAILED = 507
        , ManualDeselected = 508
        , QI_RESULT_ERROR = 509
        , Tested = 510
        , FailRetest = 511
        , Yes = 512
        , Comp_Test_Not_Executed = 513
        , Tst_IError = 514
        , Tst_NeedsVer = 515
        , Tst_Fail = 516
        , FailedManual = 517
        , Fail_Manual = FailedManual
        , FailedAuto = 518
        , AUTO_FAIL = FailedAuto
        , _NonCnclsv = 519
        , DATANOTCAPTURED = 520
        , NoCapture = 521
        , ComplianceTestResultIndeterminate = 522
        , ComplianceFail = 523
        , ComplianceTestResultFail = ComplianceFail
        , CompliancePass = 524
        , ComplianceTestResultPass = CompliancePass
        , CPC_PARTIALLY_PASS = 525
        , COMPLIANCE_INFO_INVALIDDATA = 526
        , CPC_FAIL = 527
        , Incomplete_Insuff_TestSteps = 528
        , PApass = 529
        , Incorrect_Behaviour_Inferred = 530
        , TC = 531
        , TP = 532
        , TF = 533
        , Tested_Failed = 534
        , Tested_Passed = 535
        , Passed_Informational = 536
        , TestVerificationPending = 537
        , OperatorInputReq = 538
        , TC_N_E = 539
        , TEST_INTERRUPT = 540
        , NoResponse = 541
        , NO_RESPONSE = NoResponse
        , OTHER_CAPTURE_MISSED = 542
        , Interrupted = 543
        , ManualSelect = 544
        , Tester_Internal_Errors = 545
        , NEEDS_RECHECK = 546
        , TEST_CANT_COMPLETE = 547
        , QC_TSTATUS_UI = 548
        , QCOMP_TPASS1 = 549
        , InformativeData = 550
        , Exempted = 551
        , FunctionalError = 552
        , FailFinal = 553
        , PassFinal = 554
        , NONCOMPLIANCE = 555
        , ConfigErr = 556
        , PartiallyPass = 557
        , PartiallyPassed = PartiallyPass
        , COMPLETE_INCORRECT = 558
        , COMPLETE_CORRECT = 559
        , COMPLETE_NOT_TESTED = 560
        , FAIL_EQUIP_PROC_ERROR = 561
        , Explicit_Pass = 562
        , Explicit_Fail = 563
        , Not_Tested_NT = 564
        , Passed_PA = 565
        , FailedCritical_FC = 566
        , STOPPED_BY_USER = 567
        , TEST_PROCEDURE_NOT_EVALUATED = 568
        , InCompleteOperation = 569
        , IC = 570
        , DASH = 571
        , PassedAll = 572
        , FailedAll = 573
        , TP_FAIL = 574
        , TP_PASS = 575
        , EnumExecutionStopped = 576
        , MarkForReview = 577
        , QINotEntered = 578
        , BSUT_Not_Supported = 579
        , Tester_Problem = 580
        , Done = 581
        , Exclude = 582
        , BSUTPresent = 583
        , TESTER_UNABLE = 584
        , TestErrorOccured = 585
        , Log = 586
        , INVALID_DATA_RECEIVED = 587
        , EM_Timing_Unsatisfied = 588
        , NoProceed = 589
        , ToBeManuallyDecided = 590
        , Name_UnPopulated = 591
        , _Error_Not_Executed = 592
        , _Error_from_BSUT = 593
        , USP = 594
        , InconclusiveWithERR = 595
        , TEST_FAILED_TECHNICAL = 596
        , APP_ERR = 597
        , TEST_NORESULT = 598
        , TCEXECUTIONERROR = 599
        , NoGo = 600
        , Go = 601
        , EXECUTION_FAILURE = 602
        , Test_CouldNotBeExecuted = 603
        , NO_OP = 604
        , NotAccessible = 605
        , WorksAsExpected = 606
        , DoesNotWorkAsExpected = 607
        , MessageException = 608
        , TestCase_Aborted = 609
        , FORCE_PASS = 610
        , UserDefinedStop = 611
        , ToolFailed = 612
        , Testerfailure = 613
        , NotApplied = 614
        , inconclusiveType2 = 615
        , Cant_Measure_Inconclusive = 616
        , Testing = 617
        , Testing_Passed = 618
        , NOT_VERIFIABLE = 619
        , UnSelected = 620
        , NoApplicable = 621
        , Failed_Dont_Use = 622
        , Passed_Go_Mission_Success = 623
        , Passed_Nice_To_Have = 624
        , Loading = 625
        , RETEST_REQUESTED = 626
        , TR_UNKNOWN_ERR = 627
        , TS_ARTIFACT = 628
        , WARNING_TEST_INCOMPLETE = 629
        , TD_Valid_Inconclusive = 630
        , TD_Valid_Failed = 631
        , TD_Valid_Passed = 632
        , Inconlusive = 633
        , MarginalFail = 634
        , CasseInconclusive = 635
        , FAIL_INC = 636
        , FAIL_FUNC = 637
        , ToBeRetested = 638
        , Positive = 639
        , Negative = 640
        , TR_ABORTED = 641
        , SKIPEDME = 642
        , INCOMP = 643
        , DataNotfound = 644
        , in_process = 645
        , Check = 646
        , TPT_ERROR = 647
        , SetupIssue = 648
        , FTR_Failed_To_Respond = 649
        , INSUFFICIENT = 650
        , ATS_Failed = 651
        , TpTata__ErrorNeedToRerun = 652
        , NEETODEBUG = 653
        , Marginal = 654
        , FTR_Pass = 655
        , FTR_Fail = 656
        , NOTAVAILABLE = 657
        , IncompleteData = 658
        , ValidationIncomplete = 659
        , Data_Incomplete_DCP_FAIL = 660
        , JudgementIncomplete = 661
        , RUN_ERR = 662
        , FailedTechnicalReasons = 663
        , TEST_RESULT_FAIL_UNABLE_TO_MEASURE = 664
        , NotDone_UserTerminated = 665
        , PassWithNote = 666
        , STATUS_TCTIMEOUT = 667
        , FM = 668
        , TDSK = 669
        , FR = 670
        , NoStatus = 671
        , InformativeResults = 672
        , Noinfo = 673
    }

    /// <summary>
    /// Values 0 to 9 are fixed, so a new status needs a new number rather than a reuse.
    /// </summary>
    public enum TestStatus
    {
        Test_Null = 0,
        Test_Started = 1,
        TestStarted = Test_Started,
        Started = Test_Started,
        Test_Running = 2,
        RUNNING = Test_Running,
        Test_Halt = 3,
        Halt = Test_Halt,
        Test_End = 4,
        END = Test_End,
        Test_Stop=5,
        TestStop = Test_Stop,
        STOP = Test_Stop,
        eStop = Test_Stop,
        TEST_STOP = Test_Stop,
        Stop = Test_Stop,
        DUT_Disconnected=6,
        Execution_Started=7,
        ExecutionStarted = Execution_Started,
        Test_Restart = 8,
        None = NONE,
        NONE = 9
        , StartCapture = 10
        , StartPing = 11
        , Finished = 12
        , Testcaseenter = 13
        , PItorque = 14
        , PhaseStart = 15
        , Start_Msg = PhaseStart
        , START = PhaseStart
        , START_TEST = PhaseStart
        , TestStart = PhaseStart
        , TEST_STATUS_START = PhaseStart
        , TESTRESULT_SUCCEEDED_FULLY = 16
        , Pass = 17
        , PASSED = Pass
        , TEST_STATUS_PASS = Pass
        , PASS = Pass
        , Fail = 18
        , TEST_STATUS_FAIL = Fail
        , FAIL = Fail
        , TNextPingStart = 19
        , DETACHED = 20
        , ACTUAL_VOLT_ACCEPTED = 21
        , Complete = 22
        , Timeout = 23
        , TerminationAssertion = 24
        , FW_Selection_Complete = 25
        , ErrorOccuredStoppingTest = 26
        , Faulty = 27
        , DoThisTest = 28
        , TestEnded = 29
        , TestCompleted = 30
        , Result = 31
        , RemoveOnPTx = 32
        , eLogError = 33
        , RX_TEST_COMPLETED = 34
        , STOPPED = 35
        , TEST_STOPPED = STOPPED
        , Stopped = STOPPED
        , TestOverAndSendNak = 36
        , PING_PHASE_TEST_PASS = 37
        , Fw_tester__ActiveEPT_timeout = 38
        , TrackingPower = 39
        , CannotReceiveCompleteStream_MsgAssertions = 40
        , ObjectDetection_LowPowerFODTriggered = 41
        , stopCondition_Validation = 42
        , PwrOff_V = 43
        , PTx_Entered_LoadDetection_Phase = 44
        , TEST_MEASUREMENT_STOPPED = 45
        , Testerconfigdone = 46
        , PWR_TRANSFER_DETECTED = 47
        , TEST_EXEC_STARTED = 48
        , Executing = 49
        , sendingpowerSig = 50
        , teststopped = 51
        , ExecutionStopped = 52
        , ExecutingStart = 53
        , ExecutingStop = 54
        , WaitPhase_Starting = 55
        , TearDown_Stopping = 56
        , INFO_MIP = 57
        , TestSkipedInputValInvalid = 58
        , TestSkippedForceFuilly = 59
        , Abandoned = 60
        , Add_Management = 61
    }

    /// <summary>
    /// A separate Mode enum with the same member names exists in the iHelper namespace; code that
    /// imports both namespaces must qualify the name.
    /// </summary>
    public enum Mode
    {
        // Production Mode
        [Description("Production")]
        Production = 0,

        // QT Mode
        [Description("QT")]
        QT = 1,
      
    }

    public enum TestMode
    {
        [Description("Magnitude")]
        Magnitude,
        [Description("Phase")]
        Phase,
        [Description("Both")]
        Both
        , TPR_Multiplex = 3
        , Mag = 4
        , QI_CHMODE_NORMAL = 5
    }
    /// <summary>
    /// The numeric part of each name and description ties the member to a specification clause;
    /// keep the two in step when renaming.
    /// </summary>
    public enum TestType
    {
        [Description("4.14.Eye test")]
        EyeTest_4_14=0,
        [Description("4.15.Real test")]
        RealTest_4_15=1
        , Constellation = 2
        , EyeDiagram = 3
        , Mixed_Length_Bi_directional = 4
        , Synthetic = 5
        , Real = 6
        , MPP = 7
        , Functional = 8
        , Sequence = 9
        , Validation = 10
        , Single = 11
        , CONFIG = 12
    }
    public enum TestValidationPriority
    {
        TYPE1_DEFAULT,
        TYPE2,
        NONE
    }
    /// <summary>
    /// Unknown has an empty description while None displays "Unknown", so text built from
    /// descriptions differs between the two.
    /// </summary>
    public enum TestHalt_Reason
    {
        [Description("")]
        Unknown,
        [Description("Invalid Load")]
        Invalid_load,
        [Description("Over current")]
        Over_Current,
        [Description("Over Voltage")]
        Over_Voltage,
        [Description("Invalid Authentication")]
        Invalid_Auth,
        [Description("Signal strength deviation")]
        SSV_Deviation,
        [Description("Unexpected detach")]
        Unexpected_Detach,
        [Description("Invalid execution")]
        Invalid_Execution,
        [Description("Calibration failure")]
        Calibration_Failure,
        [Description("FO detect")]
        Foreign_object_detect,
        [Description("Power mode request failed")]
        PM_Request_fail,
        [Description("Invalid test ID")]
        Invalid_test_ID,
        [Description("Protocol error")]
        Protocol_Error,
        [Description("DPloss Protocol error")]
        DPloss_Protocol_Error,
        [Description("Test execution Stopped")]
        User_Stoppped,
        [Description("Test execution Skipped")]
        User_Skipped,
        [Description("Eload Timeout")]
        EloadTimeOut,

        [Description("No Foreign object detected")]
        No_FO_Deetcted,

        [Description("Potential load < Expected power")]
        PotLoad_Lessthan_ExpectedPow,
        [Description("Authentication Protocol error")]
        Authentication_Protocol_Error,
        [Description("Unknown")]
        None
    }
    /// <summary>
    /// Members have implicit values in declaration order, so inserting one shifts every later
    /// value.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        BASE_UNIT,
        SECONDS,
        VOLTS,
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        WATT
        , Mega = MEGA
        , Kilo = KILO
        , milli = MILLI
        , Micro = MICRO
        , Nano = NANO
        , Pico = PICO
        , Femto = FEMTO
        , milliseconds = MILLI
        , ms = MILLI
        , Milliseconds = MILLI
        , Units_ms = MILLI
        , SECOND = SECONDS
        , Watts = WATT
        , SEC = SECONDS
        , Seconds = SECONDS
        , MSEC = MILLI
        , Milli = MILLI
        , msecs = MILLI
        , msec = MILLI
        , Sec = SECONDS
        , us = MICRO
        , micro = MICRO
        , S = SECONDS
        , US = MICRO
        , Microsecond = MICRO
        , _ms = MILLI
        , s = SECONDS
        , V = VOLTS
        , W = WATT
        , sec = SECONDS
        , secs = SECONDS
        , MICROSECONDS = MICRO
        , MILLISECONDS = MILLI
        , MSECS = MILLI
        , SECS = SECONDS
        , MILLISEC = MILLI
        , Second = SECONDS
        , Microseconds = MICRO
        , Volt = VOLTS
        , Ampere = AMPERE
        , Watt = WATT
        , µS = SECONDS
        , Millisecond = MILLI
        , MILLISECOND = MILLI
        , millisecond = MILLI
        , Volts = VOLTS
        , _volt = VOLTS
        , MS = MILLI
        , seconds = SECONDS
        , MILLISECS = MILLI
        , second = SECONDS
        , microseconds = MICRO
        , _sec = SECONDS
        , _Milli_ = MILLI
        , _us = MICRO
        , Nanoseconds = NANO
        , Millisec = MILLI
        , VOLT = VOLTS
        , usec = MICRO
        , millisec = MILLI
        , ns = NANO
        , Milli_units = MILLI
        , Volt_units = VOLTS
        , Msec = MILLI
        , nanoseconds = NANO
        , microsecond = MICRO
        , _V = VOLTS
        , Millisecs = MILLI
        , microsec = MICRO
        , Milli_ = MILLI
        , Msecs = MILLI
        , Ms = MILLI
        , Millseconds = MILLI
        , miliseconds = MILLI
        , NANOSECONDS = NANO
        , volt = VOLTS
        , nano = NANO
        , SECONDS_ = SECONDS
        , KPercent = 14
        , Percent = 15
        , Gamma = 16
        , MilliSeconds = 17
        , Milli_sec = MilliSeconds
        , milli_sec = MilliSeconds
        , MilliSec = MilliSeconds
        , Mili_Sec = MilliSeconds
        , Mili_Seconds = MilliSeconds
        , MilliSecond = MilliSeconds
        , MilliSeconds_ = MilliSeconds
        , Milli_seconds = MilliSeconds
        , SEC_MILLI = MilliSeconds
        , eMilliSec = MilliSeconds
        , Milli_Seconds = MilliSeconds
        , MILLI_SEC = MilliSeconds
        , MILLI_SECS = MilliSeconds
        , milliSec = MilliSeconds
        , Milli_Sec = MilliSeconds
        , MilliSecs = MilliSeconds
        , MiliSeconds = MilliSeconds
        , Milli_Secs = MilliSeconds
        , milliSecond = MilliSeconds
        , milli_Seconds = MilliSeconds
        , MILLI_SECONDS = MilliSeconds
        , milliSeconds = MilliSeconds
        , FmtIEC = 18
        , mSec = 19
        , mS = mSec
        , mSecs = mSec
        , mSeconds = mSec
        , m_Second = mSec
        , _mSecs = mSec
        , m_Sec = mSec
        , MSec = mSec
        , SecsTime = 20
        , TIME_seconds = SecsTime
        , time_second = SecsTime
        , TIME_UNITS_SEC = SecsTime
        , Time_Sec = SecsTime
        , MicroSeconds = 21
        , microSecond = MicroSeconds
        , MicroSecs = MicroSeconds
        , Micro_Sec = MicroSeconds
        , microSec = MicroSeconds
        , MicroSecond = MicroSeconds
        , micro_Seconds = MicroSeconds
        , MicroS = MicroSeconds
        , AUTO = 22
        , Auto = AUTO
        , POWER = 23
        , t = 24
        , TIME_MS = 25
        , TimeMs = TIME_MS
        , TIME_ms = TIME_MS
        , time_millisecond = TIME_MS
        , Time_millisec = TIME_MS
        , Time_ms = TIME_MS
        , NANO_SECONDS = 26
        , Time_us = 27
        , TimeUsec = Time_us
        , Timemsec = 28
        , Timesec = 29
        , MilliVolt = 30
        , MilliVolts = MilliVolt
        , VoltMilli = MilliVolt
        , TimeinSec = 31
        , nSec = 32
        , uS = 33
        , uSec = uS
        , u_Sec = uS
        , USecs = uS
        , USec = uS
        , mV_Unit = 34
        , SecUnit = 35
        , Secs_Unit = SecUnit
        , Unit_Sec = SecUnit
        , UNIT_S = SecUnit
        , unitS = SecUnit
        , Base = 36
        , BASE = Base
        , BASE_UNITS = Base
        , ti = 37
        , Voltage = 38
        , m = 39
        , mV = 40
        , m_Volt = mV
        , U_mS = 41
        , VOLTS_mV = 42
        , MicroUnit = 43
        , None = 44
        , none = None
        , NONE = None
        , mSecondTime = 45
        , mW_DefaultUnits = 46
        , mV_DefaultUnits = 47
        , ENG_UNITS = 48
        , UnitLess = 49
        , milivolt = 50
        , millivolts = 51
        , UNIT_V = 52
        , Each = 53
        , timer_1ms_tick = 54
        , Microseconds_us = 55
        , Microvolt = 56
        , TimeInSec = 57
        , fSEC = 58
        , SI_Unit = 59
        , unit_ms = 60
        , UNIT_MS = unit_ms
        , MiliSecond_ms = 61
        , FormatMS = 62
        , STRING = 63
        , Characteristic_Units = 64
        , microVolt = 65
        , microV = microVolt
        , MilliWatt = 66
        , Time_uS = 67
        , D4 = 68
        , D3 = 69
        , _Times_similarly_in_mSec_us_ns = 70
        , eTenthSecond = 71
        , eMiliwatts = 72
        , Secs_milliSecs_microSec = 73
        , Rounded = 74
        , New_Sample = 75
        , QI_UNIT_MILLI_SECONDS = 76
        , Tst_Units_Milli_Sec = 77
        , TIMEINSECONDS = 78
        , Timestamp = 79
        , QI_UNITS_SECOND = 80
        , Time_MilliSeconds = 81
        , _Time_Milli_seconds = Time_MilliSeconds
        , U_ = 82
        , MU_ = 83
        , PREFIX_UNITS = 84
        , Unit_mSec = 85
        , abYYToLast = 86
        , Offset = 87
        , min = 88
        , Milisec = 89
        , time = 90

    }
    /// <summary>
    /// On is 1 and Off is 0, so the value can be cast directly to or from a bit or an integer flag.
    /// </summary>
    public enum TurnOnOff
    {
        On = 1,
        Off = 0
    }
    /// <summary>
    /// Each description is the chapter title shown to the user, and Category is left empty for
    /// every member.
    /// </summary>
    public enum TestGroup
    {
        [Description("Mechanical tests")]
        [Category("")]
        CTS_Mechanical_Tests,

        [Description("Thermal tests")]
        [Category("")]
        CTS_Thermal_Tests,

        [Description("Disconnected Load tests")]
        [Category("")]
        CTS_Disconnected_Load_Tests,

        [Description("Connected Load tests")]
        [Category("")]
        CTS_Connected_Load_Tests,

        [Description("Load modulation tests")]
        [Category("")]
        CTS_Load_Modulation_Tests,

        [Description("Frequency-shift keying tests")]
        [Category("")]
        CTS_Frequency_Shift_Keying_Tests,

        [Description("Ping phase tests")]
        [Category("")]
        CTS_Ping_Phase_Tests,

        [Description("Configuration phase tests")]
        [Category("")]
        CTS_Configuration_Phase_Tests,

        [Description("Negotiation phase tests")]
        [Category("")]
        CTS_Negotiation_Phase_Tests,

        [Description("Power transfer phase tests")]
        [Category("")]
        CTS_Power_Transfer_Phase_Tests,

        [Description("Standby")]
        [Category("")]
        CTS_Standby_Tests,

        [Description("Authentication tests")]
        [Category("")]
        CTS_Authentication_Tests,
       
        [Description("Pre-power transfer tests")]
        [Category("")]
        CTS_Pre_Power_Transfer_Tests,

        [Description("In-power transfer tests")]
        [Category("")]
        CTS_In_Power_Transfer_Tests,

        [Description("Additional Tests")]
        [Category("")]
        CTS_Additional_Tests
    }

    public enum EndcommandType
    {
        System,
        Manual
    }
    public enum PingRequestType
    {
        NONE,
        TEXT,
        MAGNITUDE,
        PHASE
    }
    public enum TestCaseOrderType
    {
        NONE,
        XCE_TEST,
        NON_XCE_TEST
    }
    public enum CommandLineSwitch
    {
        NONE,
        SINGLEMODE
    }
    public enum SlewConfiguration
    {
        NONE,
        Minimum_Slew_Time,
        Slew_Time_10ms,
        Slew_Time_20ms,
        Slew_Time_50ms
    }
    public enum ElLoadGUI
    {
        CONSTANT_CURRENT_LOAD,
        CONSTANT_RESISTANCE_LOAD,
        CONSTANT_POWER_LOAD,
    }
    /// <summary>
    /// Members are named by chapter number; member TD_9_1 does not appear, so the sequence jumps
    /// from TD_8_4 to TD_9_2.
    /// </summary>
    public enum V13_CTS_TestGroup
    {
        [Description("Mechanical tests")]
        [Category("")]
        TD_5_1,

        [Description("Thermal tests")]
        [Category("")]
        TD_5_2,

        [Description("Disconnected Load tests")]
        [Category("")]
        TD_6_1,

        [Description("Connected Load tests")]
        [Category("")]
        TD_6_2,

        [Description("Load modulation tests")]
        [Category("")]
        TD_7_1,

        [Description("Frequency-shift keying tests")]
        [Category("")]
        TD_7_2,

        [Description("Ping phase tests")]
        [Category("")]
        TD_8_1,

        [Description("Configuration phase tests")]
        [Category("")]
        TD_8_2,

        [Description("Negotiation phase tests")]
        [Category("")]
        TD_8_3,

        [Description("Power transfer phase tests")]
        [Category("")]
        TD_8_4,

        [Description("Authentication tests")]
        [Category("")]
        TD_9_2,

        [Description("Pre-power transfer tests")]
        [Category("")]
        TD_10_1,

        [Description("In-power transfer tests")]
        [Category("")]
        TD_10_2,

        [Description("Additional Tests")]
        [Category("")]
        AdditionalTests
    }

    /// <summary>
    /// This is a subset of V13_CTS_TestGroup with the same member names but its own implicit
    /// values, so the two cannot be cast into each other by number.
    /// </summary>
    public enum V201_TestChapater_TPT
    {
        [Description("Disconnected Load tests")]
        TD_6_1,

        [Description("Connected Load tests")]
        TD_6_2,

        [Description("Load modulation tests")]
        TD_7_1,

        [Description("Frequency-Shift Keying tests")]
        TD_7_2,

        [Description("Ping phase tests")]
        TD_8_1,

        [Description("Configuration phase tests")]
        TD_8_2,

        [Description("Negotiation phase tests")]
        TD_8_3,

        [Description("Power transfer phase tests")]
        TD_8_4,

        [Description("Pre-power transfer tests")]
        TD_10_1,

        [Description("In-power transfer tests")]
        TD_10_2,
    }
    /// <summary>
    /// Descriptions give the frequency span in kHz; the member name carries the same bounds.
    /// </summary>
    public enum OpFreqRange
    {
        [Description("360 - 680 kHz")]
        Range_360_to_680,
        [Description("120 - 168 kHz")]
        Range_120_to_168,
        [Description("110 - 205 kHz")]
        Range_110_to_205,
        [Description("79 - 158 kHz")]
        Range_79_to_158,
        [Description("87 - 175 kHz")]
        Range_87_to_175,
        [Description("103 - 205 kHz")]
        Range_103_to_205,
        [Description("64 - 128 kHz")]
        Range_64_to_128,
        [Description("59 - 117 kHz")]
        Range_59_to_117,
    }
    /// <summary>
    /// Descriptions include the unit in brackets and serve as column headers.
    /// </summary>
    public enum XCEWindowField
    {
        [Description("Timestamp [Sec]")]
        Timestamp,
        [Description("XCE Value")]
        XCE,
        [Description("Frequency [kHz]")]
        Frequency,
        [Description("Duty [%]")]
        Duty,
        [Description("Phase [deg]")]
        Phase,
        [Description("Inverter Voltage [V]")]
        InverterVoltage,
        [Description("Voltage gain [V]")]
        VoltageGain,
        [Description("Phase gain [deg]")]
        PhaseGain
        , Rx_dbus = 8
        , TxVbus = 9
    }
    /// <summary>
    /// Values start at 1, so a default of 0 matches no member.
    /// </summary>
    public enum fclk
    {
        fclk_1_9 = 1,
        fclk_2_1,
        fclk_2,
        fclk_1_92,
        fclk_2_08
    }
    /// <summary>
    /// Implicit values start at undefined as 0; inserting a member renumbers every later reason.
    /// </summary>
    public enum shutdownReason
    {
        undefined,
        exerciser_stop,
        ocp_event,
        test_end,
        test_halt,
        next_subtest,
        test_id_invalid,
        test_invalid_seq,
        test_negpwr_tout,
        test_xid_restbit,
        test_CE_recvd,
        test_EOP_recvd,
        protocol_error,
        negphase_fail,
        dev_id_mismatch,
        spec_ver_mismatch,
        no_xid,
        tnext_timeout,
        CE_timeout,
        tnegotiate_timeout,
        tXCEtimeout_timeout,
        PLA_timeout,
        recv_pwr_invalid,
        recv_pch_range_out,
        recv_EPT,
        tx_Optimum_Coil_Position,
        tx_detach_Nack_For_SRQ_en,
        tx_detach_Negtransitiontimeout,
        tPowerTimeout,
        Tx_detach_Mode_Mismatch,
        tx_detach_tFod_timeout,
        tx_detach_tcalibrated,
        tx_detach_tcalibtimeout,
        tx_detach_NegPhasetimeout,
        tx_detach_tRenegotiate,
        tx_detach_tThrottleTimeout,
        Over_Power_Detach
    }
}
