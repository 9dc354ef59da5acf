/*
 * Holds the in-memory data the power views work with. ChartPowerDataModel is one chart series: a
 * chart kind with axis names and values. PowerChartDataModel and PowerDataModel are static
 * singletons that gather keyed lists of string samples along with lists of chart series. Each
 * singleton is reached through a static accessor over a Lazy field, and passing true swaps in a
 * new Lazy, so the next call builds an instance with empty collections while references callers
 * already hold still point at the old one. PowerData sets up the label parts and hardware position
 * for one UI field from the enum value it is given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace AppFrameWork.PacketStreaming.PowerData
{
    /// <summary>
    /// One chart series. The axis names and values are typed dynamic, so their shapes are only
    /// checked when other code uses them.
    /// </summary>
    public class ChartPowerDataModel
    {
        public string chartType = "";
        public dynamic xAxisName = null;
        public dynamic xAxis = null;
        public dynamic yAxisName = null;
        public dynamic yAxis = null;
        public ChartPowerDataModel(string chartType, dynamic xAxisName, dynamic xAxis, dynamic yAxisName, dynamic yAxis)
        {
            this.chartType = chartType;
            this.xAxisName = xAxisName;
            this.xAxis = xAxis; 
            this.yAxisName = yAxisName; 
            this.yAxis = yAxis;
        }

        /// <summary>
        /// This overload leaves xAxisName and xAxis null, so anything that reads a series built
        /// this way must allow for a missing x axis.
        /// </summary>
        public ChartPowerDataModel(string chartType, dynamic yAxisName, dynamic yAxis)
        {
            this.chartType = chartType;
            this.yAxisName = yAxisName;
            this.yAxis = yAxis;
        }
    }

    public sealed class PowerChartDataModel
    {
        /// <summary>
        /// With isNewInstance false, this returns the shared instance, which is created on first
        /// access. With true, it replaces the static Lazy first, so the Value read below constructs
        /// a fresh model. Objects that saved the previous instance are not updated and keep their
        /// old data.
        /// </summary>
        public static PowerChartDataModel GetPowerChartDataModelService(bool isNewInstance = false)
        {
            if (isNewInstance)
                m_powerChartDataModel = new Lazy<PowerChartDataModel>(() => new PowerChartDataModel());
            return m_powerChartDataModel.Value;
        }

        public double startTimeStamp = 0;
        public double stopTimeStamp = 0;
        /// <summary>
        /// The default of 2000 is also set again in the parameterless constructor, so both stay in
        /// step only if they are edited together.
        /// </summary>
        public int sampleCount = 2000;
        public bool bufferResetDone = false;

        /// <summary>
        /// A dynamic key makes this a Dictionary keyed by object, using Equals and GetHashCode. So
        /// an int 1 and a string "1" are two separate keys.
        /// </summary>
        public Dictionary<dynamic, List<string>> powerDataPoint = null;
        public Dictionary<dynamic, List<string>> powerDataPointForTable = null;
        public List<ChartPowerDataModel> chartPowerDataModels = null;

        private static Lazy<PowerChartDataModel> m_powerChartDataModel = new Lazy<PowerChartDataModel>(() => new PowerChartDataModel());
        /// <summary>
        /// Unlike PowerDataModel, this constructor is public, so instances can also be made outside
        /// the accessor. These are not the shared one. The collections start empty rather than
        /// null, so callers can add to them at once.
        /// </summary>
        public PowerChartDataModel()
        {
            this.startTimeStamp = 0;
            this.stopTimeStamp = 0;
            this.sampleCount = 2000;
            this.bufferResetDone = false;
            this.powerDataPoint = new Dictionary<dynamic, List<string>>();
            this.powerDataPointForTable = new Dictionary<dynamic, List<string>>();
            this.chartPowerDataModels = new List<ChartPowerDataModel>();
        }
        /// <summary>
        /// Stores the caller's references directly, so the collections stay shared with the caller.
        /// Any argument passed as null leaves that field null.
        /// </summary>
        public PowerChartDataModel(double startTime, double stopTime, int sampleCount, bool bufferResetDone, Dictionary<dynamic, List<string>> powerDataPoint, Dictionary<dynamic, List<string>> powerDataPointForTable, List<ChartPowerDataModel> chartPowerDataModels)
        {
            this.startTimeStamp = startTime;
            this.stopTimeStamp = stopTime;
            this.sampleCount = sampleCount;
            this.bufferResetDone = bufferResetDone;
            this.powerDataPoint = powerDataPoint;
            this.powerDataPointForTable = powerDataPointForTable;
            this.chartPowerDataModels = chartPowerDataModels;
        }
        /// <summary>
        /// Does not clear this instance. It asks the accessor for a brand-new model and points
        /// FWAppObj.FWHost.PowerChartDataModel at it. Anything still holding the old object keeps
        /// its stale data. A failure is logged at DEBUG level and is not rethrown.
        /// </summary>
        public void ResetValues()
        {
            try
            {
                FWAppObj.FWHost.PowerChartDataModel = PowerChartDataModel.GetPowerChartDataModelService(true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
    }

    public class PowerData
    {
        public MPLATPTPowerFieldGUI ElementName { get; set; }
        public String DisplayText { get; set; }//common label with unit
        public String MainText { get; set; }//main text to show on the UI
        public String SubText { get; set; }//subscript text to show on the UI
        public String SuperText { get; set; }//superscript text to show on the UI
        public double Value { get; set; }       //to store the Common numeric Value captured
        public String ValueAsString { get; set; }
        /// <summary>
        /// Set by the switch below. Any field the switch does not list keeps the enum's default
        /// value.
        /// </summary>
        public PositionField isHardwareType { get; set; }
        public PowerData(MPLATPTPowerFieldGUI eleName)
        {
            ElementName = eleName;
            // DisplayText starts as "-" while the other text parts start empty. The switch then
            // fills in only the parts each field needs.
            DisplayText = "-";
            MainText = "";
            SubText = "";
            SuperText = "";
            Value = 0;
            ValueAsString = "";
            // Maps each field to a main label, an optional subscript and superscript, and a
            // hardware position. For example, PLNEG gives MainText "P", SubText "L", SuperText
            // "neg" and position PRx_P1, while VIN gives "V" with subscript "IN" at PTx_P1.
            switch (eleName)
            {
                case MPLATPTPowerFieldGUI.POWERMODE:
                    MainText = "PM";
                    isHardwareType = PositionField.PTx_P0;
                    break;
                case MPLATPTPowerFieldGUI.AUX:
                    MainText = "Aux";
                    isHardwareType = PositionField.PTx_P0;
                    break;
                case MPLATPTPowerFieldGUI.PINV:
                    MainText = "P";
                    SubText = "INV";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.VIN:
                    MainText = "V";
                    SubText = "IN";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.IIN:
                    MainText = "I";
                    SubText = "IN";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.FREQUENCY:
                    MainText = "Freq";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.DUTY:
                    MainText = "Duty";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.PHASE:
                    MainText = "Phase";
                    isHardwareType = PositionField.PTx_P1;
                    break;
                case MPLATPTPowerFieldGUI.PPT:
                    MainText = "P";
                    SubText = "PT";
                    isHardwareType = PositionField.PTx_Coil_P3;
                    break;
                case MPLATPTPowerFieldGUI.PFO:
                    MainText = "P";
                    SubText = "FO";
                    isHardwareType = PositionField.PTx_Coil_P3;
                    break;
                case MPLATPTPowerFieldGUI.DPLoss:
                    MainText = "ΔP";
                    SubText = "Loss";
                    isHardwareType = PositionField.PTx_Coil_P3;
                    break;
                case MPLATPTPowerFieldGUI.PFM:
                    MainText = "P";
                    SubText = "fm";
                    isHardwareType = PositionField.PTxCoil_P2;
                    break;
                case MPLATPTPowerFieldGUI.PCIRCUIT:
                    MainText = "P";
                    SubText = "circuit";
                    isHardwareType = PositionField.PTxCoil_P2;
                    break;
                case MPLATPTPowerFieldGUI.PCOIL:
                    MainText = "P";
                    SubText = "coil";
                    isHardwareType = PositionField.PTxCoil_P2;
                    break;
                case MPLATPTPowerFieldGUI.K:
                    MainText = "K";
                    isHardwareType = PositionField.PTx_PRx_P0;
                    break;
                case MPLATPTPowerFieldGUI.CTX:
                    MainText = "C";
                    SubText = "tx";
                    isHardwareType = PositionField.PTxCoil_P0;
                    break;
                case MPLATPTPowerFieldGUI.PPR:
                    MainText = "P";
                    SubText = "PR";
                    isHardwareType = PositionField.PRx_Coil_P2;
                    break;
                case MPLATPTPowerFieldGUI.PRECT:
                    MainText = "P";
                    SubText = "RECT";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.PLNEG:
                    MainText = "P";
                    SubText = "L";
                    SuperText = "neg";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.VRECT:
                    MainText = "V";
                    SubText = "RECT";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.IRECT:
                    MainText = "I";
                    SubText = "RECT";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.SSV:
                    MainText = "SSV";
                    SubText = "(128kHz)";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.XCE:
                    MainText = "XCE";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.CE:
                    MainText = "CE";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                case MPLATPTPowerFieldGUI.EFFICIENCY:
                    MainText = "Eff [η]";
                    isHardwareType = PositionField.PRx_P1;
                    break;
                // Unlisted fields keep an empty MainText and the default isHardwareType, so they
                // show only the "-" placeholder text.
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// A process-wide store, grouped into live, calculated and spreadsheet data. Each group pairs
    /// string-list dictionaries with the chart series built from them. The constructor is private,
    /// so GetPowerDataModelService is the only way to get an instance.
    /// </summary>
    public sealed class PowerDataModel
    {
        /// <summary>
        /// Works the same way as GetPowerChartDataModelService: passing true discards the current
        /// instance for later callers, but references already held are left unchanged. This class
        /// has no ResetValues of its own, so clearing it means calling this with true.
        /// </summary>
        public static PowerDataModel GetPowerDataModelService(bool isNewInstance = false)
        {
            if (isNewInstance)
                m_powerdataModel = new Lazy<PowerDataModel>(() => new PowerDataModel());
            return m_powerdataModel.Value;
        }

        //Live
        public Dictionary<dynamic, List<string>> PowerDataPoint = null;
        /// <summary>
        /// Chart series for the live data held in PowerDataPoint.
        /// </summary>
        public List<ChartPowerDataModel> ChartPowerDataModels = null;
        //Calculated
        public Dictionary<dynamic, List<string>> XceWindowData = null;
        public List<ChartPowerDataModel> XCEWindowChartPowerDataModels = null;
        /// <summary>
        /// A separate series list for the 25W variant, kept apart from
        /// XCEWindowChartPowerDataModels.
        /// </summary>
        public List<ChartPowerDataModel> XCEWindowChartPowerDataModels25W = null;
        //Excel
        public Dictionary<dynamic, List<string>> MplaExcelData = null;
        public List<ChartPowerDataModel> MPLAExcelChartPowerDataModels = null;
        //Excel 25W
        public Dictionary<dynamic, List<string>> MplaExcelData25W = null;
        /// <summary>
        /// Series built from MplaExcelData25W, kept apart from the standard spreadsheet series.
        /// </summary>
        public List<ChartPowerDataModel> MPLAExcelChartPowerDataModels25W = null;
        //Excel for Q and F Graphs
        public Dictionary<dynamic, List<string>> QandFExcelDataModels25W = null;
        //Excel for Frequency Calculation
        public Dictionary<dynamic, List<string>> FsMeasurementDataModel = null;
        //Excel for Digital Ping Frequency Calculation
        public Dictionary<dynamic, List<string>> FsMeasurementDigitalPingDataModel = null;

        private static Lazy<PowerDataModel> m_powerdataModel = new Lazy<PowerDataModel>(() => new PowerDataModel());
        /// <summary>
        /// Every dictionary and list starts empty rather than null, so code that gets the instance
        /// can read or add to any group straight away.
        /// </summary>
        private PowerDataModel()
        {
            //Live
            PowerDataPoint = new Dictionary<dynamic, List<string>>();
            ChartPowerDataModels = new List<ChartPowerDataModel>();
            //Calculated
            XceWindowData = new Dictionary<dynamic, List<string>>();
            XCEWindowChartPowerDataModels = new List<ChartPowerDataModel>();
            XCEWindowChartPowerDataModels25W = new List<ChartPowerDataModel>();
            //Excel
            MplaExcelData = new Dictionary<dynamic, List<string>>();
            MPLAExcelChartPowerDataModels = new List<ChartPowerDataModel>();
            //Excel 25W
            MplaExcelData25W = new Dictionary<dynamic, List<string>>();
            MPLAExcelChartPowerDataModels25W = new List<ChartPowerDataModel>();
            //Excel for Q and F Graphs
            QandFExcelDataModels25W = new Dictionary<dynamic, List<string>>();
            //Excel for Frequency Calculation
            FsMeasurementDataModel = new Dictionary<dynamic, List<string>>();
            //Excel for Digital Ping Frequency Calculation
            FsMeasurementDigitalPingDataModel = new Dictionary<dynamic, List<string>>();
        }

    }
}
