/*
 * Supplies a fixed current time, set once in the constructor, wherever an IDateTimeService is
 * expected.
 */
using System;
using SELRANEX.Net.Services;

namespace SELRANEX.Net.View.ViewModels.Datalab
{
    public class DataLabDateTimeService : IDateTimeService
    {
        public DateTime Now { get; }

        public DataLabDateTimeService(DateTime now)
        {
            Now = now;
        }
    }
}
