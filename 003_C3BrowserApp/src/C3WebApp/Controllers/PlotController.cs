/*
 * Exposes plotting and trace-file HTTP endpoints under api/Plot that a browser client calls to
 * fetch waveform samples, packet lists, calibration assertion data, and power and impedance chart
 * models, and to upload, load, save and download trace files. Most actions forward to
 * ControllerHelper.C3Engine._PlotControllerModel, while others read FWAppObj.FWHost or static
 * helpers directly. State is shared through those static objects: host state, app mode,
 * CommonHelper flags and the QIHelper test IDs. As a result, every request sees and changes the
 * same data. Each action catches its own exceptions, logs the method name and message, and returns
 * an empty collection, null, 0, READY or an error result instead of throwing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using AppFrameWork;
using AppFrameWork.PacketStreaming.ImpedanceData;
using AppFrameWork.PacketStreaming.PowerData;
using LordeLix;
using ElteNor;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using C3WebApp.Helpers;
using QiDataModel;
using WelvoTra;
using QiDataResultsModel;
using QiDataResultsModel.Models;

#endregion Using Directives

namespace C3WebApp.Controllers
{
    /// <summary>
    /// Routes resolve to api/Plot/... through the [controller] token. Because of [ApiController],
    /// simple parameters without an attribute, such as those of GetEPPAssersionData_Calib, bind
    /// from the query string. Every action has the same shape: forward to a shared engine or host
    /// object inside try/catch, log failures at Error level, and return a fallback value instead of
    /// letting the exception reach the pipeline.
    /// </summary>
    [EnableCors("MyPolicy")]
    [ApiController()]
    [Route("api/[controller]")]
    public class PlotController : ControllerBase
    {
        /// <summary>
        /// Holds whatever ControllerHelper.PropertyBag returns when this instance is built; ASP.NET
        /// Core constructs a controller per request, so the initializer runs on every request.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        /// <summary>
        /// GetAllChannelData
        /// </summary>
        /// <param name="startTime">startTime</param>
        /// <param name="stopTime">stopTime</param>
        /// <param name="numberOfSamples">numberOfSamples</param>
        /// <returns>Channel Data</returns>
        [HttpGet("GetAllChannelData")]
        public Dictionary<int, PelvoTec.DataPoints.ShortDisplayPoint> GetAllChannelData([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples)
        {
            // Returns the model's channel-to-points map for the requested window. On any exception
            // it logs and returns an empty dictionary, so the client cannot tell a failure from a
            // window with no channels.
            try
            {
                // The CSV snapshot is written only when Enable_Plot_CSV_Log is on, the requested
                // start differs from the waveform's own start time, and neither of them is 0.
                // Example: with a waveform start of 1.5, a request starting at 1.5 or at 0 is not
                // logged, but one starting at 3.0 is.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Enable_Plot_CSV_Log) == true && (startTime != ControllerHelper.C3Engine._PlotControllerModel.GetWaveformStartTime()) && (startTime != 0) && (ControllerHelper.C3Engine._PlotControllerModel.GetWaveformStartTime() != 0))
                {
                    // The logged data comes from a separate model call with the same arguments as
                    // the returned result, so the model is queried twice whenever logging is on.
                    CreateCSVLog(ControllerHelper.C3Engine._PlotControllerModel.GetAllChannelData(startTime, stopTime, numberOfSamples));
                }
                return ControllerHelper.C3Engine._PlotControllerModel.GetAllChannelData(startTime, stopTime, numberOfSamples);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new Dictionary<int, PelvoTec.DataPoints.ShortDisplayPoint>(); }
        }


        /// <summary>
        /// [NonAction] stops this public method from being exposed as an endpoint; in this
        /// controller it is reached only from GetAllChannelData.
        /// </summary>
        [NonAction]
        public void CreateCSVLog(Dictionary<int, PelvoTec.DataPoints.ShortDisplayPoint> plotData)
        {
            // Writes channels 2 and 3 of one plot request side by side into a new timestamped CSV
            // in the host's signal directory. Failures are logged with the full exception text,
            // not only the message as the endpoints do.
            try
            {
                // The ddMMyy_HHmmss stamp changes once per second, so two logs written in the same
                // second get the same name and FileMode.Create below overwrites the earlier one.
                string tempLogFileName = FWAppObj.FWHost.DirSignalPath + @"\" + @"MPP_Plot_Report_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".csv";

                // Keys 2 and 3 are written under the inverted voltage and inverted current
                // headings. If a key is absent, TryGetValue leaves the variable at its default
                // value.
                plotData.TryGetValue(2, out PelvoTec.DataPoints.ShortDisplayPoint chInvVol);
                plotData.TryGetValue(3, out PelvoTec.DataPoints.ShortDisplayPoint chInvCurr);
                using (StreamWriter getData = new StreamWriter(new FileStream(tempLogFileName, FileMode.Create, FileAccess.Write)))
                {
                    // Voltage sits in column 0 and current in column 4, with an empty field
                    // between the two header groups. The row format below leaves columns 1 to 3
                    // blank so each value lines up under its heading.
                    getData.WriteLine(string.Format("Inverted Voltage, StTime:{0}, SpTime:{1}, ,Inverted Current, StTime:{2}, SPTime:{3}", chInvVol.StartDataLongTime, chInvVol.EndDataLongTime, chInvCurr.StartDataLongTime, chInvCurr.EndDataLongTime));
                    // The loop count follows the voltage chunk and indexes the current chunk with
                    // the same i. If the current chunk is shorter, indexing throws, the catch logs
                    // it, and the using block still closes a partly written file.
                    for (int i = 0; i < chInvVol.DisplayDataChunk.Count(); i++)
                    {
                        getData.WriteLine(string.Format("{0}, , , , {1}", chInvVol.DisplayDataChunk[i], chInvCurr.DisplayDataChunk[i]));
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CreateCSVLog -> " + ex.ToString()); }
        }
        /// <summary>
        /// Get ccline packets up to the given plot chart stop time.
        /// </summary>
        /// <param name="lastPacketIndex">lastPacketIndex</param>
        /// <param name="stopTime">stopTime</param>
        /// <returns>Returns the list of CClinePacket.</returns>
        [HttpGet("GetCCLinePackets")]
        public List<CClinePacket> GetCCLinePackets([FromQuery] double stopTime, [FromQuery] int lastPacketIndex)
        {
            // Passes the chart stop time and the client's last packet index to the model
            // unchanged. Failures yield an empty list rather than an error status, so a polling
            // client just receives no packets.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetCCLinePackets(stopTime, lastPacketIndex);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<CClinePacket>(); }
        }

        /// <summary>
        /// This method used to get the multi charts data and return this chart data to HTML client to show the chart.
        /// </summary>
        /// <returns>PowerDataModelUI object</returns>
        [HttpGet("getMultiCharts")]
        public PowerDataModelUI getMultiCharts()
        {
            // Chooses between two sets of MPLA Excel data on the host's PowerDataModel. The 25W
            // set is used when the certification check passes for either the pre-contract or the
            // post-contract app mode with coil TPT_LONG702; otherwise the default set is used. A
            // null return on failure reaches the client as 204 No Content.
            try
            {
                PowerDataModelUI MultiChartData = null;
                // The two VerifyMPPCertification calls differ only in the QIAppMode argument, so
                // the 25W branch is taken if either contract mode matches.
                if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP_TPT, DecodeHelper.DecodedAppmode, DutProfile.MPP_TPT, QIAppMode.MPP_PRE_CONTRACT, ElteNor.QIHelper.SelectedcoilTypeinFW, CoilType.TPT_LONG702) ||
                    StaticHelpers.VerifyMPPCertification(DutProfile.MPP_TPT, DecodeHelper.DecodedAppmode, DutProfile.MPP_TPT, QIAppMode.MPP_POST_CONTRACT, ElteNor.QIHelper.SelectedcoilTypeinFW, CoilType.TPT_LONG702))
                {
                    MultiChartData = new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.MplaExcelData25W, FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels25W);
                }
                else
                {
                    MultiChartData = new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.MplaExcelData, FWAppObj.FWHost.PowerDataModel.MPLAExcelChartPowerDataModels);
                }
                return MultiChartData;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return null; }
        }

        /// <summary>
        /// Method to get power chart Data,this method calls PlotControlTPT.cs present in WelvoTra to get the power info.
        /// </summary>
        /// <returns>PowerChartDataModel in Json Format</returns>
        [HttpGet("GetOfflinePFOData")]
        public ActionResult<PowerChartDataModel> GetPowerChartDataModelForOffline()
        {
            // Reads live-mode power chart data from PlotControlTPT and maps a null result to 404.
            // Exceptions also map to 404 but with a different message, so only the body text
            // separates missing data from an error.
            try
            {
                PowerChartDataModel liveModePowerChartData = PlotControlTPT.GetLiveModePowerChartData();
                // Return the power chart data as a response
                if (liveModePowerChartData == null)
                {
                    return NotFound("No data available");
                }
                else
                {
                    return Ok(liveModePowerChartData);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return NotFound("Error occurred while fetching data"); }
        }

        /// <summary>
        /// Method to get the TestCase Names
        /// </summary>
        /// <returns>List as Json format</returns>
        [HttpGet("GetTestcaseNameListForPowerChart")]
        public ActionResult<List<string>> GetTestcaseNameListForPowerChart()
        {
            try
            {
                // Only available in MPP_TPT app mode; any other mode gets 400. A null list gives
                // 404, while an empty list still returns 200 with an empty array.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    List<string> testcaseNameList = ElteNor.QIHelper.groupTestcaseNamelist;

                    // Check if the list is missing
                    if (testcaseNameList == null)
                    {
                        // If the list is missing, return a 404 Not Found response
                        return NotFound("No data available");
                    }
                    else
                    {
                        // Otherwise return the data with a 200 OK response
                        return Ok(testcaseNameList);
                    }
                }
                else
                {
                    return BadRequest("This API is only applicable for MPP TPT");
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return NotFound("Error occurred while fetching data"); }
        }


        /// <summary>
        /// Method to get assesion packets from device.
        /// </summary>
        /// <param name="lastPacketIndex">In and Out parameter</param>
        /// <param name="setEloadValue">Eload value to be set</param>
        /// <param name="isCircuitLoss">is for circuit Loss</param>
        /// <returns>Returns the list of AssersionMsg</returns>
        [HttpGet("GetAssersionPackets")]
        public List<AssersionMsg> GetAssersionPacketDetails_Calib([FromQuery] int lastPacketIndex, [FromQuery] double setEloadValue, [FromQuery] bool isCircuitLoss = false)
        {
            // Exposed under the route GetAssersionPackets rather than the method name.
            // isCircuitLoss defaults to false when the query omits it, all three values pass
            // unchanged to the model, and a failure returns an empty list.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetAssersionPacketDetails_Calib(lastPacketIndex, setEloadValue, isCircuitLoss);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<AssersionMsg>(); }
        }

        [HttpGet("GetEPPTPTAssersionPackets")]
        public ActionResult<RTDataPowerLossCalib> GetEPPAssersionData_Calib(double skipTime = 2, double lastPacketTime = 0, int stratIndex = 0, int ass_lastPacketIndex = 0)
        {
            // Unlike most actions here, this reads straight from a decoder on the host's
            // RTDataManager instead of the plot model. Omitted query values fall back to a
            // skipTime of 2 and 0 for the rest. The RTDataPowerLossCalib result converts
            // implicitly to ActionResult, and errors give 404.
            try
            {
                return FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetDMA2DecodedData_Calib(skipTime, lastPacketTime, stratIndex, ass_lastPacketIndex);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return NotFound("Error occurred while fetching data"); }
        }
        [HttpGet("GetC3EPPBPPAssersionPackets")]
        public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib([FromQuery] int lastPacketIndex, [FromQuery] double setEloadValue, [FromQuery] int rPPCalib_Ver)
        {
            // Passes rPPCalib_Ver through unchanged together with lastPacketIndex and
            // setEloadValue. The result is kept in a local only to be returned, and a failure
            // gives an empty list.
            try
            {
                List<AssersionMsg> myAssersionList = ControllerHelper.C3Engine._PlotControllerModel.GetC3EPPBPPAssersionPacketDetails_Calib(lastPacketIndex, setEloadValue, rPPCalib_Ver);
                return myAssersionList;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<AssersionMsg>(); }
        }

        [HttpGet("GetC3TPRRPPAssersionPacketDetails_Calib_V2")]
        public V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2([FromQuery] int lastPacketIndex, [FromQuery] double targetVrect, [FromQuery] double tolerance, [FromQuery] int pacCount)
        {
            // Forwards targetVrect, tolerance and pacCount with the packet index to the model's V2
            // routine. On failure it returns null, which ASP.NET Core sends as 204 No Content
            // rather than an error code.
            try
            {
                V2_RPPCalibDataModel myAssersionList = ControllerHelper.C3Engine._PlotControllerModel.GetC3TPRRPPAssersionPacketDetails_Calib_V2(lastPacketIndex, targetVrect, tolerance, pacCount);
                return myAssersionList;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return null; }
        }

        /// <summary>
        /// Method to get ccline previous packets for the given Id.
        /// </summary>
        /// <param name="StartIndex">long</param>
        /// <param name="StopIndex">time</param>
        /// <returns>Returns the list of CClinePacket.</returns>
        [HttpGet("GetCCLinePreviousPackets")]
        public List<CClinePacket> GetCCLinePreviousPackets([FromQuery] int StartIndex, [FromQuery] int StopIndex)
        {
            // Both bounds pass straight through to the model using the query names StartIndex and
            // StopIndex. A failure returns an empty list.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetCCLinePreviousPackets(StartIndex, StopIndex);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<CClinePacket>(); }
        }

        /// <summary>
        /// Gets a list of Signal Mask data.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSignalMaskData")]
        public List<QiDataResultsModel.Models.SignalMask.CoordinatePoints> GetSignalMaskData()
        {
            // Returns an empty list on failure, which the client cannot distinguish from having no
            // mask points.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetSignalMaskData();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<QiDataResultsModel.Models.SignalMask.CoordinatePoints>(); }
        }

        /// <summary>
        /// To get all the channel data saved at the time of reading RUN to know which channel needs to be plotted.
        /// </summary>
        /// <returns>List of channels to plot.</returns>
        [HttpGet("GetChannelList")]
        public List<int> GetChannelList()
        {
            // GetChannelList and GetEnabledChannels call different model methods despite sharing a
            // summary. Both return an empty list on failure, which looks to the client like no
            // channels to plot.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetChannelList();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<int>(); }
        }
        /// <summary>
        /// To get all the channel data saved at the time of reading RUN to know which channel needs to be plotted.
        /// </summary>
        /// <returns>List of channels to plot.</returns>
        [HttpGet("GetEnabledChannels")]
        public List<int> GetEnabledChannels()
        {
            // Same fallback as GetChannelList: an empty list when the model call throws.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetEnabledChannels();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<int>(); }
        }

        /// <summary>
        /// get the Loaded signal file Reading completion status.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetFileReadStatus")]
        public HostState GetFileReadStatus()
        {
            // Returns HostState.READY when the model call throws, so a client polling this
            // endpoint cannot tell a failure from the READY state.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetFileReadStatus();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return HostState.READY; }
        }


        /// <summary>
        /// To save the current capture session as a file on the server side. And, also transfers the same file to the client as a download file.
        /// </summary>
        /// <param name="extension">extension</param>
        /// <returns></returns>
        [HttpGet("GetSaveTraceFile/{extension}")]
        public async Task<ActionResult> GetSaveTraceFile(string extension)
        {
            // Asks the model to save the capture and receives a base path, to which an extension
            // is appended. For csv, it writes one CSV per channel into SavedTraces, packs every
            // CSV there into an archive and deletes those files. For grltrace, it serves the saved
            // trace directly. Either way, the file is buffered in memory and returned as a
            // download.
            try
            {
                // The Start and Stop markers are logged at Error level, so they appear wherever
                // error logging is enabled.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Start");

                string zipFile = ControllerHelper.C3Engine._PlotControllerModel.GetSaveTraceFile(extension);
                string savedTracesPath = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\";
                string path = "";
                // The csv test ignores case through ToLower, but the grltrace test below is
                // case-sensitive. An extension matching neither leaves path empty, so the
                // FileStream open throws and the client gets 400.
                if (extension.ToLower().Contains("csv"))
                {
                    // Fetches every channel for export with start and stop of 0 and 2000 samples;
                    // the model decides which range those arguments map to.
                    Dictionary<int, PelvoTec.DataPoints.ShortDisplayPoint> temp = ControllerHelper.C3Engine._PlotControllerModel.GetAllChannelData(0, 0, 2000);

                    foreach (int itemKey in temp.Keys)
                    {
                        PelvoTec.DataPoints.ShortDisplayPoint shdp = temp[itemKey];
                        // The per-sample spacing in long-time ticks is the span divided by the
                        // point count, using integer division. Example: start 0, end 2,000,000 and
                        // 2000 points give 1000, so point 5 is stamped with the time for 5000
                        // ticks. An empty chunk divides by zero, which the outer catch turns into
                        // 400.
                        long sampleTime = (shdp.EndDataLongTime - shdp.StartDataLongTime) / shdp.DisplayDataChunk.Count();

                        // Files are named after the key's MeasurementChannels name, and keys 11
                        // and 12 are then given the fixed names below.
                        string fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\" + ((MeasurementChannels)itemKey).ToString() + ".csv";
                        if (itemKey == 11)
                            fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\Ambient_Temperature.csv";
                        if (itemKey == 12)
                            fileNameCSV = FWAppObj.FWHost.AppDataFolder + "SavedTraces\\FOorThermalCoil_Temp.csv";
                        // Each channel file is opened with append set to false, so a CSV left from
                        // an earlier export with the same name is overwritten.
                        using (StreamWriter sw = new StreamWriter(fileNameCSV, false, Encoding.GetEncoding("windows-1250")))
                        {
                            string units = "";
                            // Units follow the key: 0 and 2 are volts, 1 and 3 are amps, and 11
                            // and 12 are °C. Any other key gets an empty unit in the header.
                            if (itemKey == 0 || itemKey == 2) units = "V";
                            else if (itemKey == 1 || itemKey == 3) units = "A";
                            else if (itemKey == 11 || itemKey == 12) units = "°C";
                            sw.WriteLine("Timestamp (Sec), Value (" + units + ")");
                            for (int i = 0; i < shdp.DisplayDataChunk.Count; i++)
                            {
                                // Each row holds the sample's time from GetTimeForTicks, rounded
                                // to 2 decimals, followed by the raw value.
                                sw.WriteLine(string.Format("{0} ,  {1}", Math.Round(FWAppObj.FWHost.RTDataManager.GetTimeForTicks(sampleTime * i), 2), shdp.DisplayDataChunk[i]));
                            }
                            sw.Close();
                        }
                    }

                    // The archive is created at the model's base path plus this suffix.
                    // ZipArchiveMode.Create fails if a file already exists at that path, and the
                    // catch then returns 400.
                    path = zipFile + ".rar";

                    using (ZipArchive zArchive = ZipFile.Open(path, ZipArchiveMode.Create))
                    {
                        // Get All the CSV File and store it into ZIP File
                        string[] csvFiles = Directory.GetFiles(savedTracesPath, "*.csv");
                        // Every CSV in SavedTraces is added under its bare file name and then
                        // deleted, including any not written by this call, so the folder is left
                        // with no CSV files after packing.
                        foreach (string filePath in csvFiles)
                        {
                            zArchive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
                            System.IO.File.Delete(filePath);
                        }
                        //clear the memory of Zip File

                        zArchive.Dispose();
                    }
                }
                else if (extension.Contains("grltrace"))
                {
                    // For grltrace, the model's saved trace file is served as is.
                    path = zipFile + ".grltrace";

                }
                // The whole file is copied into memory before responding, so the FileStream closes
                // at the end of its using block. The MemoryStream is handed to the
                // FileStreamResult, which disposes it after writing the response.
                MemoryStream memStream = new MemoryStream();

                using (var stream = new FileStream(path, FileMode.Open))
                {
                    await stream.CopyToAsync(memStream);
                }
                // Rewinding is required because CopyToAsync leaves the position at the end;
                // without it the download would be empty.
                memStream.Seek(0, SeekOrigin.Begin);
                var res = File(memStream, "application/octet-stream", Path.GetFileName(path));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Stop");
                return res;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return BadRequest("Error occurred while fetching trace file"); }
        }

        [HttpGet("GetPacketlogFile")]
        public async Task<ActionResult> GetPacketlogFile()
        {
            // Serves the packet log named by the model: SavedTracePath is prefixed, ".log" is
            // appended, and the file is buffered and returned like the trace download. A missing
            // file makes the open throw, and the client receives 400.
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Start");
                string signalFiles = ControllerHelper.C3Engine._PlotControllerModel.GetPacketlogFile();
                string path = FWAppObj.FWHost.SavedTracePath + "\\" + signalFiles + ".log";

                MemoryStream memStream = new MemoryStream();

                using (var stream = new FileStream(path, FileMode.Open))
                {
                    await stream.CopyToAsync(memStream);
                }
                memStream.Seek(0, SeekOrigin.Begin);

                var res = File(memStream, "application/octet-stream", Path.GetFileName(path));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Stop");
                return res;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return BadRequest("Error occurred while fetching packet log file"); }
        }

        /// <summary>
        /// To returns the start time of the currently loaded waveform. This is required to schedule the initial call for drawing the chart.
        /// </summary>
        /// <returns>start time</returns>
        [HttpGet("GetWaveformStartTime")]
        public double GetWaveformStartTime()
        {
            // Returns 0 on failure; GetAllChannelData treats a 0 start time as a reason to skip
            // CSV logging.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetWaveformStartTime();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return 0; }
        }

        /// <summary>
        /// To return the end time of the waveform.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetWaveformStopTime")]
        public double GetWaveformStopTime()
        {
            // Returns 0 on failure, the same fallback as the start time, so a client seeing both
            // values as 0 has no usable waveform range.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetWaveformStopTime();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return 0; }
        }

        /// <summary>
        /// To plot the waveform on the chart.
        /// </summary>
        /// <param name="startTime">startTime</param>
        /// <param name="stopTime">stopTime</param>
        /// <param name="numberOfSamples">numberOfSamples</param>
        /// <param name="channelNumber">channelNumber</param>
        /// <returns></returns>
        [HttpGet("GetPlotData")]
        public PelvoTec.DataPoints.ShortDisplayPoint PlotDataGet([FromQuery] double startTime, [FromQuery] double stopTime, [FromQuery] int numberOfSamples, [FromQuery] int channelNumber)
        {
            // Single-channel counterpart of GetAllChannelData. The channel number goes to the
            // model with the window and sample count, there is no CSV logging, and a failure
            // returns null, which is sent as 204.
            try
            {

                return ControllerHelper.C3Engine._PlotControllerModel.PlotDataGet(startTime, stopTime, numberOfSamples, channelNumber);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return null; }
        }

        /// <summary>
        /// To load the trace file for the specified test.
        /// </summary>
        /// <param name="WaveformFile">WaveformFile</param>
        /// <returns></returns>
        [HttpPut("PutLoadWaveformFile")]
        [RequestSizeLimit(524_288_000), RequestFormLimits(MultipartBodyLengthLimit = 524_288_000)]
        public async Task<ActionResult> PutLoadWaveformFile([FromBody] WaveformFile WaveformFile)
        {
            // Loads a server-side trace path taken from the JSON body. When the host is BUSY, the
            // load and the test ID reset are skipped but the response is still 200, so only a null
            // or empty path produces a plain 400 here.
            try
            {
                // The flag is set to false before the path check, so it stays false even when the
                // request is then rejected.
                CommonHelper.clearTestResultsForLoadTrace = false;
                if (!String.IsNullOrEmpty(WaveformFile.FilePath))
                {
                    string path = WaveformFile.FilePath;
                    if (FWAppObj.FWHost.HostState != HostState.BUSY)
                    {
                        ControllerHelper.C3Engine._PlotControllerModel.PutLoadWaveformFile(path);
                        // After a load, both QIHelper CurrentTestID values are set to empty, so
                        // neither helper keeps the previous test ID.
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
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return BadRequest("Error occurred while loading waveform file"); }
        }

        [HttpPut("PutWaveformFile")]
        [RequestSizeLimit(524_288_000), RequestFormLimits(MultipartBodyLengthLimit = 524_288_000)]

        public async Task<ActionResult> WaveformFilePut(IFormFile WaveformFile)
        {
            // Stores an uploaded trace under SignalFiles with a fixed base name and hands it to
            // the model in two calls: WaveformFilePut(name, true) before anything else, and
            // WaveformFilePut(name, false) after the file is written. The stored extension comes
            // from the uploaded name, and the original name is kept in
            // CommonHelper.offlineFileName.
            try
            {
                CommonHelper.clearTestResultsForLoadTrace = false;
                CommonHelper.offlineFileName=WaveformFile.FileName;
                string saveDir = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles");
                string singlaFileName = Path.Combine(saveDir, "SignalFile.grltrace");
                FWAppObj.FWHost.isADCTextFile = false;
                // This first call always uses the .grltrace name and runs before the BUSY check,
                // so it happens even when the upload is then refused.
                ControllerHelper.C3Engine._PlotControllerModel.WaveformFilePut(singlaFileName, true);
                if (FWAppObj.FWHost.HostState != HostState.BUSY)
                {
                    FWAppObj.FWHost.isPicoScopeFile = false;
                    FWAppObj.FWHost.isTekScopeFile = false;
                    // Extensions are chosen by substring tests in order, so a later match wins: a
                    // name containing both .txt and .log is stored as SignalFile.log. A name
                    // matching none of them keeps .grltrace.
                    if (WaveformFile.FileName.Contains(".wfm"))
                        singlaFileName = Path.Combine(saveDir, "SignalFile.wfm");
                    if (WaveformFile.FileName.Contains(".txt"))
                        singlaFileName = Path.Combine(saveDir, "SignalFile.txt");
                    if (WaveformFile.FileName.Contains(".log"))
                        singlaFileName = Path.Combine(saveDir, "SignalFile.log");
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        // .bin is accepted only in MPP_TPT app mode; in any other mode a .bin
                        // upload is stored under the .grltrace name.
                        if (WaveformFile.FileName.Contains(".bin")) singlaFileName = Path.Combine(saveDir, "SignalFile.bin");
                    }
                    // Deleting first means a zero-length upload leaves no file at all, which the
                    // existence check below turns into 400 rather than reusing an older upload.
                    if ((System.IO.File.Exists(singlaFileName)))
                        System.IO.File.Delete(singlaFileName);
                    if (WaveformFile.Length > 0)
                    {
                        // The directory is created only here, after the first model call has
                        // already received a path inside it.
                        if (!Directory.Exists(saveDir)) Directory.CreateDirectory(saveDir);
                        using (var stream = new FileStream(singlaFileName, FileMode.Create))
                        {
                            await WaveformFile.CopyToAsync(stream);
                        }
                    }


                    if (System.IO.File.Exists(singlaFileName))
                    {
                        ControllerHelper.C3Engine._PlotControllerModel.WaveformFilePut(singlaFileName, false);
                        // On success the status window is updated to report that read and decode
                        // have reached 80%.
                        StatusWindow.UpdateTestStepStatus("Read and decode completed : 80%");
                        return Ok();
                    }
                    else
                    {
                        return BadRequest("Unable to process signal file");
                    }
                }
                else
                    return BadRequest("Applicaiton is busy State, Unable to process signal file");
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return BadRequest("Error occurred while processing waveform file"); }
        }

        /// <summary>
        /// To clear the capture data in the memory.
        /// </summary>
        [HttpPut("PutClearCapture")]
        public void PutClearCapture()
        {
            // Returns an empty 200 whatever happens; a failure is only logged, so the client gets
            // the same response whether or not the capture was cleared.
            try
            {
                ControllerHelper.C3Engine._PlotControllerModel.PutClearCapture();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); }
        }

        /// <summary>
        /// Signal file test results data will be load from the test result file infomations now.
        /// </summary>
        /// <returns>Test result data model information</returns>
        [HttpGet("GetWaveformTestResult")]
        public List<TestResultsModel> GetWaveformTestResult()
        {
            // Returns an empty list on failure, which looks like a waveform with no results.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetWaveformTestResult();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<TestResultsModel>(); }
        }

        /// <summary>
        /// Method to get the filtered packets based on command packet entered.
        /// </summary>
        /// <param name="Filteredpacket"></param>
        /// <returns></returns>
        [HttpGet("GetFilteredPackets")]
        public List<CClinePacket> GetFilteredPackets([FromQuery] string Filteredpacket)
        {
            // Passes the client's filter string to the model unchanged, and a failure returns an
            // empty list.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetFilteredPackets(Filteredpacket);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<CClinePacket>(); }
        }

        /// <summary>
        /// Method to get the Authenticated packets based on command packet entered.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAuthenticationMessages")]
        public List<CClinePacket> GetAuthenticationMessages()
        {
            // Takes no input and returns an empty list on failure, the same fallback as the other
            // packet queries.
            try
            {
                return ControllerHelper.C3Engine._PlotControllerModel.GetAuthenticationMessages();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return new List<CClinePacket>(); }
        }

        /// <summary>
        /// This method will return MPP_TPT power info
        /// </summary>
        /// <returns></returns>
        [HttpGet("getmpp_charts")]
        public PowerDataModelUI GetMPP_TPT_Power_Info_Off()
        {
            // Builds the UI model from the XCE window data on the host's PowerDataModel without
            // any app-mode check, unlike getMultiCharts, which chooses between data sets. A null
            // PowerDataModel throws here and the client receives null as 204.
            try
            {
                return new PowerDataModelUI(FWAppObj.FWHost.PowerDataModel.XceWindowData, FWAppObj.FWHost.PowerDataModel.XCEWindowChartPowerDataModels);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return null; }
        }

        /// <summary>
        /// To get Impendence Chart Data for the currently displayed test.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetImpendenceData")]
        public ActionResult<ImpedancePayloadModel> GetImpendenceData()
        {
            // Returns 404 when the host has no impedance model, its payload or chart list is null
            // or empty, or the Always_Save_Charts_in_Reports setting reads false. The
            // null-conditional on ImpedanceDataModel keeps a missing model on the 404 path instead
            // of throwing, and real errors give 500.
            try
            {
                ImpedancePayloadModel impedancePayloadModel = FWAppObj.FWHost.ImpedanceDataModel?.ImpedanceChartPayload;

                // Check if the list is empty
                if (impedancePayloadModel == null || impedancePayloadModel.ImpedanceChartModels == null || impedancePayloadModel.ImpedanceChartModels.Count == 0 || (bool)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Always_Save_Charts_in_Reports, true) == false)
                {
                    // If the list is empty, return a 404 Not Found response
                    return NotFound("No impedance data available");
                }
                else
                {
                    // If the list is not empty, return the data with a 200 OK response
                    return Ok(impedancePayloadModel);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return StatusCode(500, "Error occurred while fetching impedance data"); }
        }

        /// <summary>
        /// To save the current capture session as a file on the server side and return the saved file path.
        /// </summary>
        /// <param name="extension">extension</param>
        /// <returns></returns>
        [HttpGet("GetSaveTraceFilepath/{extension}")]
        public string GetSaveTraceFilepath(string extension)
        {
            // Makes the same model call as GetSaveTraceFile but returns only the resulting path
            // string, with no CSV export, packing or file streaming. A failure returns an empty
            // string.
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Start");

                string path = ControllerHelper.C3Engine._PlotControllerModel.GetSaveTraceFile(extension);


                return path;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); return string.Empty; }
        }

        /// <summary>
        /// Method to load the trace file to the selected test.
        /// </summary>
        /// <param name="FilePath">FilePath</param>
        [HttpPut("WaveformFilePutPath")]
        public void WaveformFilePutPath([FromBody] WaveformFile FilePath)
        {
            // Loads a trace from a path in the body and then copies that file over
            // SignalFiles/SignalFile.grltrace. When the host is BUSY the model calls are skipped,
            // but the delete and copy still run. With a null or empty path File.Copy throws and
            // the exception is only logged, since the action returns nothing.
            try
            {
                
                string path = FilePath.FilePath;
                if (FWAppObj.FWHost.HostState != HostState.BUSY)
                {

                    // The true call runs even for an empty path; only the false call is guarded by
                    // the non-empty check.
                    ControllerHelper.C3Engine._PlotControllerModel.WaveformFilePut(path, true);
                    if (path != null && path != "")
                        ControllerHelper.C3Engine._PlotControllerModel.WaveformFilePut(path, false);
                }
                // The existing copy is removed first because File.Copy without the overwrite flag
                // throws when the target already exists.
                if (System.IO.File.Exists(FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace"))
                    System.IO.File.Delete(FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace");
                System.IO.File.Copy(path, FWAppObj.FWHost.AppDataFolder + "//SignalFiles//SignalFile.grltrace");




            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - Exception: " + ex.Message); }
        }


    }

}
