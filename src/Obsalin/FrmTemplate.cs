/*
 * Wraps a plug-in form as a borderless child that fills an 800 by 500 window titled with the
 * account's code and id.
 */
using System.Windows.Forms;

namespace Obsalin
{
    public class FrmTemplate : Form
    {
        public FrmTemplate(Account account, dynamic frmMenu, Form plugin)
        {
            Text = account.Code + " " + account.Id;
            SetBounds(0, 0, 800, 500);
            // Must be false before the form is added to another form's Controls, which WinForms
            // refuses for a top-level form.
            plugin.TopLevel = false;
            plugin.FormBorderStyle = FormBorderStyle.None;
            plugin.Dock = DockStyle.Fill;
            Controls.Add(plugin);
            plugin.Show();
        }
    }
}
