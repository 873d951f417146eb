namespace SELRANEX.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon_datepicker_ = 2131230721;

            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable()
            {
            }
        }
    }
}
