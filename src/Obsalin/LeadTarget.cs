/*
 * An ad found on a search page: its absolute URL and the poster's user id.
 */
namespace Obsalin
{
    public class LeadTarget
    {
        public string Url { get; set; }
        public string UserId { get; set; }

        public LeadTarget(string url, string userId)
        {
            Url = url;
            UserId = userId;
        }
    }
}
