using AppFrameWork;
using System.Collections.Generic;

namespace TeldeVio
{
    public class QiMessageStSpCwInd
    {

        //Rawdata does not include the zeros included for unstuffing
        public List<byte> Rawdatalst = null;

        // zero extra added between each bytes
        public byte iPaddedZeros = 0;

        /// <summary>
        /// Holds the offset value of the message in an plottinginfo list of packets received
        /// </summary>
        public int iMsgInd = -1;

        public QiMessageStSpCwInd(byte ipadZeros )
        {
            Rawdatalst = new List<byte>();
            iPaddedZeros = ipadZeros;
        }
    }
}
