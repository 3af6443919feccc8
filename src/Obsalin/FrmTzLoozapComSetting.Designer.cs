using Sunny.UI;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Obsalin 
{
   public partial class FrmTzLoozapComSetting : UIEditForm
   {
      private void InitializeComponent()
      {
         Tab1 = new UITabControl { Dock = DockStyle.Fill };
         TabOptions = new TabPage();
         TabFilters = new TabPage();
         Tab1.TabPages.AddRange(new[] { TabOptions, TabFilters });
         Place(TabOptions, LblLogin = new UILabel(), 5, 5, 300);
         Place(TabOptions, LblUsername = new UILabel(), 15, 32, 130);
         Place(TabOptions, Username = new UITextBox(), 150, 30, 200);
         Place(TabOptions, LblPassword = new UILabel(), 15, 62, 130);
         Place(TabOptions, Password = new UITextBox { PasswordChar = '*' }, 150, 60, 200);
         Place(TabOptions, LblOptions = new UILabel(), 5, 95, 300);
         Place(TabOptions, IsSaveOnlyHasPhone = new UICheckBox(), 15, 120, 300);
         Place(TabOptions, LblInterval = new UILabel(), 5, 155, 300);
         IntervalRow(180, LblIntervalList = new UILabel(), IntervalListMin = new UITextBox(), LblTo1 = new UILabel { Text = "-" }, IntervalListMax = new UITextBox(), LblSecond1 = new UILabel());
         IntervalRow(210, LblIntervalNextPage = new UILabel(), IntervalNextPageMin = new UITextBox(), LblTo2 = new UILabel { Text = "-" }, IntervalNextPageMax = new UITextBox(), LblSecond2 = new UILabel());
         IntervalRow(240, LblIntervalDetail = new UILabel(), IntervalDetailMin = new UITextBox(), LblTo3 = new UILabel { Text = "-" }, IntervalDetailMax = new UITextBox(), LblSecond3 = new UILabel());
         Place(TabOptions, BtnReset = new UISymbolButton(), 15, 280, 150, 28);
         Place(TabFilters, LblPhoneFormat = new UILabel { Text = "Phone format" }, 15, 12, 130);
         Place(TabFilters, PhoneFormat = new UIComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 150, 10, 200);
         PhoneFormat.Items.AddRange(new object[] { "0XXXXXXXXX", "+255XXXXXXXXX", "255XXXXXXXXX" });
         Place(TabFilters, LblFilterPhoneInitial = new UILabel { Text = "Phone initial" }, 15, 42, 130);
         Place(TabFilters, FilterPhoneInitial = new UITextBox(), 150, 40, 200);
         Place(TabFilters, FilterPhoneInitialInfo = new UILabel(), 15, 70, 340, 40);
         Place(TabFilters, LblFilterUrls = new UILabel(), 15, 115, 340);
         Place(TabFilters, FilterUrls = new UITextBox { Multiline = true, ScrollBars = ScrollBars.Vertical }, 15, 140, 340, 120);
         foreach (var field in GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            if (field.GetValue(this) is Control control) control.Name = field.Name;
         Controls.Add(Tab1);
         Tab1.BringToFront();
         ClientSize = new Size(400, 380);
         Load += FrmTzLoozapComSetting_Load;
         PhoneFormat.SelectedIndexChanged += PhoneFormat_SelectedIndexChanged;
         IsSaveOnlyHasPhone.CheckedChanged += IsSaveOnlyHasPhone_CheckedChanged;
         FilterPhoneInitial.TextChanged += FilterPhoneInitial_TextChanged;
         BtnReset.Click += BtnReset_Click;
         btnOK.Click += btnOK_Click;
      }

      private void IntervalRow(int y, params Control[] row)
      {
         int[] x = { 15, 150, 205, 220, 275 }, width = { 130, 50, 15, 50, 80 };
         for (var i = 0; i < row.Length; i++) Place(TabOptions, row[i], x[i], y, width[i]);
      }

      private static void Place(Control parent, Control control, int x, int y, int width, int height = 23)
      {
         control.SetBounds(x, y, width, height);
         parent.Controls.Add(control);
      }
   }
}
