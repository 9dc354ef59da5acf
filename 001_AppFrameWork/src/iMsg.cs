/*
 * Declares the fields every message record exposes: start and stop times as doubles and as ticks,
 * global and subtest indexes, a description, category, type, operating frequency and error bytes.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public interface iMsg
    {
        double dStartTime { get; set; }

        double dStopTime { get; set; }

        int GlobalPktIndex { get; set; }

        long dStartTick { get; set; }

        long dStopTick { get; set; }

        string MsgDesc { get; set; }

        int iMsgInd { get; set; }

        int iSubtestmsgind { get; set; }

        double dStartheaderTime { get; set; }

        MsgCategory msgCategory { get; set; }

        MsgType msgType { get; set; }

        OperatingFrequency operatingFreq { get; set; }

        List<byte> errordatabytes { get; set; }
    }
}
