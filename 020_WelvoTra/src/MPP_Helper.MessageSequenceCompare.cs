/*
 * Checks whether an observed list of QIMsg messages satisfies an expected sequence and returns
 * true when a mismatch is found, false when every expected entry is matched. Expected messages
 * with elements are matched by content anywhere in the observed list, and messages without
 * elements are matched by type in rising iMsgInd order.
 */
using System.Collections.Generic;
using AppFrameWork;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Generic function to compare a message list for expected message sequence
        /// </summary>
        private bool CompareExpectedMessageSequnceList(List<QIMsg> expectedSequence, List<QIMsg> observedSequence)
        {
            // Once set, the flag stays true; the loop still checks the remaining entries.
            bool ErrorFound = false;
            // If either list is empty, the result is true (error).
            if ((expectedSequence.Count > 0) && (observedSequence.Count > 0))
            {
                // Starts at 0, so the first type match needs an iMsgInd above 0.
                int prevMsgInd = 0;
                for (int sqInd = 0; sqInd < expectedSequence.Count; ++sqInd)
                {
                    QIMsg expectedMsg = expectedSequence[sqInd];
                    QIMsg foundMsg = null;
                    QIMsgElement msgElment = null;
                    QIMsgElement existMsgElment = null;
                    if (expectedSequence[sqInd].iMsgElements.Count > 0)
                    {
                        // Only the first element of the expected message is used as the search
                        // key.
                        msgElment = expectedSequence[sqInd].iMsgElements[0];
                        MsgDecodedEnum enType = msgElment.msgDecoded;
                        int paramVal = msgElment.ParamValue;
                        foreach (QIMsg i in observedSequence)
                        {
                            // Any observed message qualifies, regardless of position or
                            // prevMsgInd.
                            existMsgElment = i.iMsgElements.Find(x => x.msgDecoded == enType && x.ParamValue == paramVal);
                            if (existMsgElment != null)
                            {
                                break;
                            }
                        }
                        //Enters when we either didn't get observed sequan expected or unexpected Sequence.
                        if (existMsgElment == null)
                            ErrorFound = true;
                    }
                    else
                    {
                        // Takes the first qualifying message in list order, for example expected
                        // A,B against observed A(3), B(2), B(5) matches A(3) and then B(5).
                        foundMsg = observedSequence.Find(x => x.msgType == expectedMsg.msgType && x.iMsgInd > prevMsgInd);
                        if (foundMsg != null)
                        {
                            // Later type matches must lie after this index.
                            prevMsgInd = foundMsg.iMsgInd;
                        }
                        else
                        {
                            ErrorFound = true;
                        }
                    }
                }
            }
            else
            {
                ErrorFound = true;
            }
            return ErrorFound;
        }
    }
}
