using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BraroNix.Extensions;
using BraroNix.Security;

namespace BraroNix.Analytics
{
    /// <summary>
    /// Turns tracking calls into PiwikEvents for one site and sends each in the background. The visitor id and
    /// the visit counters are kept in secure storage, so they carry over from one start of the app to the next.
    /// </summary>
    internal class PiwikTracker
    {
        private readonly string _siteId;
        private readonly string _piwikUrl;
        private readonly SecureValueStorage<PiwikVisitor> _visitorStorage = SecureValueStorage<PiwikVisitor>.Initialize("PiwikVisitor");
        private readonly SecureValueStorage<PiwikSession> _sessionStorage = SecureValueStorage<PiwikSession>.Initialize("PiwikSession");
        private PiwikDispatcher _dispatcher;
        private PiwikVisitor _visitor;
        private PiwikSession _session;
        private bool _isNewSession;

        internal PiwikTracker(string siteId, string piwikUrl)
        {
            _siteId = siteId;
            _piwikUrl = piwikUrl;
        }

        /// <summary>
        /// Each start is a new visit: the count goes up and the previous visit becomes the last one.
        /// </summary>
        internal async Task InitializeAsync(string userAgent)
        {
            _dispatcher = new PiwikDispatcher(_piwikUrl, userAgent);
            await SetVisitorAsync(false);

            var now = DateTime.UtcNow;
            var session = await _sessionStorage.GetValueAsync() ?? new PiwikSession { FirstVisit = now, CurrentVisit = now };
            session.SessionsCount++;
            session.LastVisit = session.CurrentVisit;
            session.CurrentVisit = now;
            await _sessionStorage.SetValueAsync(session);
            _session = session;
            _isNewSession = true;
        }

        /// <summary>
        /// Keeps the stored visitor id; a reset, or none stored, gives a new one (16 hex characters).
        /// </summary>
        internal async Task SetVisitorAsync(bool reset)
        {
            _visitor = reset ? null : await _visitorStorage.GetValueAsync();
            if (_visitor == null)
            {
                _visitor = new PiwikVisitor { Id = Guid.NewGuid().ToString("N").Substring(0, 16) };
                await _visitorStorage.SetValueAsync(_visitor);
            }
        }

        internal void TrackEvent(string category, string action, string name = null, float? value = null, IDictionary<string, string> parameters = null, IDictionary<int, string> customDimensions = null)
        {
            Send(new PiwikEvent
            {
                EventCategory = category,
                EventAction = action,
                EventName = name,
                EventValue = value?.ToString(CultureInfo.InvariantCulture),
                CustomParameters = parameters,
                CustomDimensions = customDimensions
            });
        }

        internal void TrackEvent(string[] actionName, IDictionary<string, string> parameters, IDictionary<int, string> customDimensions)
        {
            Send(new PiwikEvent { ActionName = actionName, CustomParameters = parameters, CustomDimensions = customDimensions });
        }

        /// <summary>
        /// Only the first event after a start is marked as a new visit.
        /// </summary>
        private void Send(PiwikEvent piwikEvent)
        {
            piwikEvent.SiteID = _siteId;
            piwikEvent.Visitor = _visitor;
            piwikEvent.Session = _session;
            piwikEvent.Language = CultureInfo.CurrentUICulture.Name;
            piwikEvent.IsNewSession = _isNewSession;
            _isNewSession = false;
            _dispatcher.SendAsync(piwikEvent).RunInBackground();
        }
    }
}
