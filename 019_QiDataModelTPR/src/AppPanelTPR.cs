/*
 * Exposes the shared controller helper's web UI message box through the application panel
 * interface.
 */
using QiDataResultsModel;
using QiDataResultsModel.Models;

namespace QiDataModelTPR
{
    public class AppPanelTPR : iUIAppPanel
    {
        public AppFrameWork.WebUIMessage GetMessageBox()
        {
            return ModuleHelperTPR.m_controllerHelper.GetMessageBox();
        }
    }
}
