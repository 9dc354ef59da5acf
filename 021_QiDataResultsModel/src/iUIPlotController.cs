/*
 * Declares how a UI reads captured waveform and packet data: sampled points per channel over a
 * time window, packet lists by time or by index, assertion details for calibration, and file load,
 * save and clear calls. Time bounds are doubles and packet positions are int indexes, so a caller
 * can pass back the last index it holds.
 */
namespace QiDataResultsModel
{
    public interface iUIPlotController
    {
        /// <summary>
        /// Keyed by int channel number, each value a ShortDisplayPoint for the same start, stop and
        /// sample count. PlotDataGet returns the same type for one channel.
        /// </summary>
        System.Collections.Generic.Dictionary<int, PelvoTec.DataPoints.ShortDisplayPoint> GetAllChannelData(double startTime, double stopTime, int numberOfSamples);

        System.Collections.Generic.List<Models.CClinePacket> GetCCLinePackets(double stopTime, int lastPacketIndex);

        /// <summary>
        /// setEloadValue defaults to 50 and isCircuitLoss to false, so a call that passes only the
        /// index uses those values.
        /// </summary>
        System.Collections.Generic.List<AppFrameWork.AssersionMsg> GetAssersionPacketDetails_Calib(int lastPacketIndex,double setEloadValue = 50, bool isCircuitLoss = false);

        /// <summary>
        /// rPPCalib_Ver defaults to 0 when it is omitted.
        /// </summary>
        System.Collections.Generic.List<AppFrameWork.AssersionMsg> GetC3EPPBPPAssersionPacketDetails_Calib(int lastPacketIndex, double setEloadValue = 50, int rPPCalib_Ver = 0);

        /// <summary>
        /// The V2 form returns one model instead of a list, and its target, tolerance and count
        /// arguments have no defaults.
        /// </summary>
        AppFrameWork.V2_RPPCalibDataModel GetC3TPRRPPAssersionPacketDetails_Calib_V2(int lastPacketIndex, double targetVrect, double tolerance, int pacCount);

        System.Collections.Generic.List<Models.CClinePacket> GetCCLinePreviousPackets(int StartIndex, int StopIndex);

        System.Collections.Generic.List<Models.SignalMask.CoordinatePoints> GetSignalMaskData();

        System.Collections.Generic.List<int> GetChannelList();

        System.Collections.Generic.List<int> GetEnabledChannels();

        AppFrameWork.HostState GetFileReadStatus();

        string GetSaveTraceFile(string extension);
        string GetPacketlogFile();

        double GetWaveformStartTime();

        double GetWaveformStopTime();

        PelvoTec.DataPoints.ShortDisplayPoint PlotDataGet(double startTime, double stopTime, int numberOfSamples, int channelNumber);

        bool PutLoadWaveformFile(string path);

        /// <summary>
        /// Onlyresetparams is passed with the path. Both file loaders return bool.
        /// </summary>
        bool WaveformFilePut(string path, bool Onlyresetparams);

        void PutClearCapture();

        System.Collections.Generic.List<Models.TestResultsModel> GetWaveformTestResult();

        System.Collections.Generic.List<Models.CClinePacket> GetFilteredPackets(string Filteredpacket);

        System.Collections.Generic.List<Models.CClinePacket> GetAuthenticationMessages();
    }
}
