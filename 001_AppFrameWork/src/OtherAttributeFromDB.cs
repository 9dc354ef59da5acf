/*
 * Serializable list of attribute keys, ID through COIL_ID, numbered 0 to 9 in declared order.
 */
using System;

namespace AppFrameWork
{
    [Serializable()]
    public enum OtherAttributeFromDB
    {
        ID,
        COIL_TYPE,
        DESCRIPTION,
        COIL_VOLTAGE,
        COIL_MODULATION,
        COIL_LOAD,
        PT_PHASE_LOAD,
        RP_OFFSET,
        CHAPTER_DESCRIPTION,
        COIL_ID
    }
}
