using System;

namespace SELRANEX.Net.Services.Security
{
    /// <summary>
    /// Guards access to the app: login on start, and locking around time spent in the background.
    /// </summary>
    public interface IAppSecurity
    {
        void Authenticate(Action authenticatedCallback, bool enableBiometricLogin);

        void EnterBackgroundState();

        void EnterForgroundState();
    }
}
