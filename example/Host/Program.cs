// The host's part only: loads the plug-in through IPlugin2 and offers its Start, Stop and Reset count.
using Obsalin;
using System;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        var menu = new Form { Width = 360, Height = 90 };
        IPlugin2 plugin = new AppPlugin(new Account("LZ", "1"), menu);
        menu.Text = plugin.Name();
        var bar = new FlowLayoutPanel { Dock = DockStyle.Fill };
        foreach (var (text, action) in new (string, Action)[] { ("Start", () => plugin.Start()), ("Stop", plugin.Stop), ("Reset count", plugin.ResetCount) })
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            bar.Controls.Add(button);
        }
        menu.Controls.Add(bar);
        menu.Shown += (s, e) => plugin.PluginForm().Show(menu);
        Application.Run(menu);
    }
}
