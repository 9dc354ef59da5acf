/*
 * Holds the data that validation code uses to check a captured wireless-power message trace
 * against a test case. QIvalidationhelper takes a raw message list, has the packet data manager
 * re-sort it, numbers every message, and splits the result into protocol messages and firmware
 * assertions with their own running indices. It then builds the phase list from one of those
 * lists, depending on the active certification profile. The other classes are plain holders for
 * timing windows, transmitter limits, test-case boundary assertions and status-window steps, plus
 * a few small enums that tests pass as step counts or sub-test numbers.
 */
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ElteNor;
using AppFrameWork;



namespace WelvoTra
{
    /// <summary>
    /// A time window from dStartTime to dEndTime, with an expected difference range in
    /// milliseconds.
    /// </summary>
    public class TimeValidationInfo
    {
        public double dStartTime;
        public double dEndTime;
        public double expDifferenceMin_ms;
        public double expDiffMax_ms;
        /// <summary>
        /// A max of -1 is a sentinel meaning "same as min", so new TimeValidationInfo(1.0, 2.0, 50)
        /// gives a range of 50 to 50 ms. Passing -1 explicitly has the same effect, so -1 can't be
        /// used as a real maximum.
        /// </summary>
        public TimeValidationInfo(double dStartTime, double dEndTime, double expDiffMin_ms, double expDiffMax_ms = -1)
        {
            this.dStartTime = dStartTime;
            this.dEndTime = dEndTime;
            this.expDifferenceMin_ms = expDiffMin_ms;
            if (expDiffMax_ms == -1)
                this.expDiffMax_ms = expDiffMin_ms;
            else
                this.expDiffMax_ms = expDiffMax_ms;
        }
    }
    /// <summary>
    /// A min, target and max triple. The constructor stores the values as given and does not check
    /// that min &lt;= target &lt;= max.
    /// </summary>
    public class TransmitterData
    {
        public double dMinvalue = 0;
        public double dTargetvalue = 0;
        public double dmaxvalue = 0;
        public TransmitterData(double dMin, double dTarget, double dMax)
        {
            this.dMinvalue = dMin;
            this.dTargetvalue = dTarget;
            this.dmaxvalue = dMax;
        }
    }
    /// <summary>
    /// Splits one sorted message list into views that share the same message objects, so index
    /// fields set here are visible through every list.
    /// </summary>
    public class QIvalidationhelper
    {
        public CoilType coilType_TPR = CoilType.NONE;
        public List<iMsg> allmgs = null;
        public List<QIMsg> qIMsgs = null;
        public List<AssersionMsg> FWassersionMsgs = null;
        public List<QIPhaseControl> QIPhaseControl = null;
        public ComplianceSubtestEnum CompSubtestEnum = ComplianceSubtestEnum.NONE;
        public TestCaseValidationParams tcParams = null;
        /// <summary>
        /// Never null after construction, because the constructor fills it with an empty
        /// dictionary.
        /// </summary>
        public Dictionary<OperatingFrequency, List<QIPhaseControl>> qiPhaseListByFreq = null;
        public QIvalidationhelper(List<iMsg> qimessages, ComplianceSubtestEnum Subtstenum, CoilType coil = CoilType.NONE)
        {
            {
                int Qimsgindex = 0, allmsgindex = 0, FWmsgindex = 0;
                // Resets a static phase index shared across instances, so each new helper restarts
                // phase numbering from zero.
                QI_TesterCommCfg.IPhaseIndex = 0;
                QIPhaseControl = new List<QIPhaseControl>();
                FWassersionMsgs = new List<AssersionMsg>();
                qIMsgs = new List<QIMsg>();
                // The sorted list replaces the input. Every later index refers to this sorted
                // order, not to the order of qimessages.
                allmgs = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(qimessages);
                if (allmgs.Count > 0)
                {
                    // iMsgInd becomes the message's position in the full sorted list: 0, 1, 2 and
                    // so on.
                    allmgs.ForEach(x => x.iMsgInd = allmsgindex++);
                    // Protocol list is every message that is neither a firmware assertion nor NONULL, cast to
                    // QIMsg. Any other category whose object is not a QIMsg throws here.
                    qIMsgs = allmgs.FindAll(x => x.msgCategory != MsgCategory.FW_Assertion && x.msgCategory != MsgCategory.NONULL).Cast<QIMsg>().ToList();
                    if (qIMsgs.Count > 0)
                        qIMsgs.ForEach(x => x.iSubtestmsgind = Qimsgindex++);
                    // The NONULL check is redundant once the category is a firmware assertion. Only these
                    // entries are cast to AssersionMsg.
                    FWassersionMsgs = allmgs.FindAll(x => x.msgCategory == MsgCategory.FW_Assertion && x.msgCategory != MsgCategory.NONULL).Cast<AssersionMsg>().ToList();
                    // Assertions are numbered from 0 separately, so iSubtestmsgind is a position
                    // within a message's own list, not within the full list.
                    if (FWassersionMsgs.Count > 0)
                        FWassersionMsgs.ForEach(x => x.iSubtestmsgind = FWmsgindex++);

                    // The coil and subtest are stored only when the sorted list is non-empty.
                    // Otherwise both keep their NONE defaults and QIPhaseControl stays empty.
                    coilType_TPR = coil;
                    CompSubtestEnum = Subtstenum;
                    if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.MPP_ALIGNMENT_ALIGNED_TEST_TPP, QIHelper.SelectedcoilTypeinFW, CoilType.AIRFUEL_MACCABI_POWERMAT))
                    {
                        // Because the two negations cancel, the phases are built from the full
                        // list (assertions included) when the L/D or unloaded smartphone check
                        // passes, or the unloaded wrist-watch check passes. Otherwise they are
                        // built from protocol messages only.
                        if (!(!StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.MPP_L_D_TEST_TPP, QIHelper.SelectedcoilTypeinFW, CoilType.AIRFUEL_MACCABI_SMARTPHONE) && !StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.MPP_UNLOADED_TEST_TPP, QIHelper.SelectedcoilTypeinFW, CoilType.AIRFUEL_MACCABI_SMARTPHONE)) || /* Handling the status responses after communication verification, because instead of isonline message the ConnF is sent after applying SWFE*/
                                                      StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.MPP_UNLOADED_TEST_TPP, QIHelper.SelectedcoilTypeinFW, CoilType.MOTOROLA_WRIST_WATCH))

