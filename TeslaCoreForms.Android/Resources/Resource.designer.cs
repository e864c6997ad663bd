[assembly: global::Android.Runtime.ResourceDesignerAttribute("TeslaCoreForms.Droid.Resource", IsApplication = true)]

namespace TeslaCoreForms.Droid
{
    /// <summary>
    /// Ids of the resources in this folder (Android's R).
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int nb_poi_default = 0x7f020000;
            public const int outline_battery = 0x7f020001;
            public const int outline_battery_red = 0x7f020002;
            public const int outline_favorite = 0x7f020003;
            public const int outline_info = 0x7f020004;
            public const int outline_launch = 0x7f020005;
            public const int outline_settings = 0x7f020006;
            public const int outline_view_list = 0x7f020007;
        }

        public partial class Id
        {
            public const int textViewtoast = 0x7f030000;
        }

        public partial class Layout
        {
            public const int CustomToast = 0x7f040000;
        }
    }
}
