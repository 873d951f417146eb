namespace SELRANEX.Droid
{
    public partial class Resource
    {
        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public class Xml
        {
            public const int image_share_filepaths = 2131951616;
            public const int standalone_badge = 2131951617;
            public const int standalone_badge_gravity_bottom_end = 2131951618;
            public const int standalone_badge_gravity_bottom_start = 2131951619;
            public const int standalone_badge_gravity_top_start = 2131951620;
            public const int standalone_badge_offset = 2131951621;
            public const int xamarin_essentials_fileprovider_file_paths = 2131951622;

            static Xml()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
