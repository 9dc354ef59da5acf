/*
 * Splits a sorted capture of messages into protocol messages and firmware assertions, then groups
 * the protocol messages into phases. The constructor resets the shared phase index and numbers
 * every message by its sorted position. It then numbers each group again from zero. Coil type and
 * subtest are recorded only when the capture is non-empty; otherwise they keep their defaults and
 * the phase list stays empty.
 */
#region "USING"
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Collections.Concurrent;

#endregion


namespace QiDataModelTPR
{
    public class QIvalidationhelper
    {
        public CoilType coilType_TPR = CoilType.series;
        public List<iMsg> allmgs = null;
        public List<QIMsg> qIMsgs = null;
        public List<AssersionMsg> FWassersionMsgs = null;
        public List<QIPhaseControl> QIPhaseControl = null;

        public ComplianceSubtestEnum CompSubtestEnum = ComplianceSubtestEnum.NONE;

        public QIvalidationhelper(List<iMsg> qimessages, ComplianceSubtestEnum Subtstenum = ComplianceSubtestEnum.NONE, CoilType coil = CoilType.series)
        {
            int Qimsgindex = 0, allmsgindex = 0, FWmsgindex = 0;
            QI_TesterCommCfg.IPhaseIndex = 0;

            QIPhaseControl = new List<QIPhaseControl>();
            FWassersionMsgs = new List<AssersionMsg>();
            qIMsgs = new List<QIMsg>();
            allmgs = FWAppObj.FWHost.PacketDataManager.UpdatePacketSorting(qimessages);

            if (allmgs.Count > 0)
            {
                // For five messages with two assertions, iMsgInd runs 0–4, while the two groups
                // get iSubtestmsgind 0–2 and 0–1.
                allmgs.ForEach(x => x.iMsgInd = allmsgindex++);

                // Cast throws if any non-assertion message is not a QIMsg.
                qIMsgs = allmgs.FindAll(x => x.msgCategory != MsgCategory.FW_Assertion).Cast<QIMsg>().ToList();

                if (qIMsgs.Count > 0)
                    qIMsgs.ForEach(x => x.iSubtestmsgind = Qimsgindex++); //resetting index

                FWassersionMsgs = allmgs.FindAll(x => x.msgCategory == MsgCategory.FW_Assertion).Cast<AssersionMsg>().ToList();
                if (FWassersionMsgs.Count > 0)
                    FWassersionMsgs.ForEach(x => x.iSubtestmsgind = FWmsgindex++); //resetting index

                coilType_TPR = coil;
                CompSubtestEnum = Subtstenum;

                // Phases are built only from the non-assertion messages, after their indexes are
                // reset.
                QIPhaseControl = ModuleHelperTPR.updatePhasestoList(qIMsgs);
            }
        }
    }
}
