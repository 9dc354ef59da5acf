using AppFrameWork;
using C3WebApp.Controllers;
using Microsoft.Extensions.Primitives;

namespace C3BrowserApp.Helpers.WebSocketDataControl
{
    public class PowerChartController
    {
        /// <summary>
        /// Retrieves a Live Powerchart object based on the requested subtype.
        /// </summary>
        /// <param name="subtype">The secondary key selecting the chart data.</param>
        /// <returns>the retrieved Live Powerchart object.</returns>
        public static object GetPowerchartObject(StringValues subtype)
        {
            // A new PlotController is created for each call, that is twice a second for each
            // connected client.
            PlotController plotController = new PlotController();
            AppFrameWork.PacketStreaming.PowerData.PowerChartDataModel result = null!;
            try
            {
                // Any subtype other than LiveMode returns null, which the caller serialises as the
                // JSON text null.
                if (subtype == EnumHelper.GetEnumDescription(WebSocketSecondaryKeys.LiveMode))
                {
                    result = plotController.GetLiveModePowerChartData();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned, so the socket loop keeps running.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuturePHY, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result!;
        }
    }
}
