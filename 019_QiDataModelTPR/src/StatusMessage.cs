using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;


namespace QiDataModelTPR
{
    #region CLASS

    public class StatusMessageElement
    {

        #region VARIVABLE

        /// <summary>
        /// A value of 0 means no expected message has been assigned yet.
        /// </summary>
        public MsgType expectedmsg = 0;
       
        /// <summary>Received Expected data  </summary>
        public string strReceivedExpData = "";

        /// <summary>Required Not Expected data  </summary>
        public string strNotreceivedExpData = "";
        public int StepID = 0;

        /// <summary>
        /// This flag is set by the bias check when an eLoad or XX_XX message is seen.
        /// </summary>
        public bool IsFwMsg = false;
        public double EloadinOhms = 0;
        public MsgDecodedEnum decode_element = MsgDecodedEnum.noDecodingNeeded;
        /// <summary>
        /// Null means no decoded value. The bias status text then shows an empty value before the
        /// mA unit.
        /// </summary>
        public int? decoded_Value;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor to Initialize the StatusMessageElement 
        /// </summary>
        /// <param name="msg">Initialize the message</param>

        public StatusMessageElement(MsgType msg, bool isFWmsg = false, int stepid = 0, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.noDecodingNeeded, int? reqValue = null)
        {
            expectedmsg = msg;
            strReceivedExpData = "";
            strNotreceivedExpData = "";
            IsFwMsg = isFWmsg;
            // EloadinOhms always starts at 0 and is not a constructor parameter.
            EloadinOhms = 0;
            StepID = stepid;

            decode_element = msgDecodedEnum;
            decoded_Value = reqValue;
        }
        #endregion
    }
    #endregion

    #region CLASS

    public class StatusMessage
    {

        #region VARIVABLE

        /// <summary>
        /// Information Message Transmitter to Console
        /// </summary>
        public List<StatusMessageElement> StatWindowElements = null;
        /// <summary>
        /// This is taken as given, so it need not equal the number of status elements.
        /// </summary>
        public int TotalnumberofSteps = 0;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Initialize the Status Message
        /// </summary>
        /// <param name="statelementmsgs">Deeds</param>

        public StatusMessage(List<StatusMessageElement> statelementmsgs = null, int TestcompleteSteps = 0)
        {
            // The list is stored by reference, so later changes by the caller show up in this
            // status message. Without a list the status message expects nothing.
            StatWindowElements = statelementmsgs ?? new List<StatusMessageElement>();
            TotalnumberofSteps  =TestcompleteSteps;
        }
        #endregion
    }
    #endregion
}
