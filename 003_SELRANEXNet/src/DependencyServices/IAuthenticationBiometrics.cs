/*
 * Reports whether biometric authentication is supported and which kind, both as an enum value and
 * as a string.
 */
using System;

namespace SELRANEX.Net.DependencyServices
{
    public enum BiometricsTypeEnum
    {
        NotSupported,
        FaceID,
        FingerPrint,
        Breath
    }
    public interface IAuthenticationWithBiometrics
    {
        bool IsSupported { get;}
        BiometricsTypeEnum BiometricsType { get;}
        String BiometricsTypeAsString { get; }
    }
}
