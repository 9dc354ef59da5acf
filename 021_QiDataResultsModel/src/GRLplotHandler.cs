/*
 * Wraps one sniffer object that drives a plot. The constructor creates a channel list and hands it
 * to the sniffer. ShowPlot picks the channels to display and runs the sniffer's Initialize on a
 * thread-pool task. ResetPlot, SaveTrace and reloadSavedTrace forward to that same sniffer and log
 * any exception instead of throwing it. ClosePlotThread sets the sniffer's ForceStop flag and, if
 * a plot thread is held, schedules a one-shot 100 ms timer that aborts that thread and clears the
 * field.
 */
using System;
using System.Timers;
using System.Threading;
using TelbeTix;
using AppFrameWork;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelroTra;

namespace QiDataResultsModel
{
    /// <summary>
    /// Provides functionality for managing and interacting with graphical plots, including initialization, 
    /// resetting, and trace saving and reloading.
    /// </summary>  
    public class GRLplotHandler
    {
        #region Private data
        /// <summary>
        /// This is the list given to the sniffer in the constructor. ShowPlot later replaces this
        /// field with its chosen list without passing that list to the sniffer.
        /// </summary>
        private List<MeasurementChannels> m_PlotDisplayChannel;
        public SnifferDataNew m_objSniffer = null;
        private Thread m_ThreadPlot = null;        
        private Task closePlotTask = null;
        /// <summary>
        /// TimerDelay overwrites this at each call and uses it as the start point of its wait.
        /// </summary>
        private TimeSpan tStartTime = DateTime.Now.TimeOfDay;
        #endregion

        #region CTOR / DTOR

        public GRLplotHandler()
        {            
            m_PlotDisplayChannel = new List<MeasurementChannels>();
            m_objSniffer = new SnifferDataNew(m_PlotDisplayChannel);
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Reads the sniffer's own channel list rather than m_PlotDisplayChannel, so it shows
        /// whatever the sniffer currently holds.
        /// </summary>
        public List<MeasurementChannels> GetSignalList
        {
            get
            {
                return m_objSniffer._measurementChannels;
            }
        }
        /// <summary>
        /// This function will be used to creat plot object.
        /// This will also initialize the plot
        /// </summary>
        /// <param name="channelList"> Channels that has to be displayed on the PLOT</param>
        /// <param name="name"> Name of the plot</param>
        /// <param name="plotvisibility"> This will control the visibility of the oscilloscope</param>
        /// <returns>0 on success, 2 on failure</returns>
        public int ShowPlot(List<MeasurementChannels> channelList=null, string name="", bool plotvisibility=true)
        {
            try
            {
               
                bool bHasRunId = true;
                if (bHasRunId)
                {
                    // With no list given, a null or empty field falls back to ANALOG_CURRENT plus
                    // RECEIVED_DATA. Otherwise the current channels are copied into a new list,
                    // e.g. a field holding RECEIVED_DATA yields a new list holding RECEIVED_DATA.
                    if (channelList == null)
                    {
                        if (m_PlotDisplayChannel == null || m_PlotDisplayChannel.Count == 0)
                        {
                            channelList = new List<MeasurementChannels>();
                            channelList.Add(MeasurementChannels.ANALOG_CURRENT);
                            channelList.Add(MeasurementChannels.RECEIVED_DATA);
                        }
                        else
                        {
                            channelList = new List<MeasurementChannels>();
                            channelList.AddRange(m_PlotDisplayChannel);
                        }
                    }

                    m_PlotDisplayChannel = channelList;
                    // This returns as soon as the task is queued, so a result of 0 does not mean
                    // Initialize has finished. Exceptions thrown inside the task do not reach the
                    // catch below.
                    InitializePlotThread();

                }
                return 0;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "pnlproperties : buttonX3_Click() - " + e.ToString());
                // Callers see only 2 for failure; the exception text goes only to the debug
                // logger.
                return 2;
            }
            
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Start the sniffer initialization task
        /// </summary>
        private void InitializePlotThread()
        {
         
                if (closePlotTask != null)
                {
                    closePlotTask = null;
                }
                // The earlier task reference is dropped without being awaited, and Initialize then
                // runs on a thread-pool thread.
                closePlotTask = Task.Run(() => CreateNewSnifferObject());

        }

        private void CreateNewSnifferObject()
        {
            m_objSniffer.Initialize();
        }
        public void ClosePlotThread()
        {
            if (m_objSniffer != null)
            {
                // The stop flag is set first, before any abort is scheduled.
                m_objSniffer.ForceStop = true;
            }

            if (m_ThreadPlot != null)
            {
                // AutoReset is false, so Elapsed fires once, about 100 ms after the timer is
                // enabled, and then AbortSnifferThread runs on a timer thread.
                System.Timers.Timer timer = new System.Timers.Timer();
                timer.Interval = 100;
                timer.Elapsed += AbortSnifferThread;
                timer.Enabled = true;
                timer.AutoReset = false;
            }
        }
        /// <summary>
        /// Close plot thread and set thread to null
        /// </summary>     
        private void AbortSnifferThread(object sender, ElapsedEventArgs e)
        {
            if (m_ThreadPlot != null) m_ThreadPlot.Abort();
            m_ThreadPlot = null;
        }

        /// <summary>
        /// Keep the delay
        /// </summary>
        /// <param name="DelayInMilliSec"></param>
        private void TimerDelay(int DelayInMilliSec)
        {
            // Spins until the time of day passes the start plus the delay, e.g. DelayInMilliSec of
            // 500 returns once half a second has elapsed since this line.
            tStartTime = DateTime.Now.TimeOfDay;
            TimeSpan tTimerAlarm = tStartTime.Add(new TimeSpan(0, 0, 0, 0, DelayInMilliSec));
            while (DateTime.Now.TimeOfDay <= tTimerAlarm)
            {
                // empty loop
            }
        }

        /// <summary>
        /// function to reset the PLOT
        /// </summary>
        /// <param name="channelList"></param>
        public void ResetPlot(List<MeasurementChannels> channelList)
        {
            try
            {

                if ( m_objSniffer != null)
                {
                     m_objSniffer.ResetPlot(channelList);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get no signal that the reset
                // failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GRLplotHandler-> ResetPlot()" + ex);
            }
        }

        public void SaveTrace(string strDir, string strflename, string strCopyfiles = "")
        {
            try
            {
                // Enum.IsDefined is case-sensitive, so only a name that exactly matches a
                // ComplianceTestEnum member is swapped for that test's short name. Any other name
                // passes through unchanged.
                if (Enum.IsDefined(typeof(ComplianceTestEnum), strflename))
                {
                    string strShortName = EnumHelper.GetTestCaseShortNameFromEnum((ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), strflename));
                    strflename = strShortName;                    
                }
                if (m_objSniffer != null)
                {
                     // The success message is logged only when the sniffer call returns without
                     // throwing.
                     m_objSniffer.SaveTrace(strDir, strflename,strCopyfiles);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Trace saved successfully");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GRLplotHandler-> SaveTrace()" + ex);
            }
        }        

        public void reloadSavedTrace(string strflename, bool decodeSignalData = false, bool decodeCoilRawData =false)
        {
            try
            {
                if (m_objSniffer != null)
                {
                     // Both decode flags default to false and are passed through unchanged.
                     m_objSniffer.ReloadSavedTrace(strflename,decodeSignalData,decodeCoilRawData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GRLplotHandler-> reloadSavedTrace()" + ex);
            }
        }

        public void UpdatedCustomeMarkerposition(int iMarkerIndex, double dCustomTimestamp)
        {
        }
        #endregion
    }
}
