/*
 * Declares SharedEnum, an internal class with no members.
 */
using AppFrameWork;

namespace QiDataResultsModel
{
    class SharedEnum
    {
    }
}
