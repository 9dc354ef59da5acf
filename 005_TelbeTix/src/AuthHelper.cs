/*
 * AuthHelper holds nothing beyond an empty public constructor.
 */
namespace TelbeTix
{
    public class AuthHelper
    {
        public AuthHelper()
        {
        }

    }
}
