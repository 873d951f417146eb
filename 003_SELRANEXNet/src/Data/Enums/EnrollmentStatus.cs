/*
 * Enrollment result codes, in steps of ten from 10 to 120, with 100 unused.
 */
namespace SELRANEX.Net.Data.Enums
{
    public enum EnrollmentStatus
    {
        Ok = 10,
        InvalidApplication = 20,
        InvalidParameters = 30,
        InvalidHeader = 40,
        InvalidRegistration = 50,
        NoRegistrationAllowed = 60,
        NotAllowedDomain = 70,
        InvalidSignature = 80,
        UnknownUser = 90,
        DuplicateUserKey = 110,
        UnknownError = 120
    }
}
