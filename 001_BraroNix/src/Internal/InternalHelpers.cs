/*
 * Guards for the static component facades. Each guard throws NotInitializedException naming the
 * type, for example "BraroNix.DeviceBinding.Direct Component is not initialized", when no instance
 * exists; the generic forms otherwise hand back the given value.
 */
using System;
using BraroNix.Exceptions;

namespace BraroNix.Internal
{
    /// <summary>
    /// General helpers for internal use
    /// </summary>
    internal static class InternalHelpers
    {
        internal static void ThrowIfNotInitialized(Type instanceType, object instance)
        {
            ThrowIfNotInitialized(instanceType, instance != null);
        }
        
        internal static void ThrowIfNotInitialized(Type instanceType, bool isInitialized)
        {
            if (!isInitialized)
            {
                throw new NotInitializedException($"{instanceType} Component is not initialized");
            }
        }

        /// <summary>
        /// The value argument is evaluated before the check, so callers such as Direct.IsRegistered
        /// read it with ?. and a false fallback to avoid a NullReferenceException.
        /// </summary>
        internal static T ReturnValueOrThrowIfNotInitialized<T>(Type instanceType, object instance, T value)
        {
            return ReturnValueOrThrowIfNotInitialized(instanceType, instance != null, value);
        }
        
        internal static T ReturnValueOrThrowIfNotInitialized<T>(Type instanceType, bool isInitialized, T value)
        {
            if (!isInitialized)
            {
                throw new NotInitializedException($"{instanceType} Component is not initialized");
            }

            return value;
        }
    }
}
