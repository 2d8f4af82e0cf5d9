/*
 * Declares a P/Invoke binding to an export of Microsoft.WindowsAppRuntime.dll that returns an int
 * status.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

internal static class NativeMethods
{
    [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
}
