namespace Obsalin
{
    public class OlxUser
    {
        // Properties: Public
        public OlxUserData data { get; set; }

        // Constructor: Public
        public OlxUser()
        {
        }
    }
}
