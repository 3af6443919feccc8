using Obsalin;
using Sunny.UI;

namespace Obsalin 
{
   public partial class FrmTzLoozapComSetting : UIEditForm
   {
   }
}
