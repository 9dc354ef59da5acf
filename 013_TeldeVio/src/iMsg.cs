/*
 * Declares the read-write contract for message records: start and stop times and ticks, a global
 * packet index, message indices, a description and a category.
 */
namespace TeldeVio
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
    }
   
}
