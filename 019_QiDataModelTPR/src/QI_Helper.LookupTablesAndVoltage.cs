/*
 * Helpers that receiver-side Qi tests use to turn decoded message lists and real-time sample
 * channels into measurements and verdicts. Two builder methods fill instance lookup tables keyed
 * by transmitter type and by coil type, and each call replaces the whole table. The search methods
 * walk decoded QIMsg or AssersionMsg lists to pick a frequency or ping message, the index of the
 * n-th matching packet, or the first decoded element of a kind. The timing and voltage methods
 * read averages and samples through FWAppObj.FWHost.RTDataManager. ValidateControlErrormsg
 * combines these steps and writes PASS or FAIL with a description into the QITestResult it is
 * given.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Builds the transmitter table: each TransmitterType gets one TransmitterData made from
        /// three values. Types not added here, such as TYPE_Q60 or TYPE_Q83 to TYPE_Q87, get no
        /// entry.
        /// </summary>
        public void UpdateTransmitterData()
        {
            // A fresh dictionary is made on every call, so running the method again rebuilds the
            // table instead of hitting duplicate-key errors from Dictionary.Add. Within one call
            // each key must still appear only once, or Add throws ArgumentException.
            TrasnmitterLookupTable = new Dictionary<TransmitterType, TransmitterData>();
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_P1, new TransmitterData(172, 175, 178));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_P2, new TransmitterData(137, 140, 143));
            // Several types (P3, P4, Q3, Q4, Q12, Q15) carry -1 as the middle value instead of a
            // number between the outer two.
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_P3, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_P4, new TransmitterData(127, -1, 133));

            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q1, new TransmitterData(172, 175, 178));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q2, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q3, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q4, new TransmitterData(120, -1, 140));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q5, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q6, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q7, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q8, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q9, new TransmitterData(160, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q10, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q11, new TransmitterData(132, 142, 152));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q12, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q13, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q14, new TransmitterData(110, 111, 116));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q15, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q16, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q17, new TransmitterData(88, 98, 108));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q18, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q19, new TransmitterData(115, 125, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q20, new TransmitterData(103, 108, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q21, new TransmitterData(140, 155, 170));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q22, new TransmitterData(140, 155, 170));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q23, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q24, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q25, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q26, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q27, new TransmitterData(145, 146, 148));
            // Values such as 126.1 and 133.9 show that TransmitterData accepts non-integer values,
            // not just whole numbers.
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q28, new TransmitterData(126.1, 130, 133.9));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q29, new TransmitterData(120, 130, 140));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q30, new TransmitterData(88, 98, 108));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q31, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q32, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q33, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q34, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q35, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q36, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q37, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q38, new TransmitterData(110,127.7 , 145));

            // Insertion order does not affect lookups by key, so this block sits before TYPE_Q44
            // without any effect on results.
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q89, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q90, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q91, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q92, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q93, new TransmitterData(94, 96, 98));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q94, new TransmitterData(125, 130, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q95, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q96, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q97, new TransmitterData(120, 125, 130));


            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q44, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q45, new TransmitterData(135, 140, 145));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q46, new TransmitterData(160, 170, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q47, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q48, new TransmitterData(126.1, 130, 133.9));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q49, new TransmitterData(140, 145, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q50, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q51, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q52, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q53, new TransmitterData(155, 163, 171));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q54, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q55, new TransmitterData(108, 111, 114));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q56, new TransmitterData(108, 111, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q57, new TransmitterData(112, 120, 128));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q58, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q59, new TransmitterData(120, 128, 136));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q61, new TransmitterData(145.5, 148.5, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q62, new TransmitterData(145.5, 148.5, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q63, new TransmitterData(142.2, 145.2, 148.2));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q64, new TransmitterData(136.1, 139.1, 142.1));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q65, new TransmitterData(131.2, 134.2, 137.2));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q66, new TransmitterData(129, 132, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q67, new TransmitterData(123, 126, 129));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q68, new TransmitterData(116.2, 119.2, 122.2));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q69, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q70, new TransmitterData(116, 128, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q71, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q72, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q73, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q74, new TransmitterData(144, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q75, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q76, new TransmitterData(122, 127, 132));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q77, new TransmitterData(123, 128, 133));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q78, new TransmitterData(125, 127.5, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q79, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q80, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q81, new TransmitterData(120, 127.7, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q82, new TransmitterData(115, 127.5, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TYPE_Q88, new TransmitterData(110, 115, 120));

            TrasnmitterLookupTable.Add(TransmitterType.TYPE_PHONE, new TransmitterData(100, 150, 200));
        }

        /// <summary>
        /// Builds the coil table that maps each CoilType to an integer. Most coils get 0, and a few
        /// (CPX501C, qi10L, qi15L, S680C, HL1026, cpx501dot4820) get a nonzero value.
        /// </summary>
        public void UpdateCoilQfactor()
        {
            // Replaced on every call, like the transmitter table, so repeated calls do not throw
            // on duplicate keys.
            Qfactorelookuptable = new Dictionary<CoilType, int>();
            Qfactorelookuptable.Add(CoilType.SWIFT, 0);
            Qfactorelookuptable.Add(CoilType.SMART, 0);
            Qfactorelookuptable.Add(CoilType.VITAL, 0);
            Qfactorelookuptable.Add(CoilType.nuwireless142, 0);
            Qfactorelookuptable.Add(CoilType.cpx501, 0);
            Qfactorelookuptable.Add(CoilType.CPX501C, 157);
            Qfactorelookuptable.Add(CoilType.nuwireless14, 0);
            Qfactorelookuptable.Add(CoilType.sa5, 0);
            Qfactorelookuptable.Add(CoilType.qi10L, 149);

            Qfactorelookuptable.Add(CoilType.night128, 0);
            Qfactorelookuptable.Add(CoilType.day128, 0);
            Qfactorelookuptable.Add(CoilType.ehang_4w, 0);
            Qfactorelookuptable.Add(CoilType.qi15L, 164);
            Qfactorelookuptable.Add(CoilType.S680C, 125);
            Qfactorelookuptable.Add(CoilType.HL1026, 116);

            Qfactorelookuptable.Add(CoilType.PP02, 0);
            Qfactorelookuptable.Add(CoilType.cpx501dot4820, 121);
            Qfactorelookuptable.Add(CoilType.mobility12w_A19, 0);

        }

        /// <summary>
        /// Picks one frequency-related message at or after istartindex and returns it.
        /// measuredfreqtime is set to that message's dStopTime. When nothing matches, it returns
        /// null and measuredfreqtime stays 0.
        /// </summary>
        public AssersionMsg GetFrequencymsg(List<AssersionMsg> imsglist, int istartindex, out double measuredfreqtime, MsgType mstype = MsgType.PingACK)
        {
            AssersionMsg matchedient = null;
            measuredfreqtime = 0;
            List<AssersionMsg> filteredmatchedlist = new List<AssersionMsg>();

            // The first pass keeps only QIState-category messages. Which message type is kept
            // depends on the app mode and on mstype.
            for (int imsgi = 0; imsgi < imsglist.Count; imsgi++)
            {
                // iMsgInd is compared with istartindex, not with the list position, so the list
                // does not have to start at the start index.
                if (imsglist[imsgi].iMsgInd < istartindex)
                {
                    continue;
                }

                if (imsglist[imsgi].msgCategory == MsgCategory.QIState)
                {
                    // Outside M1_Configuration mode, mstype chooses between PingACK messages and
                    // FrequencyHopped messages. In M1_Configuration, FrequencyHopped is used
                    // whatever mstype asks for.
                    if (QIHelper.QIAppmode != QIAppMode.M1_Configuration)
                    {
                        // With the default mstype, only PingACK messages are kept on this path.
                        if (mstype == MsgType.PingACK)
                        {
                            if (imsglist[imsgi].msgType == MsgType.PingACK)
                            {
                                filteredmatchedlist.Add(imsglist[imsgi]);
                            }
                        }
                        else if (imsglist[imsgi].msgType == MsgType.FrequencyHopped
                               && imsglist[imsgi].MsgDesc.Contains("Fmod") == false)
                        {
                            // Any message type other than PingACK leads here. Only FrequencyHopped
                            // messages whose description lacks "Fmod" are kept.
                            filteredmatchedlist.Add(imsglist[imsgi]);
                        }
                    }
                    else if (imsglist[imsgi].msgType == MsgType.FrequencyHopped
                           && imsglist[imsgi].MsgDesc.Contains("Fmod") == false)
                    {
                        // M1_Configuration mode applies the same FrequencyHopped, non-"Fmod"
                        // filter as the non-PingACK branch above.
                        filteredmatchedlist.Add(imsglist[imsgi]);
                    }
                }
            }

            // Fallback when the first pass found nothing. It takes FrequencyHopped, non-"Fmod"
            // messages from any category at or after istartindex. So a PingACK request can end up
            // returning a FrequencyHopped message.
            if(filteredmatchedlist.Count <1)
            {
                filteredmatchedlist = imsglist.FindAll(x => x.iMsgInd>= istartindex && x.msgType == MsgType.FrequencyHopped && x.MsgDesc.Contains("Fmod") == false);
            }

            // The loop body runs at most once because of the break. It only guards against an
            // empty list, which leaves the result null.
            for (int index = 0; index < filteredmatchedlist.Count; index++)
            {
                
       
                // With one or two candidates the first one is returned. With three or more the
                // last is returned. For example, [a, b] gives a, while [a, b, c] gives c.
                if(  filteredmatchedlist.Count == 1 || filteredmatchedlist.Count==2)
                {
                    matchedient = filteredmatchedlist[0];
                    measuredfreqtime = filteredmatchedlist[0].dStopTime;
                }
                else 
                {
                    matchedient = filteredmatchedlist[filteredmatchedlist.Count-1];
                    measuredfreqtime = filteredmatchedlist[filteredmatchedlist.Count-1].dStopTime;
                }

                break;
            }

            
            return matchedient;
        }


        /// <summary>
        /// Returns the list position of a match of the given category and type, after skipping the
        /// first icount matches. For example, with matches at positions 3, 7 and 9, icount 0 gives
        /// 3 and icount 1 gives 7.
        /// </summary>
        public int GetMsgindfromlist(List<QIMsg> qIMsgs, MsgType msgType, MsgCategory msgCategory, int icount)
        {
            // If there are fewer than icount+1 matches, the method returns 0. That result cannot
            // be told apart from a real match at position 0.
            int ilistIndex = 0;
            int ifindcount = 0;
            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].msgCategory == msgCategory)
                {
                    if (qIMsgs[index].msgType == msgType)
                    {
                        // Earlier matches are counted and skipped until icount of them have been
                        // passed.
                        if (ifindcount < icount)
                        {
                            ifindcount++;
                            continue;
                        }
                        ilistIndex = index;
                        break;
                    }
                }
            }
            return ilistIndex;
        }


        /// <summary>
        /// Estimates how long real-time channel 2 stays above half of its peak between two
        /// messages. It finds a rising crossing near the start and a falling crossing near
        /// stopmsg's stop, then takes the distance between them.
        /// </summary>
        public double Get50perStabletime(QIMsg Startmsg, QIMsg stopmsg, bool isheaderStart = false, bool isEndofPacket=false)
        {
            double stabletime = -1;
            // The search start is Startmsg.dStartTime by default. isheaderStart moves it to the
            // header start. isEndofPacket moves it to the stop time, and because it is checked
            // last it wins when both flags are set.
            double dsearchStartTime = Startmsg.dStartTime;

            if (isheaderStart) dsearchStartTime = Startmsg.dStartheaderTime;

            if (isEndofPacket) dsearchStartTime = Startmsg.dStopTime;

            long lcrossstarttime = 0;
            // The window opens 30 ms before the search start and lasts stop minus start. For
            // example, with start 1.000 and stop 2.000 the window runs from 0.970 to 1.970.
            List<double> xsamples = FWAppObj.FWHost.RTDataManager.GetSamples(2,
                                                                          dsearchStartTime - 0.03,
                                                                          stopmsg.dStopTime - dsearchStartTime);
            if (xsamples.Count > 0)
            {
                // The threshold is half of the largest sample in this first window. The same
                // threshold is reused for the falling edge, so a peak of 10 gives 5 at both ends.
                double Maxval = xsamples.Max() / 2;
                // Counts samples until the first one strictly above the threshold. If none exceeds
                // it, the count equals the window length.
                for (int index = 0; index < xsamples.Count; index++)
                {
                    if (xsamples[index] > Maxval)
                    {
                        break;
                    }
                    lcrossstarttime++;
                }
                // The sample count is turned into seconds and added to the search start. For
                // example, an offset of 0.004 gives a rising crossing at 1.004.
                double dcrossstarttime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lcrossstarttime);
                dcrossstarttime = dcrossstarttime + dsearchStartTime;

                long lcrossstoptime = 0;
                // A second window covers 100 ms on each side of stopmsg.dStopTime (0.2 s in total)
                // and is scanned from its end backward.
                List<double> xsamplesS = FWAppObj.FWHost.RTDataManager.GetSamples(2,
                                                                              stopmsg.dStopTime - 0.1,
                                                                              0.2);

                for (int index = xsamplesS.Count - 1; index >= 0; index--)
                {
                    if (xsamplesS[index] > Maxval)
                    {
                        break;
                    }
                    lcrossstoptime++;
                }

                double dcrossstoptime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lcrossstoptime);
                // The backward offset is subtracted from the end of the second window. For
                // example, with stop 2.000 and offset 0.080 the falling crossing is 2.100 − 0.080
                // = 2.020, so the result is |2.020 − 1.004| = 1.016.
                dcrossstoptime = (stopmsg.dStopTime + 0.1) - dcrossstoptime;

                stabletime = Math.Abs(dcrossstoptime - dcrossstarttime);
            }
            else
                stabletime = (stopmsg.dStopTime - dsearchStartTime);

            return stabletime;
        }



        /// <summary>
        /// Returns the XOR of every byte except the last one. For example, [0x01, 0x02, 0x04, 0xFF]
        /// gives 0x07. An empty or one-byte list returns 0x00, because Count − 1 is at most 0 and
        /// the loop never runs.
        /// </summary>
        public byte CalculateChecksum(List<byte> rawdata)
        {
            byte bChecksum = 0x00;
            byte bCalChecksum = 0x00;
            for (int index = 0; index < rawdata.Count - 1; index++)
            {
                // bChecksum and bCalChecksum always hold the same running XOR, so this line simply
                // folds the current byte into the total.
                bChecksum = (byte)(bCalChecksum ^ rawdata[index]);
                bCalChecksum = bChecksum;
            }

            return bChecksum;
        }

        /// <summary>
        /// Returns the first element whose msgDecoded equals the requested enum, or null when there
        /// is none. Every control-error check below relies on this null to skip messages that lack
        /// a decoded value.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            QIMsgElement elementwithDataenum = null;
            for (int index = 0; index < qIMsgElements.Count; index++)
            {
                if (qIMsgElements[index].msgDecoded == msgDecodedEnum)
                {
                    elementwithDataenum = qIMsgElements[index];
                    break;
                }
            }

            return elementwithDataenum;
        }

        /// <summary>
        /// Looks at Control_Error messages that start at least `time` seconds after the first
        /// message in the list. It returns the first channel-2 average strictly inside desired ±
        /// tolerance. If none falls inside, it returns the last average read. If no message
        /// qualifies, or the list is empty, it returns -1.
        /// </summary>
        public double VerifyRectifiedVoltageAtSpecificTime(List<QIMsg> qIMsgs, double time,double ddesiredRectVolt, double dtolerance = 0.1)
        {
            double measuredRectVolt = -1;
            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].msgType == MsgType.Control_Error
                    && qIMsgs[index].dStartTime >= qIMsgs[0].dStartTime + time)
                {
                    // Averages channel 2 over 0.05 s, starting 50 ms after the message begins.
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[index].dStartTime + 0.05, 0.05, "");
                    // The bounds are exclusive. With a desired value of 5 and tolerance 0.1, 4.95
                    // is accepted while 4.9 and 5.1 are not. A returned value outside the band
                    // means no reading matched, so callers need to apply the band again.
                    if (value > (ddesiredRectVolt - dtolerance) && value < (ddesiredRectVolt + dtolerance))
                    {
                        measuredRectVolt = value;
                        break;
                    }
                    measuredRectVolt = value;
                }
            }
            return measuredRectVolt;
        }

        /// <summary>
        /// Same time-offset scan, but with no message-type filter. It returns the first message
        /// whose channel-2 average falls inside the band, or null if none does.
        /// </summary>
        public QIMsg VerifyRectifiedVoltageAtSpecificTime_qimsg(List<QIMsg> qIMsgs, double time, double ddesiredRectVolt, double dtolerance = 0.1)
        {
            QIMsg msg = null;
            double measuredRectVolt = -1;
            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].dStartTime >= qIMsgs[0].dStartTime + time)
                {
                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[index].dStartTime + 0.05, 0.05, "");
                    if (value > (ddesiredRectVolt - dtolerance) && value < (ddesiredRectVolt + dtolerance))
                    {
                        msg = qIMsgs[index];
                        measuredRectVolt = value;
                        break;
                    }
                    measuredRectVolt = value;
                }
            }
            return msg;
        }

        /// <summary>
        /// Measures channel 2 only after Control_Error packets whose decoded value is 6 or more in
        /// either direction. It returns the first in-band average, otherwise the last average read,
        /// or -1 if no packet qualifies.
        /// </summary>
        public double VerifyRectifiedVoltage(List<QIMsg> qIMsgs, double ddesiredRectVolt, double dtolerance = 0.1)
        {
            double measuredRectVolt = -1;
            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].msgType == MsgType.Control_Error)
                {
                    QIMsgElement qIMsgElement = GetQIdecodedElement(qIMsgs[index].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                    if (qIMsgElement != null)
                    {
                        // The decoded value is cast to a byte and read as two's complement, which
                        // gives a range of -128 to 127. For example, 0xFA becomes -6 and is
                        // measured, while 0x05 stays 5 and is skipped.
                        int icontrolError = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement.ParamValue);
                        //>5 for 5W cases
                        if (icontrolError > 5 || icontrolError < -5)
                        {
                            double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[index].dStartTime + 0.05, 0.05, "");
                            if (value > (ddesiredRectVolt - dtolerance) && value < (ddesiredRectVolt + dtolerance))
                            {
                                measuredRectVolt = value;
                                break;
                            }
                            measuredRectVolt = value;
                        }
                    }
                }
            }
            return measuredRectVolt;
        }

        /// <summary>
        /// Has two modes. With Is5WTestCase it reads channel 3 after packets with |control error|
        /// above 4. Otherwise it does the same channel-2 voltage check as VerifyRectifiedVoltage.
        /// It returns -1 when no packet qualifies.
        /// </summary>
        public double VerifyRectifiedVoltage_Current(List<QIMsg> qIMsgs, double ddesiredRectVolt, double dtolerance = 0.1,bool Is5WTestCase=false)
        {
            double measuredRectVoltOrCurrent = -1;
            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].msgType == MsgType.Control_Error)
                {
                    QIMsgElement qIMsgElement = GetQIdecodedElement(qIMsgs[index].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                    if (qIMsgElement != null)
                    {
                        int icontrolError = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement.ParamValue);
                        if (Is5WTestCase)
                        {
                            // The 5 W threshold is lower than the other branch: values of ±5 are
                            // measured here but not in the voltage branch.
                            if (icontrolError > 4 || icontrolError < -4)
                            {
                                // Current validation for 5W only.
                                double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(3,
                                                                                             qIMsgs[index].dStopTime + 0.1, 0.01, "");
                                // The window is 1.14 to 1.26, taken from 1.18 − 0.04 and 1.18 +
                                // 0.08. Unlike the voltage branch, the loop stops on the first
                                // reading outside that window, and ddesiredRectVolt and dtolerance
                                // are not used. A return of 1.30 therefore means an out-of-window
                                // reading was found, while a value inside 1.14 to 1.26 is just the
                                // last reading taken.
                                if (value > (1.18 + 0.08) || value < (1.18 - 0.04))
                                {
                                    measuredRectVoltOrCurrent = value;
                                    break;
                                }
                                measuredRectVoltOrCurrent = value;
                            }


                        }
                        else
                        {
                            if (icontrolError > 5 || icontrolError < -5)
                            {
                                double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[index].dStartTime + 0.05, 0.05, "");
                                if (value > (ddesiredRectVolt - dtolerance) && value < (ddesiredRectVolt + dtolerance))
                                {
                                    measuredRectVoltOrCurrent = value;
                                    break;
                                }
                                measuredRectVoltOrCurrent = value;
                            }
                        }

                    }
                }
            }
            return measuredRectVoltOrCurrent;
        }

        /// <summary>
        /// Finds the first Control_Error packet with an accepted error value at or after
        /// controlpacketInd. It checks the channel-2 voltage just before that packet against
        /// dRectifedVoltage and writes PASS or FAIL, plus a description and packet timing, into
        /// Qitestobj. The return value matches the verdict. If an exception is thrown, it is logged
        /// and false is returned, and any result already written to Qitestobj stays.
        /// </summary>
        public bool ValidateControlErrormsg(QITestResult Qitestobj, List<QIMsg> qIMsgs, double dRectifedVoltage, int controlpacketInd, double itolerancePercentage = 1, bool IsEPP = false, bool isCe101Required = false)
        {
            bool iResult = false;
            try
            {
                bool isControlpacketTested = false;
                // The tolerance is a percentage of the target with a floor of 0.1. For example, 5
                // V at 1% gives 0.05, which is raised to 0.1, while 12 V at 1% gives 0.12.
                double dtolerance = dRectifedVoltage * itolerancePercentage / 100;
                //min tolerance is 100mv
                if (dtolerance < 0.1)
                    dtolerance = 0.1;
                // In EPP mode, the search start moves to the first Configuration or
                // RequestSpecificConfiguration packet whose RequestedConfigInfo decodes to 2. If
                // no such packet exists, controlpacketInd is left unchanged.
                if (IsEPP)
                {
                    for (int index = controlpacketInd; index < qIMsgs.Count; index++)
                    {
                        QIMsg qIMsg = qIMsgs[index];
                        if (qIMsg.msgType == MsgType.RequestSpecificConfiguration || qIMsg.msgType == MsgType.Configuration)
                        {
                            QIMsgElement qIMsgElementSREQ = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RequestedConfigInfo);
                            if (qIMsgElementSREQ != null && qIMsgElementSREQ.DecodedVal == 2)
                            {
                                //Extended packet.
                                controlpacketInd = index;
                                break;
                            }
                        }
                        else
                            continue;
                    }
                }

                // Only the first Control_Error packet with an accepted value is judged, since both
                // the pass and fail branches break. Later packets are never examined.
                for (int index = controlpacketInd; index < qIMsgs.Count; index++)
                {
                    QIMsg qIMsg = qIMsgs[index];
                    if (qIMsg.msgType == MsgType.Control_Error)
                    {
                        QIMsgElement qIMsgElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                        if (qIMsgElement != null)
                        {
                            int icontrolError = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement.ParamValue);
                            if (isCe101Required)
                            {
                                // With isCe101Required, control errors of -1, 0 and 1 are all
                                // accepted. The other branch accepts only 0.
                                if(icontrolError==0 || icontrolError ==-1 || icontrolError==1)
                                {
                                    isControlpacketTested = true;
                                    // Averages channel 2 over 10 ms, starting 15 ms before the
                                    // packet begins, so the reading is taken before the packet
                                    // itself.
                                    double dControlErrorRectVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsg.dStartTime - 0.015, 0.01, "");
                                   
                                    // Exclusive bounds: a reading exactly at target ± tolerance
                                    // fails.
                                    if (dControlErrorRectVoltage > (dRectifedVoltage - dtolerance) &&
                                       dControlErrorRectVoltage < (dRectifedVoltage + dtolerance))
                                    {
                                        Qitestobj.UpdateTestResult(TestResult.PASS);
                                        Qitestobj.UpdateTestDesc("TPR Established a communciation with BSUT.Measured regulated Voltage is " + StaticHelpers.FormatVolt(dControlErrorRectVoltage, Units.VOLTS, 3)
                                                                  + ", measured at :" + StaticHelpers.FormatTime(qIMsg.dStopTime, Units.VOLTS)
                                                                );

                                        // Links the result to the packet's global index, and uses
                                        // its stop time as both the start and the end of the
                                        // timing.
                                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj,
                                                                       qIMsg.GlobalPktIndex, qIMsg.dStopTime, qIMsg.dStopTime);
                                        iResult = true;
                                        break;
                                    }
                                    else
                                    {
                                        Qitestobj.UpdateTestResult(TestResult.FAIL);
                                        Qitestobj.UpdateTestDesc("TPR Control Error value of Control Error message is : " + qIMsgElement.ParamValue.ToString()
                                                                  + ", TPR voltage is :" + StaticHelpers.FormatVolt(dControlErrorRectVoltage, Units.VOLTS, 3)
                                                                  + " , desired Voltage is " + StaticHelpers.FormatVolt(dRectifedVoltage, Units.VOLTS, 3)
                                                                  + ", measured at :" + StaticHelpers.FormatTime(qIMsg.dStopTime, Units.VOLTS));

                                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj,
                                                                       qIMsg.GlobalPktIndex, qIMsg.dStopTime, qIMsg.dStopTime);
                                        iResult = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without isCe101Required, a packet with error 1 or -1 is skipped,
                                // and the search goes on to a later packet.
                                if (icontrolError == 0)
                                {
                                    isControlpacketTested = true;
                                    double dControlErrorRectVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsg.dStartTime - 0.015, 0.01, "");

                                    if (dControlErrorRectVoltage > (dRectifedVoltage - dtolerance) &&
                                       dControlErrorRectVoltage < (dRectifedVoltage + dtolerance))
                                    {
                                        Qitestobj.UpdateTestResult(TestResult.PASS);
                                        Qitestobj.UpdateTestDesc("TPR Established a communciation with BSUT.Measured regulated Voltage is " + StaticHelpers.FormatVolt(dControlErrorRectVoltage, Units.VOLTS, 3)
                                                                  + ", measured at :" + StaticHelpers.FormatTime(qIMsg.dStopTime, Units.VOLTS)
                                                                );

                                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj,
                                                                       qIMsg.GlobalPktIndex, qIMsg.dStopTime, qIMsg.dStopTime);
                                        iResult = true;
                                        break;
                                    }
                                    else
                                    {
                                        Qitestobj.UpdateTestResult(TestResult.FAIL);
                                        Qitestobj.UpdateTestDesc("TPR Control Error value of Control Error message is : " + qIMsgElement.ParamValue.ToString()
                                                                  + ", TPR voltage is :" + StaticHelpers.FormatVolt(dControlErrorRectVoltage, Units.VOLTS, 3)
                                                                  + " , desired Voltage is " + StaticHelpers.FormatVolt(dRectifedVoltage, Units.VOLTS, 3)
                                                                  + ", measured at :" + StaticHelpers.FormatTime(qIMsg.dStopTime, Units.VOLTS));

                                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj,
                                                                       qIMsg.GlobalPktIndex, qIMsg.dStopTime, qIMsg.dStopTime);
                                        iResult = false;
                                        break;
                                    }
                                }
                            }


                        }

                    }
                }

                

                // Reached when no Control_Error packet carried an accepted value, including when
                // the scan started past the end of the list. The test is marked FAIL and returns
                // false.
                if (!isControlpacketTested)
                {
                    Qitestobj.UpdateTestResult(TestResult.FAIL);
                    Qitestobj.UpdateTestDesc("TPR Control Error value of Control Error message is non Zero");
                    iResult = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> ValidateControlErrormsg()" + ex);
            }
            return iResult;
        }


    }
}
