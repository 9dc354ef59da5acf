/*
 * Lookup helpers that search a list of phase controls and their messages.
 * GetExpectedQIphaseWithLoad scans forward for a phase of a given type, optionally requiring a
 * minimum message count and a matching load assertion in its time window.
 * GetExpectedQIphasewithCrossOverVoltage retries GetExpectedQIphase, restarting just past each
 * rejected candidate. GetPreviousQIPhase walks backwards and does not cross a Stop phase.
 * GetExpectedPacketfromPhase picks the n-th message of a type within one phase. None of them keeps
 * state of its own; callers pass start indexes so a later search can resume where an earlier one
 * stopped.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using SQLiteORM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Returns the first phase at or after iIndex whose type is expectedPhase and which passes
        /// the optional count and load filters, or null if none does.
        /// </summary>
        public QIPhaseControl GetExpectedQIphaseWithLoad(QIvalidationhelper qIvalidationhelper, Phase_Type expectedPhase, int iIndex = 0, int expectednumberofPackets = 0, double load = -1)
        {

            // If the helper has no phase list, the search is skipped and null is returned.
            List<QIPhaseControl> qIPhases = qIvalidationhelper.QIPhaseControl;
            QIPhaseControl expectedQIPhase = null;
            if (qIPhases != null)
            {
                // Any exception in the search, such as First() on a phase with no messages, is
                // swallowed. The method then returns null, because every assignment below is
                // followed at once by break.
                try
                {
                    for (int iqiPhase = iIndex; iqiPhase < qIPhases.Count; iqiPhase++)
                    {
                        if (qIPhases[iqiPhase].PhaseType == expectedPhase)
                        {
                            // An expectednumberofPackets of zero or less turns the count filter
                            // off. Otherwise a phase with fewer messages is skipped; asking for 3,
                            // for example, passes over a phase holding 2.
                            if (expectednumberofPackets > 0)
                            {
                                if (qIPhases[iqiPhase].qIMsgs.Count >= expectednumberofPackets)
                                {
                                    // A load of zero or less turns the load filter off, so the
                                    // default of -1 accepts the phase on its type and count alone.
                                    if (load > 0)
                                    {
                                        // When another entry follows, the window runs from this
                                        // phase's first message start time to the next entry's
                                        // first message start time, whatever that entry's type.
                                        // Both ends are inclusive.
                                        if (iqiPhase + 1 < qIPhases.Count)
                                        {
                                            // The assertion must also carry the same phase type
                                            // and an EloadValue exactly equal to load. For
                                            // example, an assertion at 5.0 matches load 5.0 but
                                            // not 4.99.
                                            var v2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.phaseType == expectedPhase && x.dStartTime >= qIPhases[iqiPhase].qIMsgs.First().dStartTime && x.dStartTime <= qIPhases[iqiPhase + 1].qIMsgs.First().dStartTime && x.EloadValue == load);
                                            if (v2 != null)
                                            {
                                                expectedQIPhase = qIPhases[iqiPhase];
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // For the last phase in the list, the window closes at
                                            // the start time of the phase's own last message.
                                            var v2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.phaseType == expectedPhase && x.dStartTime >= qIPhases[iqiPhase].qIMsgs.First().dStartTime && x.dStartTime <= qIPhases[iqiPhase].qIMsgs.Last().dStartTime && x.EloadValue == load);
                                            if (v2 != null)
                                            {
                                                expectedQIPhase = qIPhases[iqiPhase];
                                                break;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        expectedQIPhase = qIPhases[iqiPhase];
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                // Same load check as above, applied without any count filter.
                                if (load > 0)
                                {
                                    if (iqiPhase + 1 < qIPhases.Count)
                                    {
                                        var v2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.phaseType == expectedPhase && x.dStartTime >= qIPhases[iqiPhase].qIMsgs.First().dStartTime && x.dStartTime <= qIPhases[iqiPhase + 1].qIMsgs.First().dStartTime && x.EloadValue == load);
                                        if (v2 != null)
                                        {
                                            expectedQIPhase = qIPhases[iqiPhase];
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        var v2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.phaseType == expectedPhase && x.dStartTime >= qIPhases[iqiPhase].qIMsgs.First().dStartTime && x.dStartTime <= qIPhases[iqiPhase].qIMsgs.Last().dStartTime && x.EloadValue == load);
                                        if (v2 != null)
                                        {
                                            expectedQIPhase = qIPhases[iqiPhase];
                                            break;
                                        }
                                    }

                                }
                                else
                                {
                                    // With both filters off, the first phase of the right type is
                                    // taken.
                                    expectedQIPhase = qIPhases[iqiPhase];
                                    break;
                                }

                            }

                        }

                    }
                }
                catch (Exception)
                {


                }

            }


            return expectedQIPhase;


        }

        /// <summary>
        /// Keeps asking GetExpectedQIphase for the next candidate until one holds a packet that
        /// meets the crossover-voltage check. If none does, the last candidate tried or null is
        /// returned.
        /// </summary>
        public QIPhaseControl GetExpectedQIphasewithCrossOverVoltage(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex , int expectednumberofPackets, MsgType ExpectedmsginPhase, double dtimeinterval = 0, double dexpectedvolt = -1, MeasurementChannels reqChannel = MeasurementChannels.HP_VOUT)
        {

            QIPhaseControl expectedQIPhase = null;
            {

                int iStartIndex = iIndex;
                // The counter only bounds the attempts to qIPhases.Count - iIndex; each search
                // uses iStartIndex instead.
                for (int iqiCount = iIndex; iqiCount < qIPhases.Count; iqiCount++)
                {
                    expectedQIPhase = GetExpectedQIphase(qIPhases, expectedPhase, iStartIndex, expectednumberofPackets: expectednumberofPackets, ExpectedmsginPhase: ExpectedmsginPhase);

                    var v2 = GetExpectedPacketfromPhaseWithCrossOverVotlage(expectedQIPhase, ExpectedmsginPhase, ivoltmeasuretime: dtimeinterval, dExpectedvolt: dexpectedvolt, reqChannel: reqChannel);
                    if (v2 != null)
                    {
                        return expectedQIPhase;

                    }
                    else
                    {
                        if (expectedQIPhase != null)
                        {
                            // The next search starts just after the failed candidate's index; the
                            // loop counter only caps the number of attempts.
                            iStartIndex = expectedQIPhase.index + 1;
                        }

                    }
                }


            }
            // Once the attempts run out, this is the last candidate that failed the voltage check,
            // or null.
            return expectedQIPhase;


        }


        /// <summary>
        /// Returns the nearest phase of expectedPhase strictly before iIndex, or null if a Stop
        /// phase or the list start comes first.
        /// </summary>
        public QIPhaseControl GetPreviousQIPhase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0)
        {

            QIPhaseControl previousQiPhase = null;
            // An iIndex greater than qIPhases.Count makes the first access throw. The exception is
            // caught and null is returned.
            try
            {

                for (int iqiPhase = (iIndex - 1); iqiPhase >= 0; iqiPhase--)
                {
                    // Stop is checked before the type match, so asking for Stop itself always
                    // gives null. With types [X, Stop, Y] and iIndex 3, looking for X reaches Stop
                    // at index 1 and returns null.
                    if (qIPhases[iqiPhase].PhaseType == Phase_Type.Stop)
                        return previousQiPhase;
                    if (qIPhases[iqiPhase].PhaseType == expectedPhase)
                    {
                        previousQiPhase = qIPhases[iqiPhase];
                        break;

                    }

                }
            }
            catch (Exception)
            {


            }



            return previousQiPhase;


        }

        /// <summary>
        /// Returns the ICount-th message (counting from 1) of type expectedMsg in the phase, or the
        /// last such message if there are fewer. For types [A, B, A, A], ICount 2 gives index 2,
        /// and ICount 5 gives index 3.
        /// </summary>
        public QIMsg GetExpectedPacketfromPhase(QIPhaseControl qIPhase, MsgType expectedMsg, int ICount = 1)
        {
            int iConter = 1;
            QIMsg expectedqiMsg = null;
            if (qIPhase != null)
            {
                for (int iqIMsg = 0; iqIMsg < qIPhase.qIMsgs.Count; iqIMsg++)
                {
                    if (qIPhase.qIMsgs[iqIMsg].msgType == expectedMsg)
                    {
                        expectedqiMsg = qIPhase.qIMsgs[iqIMsg];
                        // Each match is stored before the count test, so the latest match is kept
                        // as the fallback result. An ICount of 1 or less returns the first match.
                        if (ICount > iConter)
                        {
                            iConter++;
                        }
                        else
                            return expectedqiMsg;
                    }

                }

            }


            // This is reached when the phase is null, when no message matches (both give null), or
            // when there are fewer matches than ICount.
            return expectedqiMsg;

        }

    }

}
