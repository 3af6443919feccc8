using Obsalin;
using Obsalin.Site;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    /// <summary>
    /// A static field, so the server starts once and every test shares it.
    /// </summary>
    static readonly string Site = StartSite();

    static string StartSite()
    {
        // Binding to port 0 lets the system pick a free port, which is read and then released for
        // the HTTP listener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        new SiteServer(url);
        return url;
    }

    static AppPlugin Plugin()
    {
        // Set before Start, which reads the variable at the beginning of each run.
        Environment.SetEnvironmentVariable("LOOZAP_URL", Site);
        var plugin = new AppPlugin(new Account("LZ", "7"), null);
        // Showing the form creates its controls, so their texts and click handlers work.
        plugin.PluginForm().Show();
        var cfg = plugin.FrmPlugin.Session.Config;
        cfg.IntervalListMin = cfg.IntervalListMax = cfg.IntervalNextPageMin = cfg.IntervalNextPageMax = cfg.IntervalDetailMin = cfg.IntervalDetailMax = 0;
        return plugin;
    }

    /// <summary>
    /// Searches nested controls by Name; Single throws unless exactly one control has that name.
    /// </summary>
    static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    static string[] Texts(Control form, params string[] names) => names.Select(n => Find<Control>(form, n).Text).ToArray();

    static void Set(Control form, string name, string text) => Find<Control>(form, name).Text = text;

    /// <summary>
    /// ShowDialog blocks PerformClick in a modal loop, so a UI timer polls for the dialog, runs the
    /// checks inside it and closes it. A failure is stored and rethrown after the click returns,
    /// because an exception thrown inside a tick would not reach the test.
    /// </summary>
    static void WithSettings(AppPlugin plugin, Action<FrmTzLoozapComSetting> act)
    {
        Exception error = null;
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            var dialog = Application.OpenForms.OfType<FrmTzLoozapComSetting>().FirstOrDefault();
            if (dialog == null) return;
            timer.Stop();
            try { act(dialog); } catch (Exception ex) { error = ex; }
            dialog.Close();
        };
        timer.Start();
        Find<Button>(plugin.FrmPlugin, "BtnSetting").PerformClick();
        if (error != null) throw error;
    }

    [Fact]
    public void XorHelpersGiveTheInputBack()
    {
        // Only requires that one pass changes the text and a second pass with the same key
        // restores it.
        var secret = Module1.XorStringWithKey("Kariakoo 0712", "abc");
        Assert.NotEqual("Kariakoo 0712", secret);
        Assert.Equal("Kariakoo 0712", Module1.XorStringWithKey(secret, "abc"));
        Assert.Equal("Kariakoo 0712", Module1.XorStringWithKeyAlternate(Module1.XorStringWithKeyAlternate("Kariakoo 0712", "abc"), "abc"));
    }

    [Fact]
    public void NameAndFormComeFromTheAccount()
    {
        var plugin = Plugin();
        var name = plugin.Name();
        Assert.True(name.StartsWith("LZ") && name.EndsWith("7") && name.Length > 3, name);
        // The hosting form returned by PluginForm is the parent of the collecting form.
        Assert.Same(plugin.PluginForm(), plugin.FrmPlugin.Parent);
        Assert.True(plugin.FrmPlugin.Visible);
    }

    [Fact]
    public async Task StartCollectsLeadsThroughTheFilters()
    {
        var plugin = Plugin();
        var session = plugin.FrmPlugin.Session;
        // The blank lines around the blocked URL are ignored by the filter.
        session.Config.FilterUrls = "\n/ad/104\n";
        session.Config.IsSaveOnlyHasPhone = true;
        session.Config.FilterPhoneInitial = "7, 68";
        session.Config.PhoneFormat = "+255XXXXXXXXX";
        await plugin.Start();
        Assert.Equal(new[] { "1 +255712345678 /ad/105", "2 +255754111222 /ad/108", "4 +255688333444 /ad/110" },
            session.Results.Select(l => $"{l.Id} {l.Phone} {l.Url.Substring(Site.Length - 1)}"));
        // Ten ads in all: three new leads, two repeats of known users and five ignored by the
        // filters.
        Assert.Equal((3, 2, 5), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
        // Pages 1 and 2 had ads; page 3 was empty and ended the run.
        Assert.EndsWith("page=3", session.LastProcess);
        Assert.False(session.IsProcessing);
    }

    [Fact]
    public async Task StartStopsAtTheTargetLimit()
    {
        var plugin = Plugin();
        var session = plugin.FrmPlugin.Session;
        session.TargetLimit = 2;
        // Typing into the boxes goes through their TextChanged handlers into the session.
        Set(plugin.FrmPlugin, "Keyword", "TOYOTA");
        Set(plugin.FrmPlugin, "Category", "cars");
        await plugin.Start();
        // Lead 3 keeps an empty phone because the no-phone filter is off, and with no format lead
        // 1's number stays as the site gives it.
        Assert.Equal(new[] { "1 0712345678", "3 " }, session.Results.Select(l => $"{l.Id} {l.Phone}"));
        Assert.Contains("q=TOYOTA&category=cars&page=1", session.LastProcess);
    }

    [Fact]
    public async Task StopEndsTheRunAndClosesTheForm()
    {
        var plugin = Plugin();
        // With max at 0 the list wait lasts min, 30 seconds; the timer stops the run 300 ms in,
        // during that wait, before any ad is collected.
        plugin.FrmPlugin.Session.Config.IntervalListMin = 30;
        var timer = new Timer { Interval = 300 };
        timer.Tick += (s, e) => { timer.Stop(); plugin.Stop(); };
        timer.Start();
        var watch = Stopwatch.StartNew();
        await plugin.Start();
        Assert.True(watch.Elapsed.TotalSeconds < 10);
        Assert.True(plugin.FrmPlugin.IsDisposed);
        Assert.Empty(plugin.FrmPlugin.Session.Results);
    }

    [Fact]
    public async Task ResetCountZeroesTheCounts()
    {
        var plugin = Plugin();
        var session = plugin.FrmPlugin.Session;
        session.TargetLimit = 1;
        await plugin.Start();
        // With TargetLimit 1, exactly one lead is inserted before the run stops.
        Assert.StartsWith("Inserted: 1", Texts(plugin.FrmPlugin, "LblCounts")[0]);
        plugin.ResetCount();
        Assert.Equal((0, 0, 0), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
        Assert.Equal("Inserted: 0  Updated: 0  Ignored: 0", Texts(plugin.FrmPlugin, "LblCounts")[0]);
    }

    [Fact]
    public void SettingsShowStoreAndReadBack()
    {
        var plugin = Plugin();
        var session = plugin.FrmPlugin.Session;
        var cfg = session.Config;
        cfg.Username = "asha";
        cfg.PhoneFormat = "255XXXXXXXXX";
        cfg.IsSaveOnlyHasPhone = true;
        cfg.IntervalListMin = 7;
        cfg.FilterUrls = "/ad/1";
        WithSettings(plugin, dialog =>
        {
            // IntervalDetailMax shows "0" because Plugin zeroed every interval.
            Assert.Equal(new[] { "asha", "255XXXXXXXXX", "7", "0", "/ad/1" }, Texts(dialog, "Username", "PhoneFormat", "IntervalListMin", "IntervalDetailMax", "FilterUrls"));
            Assert.True(Find<CheckBox>(dialog, "IsSaveOnlyHasPhone").Checked);
            Find<ComboBox>(dialog, "PhoneFormat").SelectedIndex = 1;
            Set(dialog, "Username", "baraka");
            Set(dialog, "Password", "siri");
            Set(dialog, "IntervalListMin", "");
            Set(dialog, "IntervalDetailMax", "9");
            Set(dialog, "FilterUrls", "/ad/1\n/ad/2\n");
            dialog.AcceptButton.PerformClick();
        });
        // The expected values: combo index 1 gives "+255XXXXXXXXX", the cleared minimum comes back
        // as 2, and the trailing newline of the URL list is dropped.
        Assert.Equal(("baraka", "+255XXXXXXXXX", 2, 9, "/ad/1\n/ad/2"), (cfg.Username, cfg.PhoneFormat, cfg.IntervalListMin, cfg.IntervalDetailMax, cfg.FilterUrls));
        // The password is not stored as typed, yet it reads back as typed when the dialog opens
        // again.
        Assert.NotEqual("siri", cfg.Password);
        Assert.Equal(DateTimeKind.Utc, session.LastUpdate.Kind);
        WithSettings(plugin, dialog => Assert.Equal("siri", Texts(dialog, "Password")[0]));
    }

    [Fact]
    public void SettingsResetFillsDefaultsAndInfoFollowsThePhoneFields()
    {
        WithSettings(Plugin(), dialog =>
        {
            // The info text must differ between the initial state, prefix "7" with the first
            // format, and prefix "76".
            var infos = new[] { Texts(dialog, "FilterPhoneInitialInfo")[0], null, null };
            Set(dialog, "FilterPhoneInitial", "7");
            Find<ComboBox>(dialog, "PhoneFormat").SelectedIndex = 0;
            infos[1] = Texts(dialog, "FilterPhoneInitialInfo")[0];
            Set(dialog, "FilterPhoneInitial", "76");
            infos[2] = Texts(dialog, "FilterPhoneInitialInfo")[0];
            Assert.Equal(3, infos.Distinct().Count());
            Find<Button>(dialog, "BtnReset").PerformClick();
            Assert.Equal(new[] { "1", "5", "5", "", "" }, Texts(dialog, "IntervalListMin", "IntervalNextPageMax", "IntervalDetailMax", "PhoneFormat", "FilterPhoneInitial"));
        });
    }

    [Fact]
    public void SettingsReportABadIntervalAndKeepTheOld()
    {
        var plugin = Plugin();
        var console = new StringWriter();
        // Captures console output so the test can check the debug line written for the rejected
        // value.
        Console.SetOut(console);
        WithSettings(plugin, dialog =>
        {
            Set(dialog, "IntervalListMax", "x");
            dialog.AcceptButton.PerformClick();
        });
        Assert.Contains("btnOK_Click", console.ToString());
        // The bad maximum leaves the earlier value, 0, in place.
        Assert.Equal(0, plugin.FrmPlugin.Session.Config.IntervalListMax);
    }
}
