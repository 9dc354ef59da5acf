using System;
using System.Collections.Generic;
using System.Numerics;
using AppFrameWork.PacketStreaming.PowerData;

namespace AppFrameWork.PacketStreaming.ImpedanceData
{
    /// <summary>
    /// Zin measurement of one capture: the coil ADC samples and the impedance worked out from
    /// them, each keyed by the capture name, in the same order, plus the chart the UI shows.
    /// </summary>
    public sealed class ImpedanceDataModel
    {
        private static Lazy<ImpedanceDataModel> m_impedanceDataModel = new Lazy<ImpedanceDataModel>(() => new ImpedanceDataModel());

        /// <summary>
        /// Returns the shared instance; true swaps in a new one, as for PowerChartDataModel.
        /// </summary>
        public static ImpedanceDataModel GetImpedanceDataModelService(bool isNewInstance = false)
        {
            if (isNewInstance)
                m_impedanceDataModel = new Lazy<ImpedanceDataModel>(() => new ImpedanceDataModel());
            return m_impedanceDataModel.Value;
        }

        public Dictionary<string, List<ImpedanceBoundaryADCdataModel>> ZinMeasurement = new Dictionary<string, List<ImpedanceBoundaryADCdataModel>>();
        public Dictionary<string, ImpedanceBoundary> impedenceBoundary = new Dictionary<string, ImpedanceBoundary>();
        public ImpedancePayloadModel ImpedanceChartPayload = new ImpedancePayloadModel();
    }

    /// <summary>
    /// One coil ADC sample; the properties are written to CSV in this order.
    /// </summary>
    public class ImpedanceBoundaryADCdataModel
    {
        public int sample { get; set; }
        public int vctx_raw { get; set; }
        public int vltx_raw { get; set; }
        public double vctx { get; set; }
        public double vltx { get; set; }
    }

    /// <summary>
    /// The impedance at the operating frequency: Zin and its parts in rectangular form, and Zin
    /// and Zcoil as magnitude and phase (degrees); voltages in mV.
    /// </summary>
    public class ImpedanceBoundary
    {
        public double freq;
        public Complex Zin;
        public double Zin_mag;
        public double Zin_ph;
        public Complex Zcoil;
        public double Zcoil_mag;
        public double Zcoil_ph;
        public Complex Zctx;
        public double Ctx;
        public double Vltx_rms;
        public double Vctx_rms;
    }

    /// <summary>
    /// The impedance chart series as the UI gets them.
    /// </summary>
    public class ImpedancePayloadModel
    {
        public List<ChartPowerDataModel> ImpedanceChartModels = new List<ChartPowerDataModel>();
    }
}
