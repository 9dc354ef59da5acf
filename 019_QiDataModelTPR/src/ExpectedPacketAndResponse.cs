/*
 * Holds one expected exchange: the ask message type, its expected decode result, an expected
 * parameter value and the response message type that should follow it.
 */
using AppFrameWork;



namespace QiDataModelTPR
{
    public class ExpectedPacketAndResponse
    {
        public MsgType expectedAskMsgType;
        public MsgDecodedEnum expectedMsgDecodedEnum;
        public int expectedParamVal;
        public MsgType expectedResponseMsgType;
        public ExpectedPacketAndResponse(MsgType msg, MsgDecodedEnum enumdecode, int expectedValue, MsgType expectedResponseType)
        {
            expectedAskMsgType = msg;
            expectedMsgDecodedEnum = enumdecode;
            expectedParamVal = expectedValue;
            expectedResponseMsgType = expectedResponseType;
        }
    }
}
