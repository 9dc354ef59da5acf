/*
 * Keeps, per message type, a list of PowerGroup snapshots together with two kinds of counters.
 * AddDefaultValues builds a new group, appends it under its type and creates the list on first
 * use. It then calls UpdateCounter, which sets that type's Counter field to the newest group's
 * index, and UpdateCounterLimit, which adds the list's current size to a running CounterLimit
 * total. ResetValues zeroes every counter and empties the lists but keeps the dictionary keys.
 */
using System.Collections.Generic;
using System;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerInfo
    {
        /// <summary>
        /// Keys are added on first use and never removed, because ResetValues only clears the lists
        /// behind them.
        /// </summary>
        public Dictionary<MsgType, List<PowerGroup>> PowerGrps;

        /// <summary>
        /// Each Counter field holds the index of the newest group for its type, which is the list
        /// count minus one, so 0 after the first add.
        /// </summary>
        public int CounterPLA = 0;

        public int CounterXCE = 0;

        public int CounterExt = 0;

        public int CounterSig = 0;

        /// <summary>
        /// CounterLimit fields add the whole list count on every add, so they grow as a running
        /// sum: three adds of one type give 1 + 2 + 3 = 6.
        /// </summary>
        public int CounterLimitXCE = 0;
        public int CounterLimitPLA = 0;
        public int CounterLimitExt = 0;
        public int CounterLimitSig = 0;

        public PowerInfo() 
        {
            PowerGrps = new Dictionary<MsgType, List<PowerGroup>>();

            CounterPLA = 0;
            CounterXCE = 0;
            CounterExt = 0;
            CounterSig = 0;
        }

        public void AddDefaultValues(MsgType msgType)
        {
            try
            {
                PowerGroup grp = new PowerGroup();

                // The group is filled before it is stored. For a type with no defaults, an empty
                // group is still stored, and neither counter changes.
                grp.AddDefaultValues(msgType);

                if (PowerGrps.ContainsKey(msgType))
                {
                    PowerGrps[msgType].Add(grp);
                }
                else
                {
                    PowerGrps.Add(msgType, new List<PowerGroup> { grp });
                }

                // Both counter updates read the list size, so they must run after the group has
                // been added, or they would lag by one.
                UpdateCounter(msgType);

                UpdateCounterLimit(msgType, grp);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        public void UpdateCounter(MsgType msgType)
        {
            try
            {
                switch (msgType)
                {
                    case MsgType.Extended_Control_Error:
                        // Example: after the second Extended_Control_Error add, Count is 2 and
                        // CounterXCE becomes 1. If the type has no list yet, the lookup throws,
                        // and the exception is caught and logged.
                        CounterXCE = PowerGrps[msgType].Count - 1;
                        break;

                    case MsgType.Power_Loss_Accounting:
                        CounterPLA = PowerGrps[msgType].Count - 1;
                        break;

                    case MsgType.Extended_Power_Transmitter_Extended_Capabilities:
                        CounterExt = PowerGrps[msgType].Count - 1;
                        break;

                    case MsgType.Signal_Strength:
                        CounterSig = PowerGrps[msgType].Count - 1;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        public void ResetValues()
        {
            CounterPLA = 0;
            CounterExt = 0;
            CounterXCE = 0;
            CounterSig = 0;

            CounterLimitXCE = 0;
            CounterLimitPLA = 0;
            CounterLimitExt = 0;
            CounterLimitSig = 0;

            // After a reset, the first add for a type gives Counter 0 and CounterLimit 1, just as
            // on a fresh object.
            if (PowerGrps != null)
            {
                foreach (MsgType msgType in PowerGrps.Keys)
                {
                    PowerGrps[msgType].Clear();
                }
            }
        }

        public void UpdateCounterLimit(MsgType msgType,PowerGroup pwrGrp)
        {
            try
            {
                switch (msgType)
                {
                    case MsgType.Extended_Control_Error:
                        // The sum uses the list count after the add, not a fixed step of one.
                        CounterLimitXCE +=  PowerGrps[msgType].Count;
                        break;

                    case MsgType.Power_Loss_Accounting:
                        CounterLimitPLA +=  PowerGrps[msgType].Count;
                        break;

                    case MsgType.Extended_Power_Transmitter_Extended_Capabilities:
                        CounterLimitExt +=  PowerGrps[msgType].Count;
                        break;

                    case MsgType.Signal_Strength:
                        CounterLimitSig += PowerGrps[msgType].Count;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
