using System;
using System.Linq;


namespace WelriNo
{
    #region Control Board
    /// <summary>
    /// Each member has an explicit value, and the values are neither ordered nor contiguous, so the
    /// number itself identifies the timer; renumbering one changes what is sent or stored for it.
    /// </summary>
    public enum 
        Packet_Timers : int
    {
        // Idle time before the device leaves sleep mode and starts listening for pings/pinging (LPT)
        Timer_Wake = 0,          // ms
        //Time to wait for a response to the control, EPT, SSP, etc.
        Timer_tresponseTimeout = 4,// ms
        // Time between repeated messages
        Timer_interval = 6,      // ms
        // Time to wait for a packet from the PC or the other device
        Timer_received = 8,      // ms
        //Times for Foreign Object Detection
        Timer_SS_Val = 26,
        Timer_FOD=15,
        Timer_PT_default_Load=31,

        //Duration of power transfer
        Timer_tcontrol = 7,      // us

        // Negotiation phase timeout and control error packet timer (custom mode timers)
        NegotiationPhaseTimeout = 32,
        ControlErrorPacket = 33,
    }

    public enum Config_QI_Timestamp
    {
        Reset_Timstamp,
        Start_Timer,
        NONE
    }

    #endregion

    #region DMA

    public enum DMAList
    {
        /// <summary>
        /// Values are implicit, so DMA3_USB_Power is 3 and DMA3_FREQ is 4 despite the shared
        /// prefix; inserting or reordering members shifts every later value.
        /// </summary>
        DMA0_QiPacketStream,
        DMA1_AC_ADC,
        DMA2_DC_ADC,
        DMA3_USB_Power,
        DMA3_FREQ,
        FPGA_RESET_HSADC,
        FPGA_CLEAR_HSADC_RESET,
        DMA_ch0,
        DMA_ch1
    }

    //Interlock
    //StreamerThreadState.STOP signal to stop streaming
    //StreamerThreadState.BUSY streaming data   
    //StreamerThreadState.NONE
    public enum StreamerThreadState
    {
        /// <summary>
        /// NONE is 0, so an uninitialized field of this type reads as NONE.
        /// </summary>
        NONE = 0,
        STOP = 1,
        BUSY = 2
    }

    #endregion

    #region eLoad

    public enum EloadModeConfig
    {
        ConstantCurrent,
        ConstantVoltage,
        ConstantPower
    }

    #endregion

    #region SyntheticSignalDataProcessing

    internal enum synthetic_data_return_status
    {
        /// <summary>
        /// stop is 0, so a default value means stop, not in_progress.
        /// </summary>
        stop = 0, // to stop processing
        in_progress = 1,
        completed = 2
    }

    internal enum synthetic_file_processing
    {
        none = 0,
        stop = 1,
        start = 2,
        clear_data=3,
    }

    #endregion


    #region FPGA Temperature Data
    
    /// <summary>
    /// Temperature Type
    /// </summary>
    public enum TemperatureType
    {
        /// <summary>
        /// Unknown is last; the default value of this type is Coil_Temp, not Unknown.
        /// </summary>
        Coil_Temp,
        Ambient_temp,
        Unknown
    }

    #endregion

    internal class SharedEnumsTPR
    {
        public SharedEnumsTPR()
        {
        }
    }
}
