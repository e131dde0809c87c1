// Stand-in for the electronic lock (dongle) part of Module1: the lock is a device that can't be
// had here. It answers as a machine with no lock attached: every check refuses, and nothing
// (no key, no setting) makes it pass. Compiled into part 001 (see 001_LANBERIO/LANBERIO.csproj).

/// <summary>
/// 电子锁模块（无锁）
/// </summary>
internal static partial class Module1
{
    internal static readonly bool g_bCheckedOK = false;
    internal static readonly int g_nLockIndex = -1;
    internal static readonly int nSoftNumber = 0;
    internal static readonly bool g_bSingleLockVersion = false;
    internal static readonly bool g_bHasVerTable = false;
    internal static readonly long ww = 0;

    internal static bool GetModule()
    {
        return false;
    }

    internal static bool GetThisData()
    {
        return false;
    }

    internal static int GetSoftBaseInfoForTable3A()
    {
        return 0;
    }

    internal static void DoReloadGARLETORBuffer()
    {
    }

    internal static long GetWindowLong(long nIndex)
    {
        return 0;
    }
}
