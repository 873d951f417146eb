/*
 * Computes a SHA-256 hash of a buffer that is passed by reference.
 */
namespace SELRANEX.Net.DependencyServices
{
    public interface ISHA256Hasher
    {
        byte[] ComputeHash(ref byte[] buffer);
    }
}
