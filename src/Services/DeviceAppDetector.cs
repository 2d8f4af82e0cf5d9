/*
 * Detects an installed Melvotro application on Windows and reports its package name, version text,
 * numeric version code, display name and install folder. The public method runs the whole search
 * synchronously and wraps the result in an already completed task. The search first walks the
 * per-user and machine Uninstall registry keys, including the 32-bit view, and returns the first
 * entry whose display name or publisher contains "Melvotro". Only when none matches does it scan
 * .exe files under three conventional install folders. Helpers map a name to a fixed package
 * identifier and turn version text into an integer code of the form major*10000 + minor*100 +
 * build.
 */
using Microsoft.Extensions.Logging;
using BrameFen.Models;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace BrameFen.Services;

public class DeviceAppDetector : IDeviceAppDetector
{
    private readonly ILogger<DeviceAppDetector> _logger;

    public DeviceAppDetector(ILogger<DeviceAppDetector> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Yields null when nothing matches or when the search throws, so callers must handle a null
    /// result rather than an exception.
    /// </summary>
    public Task<InstalledAppInfo?> DetectInstalledMelvotroAppAsync(IEnumerable<string> packageNames)
    {
        return Task.FromResult(DetectOnWindows(packageNames));
    }

    private InstalledAppInfo? DetectOnWindows(IEnumerable<string> packageNames)
    {
        try
        {
            // 1. Windows Registry Uninstall kayıtlarını tara
            var uninstallKeys = new[]
            {
                (Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Uninstall"),
                (Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall"),
                (Registry.LocalMachine, @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall")
            };

            // The first matching entry is returned, so the order of this array decides which
            // installation is reported when several exist.
            foreach (var (hive, path) in uninstallKeys)
            {
                using var parentKey = hive.OpenSubKey(path);
                if (parentKey == null) continue;

                foreach (var subKeyName in parentKey.GetSubKeyNames())
                {
                    using var subKey = parentKey.OpenSubKey(subKeyName);
                    if (subKey == null) continue;

                    var displayName = subKey.GetValue("DisplayName")?.ToString();
                    var publisher = subKey.GetValue("Publisher")?.ToString();
                    var displayVersion = subKey.GetValue("DisplayVersion")?.ToString();
                    var installLocation = subKey.GetValue("InstallLocation")?.ToString();

                    // Entries without a display name are skipped even when their publisher
                    // matches.
                    if (string.IsNullOrWhiteSpace(displayName)) continue;

                    if (displayName.Contains("Melvotro", StringComparison.OrdinalIgnoreCase) ||
                        (publisher != null && publisher.Contains("Melvotro", StringComparison.OrdinalIgnoreCase)))
                    {
                        // A caller-supplied name is used when it appears in the display name or
                        // the registry key name; otherwise one is derived from keywords, e.g.
                        // "Melvotro Restoran" gives "melvotro-restoran.win".
                        var pkgName = packageNames.FirstOrDefault(p => displayName.Contains(p, StringComparison.OrdinalIgnoreCase) || subKeyName.Contains(p, StringComparison.OrdinalIgnoreCase))
                                    ?? DeriveWindowsPackageName(displayName);

                        // Missing version text falls back to "1.0.0", which ParseVersionToCode
                        // turns into 10000.
                        var ver = !string.IsNullOrWhiteSpace(displayVersion) ? displayVersion : "1.0.0";
                        var verCode = ParseVersionToCode(ver);

                        _logger.LogInformation("Windows sisteminde kurulu Melvotro uygulaması tespit edildi: {Name} v{Ver}", displayName, ver);

                        return new InstalledAppInfo
                        {
                            PackageName = pkgName,
                            VersionName = ver,
                            VersionCode = verCode,
                            AppName = displayName,
                            InstallLocation = installLocation
                        };
                    }
                }
            }

            // 2. Alternatif: Windows dosya sistemi üzerindeki olası kurulum dizinlerini tara
            var possibleBasePaths = new[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Melvotro"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Melvotro"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Melvotro")
            };

            foreach (var basePath in possibleBasePaths)
            {
                if (Directory.Exists(basePath))
                {
                    // An unreadable subfolder makes this call throw, and the outer handler then
                    // ends the whole search with null.
                    var exes = Directory.GetFiles(basePath, "*.exe", SearchOption.AllDirectories);
                    foreach (var exePath in exes)
                    {
                        // A file whose version info cannot be read is skipped and the scan moves
                        // on to the next file.
                        try
                        {
                            var vInfo = FileVersionInfo.GetVersionInfo(exePath);
                            var productName = vInfo.ProductName ?? vInfo.FileDescription ?? Path.GetFileNameWithoutExtension(exePath);
                            
                            if (productName.Contains("Melvotro", StringComparison.OrdinalIgnoreCase))
                            {
                                var ver = string.IsNullOrWhiteSpace(vInfo.ProductVersion) ? (vInfo.FileVersion ?? "1.0.0") : vInfo.ProductVersion;
                                // Example: file version 2.5.13 gives 20000 + 500 + 13 = 20513; a
                                // minor or build part of 100 or more spills into the next field.
                                var verCode = (vInfo.FileMajorPart * 10000) + (vInfo.FileMinorPart * 100) + vInfo.FileBuildPart;
                                // When the major, minor and build parts are all zero, the code is
                                // parsed from the version text instead.
                                if (verCode == 0) verCode = ParseVersionToCode(ver);

                                var pkgName = DeriveWindowsPackageName(productName);

                                return new InstalledAppInfo
                                {
                                    PackageName = pkgName,
                                    VersionName = CleanVersionString(ver),
                                    VersionCode = verCode,
                                    AppName = productName,
                                    InstallLocation = Path.GetDirectoryName(exePath)
                                };
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Windows kurulu uygulama tespiti sırasında hata oluştu.");
        }

        return null;
    }

    /// <summary>
    /// Keywords are checked in this order, so a name containing both "market" and "otel" maps to
    /// the market package; a name matching no keyword gets the generic identifier.
    /// </summary>
    private static string DeriveWindowsPackageName(string name)
    {
        var lower = name.ToLowerInvariant();
        if (lower.Contains("market")) return "melvotro-market.win";
        if (lower.Contains("restoran")) return "melvotro-restoran.win";
        if (lower.Contains("kuafor") || lower.Contains("kuaför")) return "melvotro-kuafor.win";
        if (lower.Contains("otel")) return "melvotro-otel.win";
        if (lower.Contains("fitness")) return "melvotro-fitness.win";
        
        return "com.melvotro.app.win";
    }

    private static string CleanVersionString(string ver)
    {
        // The pattern needs at least one dot, so "2.1.0 beta" gives "2.1.0", while text with no
        // dotted number is returned trimmed.
        var match = Regex.Match(ver, @"\d+(\.\d+)+");
        return match.Success ? match.Value : ver.Trim();
    }

    private static int ParseVersionToCode(string ver)
    {
        try
        {
            var match = Regex.Match(ver, @"\d+(\.\d+)*");
            if (match.Success)
            {
                var parts = match.Value.Split('.').Select(p => int.TryParse(p, out int i) ? i : 0).ToArray();
                if (parts.Length >= 3) return (parts[0] * 10000) + (parts[1] * 100) + parts[2];
                if (parts.Length == 2) return (parts[0] * 10000) + (parts[1] * 100);
                if (parts.Length == 1) return parts[0] * 10000;
            }
        }
        catch { }
        // Text with no digits ends up here and gets the same code as "1.0.0".
        return 10000;
    }
}
