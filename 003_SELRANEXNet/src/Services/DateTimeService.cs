namespace SELRANEX.Net.Services
{
    using System;

    /// <summary>
    /// DateTimeService. Used to get the current time anywhere in the app, while being mockable for testing purposes.
    /// </summary>
    public class DateTimeService
    {
        private static DateTimeService _instance;

        private DateTime? _now;

        /// <summary>
        /// Until a caller or test assigns Now, it is the clock's current time.
        /// </summary>
        private DateTimeService()
        {
        }

        /// <summary>
        /// Gets an instance of this singleton.
        /// </summary>
        public static DateTimeService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DateTimeService();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets or sets the current DateTime. Use this instead of DateTime.Now!
        /// </summary>
        public DateTime Now { get => _now ?? DateTime.Now; set => _now = value; }
    }
}
