/*
 * Holds one shared AppSettings instance; it stays null until assigned.
 */
namespace SELRANEX.Net.Configuration
{
    public static class GlobalAppSettings
	{
        private static AppSettings _settings;
		public static AppSettings Settings
		{
            get { return _settings; }
            set { _settings = value; }
        }
			
	}
}
