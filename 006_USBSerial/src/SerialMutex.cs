using System;
using System.Threading.Tasks;

namespace USBSerial;

public class SerialMutex
{
    /// <summary>
    /// A flag only; it does not block, and acquiring twice without Release returns false.
    /// </summary>
    public bool IsAcquired { get; private set; } = false;

    public int RequestsPending { get; private set; }

    public SerialMutex()
    {
        _semaphore = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// This method will hold the request until the instrument is no longer busy performing a request.
    /// It DOES NOT take ownership of the lock. Generally the lock does not need to be owned other than
    /// to establish semantic intent that the state is unsure and that this function could be blocking.
    /// </summary>
    /// <returns></returns>
    public async Task<bool> TryAcquire()
    {
        // Only waits when RunCriticalCode is active; otherwise acquisition is decided at once from
        // IsAcquired.
        if (_criticalSectionRunning)
        {
            lock (_lock) RequestsPending++;
            // Waiting on the semaphore and releasing it right away only marks when the critical
            // section ended; the lock is not kept.
            await _semaphore.WaitAsync();
            _semaphore.Release();
            lock (_lock) RequestsPending--;
        }

        // The check and the set are one step, so two callers cannot both acquire.
        lock (_lock)
        {
            if (IsAcquired)
            {
                return false;
            }
            else
            {
                IsAcquired = true;

                return true;
            }
        }
    }

    public void Release()
    {
        IsAcquired = false;
    }

    private readonly SemaphoreSlim _semaphore;
    private readonly object _lock = new();
    private bool _criticalSectionRunning;

    public async Task RunCriticalCode(Func<Task> action)
    {
        // Set before the semaphore check so TryAcquire callers start waiting as soon as the
        // critical run begins.
        _criticalSectionRunning = true;

        // A second concurrent critical run fails immediately rather than queuing.
        if (!_semaphore.Wait(0))
        {
            throw new Exception("Could not acquire semaphore for critical code");
        }

        try
        {
            await action();
        }
        finally
        {
            // Cleared before the release, so a critical run that starts right after keeps its flag.
            _criticalSectionRunning = false;
            _semaphore.Release();
        }

    }
}
