/*
 * Extension method that turns a dictionary of ShortDisplayPoint values into ShortDisplayPointDTO
 * values under the same keys, copying data chunk, time and axis fields and starting every DTO with
 * Multiplier 0 and MultiplierChanged false.
 */
using System;
using System.Collections.Generic;

using PelvoTec.DataPoints;
using AppFrameWork;
using AppFrameWork.DTO;

namespace C3BrowserApp.Mapping
{
    public static class ContractMapping
    {
        public static Dictionary<int, ShortDisplayPointDTO> ConvertToShortDPDTO(this Dictionary<int, ShortDisplayPoint> point)
        {
            Dictionary<int, ShortDisplayPointDTO> point_dto = new Dictionary<int, ShortDisplayPointDTO>();

            // One try covers the whole loop, so an exception on any entry ends the conversion and
            // returns the entries already converted; a null dictionary gives an empty result.
            try
            {
                foreach (KeyValuePair<int, ShortDisplayPoint> item in point)
                {
                    // The chunk list is copied; LastSampleofDDChunk takes its final element, so
                    // [1.5, 2.0, 3.25] gives 3.25 and an empty chunk gives 0.
                    ShortDisplayPointDTO dto = new ShortDisplayPointDTO(false)
                    {
                        DisplayDataChunk = new List<double>(item.Value.DisplayDataChunk),
                        StartDataLongTime = item.Value.StartDataLongTime,
                        EndDataLongTime = item.Value.EndDataLongTime,
                        AbsoluteStartTime = item.Value.AbsoluteStartTime,
                        AbsoluteEndTime = item.Value.AbsoluteEndTime,
                        YaxisMax = item.Value.YaxisMax,
                        YaxisMin = item.Value.YaxisMin,
                        LastSampleofDDChunk = item.Value.DisplayDataChunk.Count > 0 ? item.Value.DisplayDataChunk[item.Value.DisplayDataChunk.Count - 1] : 0,
                        Multiplier = 0,
                        MultiplierChanged = false

                    };

                    point_dto.Add(item.Key, dto);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, $"{ex}");
            }

            return point_dto;

        }
    }
}
