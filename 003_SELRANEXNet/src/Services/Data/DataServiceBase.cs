/*
 * Base class for the data services. Each subclass clears its own state in Reset, runs HTTP calls
 * under RetryPolicy and reports failures through HandleException. Both HandleException overloads
 * send the exception and its stack traces to analytics; only the one taking a message also shows
 * an alert.
 */
using System;
using System.Net.Http;
using BraroNix.Analytics;
using SELRANEX.Net.Resources;
using SELRANEX.Net.View.Pages.Framework;
using Polly;
using Polly.Retry;

namespace SELRANEX.Net.Services.Data
{
    public abstract class DataServiceBase
    {
        public abstract void Reset();

        /// <summary>
        /// A new policy is built on each access. It retries only HttpRequestException whose message
        /// lacks "404", up to 3 times, waiting 2^attempt seconds (2, 4, then 8), so there are at
        /// most four calls. Before each retry the FO021/FO020 alert is shown, and after the last
        /// failure the exception reaches the caller.
        /// </summary>
        public AsyncRetryPolicy RetryPolicy => Policy
            .Handle<HttpRequestException>(ex => !ex.Message.ToLower().Contains("404")).WaitAndRetryAsync(
                3,
                retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                (ex, time) =>
                {
                    HandleException(ex,Resources.Resources.FO021,Resources.Resources.FO020);
                });

        protected void HandleException(Exception ex, string errorMessage, string  errorTitle=null)
        {
            Analytics.TrackHandledException(ex, new System.Collections.Generic.Dictionary<string, string>
            {
                {"Method", "HandleExceptionWithMessage"},
                {"ErrorMessage", errorMessage ?? ""},
                {"Stacktrace", ex.StackTrace ?? ""},
                {"InnerException", $"{ex.InnerException}"},
                {"InnerException StackTrace", ex.InnerException?.StackTrace ?? ""}
            });

            Dialogs.AlertAsync(errorMessage,errorTitle);
        }

        /// <summary>
        /// Tracks only; the user sees nothing.
        /// </summary>
        protected void HandleException(Exception ex)
        {
            Analytics.TrackHandledException(ex, new System.Collections.Generic.Dictionary<string, string>
            {
                {"Method", "HandleException"},
                {"Stacktrace", ex.StackTrace ?? ""},
                {"InnerException", $"{ex.InnerException}"},
                {"InnerException StackTrace", ex.InnerException?.StackTrace ?? ""}
            });
        }
    }
}
