/*
 * Holds message and phase-control sequences as two pairs of lists, one pair for the 128k set and
 * one for the 360k set. The constructor creates all four empty, so callers can add to them at
 * once.
 */
using AppFrameWork;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    public class MPPSequence
    {

        public List<iMsg> _128kMsgSequence = null;
        public List<QIPhaseControl> _128kPhaseSequence = null;

        public List<iMsg> _360kMsgSequence = null;
        public List<QIPhaseControl> _360kPhaseSequence = null;

        public MPPSequence()
        {
            _128kMsgSequence = new List<iMsg>();
            _360kMsgSequence = new List<iMsg>();

            _128kPhaseSequence = new List<QIPhaseControl>();
            _360kPhaseSequence = new List<QIPhaseControl>();
        }
    }

}