                            QIPhaseControl = ModuleHelperTPT.updatePhasestoList(allmgs);
                        else
                            QIPhaseControl = ModuleHelperTPT.updatePhasestoList(qIMsgs);
                    }
                    else
                        QIPhaseControl = ModuleHelperTPT.updatePhasestoList(allmgs);
                }
            }
            // Created even when the message list is empty, so callers can always read tcParams
            // without a null check.
            tcParams = new TestCaseValidationParams();
            // The field is still null at this point, so this always creates a new, empty
            // dictionary.
            qiPhaseListByFreq = qiPhaseListByFreq ?? new Dictionary<OperatingFrequency, List<QIPhaseControl>>();
        }

        /// <summary>
        /// Returns an empty string unless both lists have entries. The protocol range is reported
        /// with iMsgInd, meaning positions in the full list, not subtest indices.
        /// </summary>
        public override string ToString()
        {
            string retmsg = "";
            if ((allmgs?.Count > 0) && (qIMsgs?.Count > 0))
                retmsg = string.Format("AllmsgList Packets range [{0}s ~ {1}s, MsgInd [{2} ~ {3}]",
                                                allmgs.First().dStartTime, allmgs.Last().dStartTime,
                                                allmgs.First().iMsgInd, allmgs.Last().iMsgInd) + string.Format(" \n QimsgList packet range [{0}s ~ {1}s, MsgInd [{2} ~ {3}]]", qIMsgs.First().dStartTime, qIMsgs.Last().dStartTime, qIMsgs.First().iMsgInd, qIMsgs.Last().iMsgInd);
            return retmsg;
        }
    }

    /// <summary>
    /// Marks the assertions that bound one test case within a message list. A null field means that
    /// marker was not found.
    /// </summary>
    public class TestCaseValidationParams
    {
        public AssersionMsg _128kHzAssertion = null;
        public AssersionMsg _360kHzAssertion = null;
        public AssersionMsg TestStartAssertion = null;
        public AssersionMsg TestStopAssertion = null;
        public AssersionMsg TestHaltAssertion = null;
        /// <summary>
        /// Typed as iMsg rather than AssersionMsg, so this can hold any message that ends the
        /// current test.
        /// </summary>
        public iMsg NextTestStartOrTestStop = null;
        /// <summary>
        /// -1 means no stop index has been set.
        /// </summary>
        public int TestStopInd = -1;
        public TestCaseValidationParams()
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            TestStartAssertion = null;
            TestStopAssertion = null;
            NextTestStartOrTestStop = null;
            TestStopInd = -1;
            TestHaltAssertion = null;
        }
        /// <summary>
        /// The parameter order differs from the field order: testHaltAssertion comes before
        /// testStopInd.
        /// </summary>
        public TestCaseValidationParams(AssersionMsg __128kHzAssertion, AssersionMsg __360kHzAssertion, AssersionMsg testStartAssertion, AssersionMsg testStopAssertion, iMsg nextTestStartOrTestStop, AssersionMsg testHaltAssertion, int testStopInd)
        {
            _128kHzAssertion = __128kHzAssertion;
            _360kHzAssertion = __360kHzAssertion;
            TestStartAssertion = testStartAssertion;
            TestStopAssertion = testStopAssertion;
            TestStopInd = testStopInd;
            NextTestStartOrTestStop = nextTestStartOrTestStop;
            TestHaltAssertion = testHaltAssertion;
        }
        /// <summary>
        /// Only non-null markers are appended, but the stop index is always written. With the
        /// default constructor the result is " Current test stop ind:-1". TestHaltAssertion is
        /// never printed.
        /// </summary>
        public override string ToString()
        {
            string retmsg = "";
            if (TestStartAssertion != null)
                retmsg += string.Format("Test Start:{0} {1}s", TestStartAssertion.iMsgInd, TestStartAssertion.dStartTime);
            if (_128kHzAssertion != null)
                retmsg += string.Format(" 128 Ping:{0} {1}s", _128kHzAssertion.iMsgInd, _128kHzAssertion.dStartTime);
            if (_360kHzAssertion != null)
                retmsg += string.Format(" 360 Ping:{0} {1}s", _360kHzAssertion.iMsgInd, _360kHzAssertion.dStartTime);
            retmsg += string.Format(" Current test stop ind:{0}", TestStopInd);
            if (NextTestStartOrTestStop != null)
                retmsg += string.Format(" Next test start or Test stop:{0} {1}s", NextTestStartOrTestStop.iMsgInd, NextTestStartOrTestStop.dStartTime);
            if (TestStopAssertion != null)
                retmsg += string.Format(" Test Stop:{0} {1}s", TestStopAssertion.iMsgInd, TestStopAssertion.dStartTime);
            return retmsg;
        }
    }
    /// <summary>
    /// One expected message in a status-window step, with an optional decoded field and the value
    /// expected for it.
    /// </summary>
    public class StatusMessageElement
    {
        public MsgType expectedmsg = MsgType.NONE;
        public string strReceivedExpData = "";
        public string strNotreceivedExpData = "";
        public int StepID = 0;
        public bool IsFwMsg = false;
        public double EloadinOhms = 0;
        public MsgDecodedEnum decode_element = MsgDecodedEnum.NONE;
        /// <summary>
        /// Null means no expected value was given for decode_element.
        /// </summary>
        public int? decoded_Value = null;
        /// <summary>
        /// The received and not-received strings and EloadinOhms are not parameters; they always
        /// start as empty strings and 0.
        /// </summary>
        public StatusMessageElement(MsgType msg, bool isFWmsg = false, int stepid = 0, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.NONE, int? decoded_param = null)
        {
            expectedmsg = msg;
            strReceivedExpData = "";
            strNotreceivedExpData = "";
            IsFwMsg = isFWmsg;
            EloadinOhms = 0;
            StepID = stepid;
            decode_element = msgDecodedEnum;
            decoded_Value = decoded_param;
        }
    }
    /// <summary>
    /// A status window's step list and total step count. The list is null unless the caller
    /// supplies one.
    /// </summary>
    public class StatusMessage
    {
        public List<StatusMessageElement> StatWindowElements = null;
        public int TotalnumberofSteps = 0;
        public StatusMessage(List<StatusMessageElement> statelementmsgs = null, int TestcompleteSteps = 0)
        {
            this.StatWindowElements = statelementmsgs;
            this.TotalnumberofSteps = TestcompleteSteps;
        }
    }
    /// <summary>
    /// Step counts that tests pass as TestcompleteSteps when the window only waits (for the user
    /// or for a characterization run) and counts no steps of its own.
    /// </summary>
    public enum StatusMessages { WaitingForInput = 0 }
    /// <summary>
    /// Its only member, CharacterizationTest, is 0, which is also this type's default value.
    /// </summary>
    public enum StatusMessageSource { CharacterizationTest = 0 }
    /// <summary>
    /// Sub-test numbers that tests send with startTestCase_MPP; each value is the number the
    /// same test's other version sends as a literal.
    /// </summary>
    public enum MPP_TestCase_TPT { TestId_1 = 1, TestId_6 = 6 }
    /// <summary>
    /// Each member's value equals the number in its name.
    /// </summary>
    public enum MPP_CPx { Subtest_3 = 3, Subtest_4 = 4 }
    /// <summary>
    /// Numbered 4 and 5, so this type's default value 0 matches no member.
    /// </summary>
    public enum ComplianceTestCaseEnum { MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT = 4, MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT = 5 }
}
