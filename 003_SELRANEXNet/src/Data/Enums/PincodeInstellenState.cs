namespace SELRANEX.Net.Data.Enums
{
    /// <summary>
    /// Step of setting a pincode
    /// </summary>
    public enum PincodeInstellenState
    {
        KiesPincode,
        HerhaalPincode,
        CodeVoldoetNiet,
        KomtNietOvereen,
        ErIsIetsMisGegaan
    }
}
