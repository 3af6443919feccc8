/*
 * Holds the English caption text for each setting and label, one string property each, all filled
 * with defaults in the constructor.
 */
namespace Obsalin
{
    public class CT : Sunny.UI.BaseConfig<CT>
    {
        public string Options { get; set; }
        public string Filters { get; set; }
        public string Login { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string IsSaveOnlyHasPhone { get; set; }
        public string Interval { get; set; }
        public string GetList { get; set; }
        public string GetDetail { get; set; }
        public string NextPage { get; set; }
        public string Seconds { get; set; }
        public string FilterBlockedUrls { get; set; }
        public string ResetDefault { get; set; }
        public string PhoneInitial { get; set; }

        /// <summary>
        /// Every property gets its English text here, so a new instance has readable captions
        /// before anything else assigns them.
        /// </summary>
        public CT()
        {
            Options = "Options";
            Filters = "Filters";
            Login = "Login";
            Username = "Username";
            Password = "Password";
            // Caption for the setting that makes the collector skip ads whose user has no phone.
            IsSaveOnlyHasPhone = "Save only sellers with a phone";
            Interval = "Interval";
            GetList = "Get list";
            GetDetail = "Get detail";
            NextPage = "Next page";
            Seconds = "seconds";
            // The text asks for one URL a line, which matches the collector, which splits the
            // blocked-URL filter on newline characters.
            FilterBlockedUrls = "Blocked URLs, one a line";
            ResetDefault = "Reset default";
            PhoneInitial = "phone initial";
        }
    }
}
