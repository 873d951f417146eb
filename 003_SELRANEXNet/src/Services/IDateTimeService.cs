/*
 * Exposes the current DateTime through an interface, so callers can substitute the clock.
 */
using System;

namespace SELRANEX.Net.Services
{
    public interface IDateTimeService
    {
        DateTime Now { get; }
    }
}
