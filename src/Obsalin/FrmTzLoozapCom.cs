/*
 * Collects seller contacts from a classifieds site into the session's lead list and shows the
 * counts and leads in a grid. Start walks numbered search pages built from the keyword and
 * category, pulls each ad's link and user id out of the HTML, and hands each ad to Collect.
 * Collect filters the ad, fetches the user record as JSON and inserts or updates a lead keyed by
 * user id. All state lives in Session: settings, results, seen ids, counters and the IsProcessing
 * flag that closing the form clears. Requests and waits block the caller but pump window messages,
 * so buttons, timers and closing still run during a run and can end it.
 */
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Obsalin
{
    public class FrmTzLoozapCom : Form
    {
        /// <summary>
        /// Shared state for a run: settings in Config, results, seen ids, counters and the
        /// IsProcessing flag that every loop checks.
        /// </summary>
        public AppSession Session { get; }

        readonly DataGridView Grid = new DataGridView { Name = "Grid", Dock = DockStyle.Fill, ReadOnly = true };
        readonly UILabel LblCounts = new UILabel { Name = "LblCounts", Dock = DockStyle.Bottom };
        readonly Random Rnd = new Random();
        /// <summary>
        /// Base address set at each Start, without a trailing slash, so root-relative ad links and
        /// the user API path can be appended to it.
        /// </summary>
        string Site;

        /// <summary>
        /// Each text box writes into Session on every change, so Start reads whatever keyword and
        /// category are typed at that moment.
        /// </summary>
        public FrmTzLoozapCom(Account account, dynamic frmMenu)
        {
            Session = new AppSession(account.Code, account.Id, new AppSettings());
            var keyword = new UITextBox { Name = "Keyword" };
            var category = new UITextBox { Name = "Category" };
            var setting = new UISymbolButton { Name = "BtnSetting", Text = "Settings" };
            keyword.TextChanged += (s, e) => Session.SearchKeyword = keyword.Text;
            category.TextChanged += (s, e) => Session.Category = category.Text;
            setting.Click += (s, e) => new FrmTzLoozapComSetting(Session).ShowDialog();
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            bar.Controls.AddRange(new Control[] { new UILabel { Text = "Keyword", AutoSize = true }, keyword, new UILabel { Text = "Category", AutoSize = true }, category, setting });
            Controls.AddRange(new Control[] { Grid, bar, LblCounts });
            // Clearing the flag ends a running Start at its next check and makes Wait return at
            // once.
            FormClosed += (s, e) => Session.IsProcessing = false;
            // Fills the count label and grid once so they show before any run.
            ShowProgress();
        }

        /// <summary>
        /// Each run starts with empty results, logs and seen ids, but the insert, update and ignore
        /// counters carry over until ResetCount.
        /// </summary>
        public void Start()
        {
            Session.SetData(new List<Lead>(), new List<Log>());
            Session.ListIds = new List<string>();
            Session.IsProcessing = true;
            var cfg = Session.Config;
            Site = (Environment.GetEnvironmentVariable("LOOZAP_URL") ?? "https://tz.loozap.com").TrimEnd('/');
            try
            {
                // The loop ends when the flag is cleared, when results reach TargetLimit, or when
                // a page yields no ads.
                for (var page = Session.Page; Session.IsProcessing && Session.Results.Count < Session.TargetLimit; page++)
                {
                    Session.LastProcess = $"{Site}/search?q={Uri.EscapeDataString(Session.SearchKeyword)}&category={Uri.EscapeDataString(Session.Category)}&page={page}";
                    Session.Targets = Regex.Matches(Get(Session.LastProcess), "<a class=\"ad\" href=\"([^\"]*)\" data-user=\"([^\"]*)\"").Cast<Match>()
                        .Select(m => new LeadTarget(Site + m.Groups[1].Value, m.Groups[2].Value)).ToList();
                    AddLog($"Page {page}: {Session.Targets.Count} ads");
                    // An empty page is how paging finishes when the limit is never reached.
                    if (Session.Targets.Count == 0) break;
                    Wait(cfg.IntervalListMin, cfg.IntervalListMax);
                    foreach (var target in Session.Targets)
                    {
                        // Checked again for each ad, so a stop or the limit takes effect in the
                        // middle of a page.
                        if (!Session.IsProcessing || Session.Results.Count >= Session.TargetLimit) break;
                        Collect(target, cfg);
                    }
                    // The next-page wait is skipped once the limit is met, since the loop will
                    // exit anyway.
                    if (Session.Results.Count < Session.TargetLimit) Wait(cfg.IntervalNextPageMin, cfg.IntervalNextPageMax);
                }
            }
            catch (Exception ex)
            {
                // Any failure in a request or in parsing ends the whole run here; the leads
                // collected so far are kept.
                AddLog("Error: " + ex.Message);
            }
            Session.IsProcessing = false;
            AddLog($"Done: {Session.Results.Count} leads");
        }

        /// <summary>
        /// The blocked-URL check comes before any wait or request, so blocked ads cost no time. The
        /// phone checks need the fetched user record, so they come after it.
        /// </summary>
        void Collect(LeadTarget target, AppSettings cfg)
        {
            // Lines are trimmed and blank ones skipped, and a match is a substring match:
            // "\n/ad/104\n" blocks only URLs containing "/ad/104".
            if (cfg.FilterUrls.Split('\n').Any(url => url.Trim() != "" && target.Url.Contains(url.Trim())))
            {
                Ignore(target, "blocked URL");
                return;
            }
            Wait(cfg.IntervalDetailMin, cfg.IntervalDetailMax);
            // The API wraps the user record in a data property, which is unwrapped here.
            var user = JsonConvert.DeserializeObject<OlxUser>(Get($"{Site}/api/users/{target.UserId}")).data;
            // A phone counts only when the flag is set and the number is non-empty.
            var hasPhone = user.has_phone && !string.IsNullOrEmpty(user.phone);
            var local = Regex.Replace(user.phone ?? "", @"\D", "");
            // Non-digits are stripped, then a leading 255 or 0 is dropped: "+255 712 345 678" and
            // "0712345678" both become "712345678".
            local = local.StartsWith("255") ? local.Substring(3) : local.StartsWith("0") ? local.Substring(1) : local;
            // Every run of digits is one allowed prefix, so "7, 68" gives ["7", "68"]; an empty
            // setting gives no prefixes and turns this filter off.
            var initials = Regex.Matches(cfg.FilterPhoneInitial, @"\d+").Cast<Match>().Select(m => m.Value).ToList();
            if (cfg.IsSaveOnlyHasPhone && !hasPhone)
            {
                Ignore(target, "no phone");
                return;
            }
            // A user with no phone has an empty local number and fails any non-empty prefix list.
            if (initials.Count > 0 && !initials.Any(local.StartsWith))
            {
                Ignore(target, "phone initial");
                return;
            }
            // The format's text before its first X is prefixed to the local number:
            // "+255XXXXXXXXX" gives "+255712345678" and "0XXXXXXXXX" gives "0712345678". An empty
            // format keeps the raw number, and no phone gives "".
            var phone = !hasPhone ? "" : string.IsNullOrEmpty(cfg.PhoneFormat) ? user.phone : cfg.PhoneFormat.Split('X')[0] + local;
            var id = user.id.ToString();
            // ListIds and Results are filled together below and reset together in Start, so an id
            // found here has its lead in Results.
            if (Session.ListIds.Contains(id))
            {
                // The same user seen again through another ad overwrites name, phone and URL with
                // this ad's values and counts as an update.
                var lead = Session.Results.Find(l => l.Id == id);
                lead.Name = user.name;
                lead.Phone = phone;
                lead.Url = target.Url;
                Session.JmlUpdate++;
                AddLog($"Updated {id} {user.name} from {target.Url}");
            }
            else
            {
                Session.ListIds.Add(id);
                Session.Results.Add(new Lead(id, user.name, phone, target.Url));
                Session.JmlInsert++;
                AddLog($"Inserted {id} {user.name} from {target.Url}");
            }
        }

        void Ignore(LeadTarget target, string reason)
        {
            Session.JmlIgnored++;
            AddLog($"Ignored {target.Url}: {reason}");
        }

        string Get(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The download runs asynchronously while this loop pumps messages, so the form
                // stays responsive. GetResult rethrows the download's own exception, such as a
                // WebException for a 404, into Start's catch.
                var task = client.DownloadStringTaskAsync(url);
                while (!task.IsCompleted) Pump();
                return task.GetAwaiter().GetResult();
            }
        }

        void Wait(int min, int max)
        {
            // Picks a whole number of seconds from min to max inclusive, for example 1 to 5 from
            // (1, 5); a max below min counts as min, and (0, 0) returns at once.
            var until = DateTime.UtcNow.AddSeconds(Rnd.Next(min, Math.Max(min, max) + 1));
            while (Session.IsProcessing && DateTime.UtcNow < until) Pump();
        }

        static void Pump()
        {
            // Runs queued clicks, timer ticks and closing inside the run; the short sleep keeps
            // the loop from spinning the processor.
            Application.DoEvents();
            Thread.Sleep(10);
        }

        void AddLog(string message)
        {
            // Each log entry also refreshes the counts and grid.
            Session.Logs.Add(new Log(message));
            ShowProgress();
        }

        public void ResetCount()
        {
            // Only the counters are zeroed; results stay.
            Session.JmlInsert = Session.JmlUpdate = Session.JmlIgnored = 0;
            ShowProgress();
        }

        void ShowProgress()
        {
            // AddLog can still run after the form is closed, because Start logs once more when its
            // loop ends.
            if (IsDisposed) return;
            LblCounts.Text = $"Inserted: {Session.JmlInsert}  Updated: {Session.JmlUpdate}  Ignored: {Session.JmlIgnored}";
            // Setting the source to null first makes the grid read the list again; a plain List
            // gives no change notice of its own.
            Grid.DataSource = null;
            Grid.DataSource = Session.Results;
        }
    }
}
