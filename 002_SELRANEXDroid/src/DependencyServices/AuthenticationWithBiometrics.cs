/*
 * Reports biometric support for Android. The backing field is only ever set to NotSupported, so
 * IsSupported is always false and BiometricsTypeAsString always returns "NotSupported". Dutch
 * labels exist for FaceID and FingerPrint.
 */
using Xamarin.Forms;
using SELRANEX.Droid.DependencyServices;
using Android.Content.PM;
using SELRANEX.Net.DependencyServices;
using Xamarin.Essentials;

namespace SELRANEX.Droid.DependencyServices
{
    public class AuthenticationWithBiometrics: IAuthenticationWithBiometrics
    {
        private BiometricsTypeEnum? _biometricsType;

        public bool IsSupported => BiometricsType != BiometricsTypeEnum.NotSupported;
        public BiometricsTypeEnum BiometricsType {
            get {
                // Lazily sets the cached type the first time it is read.
                if (!_biometricsType.HasValue) {
                    _biometricsType = BiometricsTypeEnum.NotSupported; 
                } 
                return _biometricsType.Value;
            }
        }
        /// <summary>
        /// Values with no Dutch label fall back to the enum member name.
        /// </summary>
        public string BiometricsTypeAsString {
            get {
                if (BiometricsType == BiometricsTypeEnum.FaceID) {
                    return "gezichtsherkenning"; 
                } else if (BiometricsType == BiometricsTypeEnum.FingerPrint) {
                    return "vingerafdruk";
                } else { 
                    return BiometricsType.ToString(); 
                }
    }
        }
    }
}
