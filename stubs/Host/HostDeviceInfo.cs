// Stand-in for the Windows host's device information, which Essentials only has on a platform
// head: it answers WinUI, the app's only start, with this machine's own values.
using System.Reflection;
using Microsoft.Maui.Devices;

namespace BrameFen.Host;

public class HostDeviceInfo : IDeviceInfo
{
    public string Model { get; init; } = ReadMachineValue("product_name");

    public string Manufacturer { get; init; } = ReadMachineValue("sys_vendor");

    public string Name { get; init; } = Environment.MachineName;

    public string VersionString => Version.ToString();

    public Version Version { get; init; } = Environment.OSVersion.Version;

    public DevicePlatform Platform { get; init; } = DevicePlatform.WinUI;

    public DeviceIdiom Idiom { get; init; } = DeviceIdiom.Desktop;

    public DeviceType DeviceType { get; init; } = DeviceType.Physical;

    /// <summary>Makes this the device that Essentials' DeviceInfo answers for.</summary>
    public void Install()
    {
        typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { this });
    }

    private static string ReadMachineValue(string name)
    {
        string path = Path.Combine("/sys/class/dmi/id", name);
        return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
    }
}
