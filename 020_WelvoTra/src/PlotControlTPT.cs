/*
 * Connects the TPT plot view to the shared controller helper, its capture engine and the host's
 * live data stores; most methods just forward to `ModuleHelperTPT.m_controllerHelper` or its
 * `m_c3EngineTPT` engine. Loading a waveform picks a reader by path: .wfm goes through the host's
 * signal factory, .bin is decoded in MPP_TPT mode, and anything else goes to the capture engine.
 * That choice sets `isTekScopeFile`, which later decides where channel lists and start and stop
 * times come from. Packet queries wrap entries of `RTCCLinePktStore` or
 * `AuthenticationPacketStore` in new `CClinePacket` objects.
 */
using AppFrameWork;
using PelvoTec.DataPoints;
using ElteNor;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using static QiDataResultsModel.Models.SignalMask;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra
{
	/// <summary>
	/// Holds no fields of its own, so every call reads or changes shared state on the controller
	/// helper, `FWAppObj.FWHost`, `CommonHelper` and `GRLplot`, and instances are interchangeable.
	/// </summary>
	public class PlotControlTPT : iUIPlotController
	{
		/// <summary>
		/// Get GetAllChannelData for Plotting
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="stopTime"></param>
		/// <param name="numberOfSamples"></param>
		/// <returns>Dictionary<int, ShortDisplayPoint></returns>
		public Dictionary<int, ShortDisplayPoint> GetAllChannelData(double startTime, double stopTime, int numberOfSamples)
		{
			// Returns the helper's result unchanged, keyed by int.
			return ModuleHelperTPT.m_controllerHelper.GetAllChannelData(startTime, stopTime, numberOfSamples);
		}

		/// <summary>
		/// Get CClinePacket For Packets Tab
		/// </summary>
		/// <param name="stopTime"></param>
		/// <param name="lastPacketIndex"></param>
		/// <returns>List<CClinePacket></returns>
		public List<CClinePacket> GetCCLinePackets(double stopTime, int lastPacketIndex)
		{
			// The extra arguments 0 and false are fixed here, so callers can only choose the stop
			// time and the last packet index.
			return ModuleHelperTPT.m_controllerHelper.GetCCLinePackets(stopTime, lastPacketIndex, 0, false);
		}

		/// <summary>
		/// Get AssersionPacketDetails_Calibration , to get cable details and RPP
		/// </summary>
		/// <param name="lastPacketIndex"></param>
		/// <param name="setEloadValue"></param>
		/// <param name="isCircuitLoss"></param>
		/// <returns></returns>
		public List<AssersionMsg> GetAssersionPacketDetails_Calib(int lastPacketIndex, double setEloadValue = 50.0, bool isCircuitLoss = false)
		{
			// The second argument is fixed at 0, and the load value and circuit-loss flag pass
			// through with their defaults of 50.0 and false.
			return ModuleHelperTPT.m_controllerHelper.GetAssersionPacketDetails_Calib(lastPacketIndex, 0, setEloadValue, isCircuitLoss);
		}

		/// <summary>
		/// Calibration for C3 EPPB, PP
		/// </summary>
		/// <param name="lastPacketIndex"></param>
		/// <param name="setEloadValue"></param>
		/// <returns></returns>
		public List<AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib(int lastPacketIndex, double setEloadValue = 50.0, int rPPCalib_Ver = 0)
		{
			return ModuleHelperTPT.m_controllerHelper.GetC3EPPBPPAssersionPacketDetails_Calib(lastPacketIndex, 0, setEloadValue, 0);
		}
		public V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2(int lastPacketIndex, double targetVrect, double tolerance, int pacCount)
		{
			V2_RPPCalibDataModel rPPCalibData_C3_TP = null;
			return rPPCalibData_C3_TP;
		}

		/// <summary>
		/// Get previous CClinePackets
		/// </summary>
		/// <param name="StartIndex"></param>
		/// <param name="StopIndex"></param>
		/// <returns></returns>
		public List<CClinePacket> GetCCLinePreviousPackets(int StartIndex, int StopIndex)
		{
			// Reuses the same helper call as `GetCCLinePackets`, but with stop time 0 and both
			// index bounds supplied, so the packets are picked by index range.
			return ModuleHelperTPT.m_controllerHelper.GetCCLinePackets(0, StartIndex, StopIndex, false);
		}

		/// <summary>
		/// Get SignalMask, VoltageMask, CurrentMask for plotting
		/// </summary>
		/// <returns></returns>
		public List<CoordinatePoints> GetSignalMaskData()
		{
			// The list is created before the try, so a failure in the mask code returns an empty
			// list instead of throwing to the caller.
			List<CoordinatePoints> coordinatePointsLst = new List<CoordinatePoints>();
			try
			{
				SignalMask mask = new SignalMask();
				coordinatePointsLst = mask.UpdateVoltageMask();
			}
			catch (Exception ex)
			{
				// The exception is only logged, and the caller gets whatever the list held before
				// the failure, which is empty.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetSignalMaskData() -->> " + ex);
			}
			return coordinatePointsLst;
		}

		/// <summary>
		/// Get List of channels, using this waveform channel creation
		/// </summary>
		/// <returns>List<int></returns>
		public List<int> GetChannelList()
		{
			// A loaded Tek scope file is shown as one pseudo channel instead of asking the engine
			// for its channel numbers.
			if (FWAppObj.FWHost.isTekScopeFile) return new List<int> { (int)MeasurementChannels.tekScopeFile };
			return ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.GetSignalChannelNumbers();
		}

		/// <summary>
		/// Get Enabled Channels
		/// </summary>
		/// <returns>List<int></returns>
		public List<int> GetEnabledChannels()
		{
			List<int> enabledChannels = new List<int>();
			// Copies the enum values of `GRLplot`'s signal list into plain ints, in the same
			// order.
			List<MeasurementChannels> enabledSignalList = GRLplot.GetSignalList;
			for (int i = 0; i < enabledSignalList.Count; i++)
			{
				enabledChannels.Add((int)enabledSignalList[i]);
			}
			return enabledChannels;
		}

		/// <summary>
		/// Get file open wait stats
		/// </summary>
		/// <returns></returns>
		public HostState GetFileReadStatus()
		{
			// BUSY is only the starting value; every branch below overwrites it.
			HostState plotLoadstate = HostState.BUSY;
			if (GRLplot != null)
			{
				//Read File
				if (GRLplot.m_objSniffer.GetDataStoreHandle == null)
					GRLplot.m_objSniffer.Initialize();

				// Waiting outranks BUSY, and READY needs both stores to be in neither state. For
				// example, packet state READY with signal state BUSY gives BUSY, and packet state
				// Waiting with signal state BUSY gives Waiting. The data store is created on the
				// first poll if it is still null, so this check always has a handle to read.
				if (GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.Waiting || GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.Waiting)
					plotLoadstate = HostState.Waiting;
				else if (GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate == HostState.BUSY || GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate == HostState.BUSY)
					plotLoadstate = HostState.BUSY;
				else
					plotLoadstate = HostState.READY;
			}
			else
				plotLoadstate = HostState.READY;
			return plotLoadstate;

		}

		/// <summary>
		/// Save the capture file
		/// </summary>
		/// <returns></returns>
		public string GetSaveTraceFile(string extension)
		{
			//create new dir if not exits
			if (!Directory.Exists(FWAppObj.FWHost.SavedTracePath))
				Directory.CreateDirectory(FWAppObj.FWHost.SavedTracePath);
			//delete existing trace, csv and rar files
			else
			{
				DirectoryInfo tmpDir = new DirectoryInfo(FWAppObj.FWHost.SavedTracePath);
				foreach (FileInfo tmpFile in tmpDir.GetFiles())
				{
					// Extensions are matched with Contains, so any extension that contains one of
					// these strings is deleted too; each save therefore leaves only the new
					// capture among these types.
					if ((tmpFile.Extension.Contains(".grltrace") || tmpFile.Extension.Contains(".csv")) || tmpFile.Extension.Contains(".rar"))
						tmpFile.Delete();
				}
			}
			// The suffix is the current local time as 14 digits, year down to seconds, so two
			// saves within the same second get the same name.
			string fileName = "GRL_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");

			string tempFolderPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
			string retSaveTrace = Path.Combine(FWAppObj.FWHost.SavedTracePath, fileName);

			// The engine writes into the saved-trace folder and uses the temp folder. The returned
			// path has no extension added.
			ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.SaveCaptureFile(FWAppObj.FWHost.SavedTracePath, fileName, tempFolderPath);
			return retSaveTrace;
		}

		/// <summary>
		/// Save the packet log data into file 
		/// </summary>
		/// <returns></returns>
		public string GetPacketlogFile()
		{
			// Any existing .log file in the folder is deleted first, which is why the `File.Copy`
			// below, called without overwrite, does not hit an existing destination.
			if (!Directory.Exists(FWAppObj.FWHost.SavedTracePath))
				Directory.CreateDirectory(FWAppObj.FWHost.SavedTracePath);
			else
			{
				DirectoryInfo tmpDir = new DirectoryInfo(FWAppObj.FWHost.SavedTracePath);
				foreach (FileInfo tmpFile in tmpDir.GetFiles())
				{
					if (tmpFile.Extension.Contains(".log"))
						tmpFile.Delete();
				}
			}

			string fileName = "GRL_Signal_File_" + DateTime.Now.ToString("yyyyMMddHHmmss");

			string tempFolderPath = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\packetData.log";
			// Throws if the source packet log does not exist. Unlike `GetSaveTraceFile`, only the
			// bare file name is returned, without folder or extension.
			File.Copy(tempFolderPath, FWAppObj.FWHost.SavedTracePath + "\\" + fileName + ".log");
			return fileName;

		}

		/// <summary>
		/// Get Waveform file Start Time
		/// </summary>
		/// <returns></returns>
		public double GetWaveformStartTime()
		{
			// The Tek times are the values `WaveformFilePut` stored when it read the .wfm file;
			// other files ask the capture engine.
			if (FWAppObj.FWHost.isTekScopeFile)
				return ModuleHelperTPT.m_controllerHelper.TekStartTime;
			return ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.GetSignalStartTime();
		}

		/// <summary>
		/// Get waveform file stop time
		/// </summary>
		/// <returns></returns>
		public double GetWaveformStopTime()
		{

			if (FWAppObj.FWHost.isTekScopeFile)
				return ModuleHelperTPT.m_controllerHelper.TekStopTime;
			return ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.GetSignalStopTime();
		}

		/// <summary>
		/// Get single channel plot deatils
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="stopTime"></param>
		/// <param name="numberOfSamples"></param>
		/// <param name="channelNumber"></param>
		/// <returns></returns>
		public ShortDisplayPoint PlotDataGet(double startTime, double stopTime, int numberOfSamples, int channelNumber)
		{
			// The argument order changes here: the engine takes the channel first, then the time
			// window and sample count.
			return ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.GetSignalPlotDetails(channelNumber, startTime, stopTime, numberOfSamples);
		}


		/// <summary>
		/// To Load waveform file
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool PutLoadWaveformFile(string path)
		{
			// Cleared before any check, so a call with an empty path or a busy host still resets
			// this flag.
			CommonHelper.clearTestResultsForLoadTrace = false;
			bool isLoadWaveform = false;
			// Returns false without loading when the path is null or empty, or when the host is
			// BUSY.
			if (!string.IsNullOrEmpty(path))
			{
				//If not in Scope mode && wave form not loaded
				if (FWAppObj.FWHost.HostState != HostState.BUSY)
				{
					ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.LoadSignalCaptureFile(path);
					// The current test ID is reset after loading, so results from before the load
					// are no longer tied to a test.
					QIHelper.CurrentTestID = "";
					isLoadWaveform = true;
				}
			}
			return isLoadWaveform;
		}

		/// <summary>
		/// To Load waveform file
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool WaveformFilePut(string path, bool Onlyresetparams)
		{
			// These results are reset on every call, even when the call then returns false.
			CommonHelper.clearTestResultsForLoadTrace = false;
			CommonHelper.TestObj_Waveform = null;
			//aIf not in Scope mode && wave form not loaded
			if (FWAppObj.FWHost.HostState != HostState.BUSY)
			{
				// Once the host is not BUSY, the test enum, both scope-file flags and the Tek
				// times are reset before the path is looked at. Calling with `Onlyresetparams`
				// true stops here, returns false, and leaves those values reset.
				CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.InbandSyncFrequency;
				FWAppObj.FWHost.isPicoScopeFile = false;
				FWAppObj.FWHost.isTekScopeFile = false;

				ModuleHelperTPT.m_controllerHelper.TekStartTime = 0;
				ModuleHelperTPT.m_controllerHelper.TekStopTime = 0;

				if (File.Exists(path) && !Onlyresetparams)
				{
					if (path.Contains(".wfm"))
					{
						FWAppObj.FWHost.isTekScopeFile = true;

						ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle = FWAppObj.FWHost.SignalClassFactory.GetSignalObject(path);
						ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle.Name = "SignalFile";
						ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle.CreateDisplayBuffer = true;
						ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle.ReadWaveform();
						// The stop time is the product of `RecordLength`, `SampleRate` and
						// 100000000, cast to long, so any fraction is dropped before it is stored.
						ModuleHelperTPT.m_controllerHelper.TekStopTime = (long)(ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle.RecordLength * ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle.SampleRate * 100000000);
						// The file was read in full on the line above, so both load states are set
						// to READY directly; `GetFileReadStatus` then reports READY without
						// waiting on the sniffer.
						GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate = HostState.READY;
						GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate = HostState.READY;
					}
					// This check is chained to the .wfm check, so only a path that is neither
					// .wfm nor .bin falls into the else branch below and is loaded through the
					// capture engine.
					else if (path.Contains(".bin"))
					{
						// Outside MPP_TPT mode a .bin file is neither decoded nor marked ready,
						// yet the method still returns true.
						if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
						{
							FWAppObj.FWHost.RTDataManager.ResetMPPTPTDMA3Data();
							List<byte> allbytes = File.ReadAllBytes(path ?? "").ToList();
							// The whole file is passed to the decoder as one chunk, and the
							// decoded data is then written out to CSV.
							FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.UpdateRTDataChunkMPP_TPTEyeData(allbytes, true);
							FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.WriteRTDataChunkToCSVFile(null, "");
							GRLplot.m_objSniffer.GetDataStoreHandle.CClinePktLoadstate = HostState.READY;
							GRLplot.m_objSniffer.GetDataStoreHandle.SignalLoadstate = HostState.READY;
						}
					}
					else
					{
						// Clears the test list and the current test ID before the capture engine
						// loads the new file. The Tek handle is set to null afterwards so a
						// previous .wfm reader is not kept.
						CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
						QIHelper.CurrentTestID = "";
						ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.LoadSignalCaptureFile(path);
						ModuleHelperTPT.m_controllerHelper.TekScopewfmFIle = null;
					}
					return true;
				}

				return false;
			}

			return false;
		}
		/// <summary>
		/// Clear the Capture
		/// </summary>
		public void PutClearCapture()
		{
			// BUSY is treated as live scope mode: the streamer is restarted there, while otherwise
			// only results and data models are cleared.
			if (FWAppObj.FWHost.HostState == HostState.BUSY) // Scope Mode
			{
				List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>();
				measurementChannels.Add(MeasurementChannels.Rectified_Voltage);
				measurementChannels.Add(MeasurementChannels.currentIn);

				// Plotting stays off from the clear until the streamer is restarted and the plot
				// is reset, then it is turned back on.
				GRLplot.m_objSniffer.PlotEnabled = false;

				GRLplot.m_objSniffer.ClearAllPlotData();

				//Clear all the packets
				ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.m_objStreamerData.ClearAllPacketData();
				// Restarts streaming on just the two channels listed above, with fixed arguments,
				// and `ResetPlot` is then given the same list.
				ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.m_StrmSrv.StartStreamer("QiSignalCapture", measurementChannels, 167, false, true);

				GRLplot.ResetPlot(measurementChannels);
				GRLplot.m_objSniffer.PlotEnabled = true;
			}
			else
			{
				// Sets the flag that `PutLoadWaveformFile` and `WaveformFilePut` clear, and
				// replaces the power and impedance data models with fresh ones by passing true.
				CommonHelper.clearTestResultsForLoadTrace = true;
				GRLplot.m_objSniffer.ClearAllPlotData();
				FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Clear();
				CommonHelper.CurrentReportFilePath = "";
				FWAppObj.FWHost.DirTempreport = "";
				FWAppObj.FWHost.PowerDataModel = AppFrameWork.PacketStreaming.PowerData.PowerDataModel.GetPowerDataModelService(true);
				FWAppObj.FWHost.ImpedanceDataModel = AppFrameWork.PacketStreaming.ImpedanceData.ImpedanceDataModel.GetImpedanceDataModelService(true);
				FWAppObj.FWHost.PowerChartDataModel?.ResetValues();
			}
		}

		/// <summary>
		/// Get The waveform Test result
		/// </summary>
		/// <returns></returns>
		public List<TestResultsModel> GetWaveformTestResult()
		{
			// Uses `CommonHelper.TestObj_Waveform`, which `WaveformFilePut` sets to null on every
			// call.
			List<TestResultsModel> list = ModuleHelperTPT.m_controllerHelper.CreateTestResultForWaveform(CommonHelper.TestObj_Waveform);
			return list;
		}

		/// <summary>
		/// Get Filtered packets
		/// </summary>
		/// <param name="Filteredpacket"></param>
		/// <returns></returns>
		public List<CClinePacket> GetFilteredPackets(string Filteredpacket)
		{
			List<CClinePacket> cClinePackets = new List<CClinePacket>();
			List<QIPktData> CClinePkts = new List<QIPktData>();
			// The filter is a comma-separated list. A null value, an empty string or the text
			// "null" all fall back to the newest 1000 packets, handled in the else branch below.
			if (Filteredpacket != null && Filteredpacket != "" && Filteredpacket != "null")
			{
				string[] Filteredpacketlst = Filteredpacket.Split(',');
				// "All Messages" anywhere in the filter returns the whole store and ignores every
				// other token.
				if (Filteredpacket.Contains("All Messages"))
					CClinePkts = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;
				else
				{
					if (Filteredpacketlst.Length != 0)
					{
						if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 0)
						{
							// Each token adds its own matches: "Tester Status Messages" adds
							// assertion packets, "Qi Messages" adds all others, and any other
							// token adds packets whose `PktType` equals it exactly. Matches are
							// appended per token without removing duplicates, so "Qi Messages"
							// together with a Qi packet type lists those packets twice, in token
							// order rather than store order.
							for (int i = 0; i < Filteredpacketlst.Length; i++)
							{
								if (Filteredpacketlst[i].Contains("Tester Status Messages"))
									CClinePkts.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.IsFWassertionMsg == true));
								else if (Filteredpacketlst[i].Contains("Qi Messages"))
									CClinePkts.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.IsFWassertionMsg == false));
								else
									CClinePkts.AddRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.FindAll(x => x.PktType == Filteredpacketlst[i]));
							}

						}
					}
					else
					{
						// Keeps only the newest 1000 packets; for a store of 1500 this is
						// `GetRange(500, 1000)`, which covers indices 500 to 1499.
						if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 1000)
							CClinePkts = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - 1000, 1000);
						else
							CClinePkts = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;
					}
				}
				// Each selected entry is wrapped in a new `CClinePacket`; when nothing matched,
				// the empty list created at the top is returned.
				if (CClinePkts.Count > 0)
					cClinePackets = CClinePkts.Select(packet => new CClinePacket(packet)).ToList();
			}
			else
			{
				// Same newest-1000 rule as above, used when there is no filter at all.
				if (FWAppObj.FWHost.RTDataManager.RTCCLinePktStore?.Count > 1000)
					CClinePkts = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.GetRange(FWAppObj.FWHost.RTDataManager.RTCCLinePktStore.Count - 1000, 1000);
				else
					CClinePkts = FWAppObj.FWHost.RTDataManager.RTCCLinePktStore;

				if (CClinePkts.Count > 0)
					cClinePackets = CClinePkts.Select(packet => new CClinePacket(packet)).ToList();
			}
			return cClinePackets;
		}
		/// <summary>
		/// Get authentication messages
		/// </summary>
		/// <returns></returns>
		public List<CClinePacket> GetAuthenticationMessages()
		{
			List<CClinePacket> cClinePackets = new List<CClinePacket>();
			// Links each stored packet to the one after it, writing the result into the store
			// entries themselves. The loop stops one short of the end, so the last packet's link
			// is not updated, and an empty or single-packet store runs no iterations.
			for (int cclinecount = 0; cclinecount < FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Count - 1; cclinecount++)
			{
				FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[cclinecount].m_NextQImsgDif.index = FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[cclinecount + 1].Index;
				// The gap runs from this packet's `stopTick` to the next packet's `startTick`; for
				// example, stopTick 420 and a next startTick of 500 give 80.
				FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[cclinecount].m_NextQImsgDif.TimeDifference = FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[cclinecount + 1].startTick - FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[cclinecount].stopTick;
			}
			// Wrapping happens after linking, so every returned packet that has a successor
			// carries up-to-date next-message values.
			for (int packetcount = 0; packetcount < FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Count; packetcount++)
			{
				cClinePackets.Add(new CClinePacket(FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore[packetcount]));
			}

			return cClinePackets;
		}
		/// <summary>
		/// Get PowerChartData
		/// </summary>
		/// <returns></returns>
		public static AppFrameWork.PacketStreaming.PowerData.PowerChartDataModel GetLiveModePowerChartData()
		{
			AppFrameWork.PacketStreaming.PowerData.PowerChartDataModel powerChartDataModel = null;
			try
			{
				// Outside MPP_TPT mode nothing is built and null is returned.
				if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
				{
					// Builds a new model from the host's current chart values. If the host model
					// is null, the property access throws, the exception is logged, and null is
					// returned.
					powerChartDataModel = new AppFrameWork.PacketStreaming.PowerData.PowerChartDataModel(FWAppObj.FWHost.PowerChartDataModel.startTimeStamp, FWAppObj.FWHost.PowerChartDataModel.stopTimeStamp, FWAppObj.FWHost.PowerChartDataModel.sampleCount, FWAppObj.FWHost.PowerChartDataModel.bufferResetDone, FWAppObj.FWHost.PowerChartDataModel.powerDataPoint, FWAppObj.FWHost.PowerChartDataModel.powerDataPointForTable, FWAppObj.FWHost.PowerChartDataModel.chartPowerDataModels);
				}

			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
			}
			return powerChartDataModel;
		}
	}
}
