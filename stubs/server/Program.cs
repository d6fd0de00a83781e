// Stand-in for the version server and the download host. The version endpoint answers the release
// in SERVER_DATA/release.json when x-api-key is the local token; the download host zips the folder
// SERVER_DATA/<version>, or sends it as it is when it is a file, over https with a certificate
// made at start and written to SERVER_DATA/cert.pem.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

const string token = "local-version-token";
var data = Environment.GetEnvironmentVariable("SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");

using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=downloads.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddDnsName("downloads.example");
request.CertificateExtensions.Add(names.Build());
var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
File.WriteAllText(Path.Combine(data, "cert.pem"), certificate.ExportCertificatePem());

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.Listen(IPAddress.Loopback, 5080);
    kestrel.Listen(IPAddress.Loopback, 443, listen => listen.UseHttps(certificate));
});
var app = builder.Build();

IResult Version(HttpRequest version) => version.Headers["x-api-key"] == token
    ? Results.Text("{\"data\": " + File.ReadAllText(Path.Combine(data, "release.json")) + "}", "application/json")
    : Results.StatusCode(401);

app.MapGet("/api/v1.0/core/app_version/", Version);
app.MapGet("/api_core/app_version/", Version);
app.MapGet("/static/app_files/versions/{version}/StandaloneWindows64/DalmeVanWindows.zip", (string version) =>
{
    var folder = Path.Combine(data, version);
    if (File.Exists(folder)) return Results.Bytes(File.ReadAllBytes(folder), "application/zip");
    if (!Directory.Exists(folder)) return Results.NotFound();
    var zip = new MemoryStream();
    ZipFile.CreateFromDirectory(folder, zip, CompressionLevel.Fastest, false);
    return Results.Bytes(zip.ToArray(), "application/zip");
});
app.Run();
