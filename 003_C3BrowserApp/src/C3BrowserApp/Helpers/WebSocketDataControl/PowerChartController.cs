/*
 * Returns live power chart data only when the subtype names PowerChartObj and the app runs in
 * MPP_TPT mode; in every other case, or when fetching throws, it returns null, which the WebSocket
 * handler serializes as null.
 */
using AppFrameWork.PacketStreaming.PowerData;
using AppFrameWork;
using Microsoft.Extensions.Primitives;
using System;
using WelvoTra;

namespace C3BrowserApp.Helpers.WebSocketDataControl
{
    public class PowerChartController
    {
        public static object GetPowerchartObject(StringValues subtype)
        {
            PowerChartDataModel PowerChart = null;
            try
            {
                // Matches only a single query value equal to the enum description.
                if (subtype == EnumHelper.GetEnumDescription(WebSocketSecondaryKeys.PowerChartObj, true))
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        PowerChart = PlotControlTPT.GetLiveModePowerChartData();
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DevLive, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return PowerChart;
        }
    }
}
