/*
 * Plain data holders: ThermalMessagesData groups captured thermal messages with one message type
 * and one status code, and ThermalMessagetypeModel keeps a list of such groups. The constructors
 * start with empty lists and NONE values, so no field begins null.
 */
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.TestCaseModelHelper
{
    public class ThermalMessagesData
    {
        public List<QIMsg> ThermalMessages;

        public ThermalMessageType ThermalMessageType;
        public StatusCode StatusCode;
        public ThermalMessagesData()
        {
            ThermalMessages = new List<QIMsg>();
            ThermalMessageType = ThermalMessageType.NONE; 
            StatusCode = StatusCode.NONE;
        }
    }

    public class ThermalMessagetypeModel
    {
        public List<ThermalMessagesData> objThermalMessages;
        public ThermalMessagetypeModel()
        {
            objThermalMessages = new List<ThermalMessagesData>();
        }
    }
}
