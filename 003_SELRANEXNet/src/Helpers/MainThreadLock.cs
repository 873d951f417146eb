/*
 * Keeps one process-wide flag that an owner object can claim and only that same owner can release,
 * with every check and change done inside one monitor.
 */
namespace SELRANEX.Net.Helpers;

public static class MainThreadLock
{
    private static readonly object _lock = new object();
    
    private static object _lockOwner;

    public static bool IsApplied { get; private set; }
    
    /// <summary>
    /// Apply a lock. 
    /// </summary>
    public static bool ApplyLock(object lockOwner)
    {
        lock (_lock)
        {
            // Not reentrant and not blocking: any second apply, even by the current owner, returns
            // false at once.
            if (!IsApplied)
            {
                IsApplied = true;
                _lockOwner = lockOwner;
                return true;
            }
            return false;
        }
    }

    public static bool ReleaseLock(object lockOwner)
    {
        lock (_lock)
        {
            // The owner is compared by reference, so a release by any other object leaves the lock
            // held.
            if (IsApplied && _lockOwner == lockOwner)
            {
                IsApplied = false;
                _lockOwner = null;
                return true;
            }
            return false;
        }
            
    }
}
