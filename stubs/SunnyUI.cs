// Stand-in for the Sunny.UI control library (not served): thin WinForms subclasses, only what the project uses.
using System.Windows.Forms;

namespace Sunny.UI
{
    public class UIEditForm : Form
    {
        /// <summary>
        /// OK has no DialogResult or click handler here, so it leaves the form open, unlike
        /// Sunny.UI, whose edit form closes with OK once its data checks pass.
        /// </summary>
        protected Button btnOK = new Button { Text = "OK" };
        protected Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public UIEditForm()
        {
            var foot = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            foot.Controls.AddRange(new Control[] { btnCancel, btnOK });
            Controls.Add(foot);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }

    public class UITabControl : TabControl { }
    public class UITextBox : TextBox { }
    public class UILabel : Label { }
    public class UISymbolButton : Button { }
    public class UICheckBox : CheckBox { }
    public class UIComboBox : ComboBox { }

    public class BaseConfig<T> where T : new()
    {
        public static T Current { get; } = new T();
    }
}
