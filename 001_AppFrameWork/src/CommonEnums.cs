/*
 * Declares the framework's shared enumerations for test results, test status, run modes, units,
 * test groups, frequency ranges and shutdown reasons; there is no logic here, only names and
 * numbers. Many members carry System.ComponentModel Description text that a Description reader can
 * show, while the numeric value is what gets stored and compared. TestResult, TestStatus and Units
 * mix implicit numbering with explicit values and with aliases that name another member, so two
 * names can hold one number. In enums numbered by position, inserting or reordering a member
 * changes the number of every member after it.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Outcome codes for a test. FAIL is 0, so a TestResult field that is never assigned reads as
    /// FAIL, not NONE (33) or NOT_RUN (9). Every member has an explicit number, and the numbers are
    /// out of source order, so a member's position says nothing about its value. A new member needs
    /// a number not already taken, because a repeated number turns both names into one value. Only
    /// the first ten members carry a Description; none from Blocked onward has one.
    /// </summary>
    public enum TestResult
    {
        /// <summary>
        /// The Description text differs from the member name in case here, and on PASS and NOT_RUN
        /// ("NotRun"), so text read from the attribute does not match the string ToString() gives.
        /// </summary>
        [Description("Fail")]
        FAIL = 0,
        /// <summary>
        /// INCOMPLETE is 1, while TR_INCOMPLETE (71) and NOT_COMPLETE (239) are separate values
        /// that a test for INCOMPLETE does not match.
        /// </summary>
        [Description("INCOMPLETE")]
        INCOMPLETE = 1,
        /// <summary>
        /// The Description string here ends with a space after SKIPPED, so an exact comparison
        /// against this text has to include that space; SkippedByUser (99) and SKip (107) are
        /// different values.
        /// </summary>
        [Description("SKIPPED ")]
        SKIPPED = 2,
        /// <summary>
        /// PASS is 4, not 1. ALLPASS (156), TR_PASS (72) and TESTRESULT_PASS (127) are separate
        /// values, so a check against PASS alone does not match them.
        /// </summary>
        [Description("Pass")]
        PASS = 4,
        /// <summary>
        /// RUNNING is 6; Inprogress (19), InProgress (291) and ONGOING (80) are distinct values,
        /// not aliases of this one.
        /// </summary>
        [Description("RUNNING")]
        RUNNING = 6,
        /// <summary>
        /// RESERVED is 7, which sits between RUNNING (6) and NOT_EXECUTED (8).
        /// </summary>
        [Description("RESERVED")]
        RESERVED = 7,
        /// <summary>
        /// NOT_RUN is 9 and shows as "NotRun"; the similarly named NotTested (15), Untested (202)
        /// and NOT_STARTED (330) each have their own number.
        /// </summary>
        [Description("NotRun")]
        NOT_RUN = 9,
        /// <summary>
        /// INCONCLUSIVE is 11, while TR_INCONCLUSIVE (252) and STATUS_INCONCLUSIVE (265) are
        /// separate values.
        /// </summary>
        [Description("Inconclusive")]
        INCONCLUSIVE = 11,
        /// <summary>
        /// NOT_EXECUTED is 8 but is declared after 9 and 11. An explicit value lets a member sit
        /// anywhere in the list without changing any other member's number.
        /// </summary>
        [Description("NOT EXECUTED")]
        NOT_EXECUTED = 8,
        /// <summary>
        /// NA is 5, which fills the gap left between PASS (4) and RUNNING (6). The members after
        /// this one start each line with a leading comma and have no Description, so they show only
        /// their names.
        /// </summary>
        [Description("NA")]
        NA = 5
        , Blocked = 13
        , FwError = 14
        , NotTested = 15
        , ValidationError = 39
        , Troubleshoot = 16
        , Warning = 17
        , TestCriteriaNotMet = 117
        , Aborted = 18
        , Comp_Fail = 53
        , NotDone = 66
        , Inprogress = 19
        , INFORMATION_ONLY = 20
        , ALLPASS = 156
        , ADDITIONAL_INFO = 22
        , AnalyzingExistingData = 23
        , SKIPBYADMIN = 24
        , Compliant = 25
        , Started = 26
        , FAR_FAIL = 44
        , Informative = 28
        , TEST_ERROR_UNSPECIFIED = 155
        , ONGOING = 80
        , OPTIONAL = 132
        , IDEnm_Result_ERROR = 55
        , TEST_RESULT_ERRORED = 29
        , HardFail = 30
        , Test_Could_Not_Be_Verified = 68
        , ManualCheck = 31
        , NONE = 33
        , TR_INCONCLUSIVE = 252
        , NoMessagesCapturedInReceiver = 101
        , UN = 36
        , Overridden_Fail = 154
        , DigitalPingRetry_Exceeded = 153
        , TestProcedureError = 38
        , Undefined = 40
        , NotAssessed = 61
        , Completed = 102
        , FAR_PASS = 43
        , Indeterminate = 45
        , BSUTnotinitiatedDigitalPing = 190
        , NI = 182
        , GreenInformative = 133
        , TestInvalidated = 49
        , Comp_ERROR = 51
        , Comp_Pass = 52
        , TESTRESULT_INVALID_COMM = 126
        , TestNotSupported = 54
        , MANUAL_EVALUATION_REQUIRED = 232
        , EXECUTED = 81
        , NotCompleted = 34
        , Abort_Flow = 145
        , NOT_PERFORMED = 67
        , EQS_FORCE_STOP = 149
        , IDEnm_Result_FAIL = 57
        , TUT_TESTERROR = 58
        , MissingMessage = 91
        , TUT_TESTPASSED = 59
        , TUT_TESTFAILED = 60
        , RETEST = 94
        , NotAvailable = 62
        , SkippedByUser = 99
        , ManualRequired = 65
        , Sk = 103
        , Ps = 104
        , TR_INCOMPLETE = 71
        , TR_PASS = 72
        , CANTELL = 241
        , COMMUNICATION_ERROR = 119
        , NotTest = 336
        , QI_Abort = 178
        , eBSUT_NonResponsive = 303
        , INV = 165
        , ValidationFail = 75
        , NO_RESULTCODE = 235
        , NotSelected = 100
        , QINotEntered = 584
        , ValidationPass = 76
        , FieldNA = 77
        , NOTDEFINED = 79
        , TESTRESULT_PASS = 127
        , Unable_To_Test = 188
        , TestRunIncomplete = 82
        , TestRerunManually = 96
        , SKip = 107
        , NO_TEST_MSGS_AVAILABLE = 184
        , EQS_INVALID = 151
        , NotSure = 433
        , Failed_due_to_undefined = 87
        , FailedCritical_FC = 572
        , EndTestWithError = 93
        , RERUN = 50
        , OUTCOME_PASS = 217
        , IDEnm_Result_PASS = 56
        , Recommended_Skip = 121
        , TestAbortedByFailure = 199
        , STATUS_INCONCLUSIVE = 265
        , NOT_STARTED = 330
        , FailNonCrit = 173
        , NoTestExecuted = 135
        , TestCriteriaMet = 118
        , UserDefinedStop = 619
        , TESTRESULT_SKIP = 124
        , BSUT_NoResponse = 504
        , Check_ErrorDetails = 92
        , NotImplemented = 353
        , ProcedureFailure = 136
        , Fluctuation = 224
        , FailedToMeasure = 206
        , FAIL_CRITICAL = 110
        , Missing = 129
        , InconclusiveManual = 113
        , NotTested_NotSelected = 111
        , NOT_EXECUTED_YET_RESULT = 114
        , InformationalFail = 131
        , WR_SCRIPT_ERROR = 175
        , NotValidated = 123
        , No_Load = 225
        , RUN_FAIL = 180
        , PRE_MATURE_TEST_END = 254
        , Resul_Cancelled = 194
        , Testresult_LegacyPowerIssue = 143
        , TESTRESULT_FAILED = 128
        , NOT_COMPLETE = 239
        , UnExpectedOutput = 169
        , Test_Other = 244
        , LostCommunication = 219
        , Error_No_Data_Captured = 493
        , COMPLIES = 139
        , APPROVED = 137
        , TestResultinConclusive = 242
        , NORESPONSE = 140
        , FW_Not_Executed = 141
        , Testresult_NotFinished = 142
        , CONDITIONAL_PASS = 146
        , NOTSELECTED = 457
        , FT = 250
        , FAR_INTERNAL_PROC_ERR = 42
        , TestErrorMaxReTries = 164
        , FAILED_Default = 402
        , Invalid = 21
        , ERRTR = 166
        , BENCH_ERROR = 160
        , Questionable = 170
        , STOP = 198
        , NotSpecified = 147
        , Untested = 202
        , WR_FAIL = 176
        , TestEngieerReview = 337
        , RUN_PASS = 179
        , PT = 249
        , Verify_Manually = 46
        , FAIL_CANNOT_EVALUATE = 83
        , Tester_Fail = 186
        , IS_FAILED = 374
        , WR_NA = 174
        , SystemError = 162
        , NO_RESPONSE_FROM_BSUT = 138
        , PENDING = 86
        , CompliancePass = 530
        , TR_NOTE = 253
        , ForceSkip = 108
        , ToBeVerified = 187
        , Fl = 105
        , MANUAL = 89
        , SkipPass = 115
        , TIMEOUT = 168
        , Failt = 27
        , Observed = 200
        , Info_11 = 41
        , FAIL_Fatal = 212
        , FAIL_FINISHED = 191
        , NotExecute = 70
        , DNF = 90
        , OutOfScope = 193
        , Gray = 85
        , Resul_ManualCheck = 196
        , TESTRESULT_UNSPECIFIED = 125
        , TIME_OUT = 78
        , Check_Manually = 204
        , RedInformative = 134
        , Attention = 205
        , OUTCOME_NA = 215
        , Observation = 208
        , Testresult_FOD_Not_Detected = 144
        , Tester_Abort = 466
        , EM_Timing_Unsatisfied = 595
        , Fail_C = 209
        , InconclusiveProcedural = 227
        , Tested_Passed = 541
        , Fail_H = 211
        , ReAttention = 192
        , FATALERROR = 181
        , ALLFAIL = 158
        , INF_ValidationComplete = 213
        , FailCrit = 172
        , EquipmentError = 218
        , Torn_off = 501
        , TESTERROR = 220
        , OptionalNotPassed = 177
        , APSkipped = 201
        , OUTCOME_FAIL = 216
        , FAILED_TO_RUN = 428
        , DONT_KNOW = 122
        , User_Cancel = 222
        , NotCaptured = 243
        , tTestFailedError = 437
        , 을_NOT_TESTED = 256
        , Ignore = 116
        , Tester_ErrorHandling = 223
        , CAPTURE_ERR = 448
        , WrtCx = 183
        , _Wr = 207
        , Not_Evaluated = 226
        , FailOther = 228
        , UNVERIFIED = 197
        , CouldntDetermine = 230
        , FailedPing = 236
        , EQS_PASS = 152
        , TestRerunRequired = 84
        , Invalid_Test_Operator_Aborted = 246
        , PARTIAL = 161
        , OVERRIDE = 185
        , Halt = 171
        , WARNING_TEST_INCOMPLETE = 637
        , Tr = 106
        , IDLE_VAL = 452
        , Fail_Tester_Action = 255
        , FAIL_ValidationFailure = 214
        , Unavailable = 48
        , ResultNotFound = 35
        , TERMINATED = 32
        , TR_FAIL = 73
        , 을_PASSED = 257
        , Cannot_Run_Test = 268
        , QCOMP_TPASS1 = 555
        , ReviewRequired = 260
        , Failure_Tester = 317
        , STATUS_FAIL = 267
        , TD_Valid_Inconclusive = 638
        , unabletotest = 360
        , Need_Inputs = 281
        , TEST_FAIL_5 = 319
        , UserInputWaitTimeout = 247
        , F = 290
        , NO_DATA = 306
        , R_FAILED = 409
        , SetupValidationFailed = 271
        , ChecksumError = 506
        , Incorrect_Behaviour_Inferred = 536
        , F_T = 473
        , FailedAll = 579
        , INVALID_DATA_RECEIVED = 594
        , FunctionalError = 558
        , inconclusiveType2 = 623
        , NEETODEBUG = 662
        , ManualOverride = 341
        , INCON = 441
        , Tested = 516
        , Tool_Error = 357
        , FailRetest = 517
        , Logo = 203
        , Yes = 518
        , UserIntervention = 499
        , FAIL_INC = 644
        , _9_HPP_COIL_DEFAULT = 482
        , DoesNotWorkAsExpected = 615
        , Fail_NC = 376
        , CouldnotEvaluate = 474
        , _NonCnclsv = 525
        , Testing = 625
        , Verify_Setup = 464
        , Not_Valid = 371
        , Exit = 455
        , PartiallyPass = 563
        , Justification_Accepted = 347
        , SkipByTester = 120
        , NoConfig = 340
        , Test_Was_Not_Run = 314
        , NonApplicable = 304
        , IC = 576
        , Commented = 343
        , TR_NOT_EXECUTED = 308
        , QiLidFod = 446
        , Testcase_Ineffective = 394
        , UI = 277
        , CasseInconclusive = 643
        , Review = 311
        , Error = 12
        , ToBeManuallyDecided = 597
        , FRPA = 248
        , Testererror = 272
        , TEST_EXECUTION_ERROR = 231
        , Fail_NonCritical = 109
        , PUA = 354
        , FailFinal = 559
        , TDERROR = 345
        , POSTPEND = 294
        , HOST_NOT_READY = 494
        , Tst_IError = 520
        , COMPLETE_INCORRECT = 564
        , FTR_Failed_To_Respond = 657
        , MAN = 316
        , Tst_Fail = 522
        , TEST_INTERRUPT = 546
        , PassCriteriaNotMet = 358
        , STATUS_NA = 263
        , NotDetected = 270
        , InconclusiveImplementation = 112
        , TE = 483
        , InvalidMeasurements = 334
        , Passed_Nice_To_Have = 632
        , MANUAL_PASS = 355
        , RUN_ERR = 671
        , ManualSelect = 550
        , BSUT_ERROR = 356
        , ManuallyVerify = 447
        , Marginal = 663
        , NOT_EXECUTED_NOT_QUALIFIED = 404
        , BLOCK = 148
        , TEST_PROCEDURE_NOT_EVALUATED = 574
        , TEST_FAILED_TECHNICAL = 603
        , BrivatraNotSupported = 469
        , Verified_Fail = 432
        , Suspect = 368
        , COMPLETE_CORRECT = 565
        , R_NOT_APPL = 405
        , Needs_Review = 276
        , Positive = 647
        , Undetermined = 414
        , Exclude = 589
        , SubTestA = 398
        , NotAccessible = 613
        , IS = 278
        , ComplianceTestResultIndeterminate = 528
        , UserStopped = 361
        , HalfBacked = 381
        , SKIPEDME = 650
        , BSUTStopped = 362
        , ValidationIncomplete = 668
        , NotSet = 503
        , MANUALLY_TEST_FAIL = 495
        , CommunicationFailure = 511
        , TCEXECUTIONERROR = 606
        , ManualVerify = 229
        , NOTAVAILABLE = 666
        , COIL_NOT_POSITIONED = 465
        , Failed_Dont_Use = 630
        , Tester_Validation_Fail = 395
        , TEST_Invalid_3 = 318
        , TEST_SETUP_FAIL = 475
        , eTCExecutionError = 459
        , Resul_Fail = 195
        , USER_ABORT = 384
        , TestHalted = 401
        , R_PASSED = 410
        , TestExecutedandFailed = 486
        , FAIL_NORMAL = 435
        , FAIL_FUNC = 645
        , BLOCKED_NORESPONSE = 279
        , P = 289
        , Abortbyuser = 415
        , in_process = 653
        , OnGoing = 502
        , Info = 74
        , Data_Incomplete_DCP_FAIL = 669
        , PApass = 535
        , OTHER_FAILURE = 305
        , Interrupted = 549
        , Not_Determined = 287
        , FAIL_NO_MSGS = 273
        , Admin_Stop = 487
        , TagTestLog = 390
        , ConfigErr = 562
        , PARTIALLY_COMPLETE = 274
        , TC_FAIL = 426
        , QI_RESULT_ERROR = 515
        , NT = 63
        , COMM_ERROR = 468
        , NotCompliant = 467
        , Completewitherrors = 351
        , Complete = 333
        , TP = 538
        , TEST_RESULT_USER_SKIP = 489
        , Cancelled = 189
        , TP_PASS = 581
        , N_Tested = 167
        , Failed_AbortedTest = 47
        , FailedWithDiscrepancy = 322
        , R_WAIVED = 407
        , FM = 677
        , SetupIssue = 656
        , FailedBecauseOfAnotherReason = 339
        , NOTAPPLICABLE = 328
        , Go = 609
        , MarginalFail = 642
        , OperatorInputReq = 544
        , Error_OperationCancelledManually = 327
        , TP_FAIL = 580
        , MessageException = 616
        , Justification_Rejected = 348
        , ToolFailed = 620
        , FailedByTimeOut = 346
        , Testing_Passed = 626
        , Cannot_Determine = 282
        , Error_NotValidated = 430
        , FailedDataNotValid = 344
        , NE = 382
        , S_T = 472
        , NotCertified = 412
        , InformativeData = 556
        , Tester_NotTested = 234
        , TEST_INSUFFICIENT_MSGS = 269
        , STATUS_PASS = 266
        , FailitemCriteria = 375
        , TEST_CANT_COMPLETE = 553
        , NoStatus = 680
        , Error_ErrorOccured = 366
        , NO_OP = 612
        , 을_FAILED = 258
        , NotApplied = 622
        , INVALID_DATA = 331
        , OTHER_CAPTURE_MISSED = 548
        , tr_MarginalPass = 429
        , Negative = 648
        , eUnableToRunCompleteTest = 383
        , TC = 537
        , INFO_SKIPPED = 458
        , BSUT_Not_Supported = 585
        , R_NOT_EXEC = 406
        , ADMIN_REVIEW = 450
        , Tested_Failed = 540
        , E_TestFailNotDeterminded = 329
        , ENGINEER_REVIEW_NEEDED = 476
        , FailedTechnicalReasons = 672
        , Regression_WOW = 233
        , Unable_to_Complete = 95
        , JudgementIncomplete = 670
        , NOT_VERIFIABLE = 627
        , IN_VALID = 388
        , NA_ForCOMP = 379
        , COLLECTEDSUCCESFULLY = 163
        , InconclusiveWithERR = 602
        , Not_Tested_NT = 570
        , COMPLIANCE = 295
        , TestCasepassed = 370
        , TR_UNKNOWN_ERR = 635
        , TestCasePassed = 325
        , Fail1 = 380
        , Could_not_validate = 470
        , PassedAll = 578
        , EnumExecutionStopped = 582
        , Wrn_Rerun_Required = 300
        , Log = 593
        , STATUS_TEST_EXCLUDED = 264
        , PassedWithObservation = 296
        , IncompleteData = 667
        , FailContinue = 491
        , COMPLIANCE_INFO_INVALIDDATA = 532
        , FTR_Pass = 664
        , VALIDATED = 461
        , APP_ERR = 604
        , Loading = 633
        , TC_INCONCLUSIVE = 424
        , CompliantResultsNotVerified = 377
        , NotDone_UserTerminated = 674
        , InProgress = 291
        , NOTVERIFIED = 350
        , Check = 654
        , SEQUENCE_ERROR = 479
        , tTestSuccess = 439
        , ExpectedTimeout = 364
        , N_T = 471
        , LateStop = 363
        , Tester_Error = 419
        , Pass_2 = 320
        , Exempted = 557
        , TESTNOTSTARTED = 496
        , Progress = 512
        , Indeterminate_NoStatement = 411
        , INVALID_SETUP = 378
        , TestCaseFailed = 326
        , Passed_Warning = 445
        , TpTata__ErrorNeedToRerun = 661
        , IS_SKIPPED = 373
        , Tester_Stopped = 508
        , INTERR = 245
        , INSUFFICIENT = 658
        , NotTestedNS = 372
        , OPERATOR_ABORT = 436
        , Noinfo = 682
        , CPC_PARTIALLY_PASS = 531
        , NoResponse = 547
        , FailedToExecute = 484
        , TR_ABORTED = 649
        , FA = 478
        , QC_TSTATUS_UI = 554
        , MethodError = 438
        , Noticed = 315
        , FailedMajor = 352
        , TDSK = 678
        , FailedManual = 523
        , RAW_INFO = 449
        , BLANK = 400
        , UNDEF_RESULTS = 492
        , A_Pass = 313
        , Test_Excluded = 262
        , Tester_Internal_Errors = 551
        , Repair = 321
        , Pass_C = 210
        , TD_Valid_Failed = 639
        , USP = 601
        , Name_UnPopulated = 598
        , TEST_RESULT_NOT_TESTED_NOT_EXECUTED = 97
        , FORCE_PASS = 618
        , RunMustFollow = 367
        , TEST_EXCEPTION = 64
        , TESTER_UNABLE = 591
        , NoGo = 608
        , CPC_FAIL = 533
        , MarkedAsSkipped = 338
        , Test_BSUT_Meets_Spec_Criteria = 456
        , NoResult = 261
        , STATUS_TCTIMEOUT = 676
        , FAILEDDUETOINSUFFICIENTMESSAGES = 286
        , Incomplete_Insuff_TestSteps = 534
        , NoApplicable = 629
        , Tester_Validation_Normal = 397
        , Tester_Validation_Pass = 396
        , OptionalNIY = 342
        , NACCPTBL = 423
        , _Error_Not_Executed = 599
        , DASH = 577
        , Tester_Problem = 586
        , Asked_To_Stop = 505
        , Explicit_Pass = 568
        , TagFailed = 391
        , FAILED_NORESPONSEAFTERMAXRETRY = 280
        , DATANOTCAPTURED = 526
        , TF = 539
        , Complied = 480
        , ER = 477
        , tTestFailed = 440
        , TR_Not_Tested = 309
        , Manual_Certification_Test = 442
        , comp_risk = 275
        , TESTNOTCOMPLETED = 157
        , FatalError = 292
        , DataNotfound = 652
        , True = 444
        , FAIL_LIMIT = 238
        , PassFinal = 560
        , ManualDeselected = 514
        , RETEST_REQUESTED = 634
        , FAILED_FWError = 403
        , Unable_to_run = 507
        , e_Pass = 298
        , _Error_from_BSUT = 600
        , TestCase_Aborted = 617
        , eLogError = 427
        , Text_Success = 365
        , TC_N_E = 545
        , STOPPED_BY_USER = 573
        , TesterHwFailure = 510
        , TestCaseIsNotApplicable = 324
        , DoesNotConformToQi = 293
        , Empty = 98
        , Pass1 = 420
        , DoManually = 386
        , CLOSED = 159
        , ManualCheckFailed = 460
        , EXEC_FAILED = 513
        , UnExecuted = 500
        , AreaOfFocus = 463
        , InValidate = 418
        , TestExecutedandPassed = 485
        , Comp_Test_Not_Executed = 519
        , UNABLE_TO_EXECUTE = 462
        , TestCase_Not_Completed = 302
        , CouldNotCapture = 451
        , QI_INVALID = 283
        , FR = 679
        , Passed_NR = 69
        , Inconlusive = 641
        , BSUTPresent = 590
        , Passed_Go_Mission_Success = 631
        , FAIL_Conf = 312
        , Explicit_Fail = 569
        , INCMPLT = 422
        , FAIL_INCONCLUSIVE = 237
        , Passed_PA = 571
        , Tst_NeedsVer = 521
        , Terminate = 369
        , TPT_ERROR = 655
        , Warning_Investigate = 393
        , e_Skip = 297
        , QI_PASS = 284
        , SELECTED = 259
        , InformativeResults = 681
        , Test_Conditionally_Pass = 387
        , UT = 307
        , UnKnown = 488
        , FailedNoResponseReceived = 323
        , Test_BSUT_Does_Not_Meet_Spec_Criteria = 454
        , TR_FAIL_COMM = 434
        , MarkForReview = 583
        , TEST = 251
        , FAIL_EQUIP_PROC_ERROR = 567
        , InCompleteOperation = 575
        , Tool_Problem = 417
        , TD_Valid_Passed = 640
        , NON_CRITICAL_FAIL = 607
        , Test_CouldNotBeExecuted = 611
        , WorksAsExpected = 614
        , NotVerified = 335
        , ErrorFindings = 301
        , NC = 497
        , TS_ARTIFACT = 636
        , TR_INVALID = 221
        , NotComplied = 481
        , EXECUTION_FAILURE = 610
        , EQS_FAIL = 150
        , Done = 587
        , Not_Conducted = 453
        , FailedAuto = 524
        , UnSelected = 628
        , FAILDUETOINVALIDDATA = 332
        , TestVerificationPending = 543
        , COMPLETE_NOT_TESTED = 566
        , E_Fail_ = 299
        , TEST_NORESULT = 605
        , UnDefined = 240
        , R_INSUFFICIENT_DATA = 408
        , NonOperational = 399
        , NoProceed = 596
        , Critical_Fail = 659
        , SkippedTestcase = 385
        , PassWithNote = 675
        , TC_pass = 425
        , Comment = 416
        , ToBeRetested = 646
        , QiFail = 285
        , Aborted_by_tester = 498
        , NonCompliant = 37
        , INCOMP = 651
        , ATS_Failed = 660
        , Testerfailure = 621
        , Verified_Pass = 431
        , Disabled = 421
        , INFORMATIVE_PASS = 359
        , AUTO_FAIL = 588
        , VALID = 389
        , Could_Not_Test = 310
        , False = 443
        , Blocker = 509
        , FTR_Fail = 665
        , TestErrorOccured = 592
        , SetupError = 88
        , ComplianceFail = 529
        , NoEvaluation = 130
        , Test_Result_DNP = 288
        , TEST_RESULT_FAIL_UNABLE_TO_MEASURE = 673
        , NONCOMPLIANCE = 561
        , NS = 413
        , TagPassed = 392
        , SRV_INVALIDTEST = 490
        , NEEDS_RECHECK = 552
        , Fail_No_or_Incomplete_Data_Capture = 349
        , Cant_Measure_Inconclusive = 624
        , Passed_Informational = 542
        , NoCapture = 527
    }

    /// <summary>
    /// Progress and outcome states for a running test. Unlike TestResult, many members are aliases
    /// that name another member instead of a number. C# resolves an alias even when its target is
    /// declared further down, as in START_TEST = START where START = 15 comes later, but it rejects
    /// a circular chain. Aliases share one value: Pass is 25, and PASS, Passed, Success, TestPassed
    /// and TEST_STATUS_PASS are all 25 too. When several names share a value, Enum.ToString and
    /// Enum.GetName return one of them with no defined choice, so a log may print Success for a
    /// status set as Pass.
    /// </summary>
    public enum TestStatus
    {
        /// <summary>
        /// Test_Null is 0, so an unset TestStatus reads as Test_Null and not NONE, which is 9.
        /// </summary>
        Test_Null = 0,
        Test_Started = 1,
        Test_Running = 2,
        Test_Halt = 3,
        /// <summary>
        /// Test_End (4), TestCompleted (30), TEST_CASE_END (93) and RUN_COMPLETED (96) are four
        /// distinct values. A check for one of them does not catch the others, though
        /// TEST_COMPLETED aliases TestCompleted and StateChange aliases TEST_CASE_END.
        /// </summary>
        Test_End = 4,
        /// <summary>
        /// Test_Stop is 5, while eTestStopped is 137 and is shared by STOPPED, Stopped and
        /// TEST_STOPPED; teststopped (192) and ExecutionStopped (193) are different values again.
        /// </summary>
        Test_Stop=5,
        DUT_Disconnected=6,
        /// <summary>
        /// Execution_Started (7) differs from Test_Started (1), TESTCASE_STARTED (188) and
        /// TEST_EXEC_STARTED (189), so each start notice keeps its own number.
        /// </summary>
        Execution_Started=7,
        /// <summary>
        /// Test_Restart is 8 and TestReStarted is 125; they are not aliases of each other.
        /// </summary>
        Test_Restart = 8,
        /// <summary>
        /// The members after NONE follow with a leading comma. Fail is 22 and is shared by FAIL,
        /// Failed, TestFailed, TEST_FAILED, TEST_STATUS_FAIL and MsgFailure. Aborted is 24 and is
        /// shared by Abort, ABORTED, AbortTest and Abort_Test. Error equals TestError (142), and
        /// both ReachedMaxTemp and InterruptedHighTemp equal FOD_MAX_TEMPERATERE (92). A new alias
        /// must end at a member with a number.
        /// </summary>
        NONE = 9
        , P1927_FOD_TEST_START = 99
        , test_capture_fail = 53
        , Faulty = 121
        , IOUT_BelowPTExpected = 166
        , FODPassed = 139
        , TestSkippedForceFuilly = 200
        , AbotPhase2 = 16
        , Fulleloadrange = 28
        , LoadImplementationIssue = 35
        , FOD_MAX_TEMPERATERE = 92
        , ReachedMaxTemp = FOD_MAX_TEMPERATERE
        , InterruptedHighTemp = FOD_MAX_TEMPERATERE
        , ACTUAL_VOLT_ACCEPTED = 115
        , blue_ObservationalStep = 64
        , API_EPT_EvntSet = 56
        , Fail = 22
        , ND_status_timeout = 37
        , DETACHED = 114
        , Fod_detached = 73
        , START_TEST = START
        , CrititialErrorDigitalPing = 105
        , TEST_STOPPED = eTestStopped
        , QiStackTimeOut = 67
        , Start_Msg = START
        , Testcaseenter = 13
        , eTestStopped = 137
        , TEST_STATUS_PASS = Pass
        , MsgFailure = Fail
        , test_start_pass = 55
        , TEST_COMPLETED = TestCompleted
        , ForceStopTestCase = 156
        , TESTRESULT_INTERMEDIATE_HIGH_TEMP = 43
        , SetDigitalPing = 51
        , FO_Reached_Criticle_Temperature = 72
        , Tester_Communication_Failed = 65
        , TestRunStopReceived = 86
        , FOD1 = 33
        , RUN_COMPLETED = 96
        , FO_Detect = 74
        , TEST_IN_PROGRESS = 61
        , BSUT_Pass = 42
        , Scenario1_Step_3_Compute_FOD_some_test_failed = 162
        , TestStart = START
        , PSA_FAIL = 187
        , yellow_Warning = 63
        , Finished = 12
        , Aborted = 24
        , Criticle_Error = 66
        , PowerDetach = 87
        , FOD_REMOVED = 132
        , DoThisTest = 122
        , test_stop_fail = 54
        , Timeout = 71
        , TEST_STATUS_FAIL = Fail
        , API_FOD_Start = 58
        , END_POWER_TRANSFER = 80
        , AbotPhase1 = 18
        , TestFailed = Fail
        , PItorque = 14
        , TEMP1 = 32
        , SelfProtection = 168
        , PwrOff_V = 181
        , SectionStarted = 155
        , Power_Transmitter_Failed_SC = 106
        , Unable_to_send_correct_FOD = 107
        , STOPPED = eTestStopped
        , Abandoned = 201
        , Abort = Aborted
        , NYI = 62
        , StartPing = 11
        , HighLoadJump = 27
        , TestResult_Failed = 20
        , dxCapability_StopTestCase = 172
        , PhaseStart = START
        , AnalogPingFail = 76
        , NoErrors = 36
        , Fail_FOD_Detected = 100
        , MAX_TPR_TEMP_REACHED = 94
        , TestRunStarted = 88
        , END_TCFAIL = 152
        , Power_transmitter_terminates_Ping = 68
        , PASS = Pass
        , ServiceRequestedByFODTest = 77
        , CURRENT_LIMIT_REACHED = 69
        , SOFTERROR = 104
        , ConstantLoad = 128
        , FODTempExcessPropTX = 49
        , ExecutingStop = 195
        , SKIP = 60
        , STREAMCOMPLETE = 123
        , Passed = Pass
        , PassPhase2 = 17
        , PTShutDown = 138
        , Data_bits_0_to_2_are_too_small_to_support_diget_ping = 151
        , START = 15
        , PowerTransferStartTimeOut = 171
        , Start = START
        , FOD_Temp_Max = 57
        , StartCapture = 10
        , Phase_Anly_Start = 29
        , StrongCoupleStart = 85
        , Time_Stamp_1_typ_1 = 26
        , A_status_Connection_lost = 39
        , ExecutionStopped = 193
        , GOOD_VALIDATION = 111
        , FOD = 50
        , TESTRESULT_SUCCEEDED_FULLY = 45
        , ObjectDetection_LowPowerFODTriggered = 179
        , TestPassed = Pass
        , TerminationAssertion = 117
        , Inconclusive = 108
        , TestSkipedInputValInvalid = 199
        , Validation_SendDetachPower = 83
        , Test_case_completed_with_error = 148
        , TEST_MEASUREMENT_STOPPED = 183
        , TEST_CASE_END = 93
        , StateChange = TEST_CASE_END
        , eFailEPTDetected = 90
        , ObjectDetectedbutNegotiationPhasenotReceived = 150
        , TestResult_PASS = 21
        , Testerconfigdone = 184
        , TestError = 142
        , AssertionFailed = 154
        , Result = 140
        , RemoveOnPTx = 141
        , FAIL_NAK = 109
        , stopCondition_Validation = 180
        , P1934_FOD_EVENT_PASSED = 97
        , ErrorOccuredStoppingTest = 120
        , Overheat = 34
        , FOD_CURRENT_LIMIT = 133
        , TEST_STATUS_START = START
        , FODDETECTED = 59
        , Shutdown = 130
        , FAIL = Fail
        , FAIL_Neg_not_completed = 103
        , DetectionSuccess = 127
        , Success = Pass
        , LoadRemoved_TestPass = 167
        , MAX_TRIES_REACHED = 95
        , Configuration_Failed = 174
        , Pass = 25
        , PING_PHASE_TEST_PASS = 175
        , FOD_Detection_Enabled_FOD_Detected = 164
        , ExecutingStart = 194
        , TEST_EXEC_STARTED = 189
        , TEST_FAILED = Fail
        , FODSensorMaxTempExceeded = 170
        , Scenario1_Step_2_Run_FOD_Step2_Run1 = 163
        , TestTimeoutError = 158
        , ForceStop = 135
        , Validation_SendFODStatus = 84
        , teststopped = 192
        , Trigger = 136
        , BPTx_Fail = 147
        , CommandReadTimeOut = 102
        , ErrorState = 145
        , END_PT_FO_ERROR_INVALID = 81
        , TESTRESULT_MAX_TEMPERATURE_EXEEDED = 44
        , PTx_Entered_LoadDetection_Phase = 182
        , Scenario1_Step_3_Compute_FOD_no_test_failed = 161
        , Executing = 190
        , TestOverAndSendNak = 153
        , WaitAtL1 = 169
        , eFailFOD = 89
        , QI_TestEnd = 203
        , AbortTest = Aborted
        , Complete = 116
        , Reset_Tester_Q_R_and_Coil = 112
        , TestReStarted = 125
        , Stop_Programming = 131
        , TESTCASE_STARTED = 188
        , NOT_TESTED = 23
        , FW_Selection_Complete = 118
        , RX_TEST_COMPLETED = 144
        , Digital_Ping_FOD_detected = 110
        , Info = 78
        , TrackingPower = 177
        , DiscoveredIssue = 79
        , eLogError = 143
        , ASER_Fail = 40
        , TestCompleted = 30
        , Stopped = eTestStopped
        , sendingpowerSig = 191
        , INFO_MIP = 198
        , Fw_tester__ActiveEPT_timeout = 176
        , Alarm_or_Fault = 129
        , FOD4 = 31
        , DetectionTimeOut = 126
        , PWR_TRANSFER_DETECTED = 185
        , Add_Management = 202
        , ASER_TPR = 157
        , eSucessfulColsePing = 91
        , ABORTED = Aborted
        , START_PWR_TRANSFER = 82
        , Max = 159
        , Abort_Test = Aborted
        , COPExecutionStarted = 119
        , INPROGRESS = 52
        , CoilDetached = 75
        , ASER_Pass = 41
        , ND_status_error = 38
        , BSS_False = 146
        , TIME_OUT = 149
        , Failed = Fail
        , TEST_NOT_COMPLETED = 46
        , P192X_FOD_PROTECTION_TEST_COMPLETE = 98
        , Fail_Max_Temp_FOD = 101
        , Pwr_Trans = 160
        , TNextPingStart = 113
        , PASSED = Pass
        , STARTUP_TEMPREATURE = 48
        , FOD_status_reached_10_minutes_threshold = 70
        , WaitPhase_Starting = 196
        , ENABLE_FOD_TEST = 134
        , TestResult_Intermediate = 19
        , dxCapability_ThermalError = 173
        , Error = TestError
        , FOD_Detection_Enabled_FOD_Not_Detected = 165
        , CannotReceiveCompleteStream_MsgAssertions = 178
        , MAX_TEMPRATURE = 186
        , TearDown_Stopping = 197
        , MAXALLOWEDTEMP_REACHED = 47
    }

    /// <summary>
    /// Production is 0 and QT is 1. iHelper declares another enum named Mode with the same two
    /// names and values. A file that imports both AppFrameWork and iHelper must qualify Mode or get
    /// an ambiguity error, and converting between the two types needs an explicit cast even though
    /// the numbers match.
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

    /// <summary>
    /// Magnitude is 0, Phase 1 and Both 2 by position, and TPR_Multiplex, Mag and QI_CHMODE_NORMAL
    /// continue at 3, 4 and 5. Inserting a member before Both would push Both to 3, where it would
    /// share a value with TPR_Multiplex. Only the first three members have Description text.
    /// </summary>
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
    /// EyeTest_4_14 and RealTest_4_15 are 0 and 1 and carry Description labels. Constellation
    /// through CONFIG continue from 2 to 12 with explicit values and no Description.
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
    /// <summary>
    /// TYPE1_DEFAULT is 0 here, so an unset priority reads as TYPE1_DEFAULT. In
    /// TestValidationMethods the same name is 2 and TYPE2 is 3, against 1 here, so an int cast
    /// between the two enums pairs different names; converting by name keeps the meaning.
    /// </summary>
    public enum TestValidationPriority
    {
        TYPE1_DEFAULT,
        TYPE2,
        NONE
    }
    /// <summary>
    /// Reasons a test halted, numbered by position from Unknown at 0 to None at 20. The Description
    /// text is what a reader shows, and it does not always match the name: Unknown shows an empty
    /// string, while None shows "Unknown".
    /// </summary>
    public enum TestHalt_Reason
    {
        /// <summary>
        /// Unknown is 0 and therefore the default value, and its Description is the empty string.
        /// </summary>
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
        /// <summary>
        /// User_Stoppped is 14 and shows "Test execution Stopped"; User_Skipped follows at 15.
        /// </summary>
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
        /// <summary>
        /// None is the last member at 20, and its Description "Unknown" is the text that a display
        /// gives for it; the member named Unknown shows nothing.
        /// </summary>
        [Description("Unknown")]
        None
    }
    /// <summary>
    /// GIGA through WATT are numbered 0 to 13 by position, and every later member either has an
    /// explicit number or aliases another member. Roughly thirty names alias MilliSeconds and so
    /// all equal 17, and NONE and none both equal None, which is 46. Similar names do not share
    /// values: the unit a name suggests and its number can belong to unrelated members. Since
    /// aliases share a value, ToString on a stored unit may print any one of its alias names.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        /// <summary>
        /// BASE_UNIT is 3, but BASE_UNITS and BASE alias Base, which is 36, so these look-alike
        /// names compare unequal.
        /// </summary>
        BASE_UNIT,
        /// <summary>
        /// SECONDS is 4, while TIME_seconds is 20, SecUnit 35 and UNIT_S 37, each with its own
        /// group of aliases; Time_Sec and TIME_UNITS_SEC are 20 and Unit_Sec is 37.
        /// </summary>
        SECONDS,
        VOLTS,
        /// <summary>
        /// MILLI is 6 and MICRO is 7; the time units MilliSeconds (17) and MicroSeconds (21) are
        /// separate values, as are mSec (19), TIME_MS (25) and unit_ms (65).
        /// </summary>
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        /// <summary>
        /// WATT is 13, the last implicit member, and KPercent continues at 14 explicitly. Adding a
        /// member before WATT would push WATT to 14 and make it share a value with KPercent.
        /// </summary>
        WATT
        , Mili_Seconds = MilliSeconds
        , milliSec = MilliSeconds
        , time_millisecond = TIME_MS
        , KPercent = 14
        , MILLI_SEC = MilliSeconds
        , Gamma = 16
        , TIME_MS = 25
        , MILLI_SECONDS = MilliSeconds
        , D3 = 74
        , Milli_sec = MilliSeconds
        , microSecond = MicroSeconds
        , Timesec = 29
        , Mili_Sec = MilliSeconds
        , Time_millisec = TIME_MS
        , MilliSecond = MilliSeconds
        , UNIT_V = 54
        , mSeconds = mSec
        , unitS = UNIT_S
        , BASE_UNITS = Base
        , Milli_Seconds = MilliSeconds
        , ENG_UNITS = 50
        , Milli_Secs = MilliSeconds
        , Time_Sec = TIME_seconds
        , mSecs = mSec
        , mS = mSec
        , mSec = 19
        , time_second = TIME_seconds
        , MicroS = MicroSeconds
        , POWER = 23
        , m_Second = mSec
        , FormatMS = 67
        , ti = 39
        , _mSecs = mSec
        , UNIT_MS = unit_ms
        , Characteristic_Units = 69
        , MilliVolts = MilliVolt
        , PREFIX_UNITS = 89
        , eMiliwatts = 77
        , BASE = Base
        , MilliSeconds = 17
        , MilliVolt = 30
        , Time_uS = 72
        , millivolts = 53
        , uS = 33
        , SecUnit = 35
        , TIME_UNITS_SEC = TIME_seconds
        , Percent = 15
        , Unit_Sec = UNIT_S
        , microVolt = 70
        , SecsTime = 62
        , TimeUsec = Time_us
        , U_mS = 43
        , MiliSeconds = MilliSeconds
        , MSec = mSec
        , min = 93
        , USecs = uS
        , SI_Unit = 64
        , timer_1ms_tick = 56
        , milli_Seconds = MilliSeconds
        , mV_Unit = 34
        , Time_ms = TIME_MS
        , Milisec = 94
        , time = 95
        , mSecondTime = 47
        , NONE = None
        , TIME_ms = TIME_MS
        , Auto = AUTO
        , TimeMs = TIME_MS
        , TIME_seconds = 20
        , uSec = uS
        , Timestamp = 84
        , TimeInSec = 61
        , microV = microVolt
        , t = 24
        , fSEC = 63
        , u_Sec = uS
        , milliSeconds = MilliSeconds
        , MilliWatt = 71
        , FmtIEC = 18
        , Microvolt = 60
        , microSec = MicroSeconds
        , mW_DefaultUnits = 48
        , µS = 38
        , MicroSeconds = 21
        , Rounded = 79
        , Micro_Sec = MicroSeconds
        , TimeinSec = 31
        , Voltage = 40
        , Time_us = 27
        , Time_MilliSeconds = 86
        , milliSecond = MilliSeconds
        , NANO_SECONDS = 26
        , TIMEINSECONDS = 83
        , Tst_Units_Milli_Sec = 82
        , STRING = 68
        , milivolt = 52
        , MiliSecond_ms = 66
        , _Times_similarly_in_mSec_us_ns = 75
        , Microseconds_us = 58
        , AUTO = 22
        , USec = uS
        , MilliSec = MilliSeconds
        , Each = 55
        , unit_ms = 65
        , UNIT_S = 37
        , VOLTS_mV = 44
        , None = 46
        , Milli_Sec = MilliSeconds
        , nSec = 32
        , mV = 42
        , Milli_seconds = MilliSeconds
        , MILLI_SECS = MilliSeconds
        , MU_ = 88
        , Secs_Unit = SecUnit
        , Offset = 92
        , mV_DefaultUnits = 49
        , eTenthSecond = 76
        , MilliSecs = MilliSeconds
        , eMilliSec = MilliSeconds
        , abYYToLast = 91
        , MicroSecs = MicroSeconds
        , UnitLess = 51
        , QI_UNIT_MILLI_SECONDS = 81
        , MicroUnit = 45
        , m = 41
        , micro_Seconds = MicroSeconds
        , m_Volt = mV
        , Secs_milliSecs_microSec = 78
        , SEC_MILLI = 57
        , Unit_mSec = 90
        , VoltMilli = 59
        , MicroSecond = MicroSeconds
        , U_ = 87
        , MilliSeconds_ = MilliSeconds
        , _Time_Milli_seconds = Time_MilliSeconds
        , Timemsec = 28
        , QI_UNITS_SECOND = 85
        , D4 = 73
        , Base = 36
        , m_Sec = mSec
        , milli_sec = MilliSeconds
        , New_Sample = 80
        , none = None

    }
    /// <summary>
    /// On is declared first but equals 1, and Off equals 0. An unset TurnOnOff is therefore Off,
    /// and casting 1 or 0 gives On or Off directly.
    /// </summary>
    public enum TurnOnOff
    {
        On = 1,
        Off = 0
    }

    /// <summary>
    /// System is 0, so an unset EndcommandType reads as System rather than Manual.
    /// </summary>
    public enum EndcommandType
    {
        System,
        Manual
    }
    /// <summary>
    /// NONE is 0 and is the default; TEXT, MAGNITUDE and PHASE follow as 1 to 3.
    /// </summary>
    public enum PingRequestType
    {
        NONE,
        TEXT,
        MAGNITUDE,
        PHASE
    }
    /// <summary>
    /// NONE is 0 and is the default; XCE_TEST is 1 and NON_XCE_TEST is 2.
    /// </summary>
    public enum TestCaseOrderType
    {
        NONE,
        XCE_TEST,
        NON_XCE_TEST
    }
    /// <summary>
    /// NONE is 0 and SINGLEMODE is 1, so a switch that is never set reads as NONE.
    /// </summary>
    public enum CommandLineSwitch
    {
        NONE,
        SINGLEMODE
    }
    /// <summary>
    /// The numbers are positions, not milliseconds: Minimum_Slew_Time is 1, Slew_Time_10ms is 2,
    /// Slew_Time_20ms is 3 and Slew_Time_50ms is 4. Code that needs the time has to map the member
    /// rather than use its value.
    /// </summary>
    public enum SlewConfiguration
    {
        NONE,
        Minimum_Slew_Time,
        Slew_Time_10ms,
        Slew_Time_20ms,
        Slew_Time_50ms
    }
    /// <summary>
    /// Constant current, resistance and power are 0, 1 and 2 by position, so constant current is
    /// the default.
    /// </summary>
    public enum ElLoadGUI
    {
        CONSTANT_CURRENT_LOAD,
        CONSTANT_RESISTANCE_LOAD,
        CONSTANT_POWER_LOAD,
    }
    /// <summary>
    /// Test groups numbered by position from TD_5_1 at 0 to AdditionalTests at 13. Every member
    /// carries a Description and an empty Category attribute. The same TD names in
    /// V201_TestChapater_TPT have other numbers, so convert between the two by name.
    /// </summary>
    public enum V13_CTS_TestGroup
    {
        [Description("Mechanical tests")]
        [Category("")]
        TD_5_1,

        [Description("Thermal tests")]
        [Category("")]
        TD_5_2,

        /// <summary>
        /// TD_6_1 is 2 here, but it is 0 in V201_TestChapater_TPT.
        /// </summary>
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

        /// <summary>
        /// TD_9_2 is 10 and has no counterpart in V201_TestChapater_TPT.
        /// </summary>
        [Description("Authentication tests")]
        [Category("")]
        TD_9_2,

        [Description("Pre-power transfer tests")]
        [Category("")]
        TD_10_1,

        [Description("In-power transfer tests")]
        [Category("")]
        TD_10_2,

        /// <summary>
        /// AdditionalTests is 13 and is the only member whose name is not a TD section.
        /// </summary>
        [Description("Additional Tests")]
        [Category("")]
        AdditionalTests
    }

    /// <summary>
    /// Ten chapters numbered by position from TD_6_1 at 0 to TD_10_2 at 9. The list has no TD_5_x,
    /// TD_9_2 or AdditionalTests, so names from V13_CTS_TestGroup outside this set have no match
    /// here.
    /// </summary>
    public enum V201_TestChapater_TPT
    {
        /// <summary>
        /// TD_6_1 is 0 here and 2 in V13_CTS_TestGroup; the same offset does not hold further down,
        /// because TD_10_1 is 8 here and 11 there.
        /// </summary>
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
    /// The numbers are positions from 0 to 7, not frequencies. The range appears only in the
    /// Description, and members are not ordered by frequency: Range_360_to_680 is 0 and
    /// Range_59_to_117 is 7.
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
    /// Timestamp through PhaseGain are 0 to 7, and their Description text includes the unit in
    /// brackets. Rx_dbus and TxVbus continue at 8 and 9 without Description.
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
    /// Numbering starts at 1 with fclk_1_9, and the rest follow as 2 to 5. No member is 0, so an
    /// unset fclk holds a value that has no name.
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
    /// Shutdown reasons numbered purely by position, from undefined at 0 to Over_Power_Detach at
    /// 36. Inserting or removing a member in the middle shifts every later value by one.
    /// </summary>
    public enum shutdownReason
    {
        /// <summary>
        /// undefined is 0 and is the default for an unset reason.
        /// </summary>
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
        /// <summary>
        /// Over_Power_Detach is 36 because 36 members come before it.
        /// </summary>
        Over_Power_Detach
    }
}
