/*
 * Groups QIMsg messages under one phase type with an index, starting with an empty list, an
 * Unknown phase and index 0.
 */
using System.Collections.Generic;

namespace TeldeVio
{
    public class QIPhaseControl
    {
        public Phase_Type PhaseType = Phase_Type.Unknown;
        public List<QIMsg> qIMsgs = null;
        public int index = 0;
        public QIPhaseControl()
        {
            PhaseType = Phase_Type.Unknown;
            qIMsgs = new List<QIMsg>();
            index = 0;
        }
    }
}
