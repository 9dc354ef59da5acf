/*
 * Supplies the app panel's message box by returning the one held by the shared ModuleHelperTPT
 * controller helper.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ListView;

namespace WelvoTra
{
    public class AppPanelTPT : iUIAppPanel
    {
        public WebUIMessage GetMessageBox()
        {
            return ModuleHelperTPT.m_controllerHelper.GetMessageBox();
        }

    }
}
