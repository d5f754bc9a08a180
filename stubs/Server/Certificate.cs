// Stand-in for the communities' TLS certificates: one self-signed certificate for every name the
// server answers, made once, kept in the user's data folder and trusted for the current user
// (on Linux .NET trusts the current user's Root store).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Server
{
	public static class Certificate
	{
		public static X509Certificate2 ForNames(string[] names)
		{
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OrbiterServer");
			var file = Path.Combine(folder, $"server-{Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join(",", names))))[..16]}.pfx");
			X509Certificate2 certificate;
			if (File.Exists(file))
				certificate = X509CertificateLoader.LoadPkcs12FromFile(file, null, X509KeyStorageFlags.Exportable);
			else
			{
				using var key = RSA.Create(2048);
				var request = new CertificateRequest("CN=Orbiter community server stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				var san = new SubjectAlternativeNameBuilder();
				foreach (var name in names)
					san.AddDnsName(name);
				request.CertificateExtensions.Add(san.Build());
				request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
				request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
				using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
				Directory.CreateDirectory(folder);
				File.WriteAllBytes(file, made.Export(X509ContentType.Pkcs12));
				certificate = X509CertificateLoader.LoadPkcs12FromFile(file, null, X509KeyStorageFlags.Exportable);
			}

			using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
			root.Open(OpenFlags.ReadWrite);
			if (!root.Certificates.Cast<X509Certificate2>().Any(c => c.Thumbprint == certificate.Thumbprint))
				root.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
			return certificate;
		}
	}
}
