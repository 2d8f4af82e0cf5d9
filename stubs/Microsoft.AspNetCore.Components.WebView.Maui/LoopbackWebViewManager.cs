// Stand-in for the platform web view that BlazorWebView drives on a device: it serves the host
// page's folder and Blazor's _framework/ files on a loopback address, for any browser, and carries
// the page's messages both ways over a WebSocket.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class LoopbackWebViewManager : WebViewManager
{
    // Put at the end of the host page's head, so that blazor.webview.js finds window.external as in
    // a web view; what the page sends before the socket opens waits in a queue.
    private const string BridgeScript = """
        <script>
            (() => {
                const socket = new WebSocket(location.origin.replace(/^http/, 'ws') + '/_webview');
                const queue = [], receivers = [];
                socket.onopen = () => queue.splice(0).forEach(message => socket.send(message));
                socket.onmessage = event => receivers.forEach(receive => receive(event.data));
                window.external = {
                    sendMessage: message => socket.readyState === WebSocket.OPEN ? socket.send(message) : queue.push(message),
                    receiveMessage: receive => receivers.push(receive),
                };
            })();
        </script>
        """;

    private readonly Uri _appBaseUri;
    private readonly Channel<string> _outgoing = Channel.CreateUnbounded<string>();

    private LoopbackWebViewManager(IServiceProvider services, Uri appBaseUri, IFileProvider files, string hostPage)
        : base(services, Dispatcher.CreateDefault(), appBaseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        _appBaseUri = appBaseUri;
    }

    /// <summary>
    /// Serves the web view's host page, from the app's build output, on a free loopback port, with
    /// its root components; the returned server's Urls hold the address to open.
    /// </summary>
    public static async Task<WebApplication> ShowAsync(BlazorWebView webView, IServiceProvider services)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var server = builder.Build();
        LoopbackWebViewManager? manager = null;
        server.UseWebSockets();
        server.Run(context => context.WebSockets.IsWebSocketRequest ? manager!.CarryMessagesAsync(context) : manager!.ServeAsync(context));
        await server.StartAsync();

        string hostPage = webView.HostPage!;
        var files = new CompositeFileProvider(
            new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(hostPage)!)),
            new EmbeddedFileProvider(typeof(LoopbackWebViewManager).Assembly, string.Empty));
        manager = new LoopbackWebViewManager(services, new Uri(server.Urls.First() + "/"), files, Path.GetFileName(hostPage));
        await manager.Dispatcher.InvokeAsync(async () =>
        {
            foreach (var component in webView.RootComponents)
            {
                await manager.AddRootComponentAsync(component.ComponentType!, component.Selector!, ParameterView.Empty);
            }
        });
        manager.Navigate("/");
        return server;
    }

    /// <summary>The browser is pointed at the address by the user, so there is nothing to do.</summary>
    protected override void NavigateCore(Uri absoluteUri)
    {
    }

    protected override void SendMessage(string message) => _outgoing.Writer.TryWrite(message);

    private async Task ServeAsync(HttpContext context)
    {
        string uri = new Uri(_appBaseUri, context.Request.Path + context.Request.QueryString).ToString();
        if (!TryGetResponseContent(uri, allowFallbackOnHostPage: true, out int status, out _, out Stream content, out var headers))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        context.Response.StatusCode = status;
        foreach (var (name, value) in headers)
        {
            context.Response.Headers[name] = value;
        }
        await using (content)
        {
            if (context.Response.ContentType?.StartsWith("text/html") == true)
            {
                string page = await new StreamReader(content).ReadToEndAsync();
                context.Response.ContentLength = null;
                await context.Response.WriteAsync(page.Replace("</head>", BridgeScript + "</head>"));
                return;
            }
            await content.CopyToAsync(context.Response.Body);
        }
    }

    /// <summary>
    /// Feeds the page's messages to Blazor and sends Blazor's to the page, until the page closes
    /// the socket; a reloaded page opens a new one.
    /// </summary>
    private async Task CarryMessagesAsync(HttpContext context)
    {
        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        using var closed = new CancellationTokenSource();
        var sending = Task.Run(async () =>
        {
            await foreach (string message in _outgoing.Reader.ReadAllAsync(closed.Token))
            {
                await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, closed.Token);
            }
        });

        var buffer = new byte[16 * 1024];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                message.Write(buffer, 0, received.Count);
                if (received.EndOfMessage)
                {
                    MessageReceived(_appBaseUri, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
        }
        catch (WebSocketException)
        {
            // The page went away without closing the socket.
        }
        closed.Cancel();
        await sending.ContinueWith(_ => { });
    }
}
