/*
 * Fetches the app catalog over HTTP. It tries a platform-dependent list of base addresses in order
 * and keeps the first response that reports success with at least one app. Relative icon and
 * download paths in that response are rewritten against the answering address, and that address is
 * saved to MAUI Preferences. CurrentApiBaseUrl checks the saved address on every read, deleting
 * some values and falling back to platform and emulator defaults. If every address fails, a
 * built-in five-entry catalog for the requested platform is returned with Success false.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using BrameFen.Models;

namespace BrameFen.Services;

public class MelvotroCatalogApiService : IMelvotroCatalogApiService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<MelvotroCatalogApiService> _logger;
    /// <summary>
    /// This Preferences key is shared by the getter and setter of CurrentApiBaseUrl.
    /// </summary>
    private const string PrefKeyApiUrl = "BrameFen_ApiBaseUrl";

    public MelvotroCatalogApiService(HttpClient httpClient, ILogger<MelvotroCatalogApiService> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
        // This limits each request to 8 seconds, so a full failed pass can take about 8 seconds
        // per distinct address. HttpClient refuses a Timeout change after it has sent a request,
        // so the injected client must still be unused here.
        _httpClient.Timeout = TimeSpan.FromSeconds(8);
    }

    public string CurrentPlatform
    {
        get
        {
            // Maps the device platform onto the lowercase names used in request URLs and file
            // extensions. Any platform not listed falls through to "android".
            if (DeviceInfo.Platform == DevicePlatform.Android) return "android";
            if (DeviceInfo.Platform == DevicePlatform.WinUI) return "windows";
            if (DeviceInfo.Platform == DevicePlatform.iOS) return "ios";
            if (DeviceInfo.Platform == DevicePlatform.MacCatalyst || DeviceInfo.Platform == DevicePlatform.macOS) return "macos";
            return "android";
        }
    }

    public string OsDisplayName
    {
        get
        {
            return CurrentPlatform switch
            {
                "android" => $"Android {DeviceInfo.VersionString}",
                "windows" => $"Windows {DeviceInfo.VersionString}",
                "ios" => $"iOS {DeviceInfo.VersionString}",
                "macos" => $"macOS {DeviceInfo.VersionString}",
                _ => DeviceInfo.Platform.ToString()
            };
        }
    }

    /// <summary>
    /// Trim drops the joining space when one part is empty: an empty manufacturer and model "Pixel"
    /// give "Pixel".
    /// </summary>
    public string DeviceModelName => $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}".Trim();

    public string CurrentApiBaseUrl
    {
        get
        {
            // An unset key reads as an empty string, which skips the checks and goes to the
            // defaults.
            var saved = Preferences.Default.Get(PrefKeyApiUrl, string.Empty);
            if (!string.IsNullOrWhiteSpace(saved))
            {
                // Eğer kaydedilmiş adres eski alan adı ise, sıfırla
                if (saved.Contains("legacy-catalog.example"))
                {
                    // Reading this property deletes the stored value, so every later read also
                    // returns a default until the setter or a successful fetch saves a new
                    // address.
                    Preferences.Default.Remove(PrefKeyApiUrl);
                    saved = string.Empty;
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android && saved.Contains("localhost"))
                {
                    // Android üzerinde localhost geçersiz, sıfırla
                    Preferences.Default.Remove(PrefKeyApiUrl);
                    saved = string.Empty;
                }
                else
                {
                    return saved;
                }
            }

            // Varsayılanlar
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                // WinUI defaults to the local development server's HTTPS port.
                return "https://localhost:7058";
            }

            // On Android the default depends on whether the device is an emulator.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (DeviceInfo.DeviceType == DeviceType.Virtual)
                {
                    return "http://10.0.2.2:5202"; // Android emülatörü localhost köprüsü
                }

                return "https://catalog.example"; // Gerçek cihaz üretim varsayılanı
            }

            return "https://catalog.example";
        }
        set
        {
            // Blank values and the legacy domain are ignored without a log, whereas localhost on
            // Android is rejected with a warning.
            if (!string.IsNullOrWhiteSpace(value) && !value.Contains("legacy-catalog.example"))
            {
                if (DeviceInfo.Platform == DevicePlatform.Android && value.Contains("localhost"))
                {
                    _logger.LogWarning("Android ortamında localhost adresi kullanılamaz.");
                    return;
                }
                Preferences.Default.Set(PrefKeyApiUrl, value.Trim().TrimEnd('/'));
            }
        }
    }

    public async Task<CatalogApiResponse> GetCatalogAsync(string? platform = null)
    {
        // The explicit platform is normalized, so "IOS" requests "ios" and later picks the ".ipa"
        // fallback extension.
        string targetPlatform = !string.IsNullOrWhiteSpace(platform) ? platform.Trim().ToLowerInvariant() : CurrentPlatform;

        // Platformun Ortak-Risk URL Hiyerarşisini Oluştur
        var baseUrlsToTry = new List<string>();

        // The candidate order depends on the real device platform, not on targetPlatform.
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            baseUrlsToTry.Add("https://localhost:7058");
            baseUrlsToTry.Add("http://localhost:5202");
            // CurrentApiBaseUrl is re-read on each use, so every read repeats the preference
            // check. A saved address moves to the front only if it is not already one of the two
            // local addresses.
            if (!string.IsNullOrWhiteSpace(CurrentApiBaseUrl) && !baseUrlsToTry.Contains(CurrentApiBaseUrl))
            {
                baseUrlsToTry.Insert(0, CurrentApiBaseUrl);
            }
            baseUrlsToTry.Add("https://catalog.example");
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                baseUrlsToTry.Add("http://10.0.2.2:5202");
                baseUrlsToTry.Add("https://10.0.2.2:7058");
            }
            // Gerçek Android cihazında localhost kesinlikle yasaktır, atlanır!
            if (!string.IsNullOrWhiteSpace(CurrentApiBaseUrl) && !CurrentApiBaseUrl.Contains("localhost"))
            {
                if (!baseUrlsToTry.Contains(CurrentApiBaseUrl)) baseUrlsToTry.Add(CurrentApiBaseUrl);
            }
            // This can duplicate the saved address; the Distinct at the loop removes repeats while
            // keeping first-seen order.
            baseUrlsToTry.Add("https://catalog.example");
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(CurrentApiBaseUrl)) baseUrlsToTry.Add(CurrentApiBaseUrl);
            baseUrlsToTry.Add("https://catalog.example");
        }

        // This stays empty if no address throws or returns a non-success status. A 200 response
        // that fails the content check also leaves it unchanged.
        string lastError = string.Empty;

        foreach (var baseUrl in baseUrlsToTry.Distinct())
        {
            try
            {
                string cleanBase = baseUrl.TrimEnd('/');
                string url = $"{cleanBase}/api/v1/bramefen/apps?platform={targetPlatform}";

                _logger.LogInformation("BrameFen kataloğu sorgulanıyor: {Url}", url);

                var response = await _httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<CatalogApiResponse>();
                    // A successful response that is empty, unsuccessful or has no apps is not
                    // accepted; the loop moves on to the next address.
                    if (result != null && result.Success && result.Apps != null && result.Apps.Count > 0)
                    {
                        // Logo URL'leri ve İndirme bağlantılarını yerel cihaz adresiyle birleştir
                        foreach (var app in result.Apps)
                        {
                            // Only root-relative paths are rewritten; absolute URLs stay as sent.
                            if (!string.IsNullOrWhiteSpace(app.IconSrc) && app.IconSrc.StartsWith("/"))
                            {
                                if (app.IconSrc.StartsWith("/uploads/"))
                                {
                                    app.IconSrc = $"{cleanBase}{app.IconSrc}";
                                }
                                else
                                {
                                    // /assets/images/*.jpg patterns -> Mobil paketlenmiş assets klasörüne yönlendir
                                    app.IconSrc = $"./assets/images/{app.Id}.jpg";
                                }
                            }
                            // Relative download paths get the same base as /uploads icons so the
                            // installer link points at the server that answered.
                            if (!string.IsNullOrWhiteSpace(app.DownloadUrl) && app.DownloadUrl.StartsWith("/"))
                            {
                                app.DownloadUrl = $"{cleanBase}{app.DownloadUrl}";
                            }
                        }

                        // The setter runs the same filters, so an address rejected there is used
                        // for this response but not saved.
                        CurrentApiBaseUrl = cleanBase; // Başarılı olduğu için bu adresi varsayılan kaydet!
                        return result;
                    }
                }
                else
                {
                    // Non-success statuses are recorded but not logged, unlike exceptions.
                    lastError = $"HTTP {(int)response.StatusCode}: {response.ReasonPhrase}";
                }
            }
            catch (Exception ex)
            {
                // This also catches the 8-second timeout and JSON parse failures. The log shows
                // the base address, not the full URL.
                lastError = ex.Message;
                _logger.LogWarning("API endpoint erişilemedi: {Url}. Hata: {Err}", baseUrl, ex.Message);
            }
        }

        // Tüm adresler başarısız olduysa veya API yoksa çevrimdışı/fallback kataloğu dön
        _logger.LogWarning("Tüm API adresleri başarısız oldu. Çevrimdışı katalog yükleniyor.");
        // The message embeds only the last error seen. The bridge shows it as ApiErrorMessage
        // because Success is false.
        return new CatalogApiResponse
        {
            Success = false,
            Platform = targetPlatform,
            Message = $"Sunucuya bağlanılamadı ({lastError}). Çevrimdışı katalog yüklendi.",
            Apps = GetFallbackCatalog(targetPlatform)
        };
    }

    /// <summary>
    /// Builds five fixed entries for the given platform. Icons point at bundled
    /// ./assets/images/{id}.jpg files.
    /// </summary>
    private List<BrameFenAppDto> GetFallbackCatalog(string platform)
    {
        // Any platform other than windows, ios or macos gets ".apk". For "windows", the first
        // entry's file name ends "-2.4.1.exe" and its package name is its id plus ".windows".
        string ext = platform == "windows" ? ".exe" : 
                     platform == "ios" ? ".ipa" : 
                     platform == "macos" ? ".dmg" : ".apk";

        return new List<BrameFenAppDto>
        {
            new BrameFenAppDto { Id = "melvotro-market", Name = "Melvotro Market", Subtitle = "Perakende satış, barkod ve hızlı kasa yönetimi", Description = "Market, bakkal ve perakende satış noktaları için hızlı barkod okuma ve stok yönetimi.", Platform = platform, PackageName = platform == "android" ? "com.melvotro.market" : $"melvotro-market.{platform}", IconSrc = "./assets/images/melvotro-market.jpg", Color = "#E11D2E", Order = 1, LatestVersion = "2.4.1", LatestVersionCode = 20401, FileSizeMb = 28.4, FileName = $"melvotro-market-2.4.1{ext}", HasPublishedRelease = true },
            new BrameFenAppDto { Id = "melvotro-restoran", Name = "Melvotro Restoran", Subtitle = "Masa takibi, adisyon ve mutfak sipariş ekranı", Description = "Restoran ve kafeler için anlık masa planı, adisyon ve mutfak sipariş yönetimi.", Platform = platform, PackageName = platform == "android" ? "com.melvotro.restoran" : $"melvotro-restoran.{platform}", IconSrc = "./assets/images/melvotro-restoran.jpg", Color = "#F97316", Order = 2, LatestVersion = "2.1.3", LatestVersionCode = 20103, FileSizeMb = 34.2, FileName = $"melvotro-restoran-2.1.3{ext}", HasPublishedRelease = true },
            new BrameFenAppDto { Id = "melvotro-kuafor", Name = "Melvotro Kuaför", Subtitle = "Randevu planlama, personel ve salon yönetimi", Description = "Güzellik salonları ve kuaförler için randevu takvimi ve hizmet yönetimi.", Platform = platform, PackageName = platform == "android" ? "com.melvotro.kuafor" : $"melvotro-kuafor.{platform}", IconSrc = "./assets/images/melvotro-kuafor.jpg", Color = "#9333EA", Order = 3, LatestVersion = "1.6.2", LatestVersionCode = 10602, FileSizeMb = 22.8, FileName = $"melvotro-kuafor-1.6.2{ext}", HasPublishedRelease = true },
            new BrameFenAppDto { Id = "melvotro-otel", Name = "Melvotro Otel", Subtitle = "Resepsiyon, oda durumu ve konaklama kontrolü", Description = "Butik otel ve pansiyonlar için oda doluluk matrisi ve hızlı check-in.", Platform = platform, PackageName = platform == "android" ? "com.melvotro.otel" : $"melvotro-otel.{platform}", IconSrc = "./assets/images/melvotro-otel.jpg", Color = "#2563EB", Order = 4, LatestVersion = "3.2.0", LatestVersionCode = 30200, FileSizeMb = 41.6, FileName = $"melvotro-otel-3.2.0{ext}", HasPublishedRelease = true },
            new BrameFenAppDto { Id = "melvotro-fitness", Name = "Melvotro Fitness", Subtitle = "Üyelik takibi, turnike geçişi ve ders programı", Description = "Spor salonları ve stüdyolar için üye devamlılık takibi ve seans yönetimi.", Platform = platform, PackageName = platform == "android" ? "com.melvotro.fitness" : $"melvotro-fitness.{platform}", IconSrc = "./assets/images/melvotro-fitness.jpg", Color = "#16A34A", Order = 5, LatestVersion = "1.4.0", LatestVersionCode = 10400, FileSizeMb = 26.5, FileName = $"melvotro-fitness-1.4.0{ext}", HasPublishedRelease = true }
        };
    }
}
