/*
 * Edits the session's scraping settings in a dialog: login name and password, interval ranges, a
 * URL filter list, a phone format and phone-number initials. On load, SetCfg copies Session.Config
 * into the controls, and then SdhInit is raised so that later edits to the format or initials
 * rebuild the preview label through SetFilterPhoneInitial. Some handlers write to Session.Config
 * as the user edits, while btnOK_Click parses and stores the rest and closes the dialog with OK.
 * The reset button reloads the controls from a new AppSettings, and TranslateForm sets the
 * captions from the current CT language config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmTzLoozapComSetting : Sunny.UI.UIEditForm
    {
        AppSession Session;
        /// <summary>
        /// Stays false until the load handler has filled the controls, so the change events that
        /// SetCfg raises do not rebuild the phone-initial preview partway through loading.
        /// </summary>
        bool SdhInit = false;

        private System.ComponentModel.IContainer components = null;
        private Sunny.UI.UITabControl Tab1;
        private System.Windows.Forms.TabPage TabOptions;
        private System.Windows.Forms.TabPage TabFilters;
        private Sunny.UI.UITextBox FilterUrls;
        private Sunny.UI.UILabel LblFilterUrls;
        private Sunny.UI.UILabel LblSecond1;
        private Sunny.UI.UITextBox IntervalListMin;
        private Sunny.UI.UILabel LblIntervalList;
        private Sunny.UI.UILabel LblTo1;
        private Sunny.UI.UITextBox IntervalListMax;
        private Sunny.UI.UILabel LblTo2;
        private Sunny.UI.UITextBox IntervalNextPageMax;
        private Sunny.UI.UILabel LblSecond2;
        private Sunny.UI.UITextBox IntervalNextPageMin;
        private Sunny.UI.UILabel LblIntervalNextPage;
        private Sunny.UI.UILabel LblTo3;
        private Sunny.UI.UITextBox IntervalDetailMax;
        private Sunny.UI.UILabel LblSecond3;
        private Sunny.UI.UITextBox IntervalDetailMin;
        private Sunny.UI.UILabel LblIntervalDetail;
        private Sunny.UI.UISymbolButton BtnReset;
        private Sunny.UI.UITextBox Password;
        private Sunny.UI.UILabel LblPassword;
        private Sunny.UI.UITextBox Username;
        private Sunny.UI.UILabel LblUsername;
        private Sunny.UI.UILabel LblLogin;
        private Sunny.UI.UILabel LblInterval;
        private Sunny.UI.UILabel LblOptions;
        private Sunny.UI.UICheckBox IsSaveOnlyHasPhone;
        private Sunny.UI.UILabel FilterPhoneInitialInfo;
        private Sunny.UI.UITextBox FilterPhoneInitial;
        private Sunny.UI.UILabel LblPhoneFormat;
        private Sunny.UI.UILabel LblFilterPhoneInitial;
        private Sunny.UI.UIComboBox PhoneFormat;

        public FrmTzLoozapComSetting(AppSession session)
        {
            InitializeComponent();
            
            Session = session;

            // Tab pages take the form's background color so they match the form.
            TabOptions.BackColor = this.BackColor;
            TabFilters.BackColor = this.BackColor;
            
            // The form is added to App.TranslateForms, and its captions are filled right away from
            // the current CT config.
            App.TranslateForms.Add(this);
            TranslateForm();
        }

        private void PhoneFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The chosen format goes straight into Session.Config as soon as it changes, including
            // while SetCfg is filling the controls, not only when OK is pressed.
            Session.Config.PhoneFormat = PhoneFormat.Text;

            if (SdhInit) SetFilterPhoneInitial();
        }

        private void FrmTzLoozapComSetting_Load(object sender, EventArgs e)
        {
            SetCfg(Session.Config);

            // Raised only after SetCfg, so the preview is built once from the loaded values by the
            // next call.
            SdhInit = true;

            SetFilterPhoneInitial();
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // Only the controls are reset here; Session.Config changes through whichever change
            // handlers fire, and the rest is stored only if OK succeeds.
            var cfg = new AppSettings();
            SetCfg(cfg);
        }

        private void IsSaveOnlyHasPhone_CheckedChanged(object sender, EventArgs e)
        {
            Session.Config.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Stage marker for the debug log: 0 while the phone settings are copied, 2 while
            // blanks are filled, and 3 from integer conversion onward.
            var i = 0;
            try
            {
                Session.Config.PhoneFormat = PhoneFormat.Text;
                Session.Config.FilterPhoneInitial = FilterPhoneInitial.Text;

                i = 2;
                // Blank interval boxes get fixed defaults (list 2 to 4, next page 3 to 5, detail 4
                // to 6) so that the conversion below has a number to parse.
                if (IntervalListMin.Text == "")
                {
                    IntervalListMin.Text = "2";
                }

                if (IntervalListMax.Text == "")
                {
                    IntervalListMax.Text = "4";
                }

                if (IntervalNextPageMin.Text == "")
                {
                    IntervalNextPageMin.Text = "3";
                }

                if (IntervalNextPageMax.Text == "")
                {
                    IntervalNextPageMax.Text = "5";
                }

                if (IntervalDetailMin.Text == "")
                {
                    IntervalDetailMin.Text = "4";
                }

                if (IntervalDetailMax.Text == "")
                {
                    IntervalDetailMax.Text = "6";
                }

                // A single trailing newline is dropped from the URL list, so a list that ends in
                // one line break is stored without it.
                if (FilterUrls.Text.Right(1) == "\n")
                {
                    FilterUrls.Text = FilterUrls.Text.Left(FilterUrls.Text.Length - 1);
                }
                i = 3;
                // every interval converts before anything is stored
                var intervals = new[] { IntervalListMin, IntervalListMax, IntervalNextPageMin, IntervalNextPageMax, IntervalDetailMin, IntervalDetailMax }.Select(box => Convert.ToInt32(box.Text)).ToArray();
                Session.Config.Username = Username.Text;
                // The password is stored encrypted with EncryptRSA and the fixed key string;
                // SetCfg reverses this with DecryptRSA and the same key.
                Session.Config.Password = Password.Text.EncryptRSA("₠₵₣₲₀⃠⃢₵⃣\u209D₸₇ₘₚ⃠₅₢₸₌ₚ");
                Session.Config.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
                Session.Config.IntervalListMin = intervals[0];
                Session.Config.IntervalListMax = intervals[1];
                Session.Config.IntervalNextPageMin = intervals[2];
                Session.Config.IntervalNextPageMax = intervals[3];
                Session.Config.IntervalDetailMin = intervals[4];
                Session.Config.IntervalDetailMax = intervals[5];
                Session.Config.FilterUrls = FilterUrls.Text;
                Session.LastUpdate = DateTime.UtcNow;
                // Setting OK closes the modal dialog, and this line is reached only if every
                // conversion passed.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open and nothing after the failing step is stored.
                // For example, "abc" in IntervalListMin throws at stage 3 and is logged as [3];
                // the intervals and login stay unchanged, while the phone format and initials are
                // already saved.
                App.Debug($"FrmSetting.btnOK_Click[{i}]: {ex.Message}", "btnOK_Click");
            }
        }

        private void FilterPhoneInitial_TextChanged(object sender, EventArgs e)
        {
            if (SdhInit) SetFilterPhoneInitial();
        }

        /// <summary>
        /// Copies a settings object into the controls without writing it to Session.Config itself;
        /// it serves both for loading and for reset.
        /// </summary>
        public void SetCfg(AppSettings cfg)
        {
            Username.Text = cfg.Username;
            // Cleared first so that an empty stored password leaves the box blank instead of
            // keeping the previous text.
            Password.Text = "";
            FilterPhoneInitial.Text = cfg.FilterPhoneInitial;
            // When no item matches exactly, the index is -1, which leaves no format selected.
            PhoneFormat.SelectedIndex = PhoneFormat.FindStringExact(cfg.PhoneFormat);
            if (!string.IsNullOrEmpty(cfg.Password))
            {
                Password.Text = cfg.Password.DecryptRSA("₠₵₣₲₀⃠⃢₵⃣\u209D₸₇ₘₚ⃠₅₢₸₌ₚ");
            }
            IsSaveOnlyHasPhone.Checked = cfg.IsSaveOnlyHasPhone;
            IntervalListMin.Text = cfg.IntervalListMin.ToString();
            IntervalListMax.Text = cfg.IntervalListMax.ToString();
            IntervalNextPageMin.Text = cfg.IntervalNextPageMin.ToString();
            IntervalNextPageMax.Text = cfg.IntervalNextPageMax.ToString();
            IntervalDetailMin.Text = cfg.IntervalDetailMin.ToString();
            IntervalDetailMax.Text = cfg.IntervalDetailMax.ToString();

            FilterUrls.Text = cfg.FilterUrls;
        }

        public void TranslateForm()
        {
            var ct = Sunny.UI.BaseConfig<CT>.Current;

            this.Text = ct.Options;
            TabOptions.Text = ct.Options;
            TabFilters.Text = ct.Filters;

            LblLogin.Text = ct.Login;
            LblUsername.Text = ct.Username;
            LblPassword.Text = ct.Password;
            LblOptions.Text = ct.Options;
            IsSaveOnlyHasPhone.Text = ct.IsSaveOnlyHasPhone;
            LblInterval.Text = ct.Interval;
            LblIntervalList.Text = ct.GetList;
            LblIntervalNextPage.Text = ct.NextPage;
            LblIntervalDetail.Text = ct.GetDetail;
            LblSecond1.Text = ct.Seconds;
            LblSecond2.Text = ct.Seconds;
            LblSecond3.Text = ct.Seconds;
            LblFilterUrls.Text = ct.FilterBlockedUrls;
            BtnReset.Text = ct.ResetDefault;
        }

        /// <summary>
        /// Rebuilds the preview label from the phone format and initials, and also saves the
        /// cleaned initials into Session.Config.
        /// </summary>
        public void SetFilterPhoneInitial()
        {
            // Default preview text, kept when either field is empty or a step throws.
            var info = "⅙⅄⅀⅊ℊℊ";
            try
            {
                // A marker substring is stripped from the initials before they are saved.
                FilterPhoneInitial.Text = FilterPhoneInitial.Text.Replace("ࢠ", "");
                Session.Config.FilterPhoneInitial = FilterPhoneInitial.Text;
                if (!string.IsNullOrEmpty(PhoneFormat.Text) && !string.IsNullOrEmpty(FilterPhoneInitial.Text))
                {
                    // The prefix is the part of the format text between two marker strings.
                    var prefix = PhoneFormat.Text.GetBetween("켗", "搫");
                    if (!string.IsNullOrEmpty(FilterPhoneInitial.Text))
                    {
                        // Each piece between separators becomes one entry made of the prefix, the
                        // initial and a fixed suffix, so two initials give two entries joined by
                        // the join string.
                        var initials = FilterPhoneInitial.Text.Split("⌏", StringSplitOptions.None);
                        var values = new List<string>();

                        foreach (var initial in initials)
                        {
                            values.Add(prefix + initial + "\uD93E\uD93E");
                        }
                        info = string.Join("ㅢㅮ", values);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Debug("ſſſſ" + ex.Message, "IsSaveOnlyHasPhone_CheckedChanged");
            }

            // Runs even after an exception, so the label always ends with the translated
            // PhoneInitial text.
            FilterPhoneInitialInfo.Text = info + "欶欸" + Sunny.UI.BaseConfig<CT>.Current.PhoneInitial;

        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container only on an explicit dispose, then lets the
            // base form dispose its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
