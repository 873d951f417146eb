// Stand-in for Xamarin.Essentials.FeatureNotSupportedException: what a device without a feature throws.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}
