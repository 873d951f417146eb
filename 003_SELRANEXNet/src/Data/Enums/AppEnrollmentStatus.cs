/*
 * App enrollment is either not started (0) or completed (1).
 */
namespace SELRANEX.Net.Data.Enums
{
    public enum AppEnrollmentStatus
    {
        NotStarted = 0,
        EnrollmentCompleted = 1,
    }
}
