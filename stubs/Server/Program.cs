// Stand-in servers for DorreTor, reached as an HTTP proxy on 127.0.0.1 (the phone's http_proxy /
// https_proxy point here). Plain requests arrive in absolute form and are routed by the host the
// code named; https hosts arrive as CONNECT, are answered 200 and then decrypted with a
// self-signed certificate made at start (written to a file so the phone can trust it).
// Every request is logged to stdout. Nothing but 127.0.0.1 is ever contacted.
//
//   Server [PORT|0] [PORT_FILE] [SEED_FILE] [CERT_FILE]      (CERT_FILE also from $STUB_CERT_FILE)
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DorreTor.Stubs.Server
{
    /// <summary>One request as the handlers see it: query, form fields, uploaded files, raw body.</summary>
    public class Req
    {
        public string Method = "GET", Host = "", Path = "/", PathQuery = "/", Body = "";
        public Dictionary<string, string> Query = new();
        public List<KeyValuePair<string, string>> Form = new();
        public Dictionary<string, byte[]> Files = new();
        public Dictionary<string, string> Cookies = new();
        public string Q(string k) => Query.TryGetValue(k, out var v) ? v : null;
        public string F(string k) => Form.FirstOrDefault(p => p.Key == k).Value;
        public IEnumerable<string> FormAll(string k) => Form.Where(p => p.Key == k).Select(p => p.Value);
        /// <summary>Values of k[], k[0], k[1]... (PHP-style array fields).</summary>
        public IEnumerable<string> FormArray(string k) => Form.Where(p => p.Key == k || p.Key.StartsWith(k + "[")).Select(p => p.Value);
        public bool IsPost => Method == "POST";
    }

    /// <summary>An answer: JSON, HTML, XML or a picture, with an optional session cookie.</summary>
    public class Reply
    {
        public int Status = 200;
        public string Type = "application/json; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();
        public string SetCookie;

        static readonly JsonSerializerOptions Opts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, TypeInfoResolver = new DefaultJsonTypeInfoResolver() };
        public static string ToJson(object o) => JsonSerializer.Serialize(o, Opts);
        public static Reply Json(object o) => Text(ToJson(o), "application/json; charset=utf-8");
        public static Reply Html(string s) => Text(s, "text/html; charset=utf-8");
        public static Reply Xml(string s) => Text(s, "text/xml; charset=utf-8");
        public static Reply Jpeg(byte[] b) => new() { Type = "image/jpeg", Body = b };
        public static Reply Text(string s, string type, int status = 200) => new() { Type = type, Body = Encoding.UTF8.GetBytes(s), Status = status };
        public static Reply NotFound(string what) => Text("not found: " + what, "text/plain; charset=utf-8", 404);
    }

    public static class StubServer
    {
        public const string AppHost = "api.selrovio.example";
        static readonly string[] TlsHosts = { "ad.example", "graph.qq.com", "api.weibo.com" };

        public static async Task Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out int p) ? p : 0;
            string portFile = args.Length > 1 ? args[1] : null;
            string seed = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "seed.json");
            string cert = args.Length > 3 ? args[3] : Environment.GetEnvironmentVariable("STUB_CERT_FILE");
            if (string.IsNullOrEmpty(cert)) cert = Path.Combine(string.IsNullOrEmpty(portFile) ? "." : Path.GetDirectoryName(Path.GetFullPath(portFile)), "stub-cert.pem");
            var app = await StartAsync(Store.Load(seed), port, portFile, cert);
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1:port (0 = a free port) with the given store, writes the
        /// certificate (PEM, or DER when the name ends in .der/.cer) and then the chosen port.
        /// The port is in the returned app's Urls; stop it with StopAsync.
        /// </summary>
        public static async Task<WebApplication> StartAsync(Store store, int port = 0, string portFile = null, string certFile = null)
        {
            var cert = MakeCertificate();
            if (!string.IsNullOrEmpty(certFile))
            {
                bool der = certFile.EndsWith(".der", StringComparison.OrdinalIgnoreCase) || certFile.EndsWith(".cer", StringComparison.OrdinalIgnoreCase);
                WriteAtomically(certFile, der ? cert.RawData : Encoding.ASCII.GetBytes(cert.ExportCertificatePem() + "\n"));
            }
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.AddServerHeader = false;
                k.Limits.MaxRequestBodySize = 64 << 20;
                k.Listen(IPAddress.Loopback, port, lo =>
                {
                    lo.Protocols = HttpProtocols.Http1;
                    lo.Use(next => ctx => Connect(ctx, next, cert));
                });
            });
            var app = builder.Build();
            var server = new AppServer(store);
            app.Run(ctx => Handle(ctx, server));
            await app.StartAsync();
            int actual = new Uri(app.Urls.First()).Port;
            Log($"stub server listening on 127.0.0.1:{actual} (proxy); certificate {certFile}");
            if (!string.IsNullOrEmpty(portFile)) WriteAtomically(portFile, Encoding.ASCII.GetBytes(actual + "\n"));
            return app;
        }

        static void WriteAtomically(string path, byte[] data)
        {
            string full = Path.GetFullPath(path), tmp = full + ".tmp";
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(tmp, data);
            File.Move(tmp, full, true);
        }

        static readonly object LogLock = new();
        public static void Log(string line) { lock (LogLock) Console.WriteLine(line); }

        /// <summary>Every request received, as logged (for in-process tests).</summary>
        public static readonly List<string> Requests = new();

        // ---- certificate ----
        static X509Certificate2 MakeCertificate()
        {
            using var key = RSA.Create(2048);
            var req = new CertificateRequest("CN=DorreTor stub servers", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            foreach (var h in TlsHosts) san.AddDnsName(h);
            san.AddDnsName("localhost");
            san.AddIpAddress(IPAddress.Loopback);
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, false));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            using var c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
            return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);   // a key SslStream can use
        }

        // ---- CONNECT: answered before Kestrel parses HTTP; the tunnel is then served decrypted ----
        static async Task Connect(ConnectionContext ctx, ConnectionDelegate next, X509Certificate2 cert)
        {
            var input = ctx.Transport.Input;
            while (true)
            {
                var r = await input.ReadAsync();
                var buf = r.Buffer;
                if (buf.Length < 8 && !r.IsCompleted) { input.AdvanceTo(buf.Start, buf.End); continue; }
                if (buf.Length < 8 || Encoding.ASCII.GetString(buf.Slice(0, 8).ToArray()) != "CONNECT ")
                {
                    input.AdvanceTo(buf.Start);                 // nothing consumed: plain HTTP for Kestrel
                    await next(ctx);
                    return;
                }
                var end = Find(buf, "\r\n\r\n"u8);
                if (end < 0)
                {
                    if (r.IsCompleted || buf.Length > 16384) return;
                    input.AdvanceTo(buf.Start, buf.End);
                    continue;
                }
                string head = Encoding.ASCII.GetString(buf.Slice(0, end).ToArray());
                input.AdvanceTo(buf.GetPosition(end + 4));
                string target = head.Split(' ', 3)[1];
                Log($"CONNECT {target}");
                // A real HTTP proxy would open a connection to the CONNECT target and relay bytes
                // both ways. This one answers 200 without contacting the target. The TLS session
                // ends in this process, under the self-signed certificate, so the tunnelled
                // requests reach Handle in plain text.
                await ctx.Transport.Output.WriteAsync("HTTP/1.1 200 Connection established\r\n\r\n"u8.ToArray());
                var ssl = new SslStream(new PipeStream(ctx.Transport), false);
                try
                {
                    await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificate = cert,
                        ApplicationProtocols = new List<SslApplicationProtocol> { SslApplicationProtocol.Http11 },
                    });
                }
                catch (Exception e)
                {
                    Log($"TLS with {target} failed: {e.Message}");
                    return;
                }
                var plain = ctx.Transport;
                ctx.Transport = new Duplex(PipeReader.Create(ssl), PipeWriter.Create(ssl));
                try { await next(ctx); }
                finally { ctx.Transport = plain; await ssl.DisposeAsync(); }
                return;
            }
        }

        static long Find(ReadOnlySequence<byte> buf, ReadOnlySpan<byte> what)
        {
            var reader = new SequenceReader<byte>(buf);
            return reader.TryReadTo(out ReadOnlySequence<byte> before, what, false) ? before.Length : -1;
        }

        sealed class Duplex : IDuplexPipe
        {
            public Duplex(PipeReader i, PipeWriter o) { Input = i; Output = o; }
            public PipeReader Input { get; }
            public PipeWriter Output { get; }
        }

        /// <summary>A Stream over the connection's pipes, for SslStream.</summary>
        sealed class PipeStream : Stream
        {
            readonly Stream rd, wr;
            public PipeStream(IDuplexPipe p) { rd = p.Input.AsStream(true); wr = p.Output.AsStream(true); }
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() => wr.Flush();
            public override Task FlushAsync(CancellationToken t) => wr.FlushAsync(t);
            public override int Read(byte[] b, int o, int c) => rd.Read(b, o, c);
            public override ValueTask<int> ReadAsync(Memory<byte> m, CancellationToken t = default) => rd.ReadAsync(m, t);
            public override Task<int> ReadAsync(byte[] b, int o, int c, CancellationToken t) => rd.ReadAsync(b, o, c, t);
            public override void Write(byte[] b, int o, int c) => wr.Write(b, o, c);
            public override ValueTask WriteAsync(ReadOnlyMemory<byte> m, CancellationToken t = default) => wr.WriteAsync(m, t);
            public override Task WriteAsync(byte[] b, int o, int c, CancellationToken t) => wr.WriteAsync(b, o, c, t);
            public override long Seek(long o, SeekOrigin s) => throw new NotSupportedException();
            public override void SetLength(long v) => throw new NotSupportedException();
        }

        // ---- HTTP: read the request, log it, route by host, write the reply ----
        static async Task Handle(HttpContext ctx, AppServer server)
        {
            var rq = ctx.Request;
            var req = new Req
            {
                Method = rq.Method,
                Host = rq.Host.Host.ToLowerInvariant(),
                Path = rq.Path.Value ?? "/",
                PathQuery = (rq.Path.Value ?? "/") + rq.QueryString.Value,
            };
            foreach (var q in rq.Query) req.Query[q.Key] = q.Value.ToString();
            foreach (var c in rq.Cookies) req.Cookies[c.Key] = c.Value;
            if (rq.HasFormContentType)
            {
                var form = await rq.ReadFormAsync();
                foreach (var f in form) foreach (var v in f.Value) req.Form.Add(new(f.Key, v));
                foreach (var file in form.Files)
                {
                    using var ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    req.Files[file.Name] = ms.ToArray();
                }
            }
            else if (rq.ContentLength > 0 || rq.Headers.TransferEncoding.Count > 0)
                req.Body = await new StreamReader(rq.Body).ReadToEndAsync();

            var log = new StringBuilder($"{req.Method} {req.Host} {req.PathQuery}");
            if (req.Cookies.TryGetValue("lwc", out var lwc)) log.Append($" [lwc={lwc}]");
            foreach (var f in req.Form) log.Append($" | {f.Key}={f.Value}");
            foreach (var f in req.Files) log.Append($" | {f.Key}=<file {f.Value.Length} bytes>");
            if (req.Body.Length > 0) log.Append(" | body: ").Append(req.Body);
            Log(log.ToString());
            lock (Requests) Requests.Add(log.ToString());

            Reply reply;
            try
            {
                // A real proxy forwards each request to the host it names. Here nothing is
                // forwarded: the app's own hosts go to AppServer, and every other host goes to
                // ThirdParty.
                reply = req.Host switch
                {
                    AppHost or "api.wallpaper.example" => server.Handle(req),
                    _ => ThirdParty.Handle(req),
                };
            }
            catch (Exception e)
            {
                Log($"  error: {e}");
                reply = Reply.Text("server error: " + e.Message, "text/plain; charset=utf-8", 500);
            }
            if (reply.Status != 200) Log($"  -> {reply.Status}");
            if (reply.SetCookie != null) ctx.Response.Headers.Append("Set-Cookie", $"lwc={reply.SetCookie}; path=/");
            if (reply.Type == "image/jpeg")
            {
                await Results.File(reply.Body, reply.Type, enableRangeProcessing: true).ExecuteAsync(ctx);
                return;
            }
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.Type;
            ctx.Response.ContentLength = reply.Body.Length;
            await ctx.Response.Body.WriteAsync(reply.Body);
        }
    }
}
