/*
 * Declares three cloak exit test classes, each with no members and no base type.
 */
namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_011
    {
    }

    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_012
    {
    }

    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_013
    {
    }
}
