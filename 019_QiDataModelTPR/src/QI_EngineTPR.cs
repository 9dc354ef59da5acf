using AppFrameWork;
using PelvoTec.DataPoints;
using LordeLix;
using TelbeTix;
using TelroTra;
using WelriNo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataModelTPR.QITestCases;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPP;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using QiDataResultsModel.UIModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using Application = System.Windows.Forms.Application;
using TelroTraTPR;
using QiDataModelTPR.Quavilor_PPDE_V1_1;
using QiDataModelTPR.ZaldeTec;
using MOIConfiguration = AppFrameWork.MOIConfiguration;

namespace QiDataModelTPR
{
    /// <summary>
    /// Implements Iengine. An instance holds only the worker thread, the coil-detection thread and
    /// the property-table handle; results, settings and the flags that running tests read are all
    /// kept in shared static helpers.
    /// </summary>
    public class QI_EngineTPR : Iengine
    {
        private const int _constCEValueTPR = 5;
        private TestRunCompletedInfo _testRunSummary;
        /// <summary>
        /// Key under which the decoded-packet table is registered in ResultsKeeper;
        /// CreatePktListTable adds the table and its columns under this key.
        /// </summary>
        private string m_PacketListTable = "PacketList";
        /// <summary>
        /// Key of the parameter/value table that CreatePropertyTable creates and
        /// UpdatePropertyElement fills one row at a time.
        /// </summary>
        private string m_Property_ListTable = "PropertyListAfterTestRun";

        private double coilVolt_P = 0;
        private double coilVolt_M = 0;
        private double coilCurrent = 0;
        private double RectVolt_P = 0;
        private double RectCurrent_M = 0;

        // Input Properties
        public QI_TesterCommCfg objtesterComm = null;
        /// <summary>
        /// Background thread that reads the connected coil type every two seconds; see
        /// StartAutodetectCoilthread and AutoCoilInitilization.
        /// </summary>
        private Thread readthreadCoildetection = null;
        /// <summary>
        /// Keep-running flag for the coil thread: the thread sets it true on entry and leaves its
        /// loop after the next read once it is false.
        /// </summary>
        private bool abortAutocoilThread = false;
        /// <summary>
        /// Target of every UpdatePropertyElement call; both property-table fillers fetch it from
        /// ResultsKeeper before adding rows, so it must be set before the first row is written.
        /// </summary>
        IResultsTable propTable = null;
        private IResultsTable BSUTpropTable = null;

        /// <summary>
        /// Worker that runs RunSelectedTestCases; ExecuteTestCases creates it, and
        /// StopTestExecution and Forcestop abort it and set it back to null.
        /// </summary>
        private Thread _testExecutionThread = null;

        /// <summary>
        /// AppMode is used only by devFileObjUpdate. The property defaults are registered before
        /// the app variables are reset and before the dev files are read.
        /// </summary>
        public QI_EngineTPR(string AppMode = "")
        {
            // Any exception ends setup at the failing step with no message, so the steps after it
            // are skipped.
            try
            {
                // Shared communication object that almost every method here uses to reach the
                // tester API and the stream service.
                objtesterComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                // Hands this instance's ForceStopEvent to the host, so a force stop raised by the
                // host reaches Forcestop.
                FWAppObj.FWHost.DelegateForceStopEvent = this.ForceStopEvent;
                // Registers every default property before anything later reads the property bag.
                AssignDefaultPropertyValues("");
                ResetAppVariables();
                // Loads or creates the test-extension and beta-list settings and publishes them on
                // QIHelper.
                devFileObjUpdate(AppMode);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Writes each name in CommonHelper.allComplianceTests as a quoted line ending in a comma,
        /// for example A_RPP_PING becomes "A_RPP_PING", — the body of a JSON array without its
        /// brackets. The target file is a fixed absolute path and is overwritten.
        /// </summary>
        public void AllTestCaseEnums()
        {
            using (var objFile = new StreamWriter("E:\\ReferenceTestOrder.json"))
            {
                foreach (var testcasename in CommonHelper.allComplianceTests)
                {
                    objFile.WriteLine($"\"{testcasename}\",");
                }
            }
        }

        /// <summary>
        /// Function to recreate c3 objects once dev file object updated
        /// Can't handle the error seperately, once error in test exceution tree every error saved with that error file path 
        /// </summary>
        public void devFileObjUpdate(string AppMode = "")
        {
            // Reads two JSON settings files from the AppData folder, or builds defaults, and
            // stores them on QIHelper. A failure is logged, and any QIHelper value not yet
            // assigned keeps its previous content.
            try
            {
                // The default object is kept when the extension file is absent.
                BRIVATRATestExtensionFile grlTestDev_TPR = new BRIVATRATestExtensionFile();
                // Path is built from AppDataFolder with an AppData subfolder, so AppDataFolder is
                // expected to end in a separator.
                string grlTestDevFile = FWAppObj.FWHost.AppDataFolder + "AppData\\GRLTestExtensionFile.dev";
                if (File.Exists(grlTestDevFile))
                {
                    string contents = File.ReadAllText(grlTestDevFile);
                    // The file contents replace the default object completely, including any
                    // fields the file leaves out.
                    grlTestDev_TPR = Newtonsoft.Json.JsonConvert.DeserializeObject<BRIVATRATestExtensionFile>(contents);
                }
                else
                    grlTestDev_TPR = grlTestDev_TPR.createBrivatraTestExtensionFile();

                // Published straight away, before the beta list is read, so the extension settings
                // are in place even if the beta-list step fails.
                QIHelper.grlTestDev_TPR = grlTestDev_TPR;

                TestControl BetaList = new TestControl();
                // Holds per-test enable flags keyed by ComplianceTestEnum name.
                string testEnableFile = FWAppObj.FWHost.AppDataFolder + "AppData\\GRLBetaList.dev";
                if (File.Exists(testEnableFile))
                {
                    string contents = File.ReadAllText(testEnableFile);
                    // An existing file is used as it is; it is not merged with the defaults
                    // generated below.
                    BetaList = Newtonsoft.Json.JsonConvert.DeserializeObject<TestControl>(contents);
                }
                else
                {
                    // Without a file, a fresh list is built and written back to disk, so later
                    // starts read the file instead.
                    BetaList = new TestControl();
                    // Only MPP_TPR mode seeds entries; BSU mode and every other mode write an
                    // empty list.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        // First is 2716 and the loop starts at First + 1, so enum values 2717 to
                        // 3639 inclusive are each added with Functions(false).
                        int First = 2715 + 1, End = 3640;
                        for (int i = First + 1; i < End; i++)
                        {
                            // ContainsKey prevents a duplicate-key exception. ToString on an int
                            // that is not a named enum value gives the number as text, so gaps in
                            // the enum still produce entries keyed by their number.
                            if (!BetaList._TestFunctioning.ContainsKey(((ComplianceTestEnum)i).ToString()))
                                BetaList._TestFunctioning.Add(((ComplianceTestEnum)i).ToString(), new AppFrameWork.Functions(false));
                        }
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.BSU)
                    {

                    }

                    string testListData = Newtonsoft.Json.JsonConvert.SerializeObject(BetaList);
                    // The false argument overwrites any existing file instead of appending to it.
                    using (StreamWriter file = new StreamWriter(testEnableFile, false))
                    {
                        file.Write(testListData);
                    }
                }
                // Set on both paths, whether the list came from the file or was just generated.
                QIHelper.grlBetaTestList = BetaList;
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, $"devFileObjUpdate : {ex}"); }
        }

