/*
 * Holds one user record in its lowercase data property, left null by the constructor.
 */
namespace Obsalin
{
    public class OlxUser
    {
        public OlxUserData data { get; set; }

        public OlxUser()
        {
        }
    }
}
