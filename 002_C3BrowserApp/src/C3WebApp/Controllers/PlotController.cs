/*
 * Serves the plot view over HTTP. Most actions pass their query values unchanged to the shared
 * C3Engine._PlotControllerModel and return its channel data, packet lists, timings or test
 * results, while others build power-chart models from FWAppObj.FWHost. Trace files move both ways.
 * Uploads are written under the app data SignalFiles folder and handed to the plot model in two
 * calls, first with true and then with false once the file is in place. Downloads either zip
 * freshly written per-channel CSV files or read an existing trace file from wwwroot into memory.
 * Loading is skipped while FWHost.HostState is ExcelTestRunning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using AppFrameWork;
using System.IO.Compression;
using System.IO;
using QiDataResultsModel.Models;
using PelvoTec.DataPoints;
using QiDataResultsModel.Models.SignalMask;
using System.Reflection;
using AppFrameWork.PacketStreaming.PowerData;
using QiDataResultsModel;
using System.Text;
using TelroTra;
using C3WebApp.Helpers;
using static C3WebApp.Helpers.ControllerHelper;

namespace C3WebApp.Controllers
{
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class PlotController : ControllerBase
    {

        /// <summary>
        /// ASP.NET Core creates a controller per request, so this reads whatever
        /// ControllerHelper.PropertyBag holds when each request starts.
        /// </summary>
        private readonly PropertyBag _propertyBag = C3WebApp.Helpers.ControllerHelper.PropertyBag;
        [HttpGet("GetAllChannelData")]
        public Dictionary<int, ShortDisplayPoint> GetAllChannelData([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples)
        {
            // The side CSV log is written only when OLDSAVEDTRACE is set and the requested start
            // differs from the model's waveform start, with neither of them zero. For example, a
            // waveform start of 1.5 and a request start of 3.0 logs, while a request start of 0 or
            // 1.5 does not. When it logs, the model computes the data twice: once for the log and
            // once for the response.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.OLDSAVEDTRACE) == true && (C3Engine._PlotControllerModel.GetWaveformStartTime() != startTime && startTime != 0 && C3Engine._PlotControllerModel.GetWaveformStartTime() != 0)) CreateCSVLog(C3Engine._PlotControllerModel.GetAllChannelData(startTime, stopTime, numberOfSamples));
            return C3Engine._PlotControllerModel.GetAllChannelData(startTime, stopTime, numberOfSamples);

        }


        /// <summary>
        /// [NonAction] keeps this public helper from being routed as an endpoint.
        /// </summary>
        [NonAction]
        public void CreateCSVLog(Dictionary<int, ShortDisplayPoint> plotData)
        {
            // Any exception goes to the debug logger instead of propagating, so GetAllChannelData
            // still returns its data when the log cannot be written.
            try
            {
                ShortDisplayPoint spd_Voltage;
                ShortDisplayPoint spd_Current;
                // The name is the host's signal directory, the MPP_Plot_Report_ prefix and the
                // current time in ddMMyy_HHmmss form. Two calls within the same second produce the
                // same name, and FileMode.Create overwrites the earlier file.
                var fileName = FWAppObj.FWHost.DirSignalPath + "\\MPP_Plot_Report_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".csv";
                // TryGetValue leaves the out value at its default when the channel key is absent.
                plotData.TryGetValue((int)MeasurementChannels.VOut, out spd_Voltage);
                plotData.TryGetValue((int)MeasurementChannels.IOut, out spd_Current);

                using (var writer = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
                {
                    // The header gives each channel's start and end long times. The empty field
                    // keeps the voltage and current groups in separate columns.
                    writer.WriteLine($"Inverted Voltage, StTime:{spd_Voltage.StartDataLongTime}, SpTime:{spd_Voltage.EndDataLongTime}, ,Inverted Current, StTime:{spd_Current.StartDataLongTime}, SPTime:{spd_Current.EndDataLongTime}");
                    // Rows follow the voltage chunk's count and read the current chunk at the same
                    // index, so the current chunk needs at least as many values. A shorter one
                    // throws and lands in the catch.
                    for (int index = 0; index < spd_Voltage.DisplayDataChunk.Count(); ++index)
                    {
                        writer.WriteLine($"{spd_Voltage.DisplayDataChunk[index]}, , , , {spd_Current.DisplayDataChunk[index]}");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, "CreateCSVLog -> " + ex);
            }
        }


        [HttpGet("GetCCLinePackets")]

        public List<CClinePacket> GetCCLinePackets([FromQuery] double stopTime, [FromQuery] int lastPacketIndex)
        {
            return C3Engine._PlotControllerModel.GetCCLinePackets(stopTime, lastPacketIndex);
        }

        /// <summary>
        /// Chooses the 25W data set and chart models when Is25WSupported is true, and the standard
        /// pair otherwise. Both branches build a new PowerDataModelUI from a data set and its chart
        /// models.
        /// </summary>
        [HttpGet("getMultiCharts")]
        public PowerDataModelUI getMultiCharts()
        {
            PowerDataModelUI powerDataModelUIObj = null;
            if (FWAppObj.FWHost.Is25WSupported)
            {
                powerDataModelUIObj = new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.MplaExcelData25W,
                    FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels25W);
            }
            else
            {
                powerDataModelUIObj = new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.MplaExcelData,
                    FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels);
            }

            return powerDataModelUIObj;
        }

        /// <summary>
        /// Returns null unless AppMode is GRLA4WPCMobile. It also returns null when building the
        /// model throws, after logging the class and method name.
        /// </summary>
        public PowerChartDataModel GetLiveModePowerChartData()
        {
            PowerChartDataModel powerChartDataModelUIObj = null;
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.GRLA4WPCMobile)
                {
                    // Builds a new model from the host's current live-chart fields instead of
                    // returning the host's own object.
                    powerChartDataModelUIObj = new PowerChartDataModel(FWAppObj.FWHost.PowerChartDataModel.StartTimeStamp,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.StopTimeStamp,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.SampleCount,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.BufferResetDone,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.PowerDataPoint,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.PowerDataPointForTable,
                                                                                                    FWAppObj.FWHost.PowerChartDataModel.ChartPowerDataModels
                                                                                                    );
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, StaticHelpers.GetCurrentClassMethodName(ex));

            }
            return powerChartDataModelUIObj;
        }

        /// <summary>
        /// The route name GetAssersionPackets differs from the method name, so clients call it by
        /// the route.
        /// </summary>
        [HttpGet("GetAssersionPackets")]
        public List<AssersionMsg> GetAssersionPacketDetails_Calib([FromQuery] int lastPacketIndex, [FromQuery] double setEloadValue)
        {

            return C3Engine._PlotControllerModel.GetAssersionPacketDetails_Calib(lastPacketIndex, setEloadValue);
        }
        /// <summary>
        /// These simple-typed parameters bind from the query string. When a parameter is omitted,
        /// its default applies: skipTime 2, the others 0. The cast throws if the decoder returns
        /// any other type.
        /// </summary>
        [HttpGet("GetEPPTPTAssersionPackets")]
        public ActionResult<RTDataPowerLossCalib> GetEPPAssersionData_Calib(double skipTime = 2, double lastPacketTime = 0, int stratIndex = 0, int ass_lastPacketIndex = 0)
        {

            return (RTDataPowerLossCalib)FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetDMA2DecodedData_Calib(skipTime, lastPacketTime, stratIndex, ass_lastPacketIndex);
        }

        /// <summary>
        /// Called by the route name GetC3EPPBPPAssersionPackets, which also differs from the method
        /// name.
        /// </summary>
        [HttpGet("GetC3EPPBPPAssersionPackets")]
        public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib([FromQuery] int lastPacketIndex, [FromQuery] double setEloadValue)
        {
            List<AssersionMsg> returnlist = C3Engine._PlotControllerModel.GetC3EPPBPPAssersionPacketDetails_Calib(lastPacketIndex, setEloadValue);
            return returnlist;
        }
        [HttpGet("GetCCLinePreviousPackets")]

        public List<CClinePacket> GetCCLinePreviousPackets([FromQuery] int StartIndex, [FromQuery] int StopIndex)
        {
            return C3Engine._PlotControllerModel.GetCCLinePreviousPackets(StartIndex, StopIndex);
        }

        [HttpGet("GetSignalMaskData")]

        public List<CoordinatePoints> GetSignalMaskData()
        {
            return C3Engine._PlotControllerModel.GetSignalMaskData();
        }

        [HttpGet("GetChannelList")]

        public List<int> GetChannelList()
        {
            return C3Engine._PlotControllerModel.GetChannelList();
        }
        [HttpGet("GetEnabledChannels")]

        public List<int> GetEnabledChannels()
        {
            return C3Engine._PlotControllerModel.GetEnabledChannels();
        }

        [HttpGet("GetFileReadStatus")]
        public HostState GetFileReadStatus()
        {
            return C3Engine._PlotControllerModel.GetFileReadStatus();
        }

        /// <summary>
        /// The model supplies the base file name. The extension then selects between a CSV export
        /// zipped here and an existing .grltrace file under wwwroot.
        /// </summary>
        [HttpGet("GetSaveTraceFile/{extension}")]
        public async Task<ActionResult> GetSaveTraceFile(string extension)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, MethodBase.GetCurrentMethod().Name + " - Start");
            var zipFile = C3Engine._PlotControllerModel.GetSaveTraceFile(extension);

            string savedTracesPath = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\";
            string path = "";

            // The csv test lowercases the extension first. The grltrace test below compares it as
            // given.
            if (extension.ToLower().Contains("csv"))
            {
                // Asks the model for every channel with zero start and stop times and 2000
                // samples. Each returned channel is then written to its own CSV in SavedTraces.
                Dictionary<int, ShortDisplayPoint> temp = C3Engine._PlotControllerModel.GetAllChannelData(0, 0, 2000);
                foreach (int item in temp.Keys)
                {
                    ShortDisplayPoint shdp = temp[item];
                    // Ticks per sample is the long-time span divided by the sample count, using
                    // integer division. For example, 10,000 ticks over 2000 samples gives 5, so
                    // row i is stamped with the time for 5*i ticks.
                    long sampleTime = (shdp.EndDataLongTime - shdp.StartDataLongTime) / shdp.DisplayDataChunk.Count();
                    // The file is named after the MeasurementChannels member. The two temperature
                    // channels are given fixed names just below.
                    var fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\" + ((MeasurementChannels)item).ToString() + ".csv";

                    if (item == (int)MeasurementChannels.AmbienTemp) fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\Ambient_Temperature.csv";
                    if (item == (int)MeasurementChannels.ThermalCoilTemp) fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\FOorThermalCoil_Temp.csv";


                    // Append is false, so an earlier file of the same name is overwritten. The
                    // windows-1250 code page is used to encode the text, including the degree sign
                    // in temperature units.
                    using (StreamWriter sw = new StreamWriter(fileNameCSV, false, System.Text.Encoding.GetEncoding("windows-1250")))
                    {
                        string units = "";
                        // Channels that are not voltage, current or temperature get empty
                        // parentheses in the header.
                        if (item == (int)MeasurementChannels.VIn || item == (int)MeasurementChannels.VOut) units = "V";
                        else if (item == (int)MeasurementChannels.IIn || item == (int)MeasurementChannels.IOut) units = "A";
                        else if (item == (int)MeasurementChannels.AmbienTemp || item == (int)MeasurementChannels.ThermalCoilTemp) units = "°C";

                        sw.WriteLine("Timestamp (Sec), Value (" + units + ")");
                        for (int i = 0; i < shdp.DisplayDataChunk.Count; i++)
                        {
                            // Each row holds the converted time rounded to two decimals, then the
                            // sample value.
                            sw.WriteLine($@"{Math.Round(FWAppObj.FWHost.RTDataManager.GetTimeForTicks(sampleTime * i), 2)} ,  {shdp.DisplayDataChunk[i]}");
                        }
                        sw.Close();
                    }
                }
                // ZipFile.Open writes a zip-format archive under wwwroot, named from the model's
                // value plus ".rar". Create mode throws if a file of that name already exists.
                path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", zipFile + ".rar");
                using (var zArchive = ZipFile.Open(path, ZipArchiveMode.Create))
                {
                    // Every CSV in SavedTraces is archived, including ones not written above. Each
                    // file is deleted right after it is added, so the folder ends with no CSV
                    // files.
                    var csvFiles = Directory.GetFiles(savedTracesPath, "*.csv");
                    foreach (var item in csvFiles)
                    {
                        zArchive.CreateEntryFromFile(item, Path.GetFileName(item));
                        System.IO.File.Delete(item);
                    }
                    zArchive.Dispose();
                }
            }
            else if (extension.Contains("grltrace"))
            {
                path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", zipFile + ".grltrace");
            }

            // Return the zip file contents to the caller.
            MemoryStream memStream = new MemoryStream();
            // The whole file is buffered in memory so the FileStream can be closed before the
            // response is sent.
            using (var stream = new FileStream(path, FileMode.Open))
            {
                await stream.CopyToAsync(memStream);
            }
            // Rewinds the buffer; without this the returned stream would start at its end and send
            // nothing.
            memStream.Seek(0, SeekOrigin.Begin);
            FileStreamResult res = File(memStream, "application/octet-stream", Path.GetFileName(path));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, MethodBase.GetCurrentMethod().Name + " - Stop");

            
            return res;
        }

        [HttpGet("GetPacketlogFile")]
        public async Task<ActionResult> GetPacketlogFile()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, MethodBase.GetCurrentMethod().Name + " - Start");
            var signalFiles = C3Engine._PlotControllerModel.GetPacketlogFile();
            // The log is looked up under wwwroot, inside the host's SavedTracePath, by the name
            // the model returns plus ".log".
            var path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", FWAppObj.FWHost.SavedTracePath + "\\" + signalFiles + ".log");

            // Return the packet log file contents to the caller.
            MemoryStream memStream = new MemoryStream();
            using (var stream = new FileStream(path, FileMode.Open))
            {
                await stream.CopyToAsync(memStream);
            }
            memStream.Seek(0, SeekOrigin.Begin);
            FileStreamResult res = File(memStream, "application/octet-stream", Path.GetFileName(path));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, MethodBase.GetCurrentMethod().Name + " - Stop");
            return res;
        }

        [HttpGet("GetWaveformStartTime")]
        public double GetWaveformStartTime()
        {
            return C3Engine._PlotControllerModel.GetWaveformStartTime();
        }

        [HttpGet("GetWaveformStopTime")]
        public double GetWaveformStopTime()
        {
            return C3Engine._PlotControllerModel.GetWaveformStopTime();
        }

        [HttpGet("GetPlotData")]
        public ShortDisplayPoint PlotDataGet([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples, [FromQuery] int channelNumber)
        {
            return C3Engine._PlotControllerModel.PlotDataGet(startTime, stopTime, numberOfSamples, channelNumber);
        }

        [HttpPut("PutLoadWaveformFile")]
        [RequestSizeLimit(500 * 1024 * 1024)]
        [RequestFormLimits(MultipartBodyLengthLimit = 500 * 1024 * 1024)]
        public async Task<ActionResult> PutLoadWaveformFile([FromBody] WaveformFile WaveformFile)
        {
            // Reset before loading so the load starts with this flag false.
            CommonHelper.clearTestResultsForLoadTrace = false;
            // An empty path returns 400. A busy host (ExcelTestRunning) returns 200 without
            // loading anything.
            if (!String.IsNullOrEmpty(WaveformFile.FilePath))
            {
                if (FWAppObj.FWHost.HostState != HostState.ExcelTestRunning)
                {
                    var filePath = WaveformFile.FilePath;
                    C3Engine._PlotControllerModel.PutLoadWaveformFile(filePath);
                    // After a load, both QIHelper classes get an empty CurrentTestID.
                    LordeLix.QIHelper.CurrentTestID = "";
                    ElteNor.QIHelper.CurrentTestID = "";

                }

            }
            else
            {
                return BadRequest();
            }
            return Ok();
        }

        [HttpPut("PutWaveformFile")]
        [RequestSizeLimit(500 * 1024 * 1024)]
        [RequestFormLimits(MultipartBodyLengthLimit = 500 * 1024 * 1024)]
        public async Task<ActionResult> WaveformFilePut(IFormFile WaveformFile)
        {
            CommonHelper.clearTestResultsForLoadTrace = false;
            // Keeps the uploaded file's original name in CommonHelper.offlineFileName.
            CommonHelper.offlineFileName = WaveformFile.FileName;
            var saveDir = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
            // The target defaults to SignalFile.grltrace. The extension checks below can replace
            // it.
            var singlaFileName = Path.Combine(saveDir, "SignalFile.grltrace");
            FWAppObj.FWHost.isADCTextFile = false;
            // The first model call passes true. It runs before the busy check and before the
            // upload is saved; the call with false follows once the file exists.
            C3Engine._PlotControllerModel.WaveformFilePut(singlaFileName, true);
            if (FWAppObj.FWHost.HostState != HostState.ExcelTestRunning)
            {
                FWAppObj.FWHost.isPicoScopeFile = false;
                FWAppObj.FWHost.isTekScopeFile = false;

                // The checks use Contains, not EndsWith, and later matches win. For example,
                // "a.txt.log" becomes SignalFile.log.
                if (WaveformFile.FileName.Contains(".wfm"))
                {
                    singlaFileName = Path.Combine(saveDir, "SignalFile.wfm");

                }
                if (WaveformFile.FileName.Contains(".txt"))
                {
                    singlaFileName = Path.Combine(saveDir, "SignalFile.txt");

                }
                if (WaveformFile.FileName.Contains(".log"))
                {
                    singlaFileName = Path.Combine(saveDir, "SignalFile.log");

                }
                // .bin files get their own name only in GRLA4WPCMobile mode. Elsewhere they keep
                // the .grltrace target.
                if (FWAppObj.FWHost.AppMode == AppModule.GRLA4WPCMobile)
                {
                    if (WaveformFile.FileName.Contains(".bin"))
                    {
                        singlaFileName = Path.Combine(saveDir, "SignalFile.bin");

                    }
                }

                // Removing the old file first means an empty upload leaves no file, and the
                // request ends with 400.
                if (System.IO.File.Exists(singlaFileName))
                    System.IO.File.Delete(singlaFileName);
                if (WaveformFile.Length > 0)
                {

                    if (!System.IO.Directory.Exists(saveDir))
                        System.IO.Directory.CreateDirectory(saveDir);

                   
                    using (var stream = new FileStream(singlaFileName, FileMode.Create))
                    {
                        await WaveformFile.CopyToAsync(stream);
                    }
                }
                // The file exists here only if this upload wrote it, because any earlier copy was
                // deleted above.
                if (System.IO.File.Exists(singlaFileName))
                {
                    C3Engine._PlotControllerModel.WaveformFilePut(singlaFileName, false);
                    // Reports 80% to the status window once the model has processed the saved
                    // file.
                    StatusWindow.UpdateTestStepStatus(@"Read and decode completed : 80%");

                    return Ok();
                }
                else
                {
                    return BadRequest("Unable to process signal file");
                }

            }
            else
            {
                // A busy host gets 400, although the model call with true has already run.
                return BadRequest("Applicaiton is busy State, Unable to process signal file");
            }

        }

        [HttpPut("PutClearCapture")]
        public void PutClearCapture()
        {
            C3Engine._PlotControllerModel.PutClearCapture();
        }

        [HttpGet("GetWaveformTestResult")]

        public List<TestResultsModel> GetWaveformTestResult()
        {
            return C3Engine._PlotControllerModel.GetWaveformTestResult();
        }

        [HttpGet("GetFilteredPackets")]
        public List<CClinePacket> GetFilteredPackets([FromQuery] string Filteredpacket)
        {
            return C3Engine._PlotControllerModel.GetFilteredPackets(Filteredpacket);
        }

        [HttpGet("GetAuthenticationMessages")]
        public List<CClinePacket> GetAuthenticationMessages()
        {
            return C3Engine._PlotControllerModel.GetAuthenticationMessages();
        }

        /// <summary>
        /// Builds the chart response from the host's XceWindowData and its chart models.
        /// </summary>
        [HttpGet("getmpp_charts")]
        public PowerDataModelUI GetMPP_TPT_Power_Info_Off()
        {
            return new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.XceWindowData,
                    FWAppObj.FWHost.PowerDataModel.XCEWindowChartPowerDataModels);
        }


        /// <summary>
        /// Returns only the name from GetSaveTraceFile, without reading or building a file.
        /// </summary>
        [HttpGet("GetSaveTraceFilepath/{extension}")]
        public string GetSaveTraceFilepath(string extension)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, MethodBase.GetCurrentMethod().Name + " - Start");
            var zipFile = C3Engine._PlotControllerModel.GetSaveTraceFile(extension);

            return (zipFile);
        }


        [HttpPut("WaveformFilePutPath")]
        public void WaveformFilePutPath([FromBody] WaveformFile FilePath)
        {
            string serverpath = FilePath.FilePath;
            // The model calls run only when the host is not busy, and the one with false only for
            // a non-empty path.
            if (FWAppObj.FWHost.HostState != HostState.ExcelTestRunning)
            {
                C3Engine._PlotControllerModel.WaveformFilePut(serverpath, true);

                if ((serverpath != null) && (serverpath != ""))
                {
                    C3Engine._PlotControllerModel.WaveformFilePut(serverpath, false);
                }
            }

            // File.Copy without overwrite throws when the target exists, so any existing
            // SignalFile.grltrace is deleted first. The copy runs whatever the host state.
            if (System.IO.File.Exists(FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace"))
                System.IO.File.Delete(FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace");
            System.IO.File.Copy(serverpath, FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace");
        }
    }
}
