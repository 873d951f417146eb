namespace BraroNix.Configuration
{
    /// <summary>
    /// Defines the possible target environments. This is defined in a specific format to ensure
    /// names are the same across platforms and tools
    /// </summary>
    public enum TargetEnvironment
    {
        /// <summary>
        /// Not set
        /// </summary>
        Undefined,
        /// <summary>
        /// Development
        /// </summary>
        Dev,
        /// <summary>
        /// Test
        /// </summary>
        Tst,
        /// <summary>
        /// Acceptance
        /// </summary>
        Acc,
        /// <summary>
        /// Production
        /// </summary>
        Prd
    }
}