        /// <summary>
        /// Sends mode-specific tester settings. Configuration values are read from the
        /// configuration file on each call, so edits take effect the next time this runs. Modes
        /// other than BSU and MPP_TPR send nothing.
        /// </summary>
        public void ResetconfiguraitonAPIs()
        {
            if (FWAppObj.FWHost.AppMode == AppModule.BSU)
            {
                // BSU turns off FRAM coil configuration, turns on external coil selection and
                // calls Calibration_Assertions with true.
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilFRAMConfiguration(false);
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableExternalCoilSelection(true);
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.Calibration_Assertions(true);
                // Without the external alignment switch, attach/detach falls back to manual
                // X-position thresholds taken from XconPosnMinVal and XconPosnMaxVal.
                if (!FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.UseExternal_Alignment_Switch))
                {
                    objtesterComm.objTester.ObjTesterAPI.AttachDetachMethodSelection(AttachDetachSelection.UseXconManual);
                    objtesterComm.objTester.ObjTesterAPI.AttachDetachThresholdConfig(AttachDetachSelection.UseXconManual, Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.XconPosnMinVal)), Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.XconPosnMaxVal)));
                }

                // The ping threshold is re-sent here; RunSelectedTestCases sends it again at the
                // start of each BSU pass.
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPingThreshold(Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.PingThreshold)));
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilFRAMConfiguration(false);/*MPP does not support FRAM detection, because FRAM1 coil is not supported in MPP */
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.Calibration_Assertions(true);//MPP Simple mode & compliance calibration assertion suppress
                objtesterComm.objTester.ObjTesterAPI.AttachDetachMethodSelection(AttachDetachSelection.UseXconManual);
                // MPP always uses manual attach/detach, with its own S20 X-position limits.
                objtesterComm.objTester.ObjTesterAPI.AttachDetachThresholdConfig(AttachDetachSelection.UseXconManual, Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.S20XPosnMin)), Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.S20XPosnMax)));
                // Forced PCH follows the EnableForcedPCH configuration value.
                objtesterComm.objTester.ObjTesterAPI.Configure_Forced_PCH(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableForcedPCH));
            }


        }

        /// <summary>
        /// Auto Thread initilization for Coil
        /// </summary>
        private void AutoCoilInitilization()
        {
            // Keeps at most one detection thread: a live one is stopped and given 100 ms before a
            // new thread is started.
            if (readthreadCoildetection?.IsAlive == true)
            {
                CloseAutodetectCoilThread();
                Thread.Sleep(100);
            }
            readthreadCoildetection = new Thread(StartAutodetectCoilthread);
            readthreadCoildetection.Start();
        }

        /// <summary>
        /// Clears the keep-running flag, then hands off to AbortAutodetectCoilThread, which aborts
        /// a thread that is still alive at once instead of waiting for the loop to exit.
        /// </summary>
        public void CloseAutodetectCoilThread()
        {
            if (readthreadCoildetection != null)
            {
                // False is the stop value, because the loop in StartAutodetectCoilthread continues
                // only while the flag is true.
                abortAutocoilThread = false;
                AbortAutodetectCoilThread();
            }
        }

        private void AbortAutodetectCoilThread()
        {
            // Thread.Abort raises ThreadAbortException inside the target thread. The reference is
            // cleared even if the thread had already ended.
            if (this.readthreadCoildetection?.IsAlive == true) this.readthreadCoildetection.Abort();
            this.readthreadCoildetection = null;
        }

        /// <summary>
        /// Thread to autodetect coil
        /// </summary>
        private void StartAutodetectCoilthread()
        {
            // Set on entry, which also overwrites a false written before the thread began running.
            abortAutocoilThread = true;
            while (true)
            {
                // One read per pass. The flag is tested after the read, so even the last pass
                // performs a read.
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.ReadConnectedCoilType();
                if (!abortAutocoilThread)
                {
                    break;
                }
                // Two-second polling period, so a cleared flag takes effect after up to about 2 s
                // plus one read.
                Thread.Sleep(2000);
            }
            // Reached only when the loop ends through the flag; an aborted thread skips this
            // message because ThreadAbortException unwinds past it.
            FWAppObj.FWHost.ShowMessage("Thread aborted", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
        }

        /// <summary>
        /// Turns a reading into a resistance ratio string. Trace for dxVal 500: x = 0.5, div = 10,
        /// part3 = 9.90099, part4 = 19.90099, result 2.01, returned as "2.01".
        /// </summary>
        public string Updatecalculationdata(double dxVal)
        {
            string Result = "";
            // Input is scaled by 1/1000, so 500 becomes 0.5.
            dxVal = dxVal / 1000.0;
            double RPPRslt = -1; const double Rohms = 10; //Input Resistance

            // div is the resistance that, in series with the fixed 10 Ω, gives the ratio x,
            // because div/(10 + div) = x; x = 0.5 gives div = 10.
            double div = dxVal * Rohms / (1 - dxVal);
            double rppdummy = 1000; //Receiver PingFrequency Resistance
            double part1 = rppdummy * div;
            double part2 = rppdummy + div;
            // part3 is div in parallel with the fixed 1000: (1000·div)/(1000 + div); for div = 10
            // this is 9.90099.
            double part3 = part1 / part2;
            double part4 = part3 + Rohms;
            double part5 = part3 / part4;
            // 1/part5 equals part4/part3 = 1 + 10/part3; with part3 = 9.90099 this is 1 + 1.01 =
            // 2.01.
            RPPRslt = 1 / part5;  //Result withOut Conversions

            // At least one integer digit and up to four decimals, with trailing zeros dropped:
            // 2.01 prints as "2.01" and 3.0 prints as "3".
            Result = RPPRslt.ToString("#0.####");
            return Result;
        }

        /// <summary>
        /// Abort the test thread
        /// </summary>
        public void StopTestExecution()
        {
            // The worker is aborted before results are marked and reports written, so it cannot
            // overwrite them. A worker that has already ended keeps its reference.
            if (_testExecutionThread != null)
            {
                if (_testExecutionThread.IsAlive)
                {
                    _testExecutionThread.Abort();
                    _testExecutionThread = null;
                }
            }

            // Finds the test now executing among the selected list; the result is null when
            // PresentExecuTestEnum is NONE or is not in that list.
            TestCaseDetails testObj = CommonHelper.SelectedTestCaseList.Find(x => x.TestCaseEnum == CommonHelper.PresentExecuTestEnum);
            // The stop delay is shortened to 10 for this stop and set back to 500, the value the
            // rest of this class treats as normal.
            objtesterComm.m_StopServiceDelay = 10;
            if (testObj != null)
            {
                // The current test ID is passed even when no matching test object was found.
                objtesterComm.Force_Stop_Service(QIHelper.CurrentTestID.ToString(), testObj);
                testObj.TestResultObject.UpdateTestResult(TestResult.UserStopped);
                // The stopped test is logged as user-stopped before the report step.
                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
            }
            else
                objtesterComm.Force_Stop_Service(QIHelper.CurrentTestID.ToString(), null);
            objtesterComm.m_StopServiceDelay = 500;

            // Results are merged and sorted before both reports are written, so the stopped test
            // shows its UserStopped result in them.
            updateResultKeeperTestcaseDetails();
            CommonHelper.sortResultKeeperWrtOrder();
            updateTempReport(FWAppObj.FWHost.DirTempreport);
            UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
            // Releases loads a test may have applied: the resistive load when QIHelper says it is
            // enabled, and full-load resistance with its flag cleared.
            if (QIHelper.EnabledResistiveLoad)
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false);
            // These shared flags are set only after the reports have been written.
            CommonHelper.ForceStoptestCase = true;
            CommonHelper.IsTestcasesavin = false;
            CommonHelper.IsSkip_testCase = true;

            if (QIHelper.IsFullLoadResistanceApplied)
            {
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                QIHelper.IsFullLoadResistanceApplied = false;
            }
            // Host returns to READY at the end whether or not a test was found.
            FWAppObj.FWHost.HostState = HostState.READY;
        }

        /// <summary>
        /// Registers the packet-list table and its seven columns. readMode builds the table from a
        /// file location with a known packet count; otherwise an empty live table titled Packet
        /// List is made. Widths are fractions of 650 cut to int: Index 19, Start and End time 65,
        /// Header and Message 97, MessageDesc 6, Payload 65.
        /// </summary>
        private void CreatePktListTable(bool readMode, string fileLocation, long lPktCnt = 0)
        {
            try
            {
                double fontDpiValue = 650;

                // The read-mode constructor gets the file location and packet count; the live one
                // gets the key and display title with a count of 0.
                if (readMode)
                    FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(fileLocation, m_PacketListTable, FWAppObj.FWHost, readMode, lPktCnt));
                else
                    FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_PacketListTable, "Packet List", FWAppObj.FWHost, false, 0));


                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                               new ResultsColumnMetaData("Index",
                                                                                          "Index",
                                                                                          true,
                                                                                          false,
                                                                                          ResultsTableField.INT,
                                                                                          (int)(0.03 * fontDpiValue)));

                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("Start time",
                                                                    "Start time",
                                                                    true,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.1 * fontDpiValue)));

                // The column key is End time while its shown title is Stop time.
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("End time",
                                                                    "Stop time",
                                                                    true,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.1 * fontDpiValue)));

                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("Header",
                                                                    "Header",
                                                                    true,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.15 * fontDpiValue)));

                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("Message",
                                                                    "Message",
                                                                    true,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.15 * fontDpiValue)));

                // MessageDesc is the one column added with false as its first flag, and it has the
                // smallest width, (int)(0.01·650) = 6.
                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("MessageDesc",
                                                                    "Message Desc",
                                                                    false,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.01 * fontDpiValue)));

                FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_PacketListTable,
                                                                    new ResultsColumnMetaData("Payload",
                                                                    "Payload (MSB to LSB)",
                                                                    true,
                                                                    false,
                                                                    ResultsTableField.STRING,
                                                                    (int)(0.1 * fontDpiValue)));


            }
            catch (Exception ex)
            {
                // A failure is logged and columns added before it remain on the table.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CreatePktListTable() : ", ex);
            }
        }

        /// <summary>
        /// Create Property Table
        /// </summary>
        private void CreatePropertyTable()
        {
            // Every column width here is (int)(0.03·650) = 19.
            double fontDpiValue = 650;
            // ClearResults drops every table, so the packet table must be created after this call,
            // as BringUP_For_Selected_TestCases does.
            FWAppObj.FWHost.ResultsKeeper.ClearResults();
            FWAppObj.FWHost.ResultsKeeper.AddTable(new ResultsTable(m_Property_ListTable, "Property Table", FWAppObj.FWHost, false, 0));
            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                                                                    new ResultsColumnMetaData("Index",
                                                                                              "Index",
                                                                                              true,
                                                                                              false,
                                                                                              ResultsTableField.INT,
                                                                                              (int)(0.03 * fontDpiValue)));

            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                                                                new ResultsColumnMetaData("Parameter",
                                                                "Parameter",
                                                                true,
                                                                false,
                                                                ResultsTableField.STRING,
                                                                (int)(0.03 * fontDpiValue)));

            FWAppObj.FWHost.ResultsKeeper.AddTableColumnMetaData(m_Property_ListTable,
                                                                new ResultsColumnMetaData("Parameter Value",
                                                                "Parameter Value",
                                                                true,
                                                                false,
                                                                ResultsTableField.STRING,
                                                                (int)(0.03 * fontDpiValue)));
        }

        /// <summary>
        /// Starts an interactive search for the best coil position: restricts data packets,
        /// simulates a detach, starts capture, selects the coil, zeroes the readings and hands
        /// monitoring to DoCoilOptimumPosition on a pool thread, then returns at once.
        /// </summary>
        public void GetCoilOptimumPosition(CoilType coilTyp)
        {
            try
            {
                // The instruction is written while overwriting is allowed, then overwriting is
                // locked so other status updates do not replace it.
                StatusWindow.DontOverwritestatus = false;
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(true, MsgType.Data);
                StatusWindow.Status = "Remove and Place the Coil, Adjust in all positions to achieve Max signal Strength Value";
                StatusWindow.DontOverwritestatus = true;
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
                // 223 is the subsample argument, the same default that StartCapture uses.
                objtesterComm.Start_Service("GetCoilOptimumPosition", null, false,223);
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilTyp, true, true);

                // Current and peak readings are zeroed so that DoCoilOptimumPosition tracks the
                // peak of this session only.
                StatusWindow.MaxSignalStrengthValue = 0;
                StatusWindow.MaxSignalStrengthVoltage = 0;
                StatusWindow.signalStrengthValue = 0;
                StatusWindow.SignalStrengthVoltage = 0;
                QIHelper.EnableCoiloptimumPositionbtn = true;
                // The task is not awaited, so exceptions inside it are not seen by this method.
                var objTask = Task.Run(() => DoCoilOptimumPosition());
            }
            catch (Exception)
            {
                // On failure the same cleanup that DoCoilOptimumPosition performs is run here, and
                // the host is put back to READY.
                StatusWindow.DontOverwritestatus = false;
                QIHelper.EnableCoiloptimumPositionbtn = false;
                objtesterComm.Stop_Service("GetCoilOptimumPosition", null);
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
                FWAppObj.FWHost.HostState = HostState.READY;
            }
        }

        /// <summary>
        /// Loops without any pause until the host state becomes READY, copying QIHelper's signal
        /// strength into StatusWindow and keeping running maxima. Some other code has to set READY
        /// to end the session.
        /// </summary>
        public void DoCoilOptimumPosition()
        {
            DateTime startTime = DateTime.Now;
            DateTime stopTime = DateTime.Now;
            // Old optimum-position data is cleared, then the tester gets 500 ms before polling
            // begins.
            objtesterComm.objTester.ObjTesterAPI.ClearOptimumCoilPOsition();
            Thread.Sleep(500);
            while (true)
            {
                // On READY: capture stops with the short 10 delay, the button flag and status lock
                // are released, data packets flow again and CTS mode is restored.
                if (FWAppObj.FWHost.HostState == HostState.READY)
                {
                    objtesterComm.m_StopServiceDelay = 10;
                    objtesterComm.Stop_Service("GetCoilOptimumPosition", null);
                    objtesterComm.m_StopServiceDelay = 500;
                    QIHelper.EnableCoiloptimumPositionbtn = false;
                    StatusWindow.DontOverwritestatus = false;
                    objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.Data);
                    objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
                    break;
                }
                StatusWindow.signalStrengthValue = QIHelper.SignalStrengthvalue;
                StatusWindow.SignalStrengthVoltage = QIHelper.SignalStrengthVoltage;
                // Running peak, for example readings 12, 30, 25 leave MaxSignalStrengthValue at
                // 30; the voltage maximum is tracked the same way on the next line.
                StatusWindow.MaxSignalStrengthValue = Math.Max(StatusWindow.MaxSignalStrengthValue, StatusWindow.signalStrengthValue);
                StatusWindow.MaxSignalStrengthVoltage = Math.Max(StatusWindow.MaxSignalStrengthVoltage, StatusWindow.SignalStrengthVoltage);
                stopTime = DateTime.Now;
                TimeSpan timeSpan = stopTime - startTime;
            }
            // After the loop the stop steps run a second time with the default delay; the host is
            // set READY again and the previous test case is cleared.
            StatusWindow.DontOverwritestatus = false;
            QIHelper.EnableCoiloptimumPositionbtn = false;
            objtesterComm.Stop_Service("GetCoilOptimumPosition", null);
            FWAppObj.FWHost.HostState = HostState.READY;
            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.Data);
            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
        }

        /// <summary>
        /// Waits for two APPPowerProfileAvailable messages in the stream list and returns the time
        /// from the first one's start to the second's stop, in ms, also showing it in StatusWindow.
        /// Returns -1 when fewer than two arrive in time.
        /// </summary>
        public int GetRepingtime_ms()
        {
            int timeout_ms = -1;
            int i = 0;
            while (true)
            {
                // The list is searched again on each pass, so messages that arrive during the wait
                // are picked up.
                var APPAvailableMsgs = objtesterComm.m_StrmSrv.QiMsgList.FindAll(x => x.msgType == MsgType.APPPowerProfileAvailable);
                // Polls about once per second while fewer than two messages exist.
                if (APPAvailableMsgs.Count < 2)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    // Times are in seconds: first start 1.200 and second stop 3.450 give 2.25 ×
                    // 1000 = 2250 ms, truncated by the int cast.
                    timeout_ms = (int)((APPAvailableMsgs[1].dStopTime - APPAvailableMsgs[0].dStartTime) * 1000);

                    StatusWindow.RepingTime = timeout_ms;
                    break;
                }

                // i is compared before it is incremented, so the test passes for i = 0 to 20 and
                // the loop breaks on the 22nd pass, after about 22 one-second sleeps.
                if (i++ > 20)
                    break;
            }
            return timeout_ms;
        }

        /// <summary>
        /// Fills the property table for BSU mode, one row per UpdatePropertyElement call, so the
        /// order of calls is the order of rows. Any exception is logged and the rows after it are
        /// not added.
        /// </summary>
        public void UpdatePropertyTable()
        {
            try
            {
                // The ESDF product name becomes the shared DUT name, which
                // updateParentReportFolder also reads.
                CommonHelper.strDUTname = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ProductName);
                List<string> UnpopulatedFields;
                // Slot list extracted here and joined into a row near the end.
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.unpopulatedSlots, out UnpopulatedFields);
                PropertyBag propBag = FWAppObj.FWHost.PropertyBag;
                bool extendedPEnabled = false;
                // The extra ESDFComboBoxEntries.EPP argument goes to the extraction; the result
                // becomes the Extended Protocol supported row.
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.extendedProtocol, out extendedPEnabled, ESDFComboBoxEntries.EPP);
                // propTable must be fetched before the first UpdatePropertyElement call, which
                // writes into it.
                propTable = FWAppObj.FWHost.ResultsKeeper.GetTable(m_Property_ListTable);
                UpdatePropertyElement("GRL-C3 Software Version", FWAppObj.FWHost.SWVersion);
                UpdatePropertyElement("GRL-C3 Firmware Version", EthernetEngine.FwVersion.ToString());
                double HwEloadFwVersion = (double)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoadandPPSVersion);
                // Format #0.0 keeps one decimal and a leading zero, so 2.35 prints 2.4 and 0
                // prints 0.0.
                UpdatePropertyElement("GRL-C3 HW ELoad Version", HwEloadFwVersion.ToString("#0.0"));
                UpdatePropertyElement("BSUT Name", CommonHelper.strDUTname);
                string calibrationStatus = "";
                // The row reports whether valid calibration data was read, not the calibration
                // date shown above it.
                if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                {
                    calibrationStatus = "Calibration Success.";
                }
                else
                {
                    calibrationStatus = "Calibration Failed";
                }
                // The C3_CalibrationData property is shown under the Next Calibration Date label.
                string lastcalibrationdate = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);
                UpdatePropertyElement("Next Calibration Date", lastcalibrationdate);
                UpdatePropertyElement("Board Calibration", calibrationStatus);
                UpdatePropertyElement("Serial Number", (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber));

                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    UpdatePropertyElement("Selected Power Profile", QIHelper._dutProfile.ToString());
                    UpdatePropertyElement("BSUT Profile", EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode, true));
                }
                else
                {
                    // BSU strips a leading letters-then-underscore prefix from the app-mode
                    // description, for example EPP_1.3 becomes 1.3; the sources of the two profile
                    // rows are swapped compared with the MPP branch.
                    UpdatePropertyElement("Selected Power Profile", Regex.Replace(EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode, true), "^[A-Za-z]+_", ""));
                    UpdatePropertyElement("BSUT Profile", LordeLix.QIHelper._dutProfile.ToString());
                }

                // Update Transmitter config
                if (CommonHelper.transmitterType != AppFrameWork.TransmitterType.NONE)
                    UpdatePropertyElement("Transmitter Type", EnumHelper.GetEnumDescription(CommonHelper.transmitterType, true));
                else
                    UpdatePropertyElement("Transmitter Type", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<AppFrameWork.TransmitterType>(ESDFElement.transmitter).ToString());
                // Update Potential Power
                bool isValidpotentialpowersource;
                // The out flag picks the row label, with the EP label used when the source is
                // valid.
                int getPotentialpowervalue = ModuleHelperTPR.UpdatePotentialLoadPower(out isValidpotentialpowersource);
                string potentialPower = isValidpotentialpowersource ? "Potential Load Power EP" : "Potential Load Power";
                UpdatePropertyElement(potentialPower, getPotentialpowervalue.ToString());
                // Update additional information
                UpdatePropertyElement("Exclude DUT PRMC", AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc ? "Yes" : "No");
                UpdatePropertyElement("Random PRMC", AppController.projectConfiguration.TesterConfigurationModel.isRandomPrmc ? "Yes" : "No");
                UpdatePropertyElement("PRMC Source", AppController.projectConfiguration.TesterConfigurationModel.prmc_Ptmc_Source);

                // Split and rejoined to tidy spacing: "A,B , C" becomes "A, B, C".
                UpdatePropertyElement("PRMC Code", string.Join(", ", AppController.projectConfiguration.TesterConfigurationModel.prmcCode.Split(',').Select(x => x.Trim())));

                OpenSSLLibrary objOpenSSLLibrary = new OpenSSLLibrary();
                // The hash is computed from the raw, untrimmed PRMC string, not from the tidied
                // text in the row above.
                var PRMC_Hash_Value = objOpenSSLLibrary.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.prmcCode);
                UpdatePropertyElement("PRMC Hash", PRMC_Hash_Value);


                // BDI is shown as eight uppercase hex digits: 42 becomes 0x0000002A.
                UpdatePropertyElement("BDI Code", "0x" + CommonHelper.BdiValue.ToString("X").PadLeft(8, '0'));
                // Two flags give four labels: Pre-Compliance or Compliance, each with or without
                // Simple Mode.
                UpdatePropertyElement("Testing Mode", AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance ? (FWAppObj.FWHost.isSimpleMode ? "Pre-Compliance, Simple Mode" : "Pre-Compliance") : (FWAppObj.FWHost.isSimpleMode ? "Compliance, Simple Mode" : "Compliance"));
                UpdatePropertyElement("Check for SSVMAX", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable ? "Yes" : "No");
                string s_CloakVoltageThresholdType = "Internal Measurements";
                // The row label is the literal text Internal Measurements; its value comes from
                // the CloakVoltageAsPerVrectRecommendation setting.
                UpdatePropertyElement(s_CloakVoltageThresholdType, (bool)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CloakVoltageAsPerVrectRecommendation)?"Yes":"No");
                UpdatePropertyElement("Enable Pop-ups", AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled ? "Yes" : "No");
                bool _eNFC;
                // Yes only when extraction succeeds and the value is true; && stops at a failed
                // extraction, which gives No.
                UpdatePropertyElement("NFC Supported", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.supportsNfc, out _eNFC) && _eNFC ? "Yes" : "No");
                bool _GRQEnable;
                // GRQ/XCAP support is read with the GRQ_Supported entry and follows the same
                // success-and-true rule.
                UpdatePropertyElement("GRQ/XCAP Supported", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.grqSupport, out _GRQEnable, ESDFComboBoxEntries.GRQ_Supported) && _GRQEnable ? "Yes" : "No");
                UpdatePropertyElement("Extended Protocol supported", extendedPEnabled ? "Yes" : "No");
                // Slots are joined with a comma and a space.
                UpdatePropertyElement("Unpopulated Slot Number", string.Join(", ", UnpopulatedFields));
                UpdatePropertyElement("Substantially Similar Products", AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar ? "Yes" : "No");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdatePropertyTable() : ", ex);
            }
        }

        public void UpdateBSUTPropertyTable()
        {
        }

        public void UpdateTesterConfigTable()
        {
        }

        /// <summary>
        /// Update Property table
        /// </summary>
        public void UpdatePropertyTable_MPP()
        {
            // MPP counterpart of UpdatePropertyTable. It adds the short-fixture version, coil
            // coupling values and nonce, takes potential and negotiable power from values cached
            // by ExecuteTestCases, and uses True/False and Selected/Not Selected wording.
            try
            {
                CommonHelper.strDUTname = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ProductName);
                PropertyBag propBag = FWAppObj.FWHost.PropertyBag;
                // The table handle is fetched before any row is added, as in the BSU version.
                propTable = FWAppObj.FWHost.ResultsKeeper.GetTable(m_Property_ListTable);
                UpdatePropertyElement("GRL-C3 Software Version", FWAppObj.FWHost.SWVersion);
                UpdatePropertyElement("GRL-C3 Firmware Version", EthernetEngine.FwVersion.ToString());
                double HwEloadFwVersion = (double)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoadandPPSVersion);
                // Format #.0 has no forced leading zero, so 0.5 prints .5 and 2 prints 2.0.
                UpdatePropertyElement("GRL-C3 HW ELoad Version", HwEloadFwVersion.ToString("#.0"));
                UpdatePropertyElement("BSUT Name", CommonHelper.strDUTname);
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    var GRLShortFwBoardversn = FWAppObj.FWHost.ReadShortcircuitBoardFWVersion;
                    // A version of 0 or less is shown as not connected.
                    if (GRLShortFwBoardversn > 0)
                        UpdatePropertyElement("Short Fixture Version", GRLShortFwBoardversn.ToString("#.0"));
                    else
                        UpdatePropertyElement("Short Fixture Version", "not connected");
                }
                // Starts as failed; only a valid calibration read turns it into success.
                string calibrationStatus = "Calibration Failed";
                if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                {
                    calibrationStatus = "Calibration Success.";
                }

                string lastcalibrationdate = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);

                UpdatePropertyElement("Next Calibration Date", lastcalibrationdate);
                UpdatePropertyElement("Board Calibration", calibrationStatus);
                UpdatePropertyElement("Serial Number", (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber));

                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    UpdatePropertyElement("Selected Power Profile", QIHelper._dutProfile.ToString());
                    UpdatePropertyElement("BSUT Profile", EnumHelper.GetEnumDescription(QIHelper.QIAppmode, true));
                    // Row labels join k_P1 or k_P2 with the description of the matching 100
                    // percent coil position field.
                    UpdatePropertyElement("k_P1" + EnumHelper.GetEnumDescription(CoilPositionField.P1_100_Percent, true), AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1.ToString());
                    UpdatePropertyElement("k_P2" + EnumHelper.GetEnumDescription(CoilPositionField.P2_100_Percent, true), AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2.ToString());
                    UpdatePropertyElement("Nonce Data", AppController.projectConfiguration.TesterConfigurationModel.nonceValue.ToString());
                }
                else
                {
                    UpdatePropertyElement("Selected Power Profile", QIHelper.QIAppmode.ToString());
                    UpdatePropertyElement("BSUT Profile", QIHelper._dutProfile.ToString());
                }
                // Uses values cached at ExecuteTestCases time, whereas the BSU table computes
                // potential power afresh.
                UpdatePropertyElement("Potential Load Power", CommonHelper.PotentialPowerValue.ToString());
                UpdatePropertyElement("Negotiable Power", CommonHelper.NegotiablePowerValue.ToString());
                UpdatePropertyElement("Exclude DUT PRMC", AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc ? "True" : "False");
                UpdatePropertyElement("Random PRMC", AppController.projectConfiguration.TesterConfigurationModel.isRandomPrmc ? "True" : "False");
                UpdatePropertyElement("PRMC Source", AppController.projectConfiguration.TesterConfigurationModel.prmc_Ptmc_Source);

                UpdatePropertyElement("PRMC Code", string.Join(", ", AppController.projectConfiguration.TesterConfigurationModel.prmcCode.Split(',').Select(x => x.Trim())));

                OpenSSLLibrary objOpenSSLLibrary = new OpenSSLLibrary();
                var PRMC_Hash_Value = objOpenSSLLibrary.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.prmcCode);
                UpdatePropertyElement("PRMC Hash", PRMC_Hash_Value);


                // Unlike the BSU table, the Simple Mode variants are not shown here.
                UpdatePropertyElement("Testing Mode", AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance ? "Pre-Compliance" : "Compliance");
                UpdatePropertyElement("Enable Pop-ups", AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled ? "True" : "False");
                UpdatePropertyElement("Substantially Similar Products", AppController.projectConfiguration.ProjectConfigurationModel.isSubstantiallySimilar ? "Selected" : "Not Selected");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP : UpdatePropertyTable() : ", ex);
            }
        }

        /// <summary>
        /// Update element to the property table
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        private void UpdatePropertyElement(string parameter, string value)
        {
            // Each call appends a two-item row (parameter, value). An error, such as propTable not
            // yet fetched, is logged and only that row is lost.
            try
            {
                var dataRow = new ArrayList();
                dataRow.Add(parameter);
                dataRow.Add(value);
                propTable.AddRowData(dataRow);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3_Engine : UpdatePropertyElement() : ", ex);
            }
        }
        /// <summary>
        /// Check whether fileLocation given filepath is availble or not
        /// </summary>
        /// <param name="fileLocation"></param>
        /// <returns></returns>
        public bool CheckFileAvailability(string fileLocation)
        {
            // Returns false when the file is absent or the check throws. File.Exists returns false
            // instead of throwing for bad or inaccessible paths, so the catch is seldom reached.
            bool isTraceExist = true;
            try
            {
                if (!File.Exists(fileLocation))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                isTraceExist = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPEngine() : CheckFileAvailability() : ", ex);
            }
            return isTraceExist;
        }

        /// <summary>
        /// Create Report Directory with Run Count
        /// </summary>
        public string CreateReprotDirectory(int repCount = 1)
        {
            // Always returns an empty string; the run folder it builds is left in
            // FWAppObj.FWHost.DirTempreport instead.
            string reportfilepath = "";
            // DirTempreport is first reset to the base Report folder, so UpdateProjectFolderName
            // builds the parent folder below it.
            FWAppObj.FWHost.DirTempreport = FWAppObj.FWHost.AppDataFolder + "Report";
            if (!Directory.Exists(FWAppObj.FWHost.DirTempreport))
                Directory.CreateDirectory(FWAppObj.FWHost.DirTempreport);

            // Has to run before the parent folder is used: it may name that folder and it sets
            // RunCount.
            UpdateProjectFolderName();

            if (!Directory.Exists(FWAppObj.FWHost.ParentReprtFolder)) Directory.CreateDirectory(FWAppObj.FWHost.ParentReprtFolder);

            // RunCount 2 with repCount 1 gives ParentReprtFolder\Run2_Rep1; repCount 0 gives
            // ParentReprtFolder\Run2.
            string directoryName = FWAppObj.FWHost.ParentReprtFolder + "\\Run" + Convert.ToString(CommonHelper.RunCount);
            if (repCount > 0)
                directoryName += string.Format("_Rep{0}", repCount);

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
                Directory.CreateDirectory(directoryName + "\\ReferenceData");
            }

            // ReferenceData is checked separately so that an existing run folder without it still
            // gets one.
            if (!Directory.Exists(directoryName + "\\ReferenceData"))
            {
                Directory.CreateDirectory(directoryName + "\\ReferenceData");
            }


            // From here on, reports and trace paths for this pass resolve against the run folder.
            FWAppObj.FWHost.DirTempreport = directoryName;
            return reportfilepath;
        }

        public void UpdateProjectFolderName()
        {
            // Normalises the project name, names the parent report folder once, and sets RunCount
            // from what that folder holds.
            MOIConfiguration.ProjectConfiguration prjConfig = AppController.projectConfiguration.ProjectConfigurationModel;
            // An empty name becomes NewProject. Names longer than 15 characters keep their first
            // 15, and SetProjectConfig saves the shortened name back.
            if (string.IsNullOrEmpty(prjConfig.projectName)) prjConfig.projectName = "NewProject";
            if (prjConfig.projectName.Length > 15) prjConfig.projectName = prjConfig.projectName.Substring(0, 15);

            // Named only while empty: DirTempreport\<project>_<app mode>_<ddMMyy_HHmmss>. A name
            // set earlier is kept across runs.
            if (string.IsNullOrEmpty(FWAppObj.FWHost.ParentReprtFolder))
                FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport + "\\" + prjConfig.projectName + string.Format("_{0}", LordeLix.QIHelper.QIAppmode) + "_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

            AppController.projectConfiguration.SetProjectConfig(prjConfig);

            // An existing folder with a gproj backup resumes the project: all tests of every key
            // become the selected list, the ESDF is exported, the backup is read and RunCount
            // advances. With no backup, or no folder, results are cleared and RunCount restarts at
            // 1.
            if (Directory.Exists(FWAppObj.FWHost.ParentReprtFolder))
            {
                // The pattern *gproj matches any file name ending in gproj, with or without a dot
                // before it.
                string[] files = Directory.GetFiles(FWAppObj.FWHost.ParentReprtFolder, "*gproj");
                if (files.Length > 0)
                {
                    try
                    {
                        CommonHelper.SelectedTestCaseList = new List<TestCaseDetails>();
                        foreach (var qm in CommonHelper.AllMoiTestList.Keys)
                        {
                            CommonHelper.SelectedTestCaseList.AddRange(CommonHelper.AllMoiTestList[qm]);
                        }
                        AppController.projectConfiguration.EsdfConfigurationModel.eSDFHelper.ExportESDFToFile(FWAppObj.FWHost.ParentReprtFolder);
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, string.Format("{0} : 1st Ex : {1}", MethodBase.GetCurrentMethod().Name, ex));
                    }
                    finally
                    {
                        // Inside finally, so the backup is read and RunCount advances even when
                        // the list rebuild or export threw; only the first matching file is read.
                        TestExecutedDataBackup backupData = CommonHelper.GetDataFromTestBackupData(files[0], CommonHelper.SelectedTestCaseList);
                        CommonHelper.RunCount++;
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, MethodBase.GetCurrentMethod().Name + " : If user already created and using the folder, No Gproj in existing folder");
                    CommonHelper.TestResultsBackUpData = null;
                    CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();
                    CommonHelper.RunCount = 1;
                }
            }
            else
            {
                // A new folder starts with no backup data, an empty results keeper and RunCount 1.
                CommonHelper.TestResultsBackUpData = null;
                CommonHelper.resultsKeeper = new List<ResultsKeeperInfo>();
                CommonHelper.RunCount = 1;
            }
        }

        /// <summary>
        /// Every branch sets ParentReprtFolder to DirTempreport, whatever the DUT name or its
        /// length.
        /// </summary>
        public void updateParentReportFolder()
        {
            var DUTName = StaticHelpers.RemoveSpecialCharacters(CommonHelper.strDUTname);
            if (DUTName != "")
            {
                if (DUTName.Length > 6)
                {
                    FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
                }
                else
                    FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
            }
            else
                FWAppObj.FWHost.ParentReprtFolder = FWAppObj.FWHost.DirTempreport;
        }

        /// <summary>
        /// Update temporary Report and save it
        /// </summary>
        /// <param name="folderLocation"></param>
        public void updateTempReport(string folderLocation)
        {
            // Records the execution stop time, then writes the run report only while IsReportSave
            // is set. Exceptions are discarded.
            try
            {
                CommonHelper.executionStopTime = DateTime.Now;

                if (CommonHelper.IsReportSave)
                {
                    UpdateValuestoReport(folderLocation);
                }
            }
            catch (Exception) { }
        }

        // Last parameter used to time stamp the folder as user can execute test at differnt points
        public void UpdateValuestoReport(string folderlocation)
        {
            // Writes the full report set for one pass into folderlocation and copies log files
            // into its ReferenceData subfolder. At the end it clears IsReportSave, so a later call
            // for the same pass writes nothing.
            try
            {
                #region Update Values to report

                string inputproperties;
                string ReportReffolder = folderlocation + "\\ReferenceData";
                // Also checked here, so calls that do not go through updateTempReport still depend
                // on the flag.
                if (CommonHelper.IsReportSave)
                {
                    if (!Directory.Exists(folderlocation))
                        Directory.CreateDirectory(folderlocation);
                    // Every output type is switched on; the report module reads these fields when
                    // it generates.
                    GRL_Report_Module reportModule = new GRL_Report_Module();
                    inputproperties = "";
                    reportModule.StrTestEngTxt = inputproperties;
                    reportModule.StrTestLabTxt = "";
                    reportModule.m_SelectSaveedImages = true;// Testcase images
                    reportModule.m_SelectPacketList = true; // Packet and property items list with full table screen
                    reportModule.m_SelectTestResults = true; //Test case executed results screen
                    reportModule.m_IsPacketSelected = true;
                    reportModule.m_iSelectedPktIndex = 0; // Last Tab in the packet list table
                    reportModule.m_SelectCSV = true; // Excel
                    reportModule.m_SelectHTML = true; // web application
                    reportModule.m_SelectXML = true; // machine readbalbe testng result
                    reportModule.m_SelectCopyWfmFiles = true; // Copy packet signals to wfm files
                    reportModule.m_SelectProperty = true; // property table
                    reportModule.m_TableScreen = ""; //PropTable Item has no table screen

                    reportModule.m_ReportLocation = folderlocation;
                    // The base report is generated before the input properties are updated and
                    // before the HTML, PDF and JSON outputs.
                    reportModule.Geneate_Report();

                    string csvDateString = StaticHelpers.GetCurrentDateAndTimewithcoln();
                    reportModule.UpdateInputProperties();

                    // One ddMMyy_HHmmss stamp names the PDF and the copied logs, so the files from
                    // one call share a suffix.
                    string filestring = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");
                    reportModule.GenerateHTML_Report(csvDateString, folderlocation); //Eliminating rows having all NA - Types
                    reportModule.GenerateParentPDF_Report(filestring, folderlocation, false);

                    reportModule.GenerateJsonReport(csvDateString, folderlocation, false);
                    // A per-run project backup is written into ReferenceData.
                    reportModule.GenerateIndividualRunBackupProjReport(ReportReffolder);

                    string DebugSignalFilePath_TC = folderlocation;

                    string dirSignal = folderlocation;
                    string dirPacketData = FWAppObj.FWHost.DirSignalPath;
                    string dirDebugLogger = FWAppObj.FWHost.DirDebugFilePath;

                    string DebugLogger = ReportReffolder + "\\DebugLogger_" + filestring + ".log";
                    // Copy of debuglogger saved as DebugLogger17_02_44.log
                    string coildataDir = ReportReffolder + "\\coilvolt" + filestring + ".csv";
                    var ExistingDebugfileLoaction = FWAppObj.FWHost.DirDebugFilePath;
                    // The debug log is copied only when it exists; a missing log is skipped
                    // without error.
                    if (File.Exists(ExistingDebugfileLoaction))
                    {
                        reportModule.CopyDebugLogger(ExistingDebugfileLoaction, DebugLogger);
                    }

                    string LogCoilChannelDataPath = FWAppObj.FWHost.AppDataFolder + @"\\LogFiles\\LogCoilChnlData.csv";
                    bool IscoilFileCopied = false;
                    // Test start times kept for the debug log are cleared on each report write.
                    CommonHelper.debugLog_TestStartTime.Clear();
                    if (File.Exists(LogCoilChannelDataPath))
                    {
                        reportModule.CopyDebugLogger(LogCoilChannelDataPath, coildataDir);
                        // The coil-channel log is moved rather than copied: it is deleted after
                        // copying, so the next pass starts a new file.
                        File.Delete(LogCoilChannelDataPath);
                    }

                    // The packet-data log is copied and left in place.
                    var packetdataLoc = FWAppObj.FWHost.AppDataFolder + @"LogFiles\packetData.log";
                    var dirDebugLoggerForPacketdata = ReportReffolder + "\\PacketData_" + filestring + ".log";
                    if (File.Exists(packetdataLoc))
                    {
                        reportModule.CopyDebugLogger(packetdataLoc, dirDebugLoggerForPacketdata);
                    }


                    // Cleared only when the report steps above finish without throwing; an
                    // exception leaves it set.
                    CommonHelper.IsReportSave = false;
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the cumulative report for the whole project into ParentReprtFolder. The argument
        /// is overwritten with that folder, and nothing is written when the folder name is empty.
        /// </summary>
        public void UpdateParentValuestoReport(string folderlocation)
        {
            try
            {
                #region Update Values to report

                if (FWAppObj.FWHost.ParentReprtFolder != "")
                {
                    folderlocation = FWAppObj.FWHost.ParentReprtFolder;
                    GRL_Report_Module reportModule = new GRL_Report_Module();
                    reportModule.StrTestEngTxt = "";
                    reportModule.StrTestLabTxt = "";
                    reportModule.m_SelectSaveedImages = true;// Testcase images
                    reportModule.m_SelectPacketList = true; // Packet and property items list with full table screen
                    reportModule.m_SelectTestResults = true; //Test case executed results screen
                    reportModule.m_IsPacketSelected = true;
                    reportModule.m_iSelectedPktIndex = 0; // Last Tab in the packet list table
                    reportModule.m_SelectCSV = true; // Excel
                    reportModule.m_SelectHTML = true; // web application
                    reportModule.m_SelectXML = true; // machine readbalbe testng result
                    reportModule.m_SelectCopyWfmFiles = true; // Copy packet signals to wfm files
                    reportModule.m_SelectProperty = true; // property table
                    reportModule.m_TableScreen = ""; //PropTable Item has no table screen
                    reportModule.m_ReportLocation = folderlocation;
                    // MPP renames the files in the folder before any report is built.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                        CommonHelper.RenameFilesInFolder(folderlocation);

                    string csvDateString = StaticHelpers.GetCurrentDateAndTimewithcoln();
                    reportModule.UpdateInputProperties();

                    // Minute precision (ddMMyy_HHmm) is used here, unlike the seconds used for
                    // per-run reports.
                    string filestring = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmm");
                    // The final project backup is saved before the PDF, HTML and JSON outputs.
                    reportModule.BackupFinalGprojFile(folderlocation);
                    reportModule.GenerateParentPDF_Report(filestring, folderlocation, true);
                    reportModule.GenerateParentHTML_Report(csvDateString, folderlocation);
                    reportModule.GenerateJsonReport(csvDateString, folderlocation, true);
                    reportModule.GenerateTestBackUpProjReport(folderlocation);
                    // The ESDF is exported into the folder before the ESDF report is generated
                    // from it.
                    AppController.projectConfiguration.EsdfConfigurationModel.eSDFHelper.ExportESDFToFile(folderlocation);
                    reportModule.GenerateESDFReport(csvDateString, folderlocation);
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "UpdateParentValuestoReport -> " + ex.ToString());
            }
        }

        /// <summary>
        /// Merges every test of every certification key into CommonHelper.resultsKeeper. Entries
        /// with a matching TestCaseEnum take the current details and paths; tests without an entry
        /// are appended with not-run information. The list is then sorted into its order.
        /// </summary>
        public void updateResultKeeperTestcaseDetails()
        {
            try
            {
                bool isNotaddedToResultsKeeper = false;
                foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                {
                    foreach (var test in CommonHelper.AllMoiTestList[moiEnum])
                    {
                        isNotaddedToResultsKeeper = true;
                        for (var i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                        {
                            // The flag is set before the scan and cleared only on a match. With
                            // an empty resultsKeeper it stays true, so the test is added below.
                            isNotaddedToResultsKeeper = true;
                            if (CommonHelper.resultsKeeper[i].updatedTestCaseDetails.TestCaseEnum == test.TestCaseEnum)
                            {
                                CommonHelper.resultsKeeper[i].updatedTestCaseDetails = test;
                                // The report ID is the test's short name when the enum value is
                                // defined, otherwise its enum text; the trace file, its folder and
                                // the test folder are all named after this ID.
                                string testCaseIDForReport = Enum.IsDefined(typeof(ComplianceTestEnum), test.TestCaseEnum) ? test.TestCaseEnum.GetTestCaseShortNameFromEnum() : test.TestCaseEnum.ToString();
                                // updatedPath points into the live signal folder; currentFilePath
                                // and individualTestFolderPath point into the run folder,
                                // DirTempreport\<ID>\<ID> plus the trace extension.
                                CommonHelper.resultsKeeper[i].updatedPath = FWAppObj.FWHost.DirSignalPath + testCaseIDForReport + ".grltrace";
                                CommonHelper.resultsKeeper[i].currentFilePath = FWAppObj.FWHost.DirTempreport + "\\" + testCaseIDForReport + "\\" + testCaseIDForReport + ".grltrace";
                                CommonHelper.resultsKeeper[i].individualTestFolderPath = FWAppObj.FWHost.DirTempreport + "\\" + testCaseIDForReport;
                                // Only user-stopped tests have their info reset to not-run;
                                // finished tests keep theirs.
                                if (test.TestResultObject.TestResult == TestResult.UserStopped)
                                {
                                    ModuleHelperTPR.UpdateNotRunTestinformationForResultKeeper(CommonHelper.resultsKeeper[i].QiTestinfo, test);
                                }
                                isNotaddedToResultsKeeper = false;
                                break;
                            }
                        }

                        if (isNotaddedToResultsKeeper)
                        {
                            ResultsKeeperInfo resultsKeeper = new ResultsKeeperInfo();
                            resultsKeeper.updatedTestCaseDetails = test;
                            string testCaseIDForReport = Enum.IsDefined(typeof(ComplianceTestEnum), test.TestCaseEnum) ? test.TestCaseEnum.GetTestCaseShortNameFromEnum() : test.TestCaseEnum.ToString();
                            resultsKeeper.updatedPath = FWAppObj.FWHost.DirSignalPath + testCaseIDForReport + ".grltrace";
                            resultsKeeper.currentFilePath = FWAppObj.FWHost.DirTempreport + "\\" + testCaseIDForReport + "\\" + testCaseIDForReport + ".grltrace";
                            resultsKeeper.individualTestFolderPath = FWAppObj.FWHost.DirTempreport + "\\" + testCaseIDForReport;
                            // New entries always get not-run information, whatever the test's
                            // result.
                            ModuleHelperTPR.UpdateNotRunTestinformationForResultKeeper(resultsKeeper.QiTestinfo, test);
                            CommonHelper.resultsKeeper.Add(resultsKeeper);
                        }
                    }
                }
                CommonHelper.sortResultKeeperWrtOrder();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, $"updateResultKeeperTestcaseDetails : {ex}");
            }
        }

        /// <summary>
        /// For each test of each key, deletes the first trace file in DirSignalPath whose path
        /// contains the test's short name. The folder is listed again for each test, so a file
        /// already deleted is not seen again.
        /// </summary>
        public void DeleteCurrentRunTracesInSignalFiles()
        {
            try
            {
                foreach (var qm in CommonHelper.AllMoiTestList.Keys)
                {
                    for (int cnt = 0; cnt < CommonHelper.AllMoiTestList[qm].Count; cnt++)
                    {
                        // Only files with the trace extension are candidates.
                        var files = Directory.GetFiles(FWAppObj.FWHost.DirSignalPath, "*.grltrace");
                        var testCaseName = CommonHelper.AllMoiTestList[qm][cnt].TestCaseEnum.GetTestCaseShortNameFromEnum();
                        // An empty short name ends the inner loop at once, so nothing is deleted
                        // for that test.
                        for (int i = 0; !string.IsNullOrEmpty(testCaseName) && i < files.Length; i++)
                        {
                            if (files[i].Contains(testCaseName))
                            {
                                File.Delete(files[i]);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeleteCurrentRunTracesInSignalFiles ", ex);
            }
        }

        /// <summary>
        /// Returns DirTempreport\&lt;short mode name&gt;_Run&lt;RunCount&gt;, raising RunCount and
        /// recursing until the name is free. With Run1 and Run2 present and RunCount 1 it returns
        /// …_Run3 and leaves RunCount at 3. The folder itself is not created.
        /// </summary>
        private string Create_Dir()
        {
            string dir_path = "";
            try
            {
                dir_path = FWAppObj.FWHost.DirTempreport + "\\" + AppController.getShotNameForAppMode(QIHelper.QIAppmode) + "_Run" + CommonHelper.RunCount.ToString();
                if (Directory.Exists(dir_path) == true)
                {
                    // Loop Check  while building report Directory - To check whether Runcount Already exist
                    CommonHelper.RunCount++;
                    dir_path = Create_Dir();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "C3 : pnlResult : Create_Dir() - ", ex);
            }
            return dir_path;
        }

        /// <summary>
        /// Get Application Mode
        /// </summary>
        /// <returns></returns>
        public string GetAppMode()
        {
            // Name of the current app mode, taken from the shared helper.
            return LordeLix.QIHelper.QIAppmode.ToString();
        }

        /// <summary>
        /// Execute selected test cases
        /// </summary>
        public void ExecuteTestCases(int rerunCount = 1)
        {
            // Checks the setup on the caller's thread, caches the values the run needs, then
            // starts RunSelectedTestCases on a new thread and returns. The host stays BUSY from
            // here until the worker sets READY.
            try
            {
                // Cleared so that the flag set by an earlier stop does not affect this run.
                CommonHelper.ForceStoptestCase = false;

                FWAppObj.FWHost.isTekScopeFile = false;
                FWAppObj.FWHost.isADCTextFile = false;
                // Custom mode puts the tester in CTS mode before anything else.
                if (QIHelper.EnabledCustomMode)
                {
                    objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
                }
                // An Ethernet error ends the call before the host is marked busy.
                if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.Error)
                {
                    FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.", null);
                    return;
                }

                // Real-time data is reset before BUSY is set for the new run.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                FWAppObj.FWHost.HostState = HostState.BUSY;
                bool isvalidate = true;

                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    // The short-fixture check runs only when an MPP key exists, over the combined
                    // tests of all MPP keys, selected or not.
                    if (CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP) ||
                        CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP_V2_1) ||
                        CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP_V2_2) || CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP_V2_2_1) ||
                        CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP_V2_3_0) || CommonHelper.AllMoiTestList.ContainsKey(QIAppMode.MPP_V2_3_1))
                    {
                        // This checks the tests of every MPP key present in the list.
                        isvalidate = CheckOCPTestcases(CommonHelper.AllMoiTestList
                            .Where(kv => kv.Key == QIAppMode.MPP || kv.Key == QIAppMode.MPP_V2_1 ||
                                         kv.Key == QIAppMode.MPP_V2_2 || kv.Key == QIAppMode.MPP_V2_2_1 ||
                                         kv.Key == QIAppMode.MPP_V2_3_0 || kv.Key == QIAppMode.MPP_V2_3_1)
                            .SelectMany(kv => kv.Value).ToList());
                    }

                    // CRx switching during cloak is enabled only for an APP power profile.
                    var isapppowerförmode = LordeLix.QIHelper.IsAPPPowerProfile();
                    objtesterComm.objTester.ObjTesterAPI.Enable_CRx_Switching_During_Cloak(isapppowerförmode);
                }

                // A failed check returns the host to READY and starts no thread.
                if (isvalidate)
                {
                    // The decoder mode follows the ESDF's current specification, and the
                    // identification packet version becomes that mode's default value.
                    DecodeHelper.DecodedAppmode = (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.currentQISpecification));
                    FWAppObj.FWHost.IdentificatioPacketVersion = EnumHelper.GetDefaultValueDoubleENUM(DecodeHelper.DecodedAppmode);

                    bool isValidpotentialpowersource;
                    CommonHelper.PotentialPowerValue = ModuleHelperTPR.UpdatePotentialLoadPower(out isValidpotentialpowersource);
                    CommonHelper.NegotiablePowerValue = QIHelper.objgetCap.negotiablePower;
                    // Manufacturer codes come from the configured PRMC string; with
                    // isExcludeDutPrmc set, the DUT's own code is removed below.
                    CommonHelper.PRMCcode = AppController.projectConfiguration.TesterConfigurationModel.prmcCode.GetManufacturerCodefromdata();
                    if (AppController.projectConfiguration.TesterConfigurationModel.isExcludeDutPrmc)
                    {
                        var hexString = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.dutManufacturerCode);
                        // The DUT code is parsed as hex after the first 'x': "0x1A" splits into
                        // "0" and "1A" and parses to 26. A code with no x is skipped; a failed
                        // parse gives 0, which is still passed on.
                        var hexStringValue = hexString.Split('x');
                        if (hexStringValue.Length > 1)
                        {
                            int.TryParse(hexStringValue[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int intValue);
                            CommonHelper.PRMCcode = CommonHelper.ExcludeDUTManufactureCode(intValue, CommonHelper.PRMCcode);
                        }
                    }

                    QIHelper.EnableGuaranteedpower_UI = false;

                    // Guaranteed power from the ESDF is stored twice, for the UI and for MPP.
                    QIHelper.Guaranteedpower_UI = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.guaranteedPower);
                    QIHelper.mppGuranteedPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.guaranteedPower);

                    // The timeout override applies only to modes ordered from
                    // QUAVILOR_DUT_EVALUETION through Custom_Mode in the enum.
                    if (QIHelper.disableCalibrationPhaseTimeout && (
                        QIAppMode.QUAVILOR_DUT_EVALUETION <= QIHelper.QIAppmode &&
                        QIHelper.QIAppmode <= QIAppMode.Custom_Mode))
                    {
                        // Sent only when the option is set and the app mode lies in the enum range
                        // named in the comment above.
                        objtesterComm.objTester.ObjTesterAPI.calibrationPhaseTimeoutControl(QIHelper.disableCalibrationPhaseTimeout);
                    }
                    // Per-run state is cleared before the worker starts: load handling, FOD coil
                    // and decode, the coil-position button, the status lock, slot number and the
                    // run summary.
                    QIHelper.IsLoadHandleEnabled = false;
                    QIHelper.FODtestCoilSelect = CoilType.None;
                    QIHelper.FODtestCaseDecode = default(DutProfile);
                    QIHelper.EnableCoiloptimumPositionbtn = false;
                    StatusWindow.DontOverwritestatus = false;
                    QIHelper.IsTestCaseModeExecuted = true; // True on Execution
                    QIHelper.DUTslotNumber = 0;
                    _testRunSummary = new TestRunCompletedInfo();

                    StatusWindow.Clearresults();

                    // 16-bit received power is turned off and the nonce disabled at the start; MPP
                    // keys enable the nonce again as they run.
                    objtesterComm.objTester.ObjTesterAPI.Configure16bitRPinsteadof8bit(false, 0);
                    ConfigureNonceData(CommonHelper.NonceData, false);
                    //Deleting app temp file while rise up of Custom mode
                    if (CommonHelper.isTestConfigExecution)
                        StaticHelpers.DeleteAppTempFiles(true, true, true);
                    // A new Thread is a foreground thread by default, so it keeps the process
                    // alive until it ends or is aborted.
                    _testExecutionThread = new Thread(() =>
                    {
                        RunSelectedTestCases(rerunCount);
                    });

                    _testExecutionThread.Start();
                }
                else
                    FWAppObj.FWHost.HostState = HostState.READY;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIengine : ExecuteTestCases() -> ", ex);
            }

        }

        private void ResetAppVariables()
        {
            // Input properties
            CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.NONE;
            // Together with the line above, this puts the shared state back to no test executing
            // and custom mode off.
            QIHelper.EnabledCustomMode = false;
        }

        /// <summary>
        /// Program various interface and C3 with Default val
        /// </summary>
        private void DUT_Configuration_Reset()
        {
            // Restores tester defaults after each pass. The nonce is always disabled; BSU also
            // disables the user-defined Q and R values, forced RPP mode and the received-power
            // offset, releases full-load resistance, and zeroes the multi-range offsets.
            objtesterComm.fWApiResets();
            ConfigureNonceData(CommonHelper.NonceData, false);
            if (FWAppObj.FWHost.AppMode == AppModule.BSU)
            {
                objtesterComm.objTester.ObjTesterAPI.UserDef_QFValue(false, 20);
                objtesterComm.objTester.ObjTesterAPI.UserDef_RFValue(false, 90);

                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, AppController.projectConfiguration.TesterConfigurationModel.rpMode);
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 0, true, 0);
                if (QIHelper.IsFullLoadResistanceApplied)
                {
                    objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                    QIHelper.IsFullLoadResistanceApplied = false;
                }

                // Three zero offsets and three zero values are sent.
                objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 0, 0, 0 }, new List<double>() { 0, 0, 0 });
            }
        }

        /// <summary>
        /// Forcestop test case execution
        /// </summary>
        /// <param name="bComErrOccuered"></param>
        public bool Forcestop(bool bComErrOccuered)
        {
            // Always returns false. Stops the capture service, marks tests from the one now
            // executing onward as UserStopped, writes reports if a save is pending, then aborts
            // the worker. The host is READY afterwards even when an exception occurred.
            bool ret = false;

            try
            {
                // stop streaming command & decoding procedure
                if (objtesterComm != null)
                {
                    objtesterComm.Stop_Service(QIHelper.CurrentTestID.ToString(), null);
                    string desc = "User stopped the execution";

                    // The flag only chooses the description written into every stopped test.
                    if (bComErrOccuered)
                        desc = "Tester ethernet error occurred. Please restart the board and run the test cases";

                    // Marking carries across keys: once the current test has been found, each
                    // later key sets the current test to its first entry, so all of that key's
                    // tests are marked as well.
                    bool startChange = false;
                    foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                    {
                        if (startChange)
                            CommonHelper.PresentExecuTestEnum = CommonHelper.AllMoiTestList[moiEnum][0].TestCaseEnum;

                        for (var i = 0; i < CommonHelper.AllMoiTestList[moiEnum].Count; i++)
                        {
                            TestCaseDetails test = CommonHelper.AllMoiTestList[moiEnum][i];
                            if (test.TestCaseEnum == CommonHelper.PresentExecuTestEnum)
                            {
                                for (int newI = i; newI < CommonHelper.AllMoiTestList[moiEnum].Count; newI++)
                                {
                                    test = CommonHelper.AllMoiTestList[moiEnum][newI];

                                    // Completed tests keep their result and description.
                                    if (test.TestExecutionStatus == TestRunningStatus.COMPLETEDTESTCASE)
                                        continue;

                                    test.TestResultObject.UpdateTestResult(TestResult.UserStopped);
                                    test.TestResultObject.UpdateTestDesc(desc, -1);
                                }
                                startChange = true;
                                // After the inner loop, test holds the last test of the key, so
                                // that is the one logged.
                                objtesterComm.DebugLogging(test.DisplayName, false, DateTime.Now.ToLongTimeString(), test);
                                break;
                            }
                        }
                    }

                    string inputProperties = "";
                    // Reports are written only if a save is pending; custom mode writes its data
                    // through the controller helper instead of the two reports.
                    if (CommonHelper.IsReportSave)
                    {
                        if (!QIHelper.EnabledCustomMode)
                        {
                            CommonHelper.sortResultKeeperWrtOrder();
                            updateTempReport(FWAppObj.FWHost.DirTempreport);
                            UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
                        }
                        else
                        {
                            ModuleHelperTPR.m_controllerHelper.UpdateDatatoFolder(out inputProperties);
                        }
                    }

                    // Here the worker is aborted after the reports, whereas StopTestExecution
                    // aborts it first.
                    if (_testExecutionThread != null)
                    {
                        if (_testExecutionThread.IsAlive)
                        {
                            _testExecutionThread.Abort();
                            _testExecutionThread = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_EngineTPR : ForceStop() -> ", ex);
            }
            finally
            {
                // These assertion flags are cleared in finally, so they reset whether or not the
                // stop succeeded.
                QIHelper.enableFop256CyclesAssertion = false;
                //Added for ASK Packet error concern
                QIHelper.isRectifiedAndReceivePower = false;
                QIHelper.isCoilpkpkEnabled = false;
                QIHelper.isASKPktErrorEnabled = false;
            }

            FWAppObj.FWHost.HostState = HostState.READY;
            return ret;
        }

        /// <summary>
        /// Config MPP and BSU windows form components
        /// </summary>
        public void BringUP_For_Selected_TestCases()
        {
            // Rebuilds the result tables for a new pass: the property table is created and filled
            // for the current mode, then the empty packet table is added, and the decoder and
            // tester APIs are reset.
            try
            {
                // Results
                FWAppObj.FWHost.ResultsKeeper.ClearResults();
                // CreatePropertyTable clears the results again and must come before the fill,
                // which writes into the new table.
                CreatePropertyTable();
                if (FWAppObj.FWHost.AppMode == AppModule.BSU)
                    UpdatePropertyTable();
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    UpdatePropertyTable_MPP();
                CreatePktListTable(false, "", 0);
                // The decoder spec mode is reset to EPP on every bring-up.
                DecodeHelper.DecodedSpecmode = QISpecVersion.EPP;
                objtesterComm.fWApiResets();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Engine -->> BringUP_For_Selected_TestCases() -->> " + ex);
            }
        }

        /// <summary>
        /// Run test cases one by one
        /// </summary>
        private void RunSelectedTestCases(int rerunCount = 1)
        {
            // Runs on the worker thread. The loop is inclusive, so rerunCount 1 gives passes 0 and
            // 1 and rerunCount 0 gives one pass. Each pass prepares a folder, resets results,
            // rebuilds the tables, hands each key to its engine, resets the tester and writes both
            // reports.
            try
            {
                // IsReportSave is saved and restored at the end of each pass, because each pass
                // forces it true and the report writer clears it.
                var isReportSave1 = CommonHelper.IsReportSave;

                for (int reptCnt = 0; reptCnt <= rerunCount; ++reptCnt)
                {
                    // The current pass number is shared through CommonHelper.
                    CommonHelper.CurrentRepeatCount = reptCnt;
                    // Deleting app temp file while rise up of Custom mode
                    if (CommonHelper.isTestConfigExecution)
                        StaticHelpers.DeleteAppTempFiles(true, true, true);

                    //Openned pop up default values updated initially 
                    CommonHelper.DefaultValuesforPoPUp();
                    CommonHelper.TestResultSummary = new TestResultSummaryModel();
                    CommonHelper.IsTestcasesavin = true;
                    // Pass 0 gives a folder with no _Rep suffix; later passes add _Rep1, _Rep2 and
                    // so on.
                    CreateReprotDirectory(reptCnt);
                    CommonHelper.IsReportSave = true;

                    int testCaseCnt = 0;
                    foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                    {
                        var moiTestList = CommonHelper.AllMoiTestList[moiEnum];
                        // The total counts every test in the lists, selected or not; only selected
                        // tests have their results reset.
                        testCaseCnt += moiTestList.Count;
                        for (int i = 0; i < moiTestList.Count; i++)
                        {
                            if (moiTestList[i].IsSelected)
                            {
                                moiTestList[i].TestResultObject.ResetTestResults();
                            }
                        }
                    }



                    // CTS connect the dut, so bringup for select test cases because of antenna connection
                    BringUP_For_Selected_TestCases();

                    //To create dut_hash for random prmc value for PRMC_Hash
                    FWAppObj.FWHost.InitializeRandom(AppController.projectConfiguration.TesterConfigurationModel.randomSeed);

                    // For rerunCount 2 the second pass is labelled 1/2; a single run gets no
                    // label.
                    if (rerunCount > 0)
                        CommonHelper.TestResultSummary.RepeatLoop = string.Format("{0}/{1}", reptCnt, rerunCount);

                    CommonHelper.TestResultSummary.TotalTestCaseCount = testCaseCnt;

                    // Start execution time
                    CommonHelper.executionStartTime = DateTime.Now;
                    // AllSelectedTestCases is refilled below with every test of every key,
                    // selected or not.
                    CommonHelper.AllSelectedTestCases.Clear();

                    // BSU re-sends the configured ping threshold at the start of each pass.
                    if (FWAppObj.FWHost.AppMode == AppModule.BSU)
                    {
                        objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPingThreshold(Convert.ToInt32(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.PingThreshold)));
                    }

                    foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                        CommonHelper.AllSelectedTestCases.AddRange(CommonHelper.AllMoiTestList[moiEnum]);
                    
                    ModuleHelperTPR.scopeModeOfRun = ModeOfRunningScope.ExercisePrintSave;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Scope Mode of Run:{ModuleHelperTPR.scopeModeOfRun}");

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIEngine:: Automation Test Execution started");

                    // Keys are handled in dictionary order. SelectedTestCaseList is pointed at
                    // each key's list and sorted before that key's engine runs.
                    foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                    {
                        CommonHelper.SelectedTestCaseList = CommonHelper.AllMoiTestList[moiEnum];
                        CommonHelper.sortExecutingTestCases();

                        // Dispatch relies on the numeric order of QIAppMode: a range such as V_1_3
                        // to BPP_EPP_EPP5_V1_3 includes every member declared between the two.
                        if (moiEnum == QIAppMode.V_1_2_4 ||
                            moiEnum >= QIAppMode.V_1_3 && moiEnum <= QIAppMode.BPP_EPP_EPP5_V1_3)
                        {
                            // Every branch updates potential power and sends the BDI before
                            // calling ExecuteQiTestcases.
                            QiTestEngine Qi_Tests = new QiTestEngine();
                            ModuleHelperTPR.updatePowentialPowervalue();
                            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetBasicDeviceIdentifier(CommonHelper.BdiValue);
                            Qi_Tests.ExecuteQiTestcases();
                        }
                        else if (moiEnum == QIAppMode.V_1_3_3 || moiEnum >= QIAppMode.BPP_V1_3_3 && moiEnum <= QIAppMode.BPP_EPP_EPP5_V1_3_3
                            || moiEnum == QIAppMode.V_2_0_0 || moiEnum >= QIAppMode.V_2_0_1 && moiEnum <= QIAppMode.EPP_V_2_0_1 || moiEnum == QIAppMode.V_2_1
                            || moiEnum == QIAppMode.V_2_2 || moiEnum == QIAppMode.V_2_2_1 || moiEnum == QIAppMode.V_2_3_0 || moiEnum == QIAppMode.V_2_3_1)
                        {
                            QI_TestExecutionEngine Qi_Tests = new QI_TestExecutionEngine();
                            ModuleHelperTPR.updatePowentialPowervalue();
                            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetBasicDeviceIdentifier(CommonHelper.BdiValue);
                            Qi_Tests.ExecuteQiTestcases();
                        }
                        else if (moiEnum == QIAppMode.Quavilor_PPDE)
                        {
                            QiTestEngine_PPDE Qi_Tests = new QiTestEngine_PPDE();
                            ModuleHelperTPR.updatePowentialPowervalue();
                            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetBasicDeviceIdentifier(CommonHelper.BdiValue);
                            Qi_Tests.ExecuteQiTestcases();
                        }
                        else if (moiEnum == QIAppMode.Quavilor_PPDE_2_0)
                        {
                            QiTestEngine_PPDE_2_0 Qi_Tests = new QiTestEngine_PPDE_2_0();
                            ModuleHelperTPR.updatePowentialPowervalue();
                            objtesterComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetBasicDeviceIdentifier(CommonHelper.BdiValue);
                            Qi_Tests.ExecuteQiTestcases();
                        }
                        else if (moiEnum == QIAppMode.MPP || moiEnum == QIAppMode.MPP_V2_1 || moiEnum == QIAppMode.MPP_V2_2 ||
                            moiEnum == QIAppMode.MPP_V2_2_1 || moiEnum == QIAppMode.MPP_V2_3_0 || moiEnum == QIAppMode.MPP_V2_3_1)
                        {
                            // MPP keys sort by position, apply the user-defined version, enable
                            // the nonce, turn off Vrect compensation for OCP and look up slot
                            // license data before they execute.
                            CommonHelper.sortExecutingTestCasesBasedOnPosition();
                            objtesterComm.objTester.ObjTesterAPI.configureUserDefinedVersion(true, DecodeHelper.DecodedAppmode);

                            MPP_TestExecutionEngine Qi_Tests_MPP = new MPP_TestExecutionEngine();
                            ModuleHelperTPR.updatePowentialPowervalue();
                            ConfigureNonceData(CommonHelper.NonceData, true);
                            FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
                            var SlotSupportedProfileandLicense = ModuleHelperTPR.GetSupportedProfileAndLicense_TPR();
                            var supportProfileLicense = SlotSupportedProfileandLicense.Item1;
                            var isSmartSlotExclusion = SlotSupportedProfileandLicense.Item2;
                            var smartSlotHardwareLicense = SlotSupportedProfileandLicense.Item3;
                            LicenseType lc_type;
                            AppController.LicenseInfo.C3LicenseList.TryGetValue(smartSlotHardwareLicense, out lc_type);
                            Qi_Tests_MPP.ExecuteQiTestcases();
                        }
                        // One summary entry per key, with zero counts and the tester's active CTS
                        // mode.
                        _testRunSummary.MoisExecuted.Add(new MoiExecutionSummaryInfo() { Moi = objtesterComm.QIappActiveCTS, PassCount = 0, FailCount = 0, NECount = 0 });
                    }
                    // Tester defaults are restored before the reports, once per pass.
                    DUT_Configuration_Reset();

                    // Sorted, then both the run report and the parent report are written for this
                    // pass.
                    CommonHelper.sortResultKeeperWrtOrder();
                    updateTempReport(FWAppObj.FWHost.DirTempreport); //Datatable->Report generated
                    UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder); //Backup of all Report - Datatable->Report generated

                    List<TestCaseDetails> selectedTests = new List<TestCaseDetails>();
                    foreach (var moiEnum in CommonHelper.AllMoiTestList.Keys)
                    {
                        var moiTest = CommonHelper.AllMoiTestList[moiEnum];
                        for (int cnt = 0; cnt < moiTest.Count; cnt++)
                        {
                            if (moiTest[cnt].IsSelected)
                            {
                                selectedTests.Add(moiTest[cnt]);
                            }
                        }
                    }

                    // Restores the flag saved before the loop.
                    CommonHelper.IsReportSave = isReportSave1;
                    CommonHelper.IsTestcasesavin = false;
                }

                // After all passes the executing test is reset to NONE and both states become
                // READY. An exception is logged and these resets are skipped.
                ResetAppVariables();

                FWAppObj.FWHost.HostState = HostState.READY;
                FWAppObj.FWHost.TestExecutionState = HostState.READY;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIengine : ExecuteTestCases() -> ", ex);
            }
        }

        /// <summary>
        /// Enables the nonce only when the list has bytes and isenabled is true; otherwise the same
        /// list is sent with false. An empty list with isenabled true therefore disables it.
        /// </summary>
        private void ConfigureNonceData(List<Byte> NonceData, bool isenabled)
        {
            if (NonceData.Count > 0 & isenabled)
            {
                objtesterComm.objTester.ObjTesterAPI.ConfigureNonce(NonceData, true);
            }
            else // To disable the Nonce Data when Nonce Data previously configured, Also Send LSB First
            {
                objtesterComm.objTester.ObjTesterAPI.ConfigureNonce(NonceData, false);//Nonce Data will be disabled if (isenable = false)
            }

        }
        /// <summary>
        /// Load waveform (trace) file for reading data
        /// </summary>
        /// <param name="strFilepath"></param>
        /// <returns></returns>
        public bool LoadSignalCaptureFile(string strFilepath)
        {
            // Reloads a saved trace into the plot, then reads the first JSON file in
            // SignalFiles\Temp as the test details of that trace. Always returns true.
            CommonHelper.ResetPowerChartData();
            CommonHelper.GRLplot.reloadSavedTrace(strFilepath, false, false);
            string directoryName = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
            // The pattern *.json* also matches extensions that only begin with .json.
            string[] files = Directory.GetFiles(directoryName, "*.json*");

            if (files.Length > 0)
            {
                if (File.Exists(files[0]))
                {
                    try
                    {
						String CSVfileReadString = File.ReadAllText(files[0]);							
                        CommonHelper.TestObj_Waveform = (TestCaseDetails)JSONSerializer.Deserialize(typeof(TestCaseDetails), CSVfileReadString);

                        // The enum is rebuilt from the stored display name by matching the ID
                        // attribute.
                        CommonHelper.TestObj_Waveform.m_TestCaseEnum = CommonHelper.TestObj_Waveform.m_DisplayName.GetEnumBasedOnAttribute<ComplianceTestEnum>(TestCaseAttributes.ID);

                        //Store Current test case id for load signal capture file(.grltrace)
                        DecodeHelper.DecodedCurrentTestIDForOfflineLoading = CommonHelper.TestObj_Waveform.DisplayName;
                        // The offline test becomes the executing test, which
                        // GetSignalChannelNumbers uses to choose channels.
                        CommonHelper.PresentExecuTestEnum = CommonHelper.TestObj_Waveform.TestCaseEnum;
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
                    }
                }
            }
            else
            {
                // Without any JSON file the waveform test is cleared and no test is marked as
                // executing.
                CommonHelper.TestObj_Waveform = null;
                CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.NONE;
            }
            // When the MPP decoder flag is set the trace is loaded a second time and the flag is
            // cleared.
            if (QIHelper.update_MPPDecoderto_V2)
            {
                CommonHelper.GRLplot.reloadSavedTrace(strFilepath, false, false);
                QIHelper.update_MPPDecoderto_V2 = false;
            }

            return true;
        }


		/// <summary>
		/// For DW test Cases, offline validation
		/// </summary>
		public TestCaseDetails OfflineTestcaseValidationEngine(ComplianceTestEnum testCaseEnum, bool IsMppGrup, out bool ExecutionStatus, string PresentTestCaseReportPath = "", bool CurrentTest = false, string actualEnum = "", TestChangeData testChangeData_From_Json = null)
        {
			// Validates a loaded trace against one test without hardware: builds the test details,
			// picks the spec mapping, finds the test class by name, validates and writes a report.
			// ExecutionStatus is always false, and on error the partly built TestObj is returned.
			ExecutionStatus = false;
            TestCaseDetails TestObj = new TestCaseDetails();
            try
            {
                // Tables are rebuilt first so the offline run starts with fresh property and
                // packet tables.
                BringUP_For_Selected_TestCases();
                String mpp_groupName = string.Empty;
                TestGroup test_group = TestGroup.Exerciser;

                // Non-MPP tests use the enum name as the class name; MPP tests use their group
                // name and the MPP group.
                if (!IsMppGrup)
                {
                    mpp_groupName = testCaseEnum.ToString();
                    test_group = TestGroup.Exerciser;
                }
                else
                {
                    mpp_groupName = testCaseEnum.GetTestGroupEnum();
                    test_group = TestGroup.MPP_TEST_CASES;
                }
                string testname = testCaseEnum.ToString();
                string ChangedTestGroup = testCaseEnum.GetTestGroupEnum();
                ComplianceTestEnum testEnum = testCaseEnum;
                string Test_DisplayName = ModuleHelperTPR.GetTestCaseDisplayName(testCaseEnum);

                // Details are built with app mode E and the test ID that matches the enum name.
                TestObj = new TestCaseDetails(testCaseEnum, Test_DisplayName, test_group, ModuleHelperTPR.GettestID(testCaseEnum.ToString()), false, QIAppMode.E);

                Assembly currentassembly = Assembly.GetExecutingAssembly();
                var testChangeData = testCaseEnum.GetTestIDfromSpecVersionfromEnum();
                TestObj.m_TestDetailsfromSpecVersion = testChangeData;

                // When the enum carries no spec mapping (the helper then gives an empty entry with
                // no version), or maps only to E, the mapping passed in from JSON is used instead.
                if (testChangeData == null || testChangeData.SelectedSpecVersion == QIAppMode.E || testChangeData.SelectedSpecVersion == QIAppMode.NONE)
                    TestObj.m_TestDetailsfromSpecVersion = testChangeData_From_Json;

                // Returns null when no class is found, and then no validation or report happens.
                var testcaseType = GetExpectedCompleteClassNamewithnamespace(TestObj, mpp_groupName);

                if (testcaseType != null)
                {
                    // The type must derive from TCExecutionAbstract, otherwise the cast throws and
                    // the catch logs it.
                    TCExecutionAbstract objTest = (TCExecutionAbstract)Activator.CreateInstance(testcaseType);
                    validateTestCaseOffline(TestObj, objTest);
                    generateReportOffline(objTest, testCaseEnum, PresentTestCaseReportPath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return TestObj;
        }

        private Type GetExpectedCompleteClassNamewithnamespace(TestCaseDetails testObj, string mppgrp)
        {
            // Builds <namespace>.<spec version>.<chapter>.<group> and looks it up with
            // Type.GetType, which without an assembly name searches the calling assembly. Spec
            // MPP_V2_1, chapter C6 and group G give …MPPTestFiles.MPP_V2_1.C6.G.
            string prename = @"QiDataModelTPR.TestExecutionFiles.MPPTestFiles.";

            // An empty group name falls back to the enum name.
            string groupname = mppgrp != ""? mppgrp: testObj.TestCaseEnum.ToString();
            string fullname = testObj.TestDetailsfromSpecVersion.SelectedSpecVersion.ToString() + "." + testObj.TestDetailsfromSpecVersion._chapter + "." + groupname;

            Type testcaseType = Type.GetType(prename + fullname);
            if (testcaseType == null)
            {
                // Fallback versions are tried newest first.
                QIAppMode[] MPP_SupportedQIAppmode = new QIAppMode[4]
                {
                    QIAppMode.MPP_V2_3_1,
                    QIAppMode.MPP_V2_2_1,
                    QIAppMode.MPP_V2_1,
                    QIAppMode.MPP
                };
                foreach (QIAppMode testspec in MPP_SupportedQIAppmode)
                {
                    // A version numerically above the current app mode is skipped. With QIAppmode
                    // MPP_V2_1, for example, any listed version above it is passed over, then
                    // MPP_V2_1 and MPP are tried.
                    if ((int)testspec > (int)LordeLix.QIHelper.QIAppmode && testspec != LordeLix.QIHelper.QIAppmode)
                        continue;
                    fullname = testspec.ToString() + "." + testObj.TestDetailsfromSpecVersion._chapter + "." + groupname;
                    testcaseType = Type.GetType(prename + fullname);
                    // The first version that resolves to a type wins.
                    if (testcaseType != null) break;
                }

            }
            return testcaseType;
        }

        /// <summary>
        /// Get final test case report / PDF
        /// </summary>
        /// <param name="testObj"></param>
        private void GenerateReport(TestCaseDetails testObj, string PresentTestCaseReportPath = "")
        {
            // Writes the offline HTML report and the error-status CSV for the loaded trace. With
            // an empty path argument a folder named DirOfflinereport\<trace
            // name>Report_<ddMMyy_HHmmss> is created for them.
            try
            {
                GRL_Report_Module reportModule = new GRL_Report_Module();

                string csvDateString = StaticHelpers.GetCurrentDateAndTimewithcoln();
                string fileString = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

                // The trace name without its extension names both the folder and the CSV.
                string outFileName = CommonHelper.offlineFileName.Replace(".grltrace", "");
                var PresentTestCaseReportLocation = "";
                if (PresentTestCaseReportPath == string.Empty)
                {
                    PresentTestCaseReportLocation = FWAppObj.FWHost.DirOfflinereport + "\\" + outFileName + "Report_" + fileString;

                    if (!Directory.Exists(PresentTestCaseReportLocation))
                        Directory.CreateDirectory(PresentTestCaseReportLocation);
                }
                reportModule.GenerateTestHTML_Report(csvDateString, PresentTestCaseReportLocation, testObj, objtesterComm.m_StrmSrv.AllQImsgs, objtesterComm.m_StrmSrv.qIPhaseDetectlist, true);
                reportModule.GenerateErrorStatusCsv(PresentTestCaseReportLocation, objtesterComm.m_StrmSrv.AllQImsgs, outFileName);

            }

            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Validate the given trace file based on its name
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        private bool ValidateIfFileNameIsValid(ref TestCaseDetails testObj, ref bool ValidTestId, string PresentTestCaseReportPath = "")
        {
            // Matches the offline trace name, without extension, against the short names of enum
            // values A_RPP_PING to D_1_4_4_1_19_10. The first match builds test details, finds a
            // type with the group's simple name in this assembly, validates and reports. Returns
            // true only when such a type was found, and ValidTestId is set then.
            bool isValid = false;

            try
            {
                if (CommonHelper.offlineFileName != "")
                {
                    var outFileName = CommonHelper.offlineFileName.Replace(".grltrace", "");
                    // second is one past D_1_4_4_1_19_10, so the loop includes that value.
                    int first = (int)ComplianceTestEnum.A_RPP_PING,
                        second = (int)ComplianceTestEnum.D_1_4_4_1_19_10 + 1;

                    for (int i = first; i < second; i++)
                    {

                        ComplianceTestEnum outValue = (ComplianceTestEnum)i;
                        var outvalue = outValue.GetTestCaseShortNameFromEnum();
                        if (outFileName.Equals(outvalue))
                        {
                            string mppGrp = outValue.GetTestGroupEnum();
                            string testDisplayName = ModuleHelperTPR.GetTestCaseDisplayName((ComplianceTestEnum)i);
                            testObj = new TestCaseDetails(outValue, testDisplayName, TestGroup.MPP_TEST_CASES, ModuleHelperTPR.GettestID(outValue.ToString()), false, QIAppMode.E);
                            Assembly currentassembly = Assembly.GetExecutingAssembly();
                            // Lookup by simple Name ignores namespaces, so the first type found
                            // with that name is used.
                            var mppgrpType = currentassembly.GetTypes().FirstOrDefault(t => t.Name == mppGrp);
                            if (mppgrpType != null)
                            {
                                ValidTestId = true;
                                TCExecutionAbstract objTest = (TCExecutionAbstract)Activator.CreateInstance(mppgrpType);
                                isValid = true;
                                validateTestCaseOffline(testObj, objTest);
                                generateReportOffline(objTest, outValue, PresentTestCaseReportPath);

                            }
                            // The search stops at the first matching name even when no type was
                            // found.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> ValidateIfFileNameIsValid()" + ex);
            }

            return isValid;
        }

        /// <summary>
        /// Test case validation
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="objtest"></param>
        private bool validateTestCaseOffline(TestCaseDetails testObj, TCExecutionAbstract objtest)
        {
            // Wraps all decoded messages in one helper for coil P1, gives the test a default
            // QITestResult, then replaces the helper with MPP-merged messages for P1_P2 before
            // PreExecutionCheck and ValidateTest.
            objtest.testCase = testObj;
            objtest.qIvalidationhelpers.Add(new QIvalidationhelper(objtesterComm.m_StrmSrv.AllQImsgs, ComplianceSubtestEnum.NONE, CoilType.P1));
            // The Add just above makes this true whenever the helper list exists.
            if (objtest.qIvalidationhelpers.Any())
            {
                var testchange = objtest.testCase.m_TestCaseEnum.GetTestIDfromSpecVersionfromEnum();
                objtest.testCase.m_TestDetailsfromSpecVersion = testchange;
                var mergedArray = objtest.qIvalidationhelpers[0];
                QITestResult testresult = new QITestResult();
                objtest.testCase.TestResultObject.UpdateTestDesc(testresult.TestDesc, -1);
                objtest.testCase.TestResultObject.UpdateTestResult(testresult.TestResult);

                // The MPP merge starts from message index 0 of the collected messages.
                var mergedmsgs_MPP = new QIvalidationhelper(objtest.ObjComm.obj_MPPhelper.Getupdatedmsgs_MPP_TPR(objtest.qIvalidationhelpers[0].allmgs, 0), ComplianceSubtestEnum.NONE, CoilType.P1_P2);
                objtest.qIvalidationhelpers[0] = mergedmsgs_MPP;


                // Renegotiation phases found in the trace are merged into the PT phase before
                // validation.
                if (objtest.ObjComm.obj_MPPhelper.isRenegotiateObserved(objtest.qIvalidationhelpers[0].QIPhaseControl))
                    objtest.ObjComm.obj_MPPhelper.mergeRenegoPhaseWithPTphase(objtest.qIvalidationhelpers[0].QIPhaseControl);

                objtest.PreExecutionCheck();
                objtest.ValidateTest();



                return true;
            }
            return false;
        }


        /// <summary>
        /// Get final test case report for each test using above input
        /// </summary>
        /// <param name="objtest"></param>
        /// <param name="testCaseEnum"></param>
        private void generateReportOffline(TCExecutionAbstract objtest, ComplianceTestEnum testCaseEnum, string PresentTestCaseReportPath = "")
        {
            // Writes the per-test HTML report, moves matching files from DirSignalPath into the
            // report folder, then writes the error-status CSV.
            try
            {
                GRL_Report_Module reportModule = new GRL_Report_Module();

                string csvDateString = StaticHelpers.GetCurrentDateAndTimewithcoln();
                string outFileName = testCaseEnum.GetTestCaseShortNameFromEnum();
                string fileString = StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss");

                var PresentTestCaseReportLocation = "";
                // An empty path gives DirOfflinereport\<short name>_<ddMMyy_HHmmss>; otherwise the
                // given folder is used as it is.
                if (PresentTestCaseReportPath == string.Empty)
                {
                    PresentTestCaseReportLocation = FWAppObj.FWHost.DirOfflinereport + "\\" + outFileName + "_" + fileString;
                    if (!Directory.Exists(PresentTestCaseReportLocation))
                        Directory.CreateDirectory(PresentTestCaseReportLocation);
                }
                else
                {
                    PresentTestCaseReportLocation = PresentTestCaseReportPath;
                }
                reportModule.GenerateTestHTML_Report(csvDateString, PresentTestCaseReportLocation, objtest.testCase, objtesterComm.m_StrmSrv.AllQImsgs, objtesterComm.m_StrmSrv.qIPhaseDetectlist, true);

                DirectoryInfo direc = new DirectoryInfo(FWAppObj.FWHost.DirSignalPath);
                FileInfo[] fileInfo = direc.GetFiles();

                foreach (FileInfo fi in fileInfo)
                {
                    // Files are moved when their name contains the test ID, _EYE.jpg, .csv,
                    // _EYE.bin or FilteredData. MoveTo throws if the destination already exists,
                    // which ends the loop through the catch and skips the CSV.
                    if (fi.Name.Contains(objtest.testCase.TestId) || fi.Name.Contains(@"_EYE.jpg") || fi.Name.Contains(@".csv") || fi.Name.Contains(@"_EYE.bin") || fi.Name.Contains(@"FilteredData"))
                    {
                        var destinationpath = System.IO.Path.Combine(PresentTestCaseReportLocation, fi.Name);
                        fi.MoveTo(destinationpath);
                    }
                }

                reportModule.GenerateErrorStatusCsv(PresentTestCaseReportLocation, objtesterComm.m_StrmSrv.AllQImsgs, outFileName);

            }

            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0}- {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Save waveform file
        /// </summary>
        /// <param name="strDir"></param>
        /// <param name="strflename"></param>
        /// <param name="strCopyfiles"></param>
        /// <returns></returns>
        public bool SaveCaptureFile(string strDir, string strflename, string strCopyfiles)
        {
            // Hands saving to the plot; always returns true.
            CommonHelper.GRLplot.SaveTrace(strDir, strflename, strCopyfiles);
            return true;
        }

        /// <summary>
        /// Signal stop time
        /// </summary>
        /// <returns></returns>
        public double GetSignalStopTime()
        {
            // Passes -1 to the data store's signal end-time query.
            return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetSignalEndTime(-1);
        }

        /// <summary>
        /// Get signal start time
        /// </summary>
        /// <returns></returns>
        public double GetSignalStartTime()
        {
            // Passes -1 to the data store's signal start-time query.
            return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetSignalStartTime(-1);
        }

        /// <summary>
        /// Get the channel numbers for plotting graph
        /// </summary>
        public List<int> GetSignalChannelNumbers()
        {
            //if test execute on running mode itself just get all channel traces ok
            if (FWAppObj.FWHost.isSimpleMode)
            {
                // Simple mode with a current test ID: an ID that contains any compliance test name
                // gives no channels; otherwise all channel data is returned.
                if (!string.IsNullOrEmpty(LordeLix.QIHelper.CurrentTestID))
                {
                    var testid = CommonHelper.allComplianceTests.Find(x => LordeLix.QIHelper.CurrentTestID.Contains(x));
                    if (testid != null)
                    {
                        return new List<int>();
                    }
                    return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetChannelData;
                }
            }
            // Without a sniffer or data store no channels are returned.
            if ((CommonHelper.GRLplot.m_objSniffer != null) && (CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle != null))
            {
                var channels = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetChannelData;
                // With the host API state off, the dev file and the executing test pick the set;
                // with it on, all channel data is kept, less 0 and 1 in MPP.
                if (!FWAppObj.FWHost.Host_APIState)
                {
                    var grlTestDevFile = FWAppObj.FWHost.AppDataFolder + "AppData\\GRLTestExtensionFile.dev";
                    // With the test-extension file present, its coil and thermal lists decide: a
                    // test in the coil list gets channels 0 to 3.
                    if (File.Exists(grlTestDevFile))
                    {
                        if (CommonHelper.PresentExecuTestEnum == ComplianceTestEnum.NONE)
                            channels = CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetChannelData;
                        else if (LordeLix.QIHelper.grlTestDev_TPR._CoilChannelInsertion.Contains(CommonHelper.PresentExecuTestEnum.ToString()))
                        {
                            channels = new List<int> { 0, 1, 2, 3 };
                        }
                        else if (LordeLix.QIHelper.grlTestDev_TPR._ThermalChannelInsertion.Contains(CommonHelper.PresentExecuTestEnum.ToString()))
                        {


                            // The inside-DUT temperature sensor adds 0 and 1 to the thermal set:
                            // 0,1,2,3,11,12 instead of 2,3,11,12.
                            if (Convert.ToBoolean(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.TempSensorInsideDUTEnable)) == true)
                            {
                                channels = new List<int> { 0, 1, 2, 3, 11, 12 };
                            }
                            else
                            {
                                channels = new List<int> { 2, 3, 11, 12 };
                            }
                        }
                        else
                        {
                            // Any other test gets 0 to 3, or only 2 and 3 without the inside-DUT
                            // sensor.
                            if (Convert.ToBoolean(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.TempSensorInsideDUTEnable)) == true)
                            {
                                channels = new List<int> { 0, 1, 2, 3 };
                            }
                            else
                            {
                                channels = new List<int> { 2, 3 };
                            }

                        }
                    }
                    else
                    {
                        // Without the dev file, BSU tests inside the listed enum ranges get the
                        // thermal set; other tests keep all channel data.
                        if (FWAppObj.FWHost.AppMode == AppModule.BSU)
                        {
                            // Scans enum values from A_1_1_8 upward and stops at the first one
                            // that lies in a listed range and equals the executing test.
                            for (int i = (int)ComplianceTestEnum.A_1_1_8; i <= Enum.GetNames(typeof(ComplianceTestEnum)).Length; i++)
                            {
                                if (((i >= (int)ComplianceTestEnum.A_1_3_1_2_3_2_1_2_1_10 && i <= (int)ComplianceTestEnum.A_1_3_1_2_3_2_1_2_1_15)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_3_2_1_2_2_8 && i <= (int)ComplianceTestEnum.A_1_3_1_2_3_2_1_2_2_13)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_1_10 && i <= (int)ComplianceTestEnum.A_1_3_1_2_1_12)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_1_14 && i <= (int)ComplianceTestEnum.A_1_3_1_2_1_21)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_1_23 && i <= (int)ComplianceTestEnum.A_1_3_1_2_1_28)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_2_2 && i <= (int)ComplianceTestEnum.A_1_3_1_2_2_32)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_3_1_2 && i <= (int)ComplianceTestEnum.A_1_3_1_2_3_1_3)
                                    || (i >= (int)ComplianceTestEnum.A_1_3_1_2_3_2_1_8 && i <= (int)ComplianceTestEnum.A_1_3_1_2_3_3)
                                    || i == (int)ComplianceTestEnum.A_1_3_1_1_6 || i == (int)ComplianceTestEnum.A_1_2_5))
                                {
                                    if (CommonHelper.PresentExecuTestEnum == (ComplianceTestEnum)i)
                                    {
                                        if (Convert.ToBoolean(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.TempSensorInsideDUTEnable)) == true)
                                        {
                                            channels = new List<int> { 0, 1, 2, 3, 11, 12 };
                                        }
                                        else
                                        {
                                            channels = new List<int> { 2, 3, 11, 12 };
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                        {

                            // In MPP only M_CRT_3_9 to M_CRT_3_11 get the thermal set.
                            for (int i = (int)ComplianceTestEnum.M_CRT_0_6; i <= (int)ComplianceTestEnum.M_CRT_8_10; i++)
                            {
                                if (i >= (int)ComplianceTestEnum.M_CRT_3_9 && i <= (int)ComplianceTestEnum.M_CRT_3_11)
                                {
                                    if (CommonHelper.PresentExecuTestEnum == (ComplianceTestEnum)i)
                                    {
                                        if (Convert.ToBoolean(FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.TempSensorInsideDUTEnable)) == true)
                                        {
                                            channels = new List<int> { 0, 1, 2, 3, 11, 12 };
                                        }
                                        else
                                        {
                                            channels = new List<int> { 2, 3, 11, 12 };
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // MPP never shows channels 0 and 1, so {0,1,2,3,11,12} becomes {2,3,11,12}.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    if (channels.Contains(0))
                        channels.Remove(0);
                    if (channels.Contains(1))
                        channels.Remove(1);
                }
                return channels;
            }
            else
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// Signal plottting
        /// </summary>
        /// <param name="channelNumber"></param>
        /// <param name="dStartTimeInSecs"></param>
        /// <param name="dStopTimeInSecs"></param>
        /// <param name="iNumOfSamples"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetSignalPlotDetails(int channelNumber, double dStartTimeInSecs, double dStopTimeInSecs, int iNumOfSamples)
        {
            // While BUSY, live points are returned: the whole channel when both times are 0 or
            // less, otherwise the time window at the given sample count. Otherwise offline points
            // are returned. Errors return null.
            try
            {
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {

                    if (dStartTimeInSecs <= 0 && dStopTimeInSecs <= 0)
                    {
                        return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPoints(channelNumber);
                    }
                    else
                    {
                        return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPoints_withinTimestamp(channelNumber, dStartTimeInSecs, dStopTimeInSecs, iNumOfSamples);
                    }
                }
                else
                {
                    return CommonHelper.GRLplot.m_objSniffer.GetDataStoreHandle.GetDisplayPointsOffline(channelNumber, dStartTimeInSecs, dStopTimeInSecs, iNumOfSamples);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> GetSignalPlotDetails()" + ex);
            }
            return null;
        }

        public void GetCCLinePacketDetails(int msgStartIndex, int StopIndex, out List<QIPktData> cclinePackets, bool IsStreamingbucketPol = false)
        {

            // Copies a slice of the real-time CC-line store: start > 0 with stop ≤ 0 takes start
            // to the end; both > 0 take [start, stop); only stop takes [0, stop); neither takes
            // all. With 100 items, start 10 and stop 40 give items 10 to 39.
            cclinePackets = new List<QIPktData>();
            try
            {
                if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 0)
                {
                    // If either index exceeds the store count, the whole store is copied.
                    if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count >= msgStartIndex && FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count >= StopIndex)
                    {
                        if ((msgStartIndex > 0) && (StopIndex <= 0))
                            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(msgStartIndex, FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - msgStartIndex));
                        else if ((msgStartIndex > 0) && (StopIndex > 0))
                            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                        else if ((msgStartIndex <= 0) && (StopIndex > 0))
                            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(0, StopIndex));
                        else
                            cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore);
                    }
                    else
                        cclinePackets.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore);
                }
                // Sorting comes before the time-difference pass, which links each packet to its
                // neighbours.
                cclinePackets = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(cclinePackets);
                UpdatePktTimeDif(cclinePackets);
                // For streaming polls the last-message index advances by the number of packets
                // returned, so the next poll continues from there.
                if (cclinePackets.Count > 0 & IsStreamingbucketPol)
                    FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex += cclinePackets.Count;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> GetCCLinePacketDetails()" + ex);
            }
        }
        /// <summary>
        /// To get Eload Payloads for plotting for lwe BSUT
        /// </summary>
        /// <param name="msgStartIndex"></param>
        /// <param name="StopIndex"></param>
        /// <param name="sampleCount"></param>
        /// <returns></returns>
        public List<AssersionMsg> GetAssersionPacketDetails_Calib(int msgStartIndex, int StopIndex = 0, int sampleCount = 0, double setEloadValue = 50.0, bool circuitLoss_Calib = false)
        {
            // Gathers calibration evidence from the message list: the CRx_Status nearest the ELoad
            // packet set to setEloadValue, every APPPowerProfileAvailable assertion, an optional
            // circuit-loss marker, and the ping packets before each frequency failure that follows
            // five clean Data packets.
            List<iMsg> Msgs = new List<iMsg>();
            List<AssersionMsg> Msgs_Rslt = new List<AssersionMsg>();
            AssersionMsg packetData = new AssersionMsg();
            try
            {
                if (FWAppObj.FWHost.PacketDataManager.MsgList?.Count < 0)
                {
                    return Msgs_Rslt;
                }
                // Slice rules match GetCCLinePacketDetails: start-only, start-and-stop, stop-only
                // or all, with everything copied if an index exceeds the count.
                if (FWAppObj.FWHost.PacketDataManager.MsgList.Count >= msgStartIndex
                    && FWAppObj.FWHost.PacketDataManager.MsgList.Count >= StopIndex)
                {
                    if (msgStartIndex > 0 && StopIndex <= 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, FWAppObj.FWHost.PacketDataManager.MsgList.Count - msgStartIndex));
                    else if (msgStartIndex > 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                    else if (msgStartIndex <= 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, StopIndex));
                    else
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                }
                else
                    Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                Msgs = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(Msgs);

                // Collecting the CRX_Status packet nearest to the matching ELoad packet
                try
                {
                    // The first ELoad assertion whose value equals setEloadValue exactly; double
                    // equality is used.
                    var eloadMatchIndex = Msgs.FindIndex(msg => msg.msgCategory == MsgCategory.GrlMsg && msg is AssersionMsg eloadMsg
                                                                && eloadMsg.pheripheralSet == HW_PheripheralSet.ELOAD && eloadMsg.EloadValue == setEloadValue);
                    if (eloadMatchIndex >= 0)
                    {
                        // Searches backward from the match, match included and nearest first,
                        // through half of those packets: 20 packets up to the match give 10
                        // checked.
                        var so_CRXStatusPackets = Msgs.Take(eloadMatchIndex + 1).ToList();
                        so_CRXStatusPackets.Reverse();
                        var total = CalculateLoopCount(so_CRXStatusPackets.Count);
                        for (int i = 0; i < total; i++)
                        {
                            var crxStatusMsg = so_CRXStatusPackets[i] as AssersionMsg;
                            if (crxStatusMsg != null && crxStatusMsg.msgType == MsgType.CRx_Status)
                            {
                                Msgs_Rslt.Add(crxStatusMsg);
                                break;
                            }
                        }
                        // Can't find any crxStatus request in previous transaction
                        if (Msgs_Rslt.Count == 0)
                        {
                            // If none is found before the match, the first half of the packets
                            // after it is searched.
                            var followSo_CRXStatusPackets = Msgs.Skip(eloadMatchIndex + 1).ToList();
                            var total1 = CalculateLoopCount(followSo_CRXStatusPackets.Count);
                            for (int i = 0; i < total1; i++)
                            {
                                var crxStatusMsg = followSo_CRXStatusPackets[i] as AssersionMsg;
                                if (crxStatusMsg != null && crxStatusMsg.msgType == MsgType.CRx_Status)
                                {
                                    Msgs_Rslt.Add(crxStatusMsg);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetAssersionPacketDetails_Calib : Filter CRx_Status error: ", ex);
                }

                bool ismatchfoundded = false; //add at the beginning of 'for' loop
                int noOf_SteppedZeroInErrorPackets = 0;
                bool hasCircuitLoss = false;
                List<iMsg> eLoadErrorPackets = new List<iMsg>();

                foreach (iMsg m in Msgs)
                {
                    // Added wherever it appears, even before the matching ELoad packet.
                    if (m.msgType == MsgType.APPPowerProfileAvailable && m as AssersionMsg != null)
                    {
                        Msgs_Rslt.Add((AssersionMsg)m);
                    }
                    // ismatchfoundded latches, so every later packet is considered from the first
                    // matching ELoad packet onward.
                    if (m.msgCategory == MsgCategory.GrlMsg)//1st phase - find 100% elod matching packet, then proceed for clockErro, else skip
                    {
                        if ((m as AssersionMsg).pheripheralSet == HW_PheripheralSet.ELOAD && setEloadValue == (m as AssersionMsg).EloadValue)
                        {
                            ismatchfoundded = true;
                        }
                    }
                    if (!ismatchfoundded)//100% eload current matcing found then procees to check (Clock Error != 0) check or mal packet check
                        continue;

                    if (m.msgType == MsgType.GrlIdPingStats) //Preserve Ack szBeforePing, szAfter packetsize for doing Rpp calculation
                    {
                        // The first ping-stats packet after the match adds one empty AssersionMsg
                        // flagged IsNAKFound and switches to circuit-loss counting.
                        if (circuitLoss_Calib && hasCircuitLoss == false) //Add RPP_NAK_DUE_CIRCUIT_LOSS only once
                        {
                            hasCircuitLoss = true;
                            packetData.IsNAKFound = true;
                            Msgs_Rslt.Add(packetData);
                        }
                    }
                    if (m.msgType == MsgType.Data)
                    {
                        int clockEroor = ((QIMsg)m).iMsgElements.GetMsgElement(MsgDecodedEnum.CLOCK_ERROR).ParamValue;

                        // In circuit-loss mode a nonzero clock error jumps the counter straight to
                        // 5 and a zero adds one. Otherwise zeros count up and a nonzero resets the
                        // count to 0 and skips the packet.
                        if (hasCircuitLoss && clockEroor != 0)
                        {
                            noOf_SteppedZeroInErrorPackets = 5;
                        }
                        else
                        {
                            if (clockEroor == 0)
                            {
                                noOf_SteppedZeroInErrorPackets++;
                            }
                            else
                            {
                                noOf_SteppedZeroInErrorPackets = 0;
                                continue;
                            }
                        }

                        // At exactly five, everything from this packet to the end is collected.
                        // Without circuit loss, a later Data packet with a clock error clears what
                        // was gathered and is itself skipped, so only the tail after the last
                        // error remains.
                        if (noOf_SteppedZeroInErrorPackets == 5)
                        {
                            List<iMsg> remainingMsgs = Msgs.GetRange(Msgs.IndexOf(m), Msgs.Count - Msgs.IndexOf(m));
                            for (int iLoop = 0; iLoop < remainingMsgs.Count; iLoop++)
                            {
                                if (remainingMsgs[iLoop].msgType == MsgType.Data)
                                {
                                    int clockEroorInRemainingMsgs = ((QIMsg)remainingMsgs[iLoop]).iMsgElements.GetMsgElement(MsgDecodedEnum.CLOCK_ERROR).ParamValue;
                                    if (clockEroorInRemainingMsgs != 0 && !hasCircuitLoss)
                                    {
                                        eLoadErrorPackets.Clear();
                                        continue;
                                    }
                                }
                                eLoadErrorPackets.Add(remainingMsgs[iLoop]);
                            }
                            break;
                        }

                    }
                }
                for (int iLoop = 0; iLoop < eLoadErrorPackets.Count; iLoop++)
                {
                    // Each ACK or E-packet frequency failure is traced back through earlier
                    // packets until a Data packet, collecting ping-stats and prep-ping packets
                    // nearest first.
                    if (eLoadErrorPackets[iLoop].msgType == MsgType.AckFreqFailure ||
                        eLoadErrorPackets[iLoop].msgType == MsgType.EpacketFreqFail)
                    {
                        List<iMsg> TxToRxMsgs = eLoadErrorPackets.GetRange(0, eLoadErrorPackets.IndexOf(eLoadErrorPackets[iLoop]) + 1);
                        for (int i = TxToRxMsgs.Count - 1; i > 0; i--) //Index 0 is last Eload Packet
                        {
                            if (TxToRxMsgs[i].msgType == MsgType.GrlIdPingStats || TxToRxMsgs[i].msgType == MsgType.PrepPingReadyStatus)
                            {
                                Msgs_Rslt.Add((AssersionMsg)TxToRxMsgs[i]);
                            }

                            if (TxToRxMsgs[i].msgType == MsgType.Data)
                            {
                                break;
                            }
                        }
                        // The count is the failure's position plus one, so the failure and
                        // everything before it are dropped, and iLoop = -1 restarts the scan at
                        // the new head.
                        eLoadErrorPackets.RemoveRange(0, TxToRxMsgs.IndexOf(eLoadErrorPackets[iLoop]) + 1);
                        iLoop = -1;
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> GetAssersionPacketDetails_Calib()" + ex);
            }
            return Msgs_Rslt;
        }


        /// <summary>
        /// To get Tx Payloads for plotting for lwe BSUT-C3 RPP
        /// </summary>
        /// <param name="msgStartIndex"></param>
        /// <param name="StopIndex"></param>
        /// <param name="sampleCount"></param>
        /// <returns></returns>
        public List<AssersionMsg> GetC3RPP_TPR_AssersionPacketDetails(int msgStartIndex, int StopIndex = 0, int sampleCount = 0, double setEloadValue = 50.0, int rPPCalib_Ver = 0)
        {
            // Same slice and ELoad match as the calibration method, but for RPP. Versions other
            // than 2 wait for ten zero-clock-error RenegoAckData packets in a row; version 2 takes
            // every packet from the first. Each packet of the collected tail is then classified.
            List<iMsg> Msgs = new List<iMsg>();
            List<AssersionMsg> Msgs_Rslt = new List<AssersionMsg>();
            try
            {
                if (FWAppObj.FWHost.PacketDataManager.MsgList?.Count < 0)
                {
                    return Msgs_Rslt;
                }
                if (FWAppObj.FWHost.PacketDataManager.MsgList.Count >= msgStartIndex
                    && FWAppObj.FWHost.PacketDataManager.MsgList.Count >= StopIndex)
                {
                    if (msgStartIndex > 0 && StopIndex <= 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, FWAppObj.FWHost.PacketDataManager.MsgList.Count - msgStartIndex));
                    else if (msgStartIndex > 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                    else if (msgStartIndex <= 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, StopIndex));
                    else
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                }
                else
                    Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                Msgs = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(Msgs);
                bool ismatchfoundded = false; //add at the beginning of 'for' loop
                int noOf_SteppedZeroInErrorPackets = 0;
                List<iMsg> RPP_ErrorListPackets = new List<iMsg>();

                foreach (iMsg m in Msgs)
                {
                    if (rPPCalib_Ver != 2) //Matching packets are checked only for earlier major versions
                    {
                        if (m.msgCategory == MsgCategory.GrlMsg)//1st phase - find 100% elod matching packet, then proceed for clockErro, else skip
                        {
                            if ((m as AssersionMsg).pheripheralSet == HW_PheripheralSet.ELOAD && setEloadValue == (m as AssersionMsg).EloadValue)
                            {
                                ismatchfoundded = true;
                            }
                        }
                        if (!ismatchfoundded)//100% eload current matcing found then procees to check (Clock Error != 0) check or mal packet check
                            continue;

                        if (m.msgType == MsgType.RenegoAckData)
                        {
                            // Only RenegoAckData packets are counted; other packet types leave the
                            // count unchanged.
                            int clockEroor = ((QIMsg)m).iMsgElements.GetMsgElement(MsgDecodedEnum.CLOCK_ERROR).ParamValue;

                            if (clockEroor == 0)
                            {
                                noOf_SteppedZeroInErrorPackets++;
                            }
                            else
                            {
                                noOf_SteppedZeroInErrorPackets = 0;
                                continue;
                            }
                        }
                    }
                    // Version 2 breaks on the first packet, so the whole slice becomes the tail;
                    // other versions trigger when the count reaches ten.
                    if (noOf_SteppedZeroInErrorPackets == 10 || rPPCalib_Ver == 2)
                    {
                        List<iMsg> remainingMsgs = Msgs.GetRange(Msgs.IndexOf(m), Msgs.Count - Msgs.IndexOf(m));
                        for (int i = 0; i < remainingMsgs.Count; i++)
                        {
                            RPP_ErrorListPackets.Add(remainingMsgs[i]);
                        }
                        break;
                    }
                }
                for (int i = 0; i < RPP_ErrorListPackets.Count; i++)
                {
                    // Because i is reset to -1, i is 0 on every pass and TxToRxMsgs holds only the
                    // head packet, so each tail packet is classified on its own, in order.
                    List<iMsg> TxToRxMsgs = RPP_ErrorListPackets.GetRange(0, RPP_ErrorListPackets.IndexOf(RPP_ErrorListPackets[i]) + 1);
                    for (int j = TxToRxMsgs.Count - 1; j >= 0; j--)
                    {
                        if (TxToRxMsgs[j].msgType == MsgType.GrlIdPingStats || TxToRxMsgs[j].msgType == MsgType.PrepPingReadyStatus || TxToRxMsgs[j].msgType == MsgType.RenegoAckData)
                        {
                            Msgs_Rslt.Add((AssersionMsg)TxToRxMsgs[j]);
                        }
                        // PRM and PTM packets become new AssersionMsg entries that carry the
                        // decoded field-strength value (0 when absent) and the packet index.
                        if (rPPCalib_Ver != 2 && (TxToRxMsgs[j].msgType == MsgType.PRM || TxToRxMsgs[j].msgType == MsgType.PTM))
                        {                            
                            QIMsg _qimsg = ((QIMsg)TxToRxMsgs[j]);
                            QIMsgElement updateChange = _qimsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CG_MODE_FIELD_STRENGTH);
                            AssersionMsg addToFail = new AssersionMsg()
                            {
                                msgType = _qimsg.msgType,
                                receivedPower = updateChange?.DecodedVal ?? 0,
                                GlobalPktIndex = _qimsg.GlobalPktIndex 
                            };
                            Msgs_Rslt.Add(addToFail);
                        }

                        if (TxToRxMsgs[j].msgType == MsgType.Data)
                        {
                            break;
                        }
                    }
                    // The head is removed after it is classified; a tail of n packets takes n
                    // passes.
                    RPP_ErrorListPackets.RemoveRange(0, TxToRxMsgs.IndexOf(RPP_ErrorListPackets[i]) + 1);
                    i = -1;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> GetAssersionPacketDetails_Calib()" + ex);
            }
            return Msgs_Rslt;
        }

        /// <summary>
        /// To get Tx Payloads for plotting for lwe BSUT-C3 RPP V2
        /// </summary>
        /// <param name="msgStartIndex"></param>
        /// <param name="StopIndex"></param>
        /// <returns></returns>
        public V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2(int msgStartIndex, int StopIndex = 0,double targetVrect = 0,double tolerance = 0,int pacCount = 0)
        {
            // Reverses the slice, collects the most recent GrlIdPingStats assertions up to
            // pacCount, and judges the newest one. Target 5.0 with tolerance 0.1 and RectVoltage
            // 5.08 gives a difference of 0.08 ≤ 0.1, so the target is reached.
            List<iMsg> Msgs = new List<iMsg>();
            V2_RPPCalibDataModel _rPP_Calib_Data = new V2_RPPCalibDataModel();
            bool isTargetReached = false;
            try
            {
                if (FWAppObj.FWHost.PacketDataManager.MsgList?.Count < 0)
                {
                    return _rPP_Calib_Data;
                }
                if (FWAppObj.FWHost.PacketDataManager.MsgList.Count >= msgStartIndex
                    && FWAppObj.FWHost.PacketDataManager.MsgList.Count >= StopIndex)
                {
                    if (msgStartIndex > 0 && StopIndex <= 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, FWAppObj.FWHost.PacketDataManager.MsgList.Count - msgStartIndex));
                    else if (msgStartIndex > 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(msgStartIndex, StopIndex - msgStartIndex));
                    else if (msgStartIndex <= 0 && StopIndex > 0)
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(0, StopIndex));
                    else
                        Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                }
                else
                    Msgs.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                Msgs = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(Msgs);
                // V2 cares about reverse packets and take corner value of that
                bool ismatchfoundded = false; //add at the beginning of 'for' loop                
                List<AssersionMsg> RPP_ErrorListPackets = new List<AssersionMsg>();
                // Reversed so the newest packets come first.
                Msgs.Reverse();
                foreach(var message in Msgs)
                {
                    if(message.msgCategory == MsgCategory.GrlMsg && (((AssersionMsg)message).msgType == MsgType.GrlIdPingStats))
                    {
                        ismatchfoundded = true;
                        RPP_ErrorListPackets.Add((AssersionMsg)message);
                        // With pacCount 0 the count never matches, so every ping-stats packet is
                        // collected.
                        if (RPP_ErrorListPackets.Count == pacCount)
                        {
                            break;
                        }
                    }
                    if (!ismatchfoundded)
                        continue;
                }
               
                // Only the newest packet is used. First() throws when none was found, and the
                // catch then returns an empty model.
                int packetindex = RPP_ErrorListPackets.First().GlobalPktIndex;
                AssersionMsg packversn = RPP_ErrorListPackets.First();
                double idealValue = packversn.RectVoltage;
                double minBoundary = Math.Abs(idealValue - targetVrect);

                if (minBoundary <= tolerance)
                {
                    isTargetReached = true;
                }

                _rPP_Calib_Data = new V2_RPPCalibDataModel()
                {                    
                    PacketIndex = packetindex,
                    IsTargetReached = isTargetReached,
                    Vrect_Data = idealValue
                };
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> GetAssersionPacketDetails_Calib()" + ex);
            }
            return _rPP_Calib_Data;
        }


        /// <summary>
        /// Drops firmware assertion rows other than APP power-profile rows, keeps Shutdown rows,
        /// and links each kept packet to its neighbours by tick gaps.
        /// </summary>
        public void UpdatePktTimeDif(List<QIPktData> pktlist)
        {
            try
            {
                List<QIPktData> tempList = new List<QIPktData>();
                for (int cnt = 0; cnt < pktlist.Count; cnt++)
                {
                    // A row is kept when it is not an assertion, when it is the APP power-profile
                    // assertion, or when its type is Shutdown.
                    if (!(pktlist[cnt].IsFWassertionMsg &&
                       pktlist[cnt].PktType != EnumHelper.GetEnumDescription(MsgType.APPPowerProfileAvailable, true).ToString()) ||
                        pktlist[cnt].PktType == "Shutdown")
                        tempList.Add(pktlist[cnt]);
                }

                // Inner packets get both neighbours. The first packet gets only its next one, and
                // the last gets its previous one only when there are three or more.
                for (int cnt = 1; cnt < tempList.Count - 1; cnt++)
                {
                    UpdateTimeDif(tempList[cnt], tempList[cnt - 1], tempList[cnt + 1]);
                    objtesterComm.QIlastpacket = tempList[cnt + 1];
                }
                if (tempList.Count > 0)
                {
                    if (tempList.Count > 1)
                        UpdateTimeDif(tempList[0], null, tempList[1]);

                    if (tempList.Count > 2)
                    {
                        UpdateTimeDif(tempList.Last(), tempList[tempList.Count - 2]);
                    }
                    // QIlastpacket ends as the last kept packet.
                    objtesterComm.QIlastpacket = tempList.Last();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, "QIEngine -> UpdatePktTimeDif()" + ex);
            }
        }
        /// <summary>
        /// Update packet time difference in sec
        /// </summary>
        /// <param name="qICurrentPkt"></param>
        /// <param name="PrevPkt"></param>
        /// <param name="NextPkt"></param>
        private void UpdateTimeDif(QIPktData qICurrentPkt, QIPktData PrevPkt = null, QIPktData NextPkt = null)
        {
            // Current Start 100 and Stop 150 with next Start 170 give a next gap of 20; a previous
            // Stop of 90 gives a previous gap of 10.
            if (NextPkt != null)
            {
                qICurrentPkt.NextQImsgDif.index = NextPkt.RowIndex;
                qICurrentPkt.NextQImsgDif.TimeDifference = (NextPkt.StartTick - qICurrentPkt.StopTick);
            }

            if (PrevPkt != null)
            {
                qICurrentPkt.PrevQImsgDif.index = PrevPkt.RowIndex;
                qICurrentPkt.PrevQImsgDif.TimeDifference = (qICurrentPkt.StartTick - PrevPkt.StopTick);
            }
        }
        
        /// <summary>
        /// run automation files for Unit Test cases
        /// </summary>
        public void RunUnitTestCases()
        {
            // Replays stored unit-test data. Each folder two levels below AutomationUnitTesting
            // names a test by the text before its first '-'. Its JSON files reload assertion
            // messages, packets and coil, rect and temp chunks, then the group class validates
            // them and an HTML summary is written.
            string UnitTestBaseFolder = FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\AutomationUnitTesting";
            try
            {
                TestCaseDetails testObj = null;
                List<TestCaseDetails> allTestObj = new List<TestCaseDetails>();
                List<TestCaseDetails> dependentTestObj = new List<TestCaseDetails>();
                List<UnitTestcaseResult> actualResultValues = new List<UnitTestcaseResult>();
                if (Directory.Exists(UnitTestBaseFolder))
                {
                    var files = Directory.GetDirectories(UnitTestBaseFolder);
                    for (int cnt = 0; cnt < files.Length; cnt++)
                    {
                        var files1 = Directory.GetDirectories(files[cnt]);
                        for (int mainCnt = 0; mainCnt < files1.Length; mainCnt++)
                        {
                            string testCaseFilename = Path.GetFileName(files1[mainCnt]);
                            string[] sorted = testCaseFilename.Split('-');
                            // The test enum is matched through the MPP test-group description.
                            ComplianceTestEnum testCaseEnum = EnumHelper.GetEnumFromMPPTestGroupDescription<ComplianceTestEnum>(sorted[0]);
                            string mppGrp = testCaseEnum.GetTestGroupEnum();
                            Assembly currentassembly = Assembly.GetExecutingAssembly();
                            // The class is found by simple name; a folder whose group has no class
                            // is skipped.
                            var mppgrpType = currentassembly.GetTypes().FirstOrDefault(t => t.Name == mppGrp);
                            if (mppgrpType != null)
                            {
                                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                                List<QIMsg> PacketListFromQi = new List<QIMsg>();
                                List<AssersionMsg> AssermsgFromQi = new List<AssersionMsg>();
                                string[] QiSQipkt = Directory.GetFiles(files1[mainCnt]);
                                // Files are matched by exact full path joined with a backslash.
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\_Assertionmsgs.json"))
                                {
                                    using (var r = new StreamReader(files1[mainCnt] + @"\_Assertionmsgs.json")) // Json file of Assertionmsgs, collection of assertion msgs
                                    {
                                        string contentStr = r.ReadToEnd();
                                        AssermsgFromQi = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AssersionMsg>>(contentStr);
                                    }
                                }
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\_QImsgs.json"))
                                {
                                    using (var r = new StreamReader(files1[mainCnt] + @"\_QImsgs.json")) // Json file of QImsgs, collection of Data packets for particular Testcase
                                    {
                                        string contentStr = r.ReadToEnd();
                                        PacketListFromQi = Newtonsoft.Json.JsonConvert.DeserializeObject<List<QIMsg>>(contentStr);
                                    }
                                }
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\RTDCoilChunk.json"))
                                {
                                    using (var r_coil = new StreamReader(files1[mainCnt] + @"\RTDCoilChunk.json"))
                                    {
                                        string contentStr = r_coil.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Clear();
                                        List<DecodedDataChunk> decodedCoil = new List<DecodedDataChunk>();
                                        decodedCoil.AddRange(Newtonsoft.Json.JsonConvert.DeserializeObject<List<DecodedDataChunk>>(contentStr));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(decodedCoil));
                                        // Last ADC timestamps follow the loaded chunks; Last()
                                        // throws for an empty chunk file.
                                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_coil = FWAppObj.FWHost.RTDataManager.RTDataStore_Coil.Last().TimeStamp;
                                    }
                                }
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\RTDRectChunk.json"))
                                {
                                    using (var r_rect = new StreamReader(files1[mainCnt] + @"\RTDRectChunk.json"))
                                    {
                                        string contentStr = r_rect.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Clear();
                                        List<DecodedDataChunk> decodedRect = new List<DecodedDataChunk>();
                                        decodedRect.AddRange(Newtonsoft.Json.JsonConvert.DeserializeObject<List<DecodedDataChunk>>(contentStr));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(decodedRect));
                                        FWAppObj.FWHost.RTDataManager.m_LastADCTimeStamp_rect = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp;
                                    }
                                }
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\RTDTempChunk.json"))
                                {
                                    using (var r_temp = new StreamReader(files1[mainCnt] + @"\RTDTempChunk.json"))
                                    {
                                        string contentStr = r_temp.ReadToEnd();
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.Clear();
                                        List<DecodedDataChunk> decodedTemp = new List<DecodedDataChunk>();
                                        decodedTemp.AddRange(Newtonsoft.Json.JsonConvert.DeserializeObject<List<DecodedDataChunk>>(contentStr));
                                        FWAppObj.FWHost.RTDataManager.RTDataStore_Temp.AddRange(FWAppObj.FWHost.RTDataManager.GetRTDataChunkFromDecodedObj(decodedTemp));
                                    }
                                }
                                // Without Modifications.json the expected result is a pass with no
                                // modifications.
                                if (QiSQipkt.Contains(files1[mainCnt] + @"\Modifications.json"))
                                {
                                    using (var UnitTestcase = new StreamReader(files1[mainCnt] + @"\Modifications.json")) // _Modifications.json file of particular test case 
                                    {
                                        string contentStr = UnitTestcase.ReadToEnd();
                                        UnitTestcaseResult msg = new UnitTestcaseResult();
                                        actualResultValues.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<UnitTestcaseResult>(contentStr));
                                    }
                                }
                                else
                                {
                                    UnitTestcaseResult msg = new UnitTestcaseResult();
                                    msg.Result = TestResult.PASS;
                                    msg.StrModifiedData = "Pass case, NO Modifications";
                                    actualResultValues.Add(msg);
                                }
                                // The decoder is loaded only when both lists are non-empty;
                                // otherwise its message list is reset.
                                if (PacketListFromQi?.Count > 0 && AssermsgFromQi?.Count > 0)
                                    objtesterComm.m_StrmSrv.m_objStreamerData.objProtocolDecode.UpdateDecodeEngine(PacketListFromQi, AssermsgFromQi);
                                else
                                    objtesterComm.m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetMsgList();
                                CommonHelper.IsSkip_testCase = false;
                                TCExecutionAbstract objTest = (TCExecutionAbstract)Activator.CreateInstance(mppgrpType);

                                objTest.ObjComm = objtesterComm; //To create independent engine object

                                List<QIvalidationhelper> mergedMsgList1 = new List<QIvalidationhelper>();
                                mergedMsgList1.Add(new QIvalidationhelper(objtesterComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.P1));
                                objTest.qIvalidationhelpers = mergedMsgList1;
                                objTest.testCase = new TestCaseDetails(testCaseEnum, testCaseEnum.ToString(), TestGroup.SPP, "", false, QIAppMode.E);
                                objTest.ValidateTest();
                                // testObj comes from the first folder of a group only and is
                                // reused for later folders, while dependentTestObj gets each
                                // folder's own result.
                                if (mainCnt == 0)
                                    testObj = objTest.testCase;
                                allTestObj.Add(testObj);
                                dependentTestObj.Add(objTest.testCase);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, $"Validation for {objTest.testCase.DisplayName + " - " + mainCnt} Completed");
                            }
                        }
                    }
                }

                GRL_Report_Module reportModule = new GRL_Report_Module();
                reportModule.GenerateHTMLReportforUnitCase(UnitTestBaseFolder, false, dependentTestObj, allTestObj, actualResultValues);
            }
            catch (Exception ex)
            {
                // Any error ends the whole replay with one message, and no report is written.
                FWAppObj.FWHost.ShowMessage("Error while running unit Test cases, check File names properly", null);
            }
        }

        /// <summary>
        /// To run automation json file for excerciser mode
        /// </summary>
        public void GererateUnitTestCasesforExercisermode()
        {
            // Deserializes every file in the EM and auto-mode output folders as TestCaseDetails
            // and passes both lists to the HTML comparison report. A missing folder throws to the
            // caller.
            string BasefolderLocation = FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\";
            string PresentEMTestCaseReportPath = BasefolderLocation + "EMUnitTestOutFiles\\";
            string PresentAutoTestCaseReportPath = BasefolderLocation + "AutoModeTestOutFiles\\";
            string fileName = "";

            List<TestCaseDetails> allTestObjEM = new List<TestCaseDetails>();
            List<TestCaseDetails> allTestObjAutomode = new List<TestCaseDetails>();
            var filesEM = Directory.GetFiles(PresentEMTestCaseReportPath);
            for (int ind = 0; ind < filesEM.Length; ind++)
            {
                string contents = "";
                using (StreamReader reader = new StreamReader(filesEM[ind]))
                {
                    contents = reader.ReadToEnd();
                    fileName = (reader.BaseStream as System.IO.FileStream).Name;
                    fileName = System.IO.Path.GetFileName(fileName);
                    TestCaseDetails TestEvalPrefs = (TestCaseDetails)JSONSerializer.Deserialize(typeof(TestCaseDetails), contents);
                    allTestObjEM.Add(TestEvalPrefs);
                }
            }

            var filesAutomode = Directory.GetFiles(PresentAutoTestCaseReportPath);
            for (int ind = 0; ind < filesAutomode.Length; ind++)
            {
                string contents = "";
                using (StreamReader reader = new StreamReader(filesAutomode[ind]))
                {
                    contents = reader.ReadToEnd();
                    fileName = (reader.BaseStream as System.IO.FileStream).Name;
                    fileName = System.IO.Path.GetFileName(fileName);
                    TestCaseDetails TestEvalPrefs = (TestCaseDetails)JSONSerializer.Deserialize(typeof(TestCaseDetails), contents);
                    allTestObjAutomode.Add(TestEvalPrefs);
                }
            }

            GRL_Report_Module reportModule = new GRL_Report_Module();
            reportModule.GenerateHTMLReportforUnitCase(BasefolderLocation, true, allTestObjEM, allTestObjAutomode, null);
        }
        #region Methods


        /// <summary>
        /// Assign default values to the property bag of c3
        /// </summary>
        /// <param name="appRoot"></param>
        private void AssignDefaultPropertyValues(string appRoot)
        {
            // Registers each property with its type, value and default, given as the last two
            // arguments. A failure silently stops the remaining registrations.
            try
            {

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_IPConfigType, typeof(IPConfigType), IPConfigType.LocalHost, IPConfigType.LocalHost));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_TesterStatus, typeof(C3HWConnStatus), C3HWConnStatus.Not_Connected, C3HWConnStatus.Not_Connected));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BOARD_FWMODE, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_SerialNumber, typeof(string), "", ""));
                // The tester host from the link's target address is used as both value and
                // default.
                WelriNo.BrivatraEthernetLink.GetTargetAddress(out string testerHost, out int testerPort);
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_C3IpAddress, typeof(string), testerHost, testerHost));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_IPAddressHistory, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BMCSerial, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_Plot_CSV_Log, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ShowDMXControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_SIGNALSTRENGTH_VALUE, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_CustomMode_Retry, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FOD_RPP_Disable, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_Masked_Packets, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ENABLE_POPUP, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RP_Offset, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Skip_Validation, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_AuthenticationMsg_Log, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_UnitTest_Data, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_256CyclesFopAssertion, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CaptureSignalCaptureFile, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CleanfoodPower, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEMO_TEST, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FOD_RPP_Start, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FOD_RPP_Start_Positive_Negative, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FOD_RPP_Stop, typeof(int), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FOD_RPP_Stop_Positive_Negative, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_LoadinPTphase, typeof(bool), true, true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_LossTable, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_Maximum_Power, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_Guaranteed_Power, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Disable_CalibrationPhase_Timeout, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_AutoCoilDetect, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_READ_COMMAND, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_WRITE_COMMAND, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_RAW_LSADC_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_READ_COMMAND_QIPACKETS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.COIL_Subsample, typeof(int), 100, 100));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RECTIFIED_Subsample, typeof(int), 100, 100));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_RTDM_DATA_COIL, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_RTDM_DATA_RECT, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_RTDM_SELFDIAGNOSIS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_RTDM_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEBUG_LOG_CC_LINE_DATA, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.WRITE_TIME_DELAY, typeof(int), 5, 5));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.READ_TIME_DELAY, typeof(int), 10, 10));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.InvalidTimeStampLogCompleteData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.WriteDMACSVData, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Enable_Calibration_Assertions, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableEyeDataDebugLog, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DebugFwDebug, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.IsQITMcalibrationDecodeEnabled, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CSVToolMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.MPPTPTFileTest, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.HiddePacketinHTML, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.UploadHistory, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.AnalogPingDetailsLogging, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BSUTinRetentionMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CMD_DEVELOPER_MODE, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Connection_Sharing_ForQIBTTester, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableDmaxMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableFODEloadControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableFODLoadControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableSelfLearning, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FODStepLoadControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FODTestLoadControl, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.SKIP_CURRENT_TEST, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TemperatureStreamEnable, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TestCaseDescSkip, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TestCase_ReRun, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TurnOffTPRpowerAfterTestcase, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.UncoupledCoilsEnabled, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.isAuthentication, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnablePlotLogs, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_C3PortNumber, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.MAC_Address, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Unpopulated_Slot_Number, typeof(List<string>), new List<string>(), new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LICENSE_MSG, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LICENSE_TYPE, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LICENSE_LEVEL, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.SWITCH_ON_OFF, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.GRL_MPP_SHORT_VER, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.GRL_MPP_FW_VER, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BOARD_HW_VERSION, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BOARD_FW_VERSION, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ELOAD_FW_VERSION, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ELOAD_HW_VERSION, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BOARD_SITE_CONNECTED, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CS_LicenseList, typeof(Dictionary<C3_hardwareLicense, LicenseType>), new Dictionary<C3_hardwareLicense, LicenseType>(), new Dictionary<C3_hardwareLicense, LicenseType>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ThermalCutOffTemp, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LastCalibrationDate, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.C3_CalibrationData, typeof(string), "", ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.C3_CalibrationDueData, typeof(string), "", ""));
                // Value and default differ here: EPP_PPP_1_3_4_0 against EPP_1_3_1.
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.currentQIAppmode, typeof(QIAppMode), QIAppMode.EPP_PPP_1_3_4_0, QIAppMode.EPP_1_3_1));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Only_ThermomuxDevMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.AutomationMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CommunicationMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ETs_QiConfigFile, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ReadGUIDropdownItem, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TC_MOI_Certification, typeof(QIAppMode), QIAppMode.V_1_2_4, QIAppMode.V_1_2_4));
                // The test lists offer a certification's tests under the program's app mode (ShouldMoiBeAdded): the TPR.
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.QI_APP_MODE, typeof(QIAppMode), QIAppMode.TPR, QIAppMode.TPR));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.DEMO_TEST, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.AssertionMsgEnableFopXCycleCount, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.AppMode, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ThermistorSettings, typeof(Dictionary<ThermoMuxChannel, int>), new Dictionary<ThermoMuxChannel, int>(), new Dictionary<ThermoMuxChannel, int>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ADC_TRACE_STATUS, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.HALLIs_AlignPad, typeof(bool), false, false));
                #region Assertion suppress Msgs
                //(assertion suppression)			
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ConfigureRemovalOfCoilpositingCheckCMD972IND1,
                                                                                    typeof(bool), false, false));



                // 'Assertion ConfigureCalibrationExceptionHandling' - where (removal of Assertion msg)

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_EXCEPTION_HANDLING_UNABLETOCALIBRATE,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_EXCEPTION_HANDLING_CIRCUIT_LOSS,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_EXCEPTION_HANDLING_OPERATIONFREQUENCY,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_EXCEPTION_HANDLING_MALFUNCTIONDETECTED,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RPP_CALIBRATION_TIMEOUT,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_EXCEPTION_HANDLING_PARAMETEERMISMATCHTIMEOUT,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CALIBRATION_TIMEOUT_SUPRESSION,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.INTF_STATE_TIMEOUT,
                                                                                    typeof(bool), false, false));


                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TotalColiSlot,
                                                                                    typeof(int), 64, 64));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TotalFramSlot,
                                                                                   typeof(int), 244, 244));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CrrTotalSlot,
                                                                                   typeof(int), 55, 55));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ELoadandPPSVersion,
                                                                                    typeof(double), 0, 0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGUFirmWareVersion,
                                                                                    typeof(double), 0, 0));

                /*End of Assertion suppression*/
                #endregion

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGUFirmWareFileRole,
                                                                                    typeof(bool), false, false));


                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EPTTypeC2CEnabled,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EPTTypeF2FEnabled,
                                                                                    typeof(bool), false, false));


                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.BootLoaderSwitchFR3R4Status,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RectVoltDoubleMeasurement,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.SoVersion,
                                                                                    typeof(int), 50, 50));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CheckParamErrorConditions,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem._TGU_TPR_16bit_ID_ReceivedPowerPulse_Count,
                                                                                    typeof(int), 650, 650));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ApplyPRMC256Cycles,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CheckParam10Setting,
                                                                                    typeof(bool), true, true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Neg_ReceivePower_FilterByInputPower,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LCDValueUnsigned_LCD_Status,
                                                                                    typeof(int), 0, 0));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem._TGU_TPR_16bit_ID_Enabled,
                                                                                    typeof(bool), true, true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem._TGU_TPR_16bit_ID_ReceivedPower_Enabled,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem._TGU_TPR_16bit_ID_Temperature_Enabled,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGUKeepBackLightEnabled,
                                                                                    typeof(bool), true, true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.LCDDisplayPSUnSignPSSStatus,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGUDisplayReceivedPowerStatus,
                                                                                   typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGUBslSwitchStatus,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TGU48VSwitchStatus,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.EnableSlaveSwitchAPIsForMPP,
                                                                                   typeof(bool), false, false));

                // When poll successful - Mark true - To update logfiles 
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.CoilChnl_Downsample2000_PoolSuccess,
                                                                                    typeof(bool), true, true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.Temp_Downsample8_PoolSuccess,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RTD_DATACOLLECTION_STARTED,
                                                                                   typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.FloatResultmeasurement,
                                                                                   typeof(bool), true, true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.SaveUnitTestCaseFiles,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.UnitTestCaseList,
                                                                                    typeof(List<string>), new List<string>(), new List<string>()));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.SaveExerciserReferenceFiles,
                                                                                    typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.REP_InProgressAndTimerControl,
                                                                                    typeof(bool), false, false));

                // The value is a new model while the default is null.
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.RetainValues,
                                                                                    typeof(ExerciserRetainValueModel), new ExerciserRetainValueModel(), null));

				FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ThermistorPlacementOutsideDUTEnable,
																					typeof(bool), false, false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TempSensorInsideTxCoilEnable,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TempSensorInsideDUTEnable,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TempSensorAlwaysONInsideDUTEnable,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TempSensorAlwaysONInsideTxCoilEnable,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.ThermistorPlacementInsideDUTEnable,
                                                                                    typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new AppFrameWork.Property(PropertyItem.TempSensorOutsideDUTEnable,
                                                                                    typeof(bool), false, false));

            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Handles the Forcestop event triggered from the views & warnig the hardware to release resources
        /// </summary>
        /// <param name="Isforcestop"></param>

        public void ForceStopEvent(bool Isforcestop)
        {
			// Callback from the host, registered in the constructor. It flags the Ethernet layer,
			// clears button states and runs Forcestop, where a true argument selects the
			// Ethernet-error description, then marks execution READY.
			EthernetEngine.EthernetCommunication.IsForcestopeventcalled = true;
            ModuleHelperTPR.btnClickHelper.FODStartTestCase = ModuleHelperTPR.btnClickHelper.GetCoilOptimumPosition = false;
            ModuleHelperTPR.btnClickHelper.LoadRamp = ModuleHelperTPR.btnClickHelper.StartCapture = false;
            Forcestop(Isforcestop);
            CommonHelper.IsTestcasesavin = false;
            FWAppObj.FWHost.TestExecutionState = HostState.READY;
        }

        /// <summary>
        /// Checks the compatibility of short circuit board, whether its connected and the short circuit test cases selected for Testing
        /// </summary>
        /// <param name="selectedTests"></param>
        /// <returns></returns>
        private bool CheckOCPTestcases(List<TestCaseDetails> selectedTests)
        {
            // With the short fixture connected, only M_6_16_9_2 and M_6_16_9_3 may run. Without
            // it, a list of at most two tests made up only of those OCP tests is refused.
            bool isValid = true;
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                if (FWAppObj.FWHost.IsShortFixtureConnected)
                {
                    // ExecuteTestCases passes every test under the MPP keys, selected or not.
                    var otherTests = selectedTests.FindAll(x => x.TestCaseEnum != ComplianceTestEnum.M_6_16_9_2 &&
                                                                x.TestCaseEnum != ComplianceTestEnum.M_6_16_9_3);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Other Test case count - {0}", otherTests.Count));
                    if (otherTests.Count > 0)
                    {
                        FWAppObj.FWHost.ShowMessage("The short circuit board was connected and trying to run other test cases, Please remove the short circuit board as per the user guide provided in the Help folder and re-run the selected test cases.", null);
                        return false;
                    }
                }
                else if (selectedTests.Count <= 2)
                {
                    // An empty list passes 0 ≤ 2 and 0 == 0, so it is refused; lists of three or
                    // more skip this check.
                    var ocpTests = selectedTests.FindAll(x => x.TestCaseEnum == ComplianceTestEnum.M_6_16_9_2 ||
                                                              x.TestCaseEnum == ComplianceTestEnum.M_6_16_9_3);
                    if (ocpTests.Count == selectedTests.Count)
                    {
                        FWAppObj.FWHost.ShowMessage("The short circuit board was not connected and trying to run OCP test cases, Please connect the short circuit board as per the user guide provided in the Help folder and re-run the selected test cases.", null);
                        return false;
                    }
                }
            }
            return isValid;

        }

        /// <summary>
        /// Start capture
        /// </summary>
        public void StartCapture(string testName, List<MeasurementChannels> ADCcnlList = null, bool IsTempSensorEnable = false, int isubsample = 223)
        {
            // Thin wrapper: capture starts with the given channels, temperature flag and
            // subsample.
            objtesterComm.Start_Service(testName, ADCcnlList, IsTempSensorEnable,isubsample);
        }

        /// <summary>
        /// Stop capture
        /// </summary>
        public void StopCapture(string testName, TestCaseDetails testObj = null, bool IOPDeatchHandle = false)
        {
            // Thin wrapper over Stop_Service that passes its three arguments through unchanged.
            objtesterComm.Stop_Service(testName, testObj, IOPDeatchHandle);
        }

        /// <summary>
        /// Number of packets to search on each side of the matching ELoad packet
        /// </summary>
        /// <param name="packetCount"></param>
        /// <returns></returns>
        private int CalculateLoopCount(int packetCount)
        {
            // Integer division, so 7 gives 3 and 1 gives 0.
            return packetCount / 2;
        }


        #endregion
    }
}
