/*
 * Describes one decoded bit by its value, its start and stop sample indices and the matching times
 * in seconds. It also holds an eye-window start index and a BitInformation with its middle edge
 * and time stamps.
 */
using AppFrameWork;

namespace WelvoTra
{
    public class QIBitList
    {
        public BitInformation bitInfo = null;

        public short BitValue = 0;
        public double StartBitIndex = 0;
        public double EyeStartBitIndex = 0;
        public double StartBitTime_s = 0;
    
        public double StopBitIndex = 0;
        public double StopBitTime_s = 0;
        public double BitInterval_s = 0;


        public EdgeType edgeType = EdgeType.Undefined;

        /// <summary>
        /// Times are indices multiplied by sampleinterval_s: indices 100 and 300 at 2.5e-6 give
        /// 2.5e-4 s, 7.5e-4 s and a 5e-4 s interval. bitInfo's stop time is bitStartTime plus that
        /// same interval.
        /// </summary>
        public QIBitList(short bitVal, double startIndex, double stopIndex, double sampleinterval_s, double bitStartTime = -1,EdgeType type = EdgeType.Undefined)
        {
            this.EyeStartBitIndex = 0;
            this.BitValue = bitVal;
            this.StartBitIndex = startIndex;
            this.StartBitTime_s = startIndex * sampleinterval_s;

            this.StopBitIndex = stopIndex;
            this.StopBitTime_s = this.StopBitIndex * sampleinterval_s;

            this.BitInterval_s = this.StopBitTime_s - this.StartBitTime_s;

            this.edgeType = type;

            this.bitInfo = new BitInformation();

            this.bitInfo.bitStartTime = bitStartTime;

            //For now bit matching is unknown then we assume bit time stamps are maching to sample indeses.
            this.bitInfo.bitStopTime = bitStartTime + ((stopIndex - startIndex) * sampleinterval_s);

        }
        /// <summary>
        /// Example output: 1: Ind::St:100 Sp:300 Diff:200
        /// </summary>
        public override string ToString()
        {
            return $"{this.BitValue.ToString()}: Ind::St:{this.StartBitIndex} Sp:{this.StopBitIndex} Diff:{this.StopBitIndex - this.StartBitIndex}";

        }
    }
}
