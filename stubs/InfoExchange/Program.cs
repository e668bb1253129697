// STAND-IN for Information Exchange, which this machine cannot reach: one mailbox store (Store.cs)
// served by a small FTP server (FtpServer.cs; the IE-FTP site, IEFTPFileTransfer) and by the
// InfoExchangeFileTransfer web service (SoapService.cs; the IE-INT site, IEPROXYWSFileTransfer),
// so that a file sent one way is received the other way.
//
// Start:    stubs/InfoExchange/run.sh          (setup.sh, build, start, wait for both ports;
//                                               "run.sh stop" ends it)
// Options:  --home DIR      the stand-in's folder (mailboxes.txt, cert/); default: found from
//                           the program's own folder
//           --data FILE     the data file (default HOME/mailboxes.txt)
//           --store DIR     the store folder (default HOME/store)
//           --ftp-port N    default 2121; --https-port N  default 8444 (both on 127.0.0.1)
// HTTPS and AUTH TLS use HOME/cert/localhost.crt and .key, made by setup.sh. Without them the
// FTP server refuses AUTH TLS and the web service is not started.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;

namespace InfoExchange
{
	/// <summary>
	/// Starts the FTP interface and the web service over one store.
	/// </summary>
	public static class Program
	{
		#region Constants

		/// <summary>The web service's path, as the App.config's URL setting names it.</summary>
		public const string SERVICE_PATH = "/InfoExchangeFileTransfer/InfoExchangeFileTransfer.asmx";
		private const string DATA_FILE = "mailboxes.txt";

		#endregion Constants

		#region Public Methods

		public static int Main(string[] args)
		{
			Dictionary<string, string> options = new Dictionary<string, string>();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				options[args[i].TrimStart('-').ToLowerInvariant()] = args[i + 1];
			}
			string home = Option(options, "home", FindHome());
			string dataFile = Option(options, "data", Path.Combine(home, DATA_FILE));
			string storeDirectory = Option(options, "store", Path.Combine(home, "store"));
			int ftpPort = int.Parse(Option(options, "ftp-port", "2121"));
			int httpsPort = int.Parse(Option(options, "https-port", "8444"));
			if (!File.Exists(dataFile))
			{
				Console.Error.WriteLine("No data file " + dataFile + ".");
				return 2;
			}

			string certFile = Path.Combine(home, "cert", "localhost.crt");
			string keyFile = Path.Combine(home, "cert", "localhost.key");
			X509Certificate2 certificate = null;
			if (File.Exists(certFile) && File.Exists(keyFile))
			{
				certificate = X509Certificate2.CreateFromPemFile(certFile, keyFile);
			}

			Store store = new Store(storeDirectory, dataFile);
			FtpServer ftp = new FtpServer(store, certificate);
			ftp.Start(IPAddress.Loopback, ftpPort);
			Console.WriteLine("Information Exchange stand-in: FTP on 127.0.0.1:" + ftpPort + ", store " + store.StoreDirectory + ", data " + dataFile);
			if (certificate == null)
			{
				Console.WriteLine("No certificate in " + Path.GetDirectoryName(certFile) + " (run setup.sh): no web service, no AUTH TLS.");
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
				return 0;
			}

			SoapService service = new SoapService(store);
			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = home });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.ConfigureKestrel(delegate(KestrelServerOptions kestrel)
			{
				kestrel.Limits.MaxRequestBodySize = null;
				kestrel.Listen(IPAddress.Loopback, httpsPort, delegate(ListenOptions listen)
				{
					listen.Protocols = HttpProtocols.Http1;
					listen.UseHttps(certificate);
				});
			});
			WebApplication app = builder.Build();
			app.MapPost(SERVICE_PATH, service.Handle);
			app.MapGet(SERVICE_PATH, delegate() { return "InfoExchangeFileTransfer stand-in: POST SOAP 1.1 requests here."; });
			Console.WriteLine("Information Exchange stand-in: web service at https://localhost:" + httpsPort + SERVICE_PATH);
			app.Run();
			ftp.Stop();
			return 0;
		}

		#endregion Public Methods

		#region Private Methods

		private static string Option(Dictionary<string, string> options, string name, string fallback)
		{
			string value;
			return options.TryGetValue(name, out value) ? value : fallback;
		}

		/// <summary>
		/// The folder holding the data file: the current folder, or the first folder above the
		/// program's own that holds it.
		/// </summary>
		private static string FindHome()
		{
			if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), DATA_FILE)))
			{
				return Directory.GetCurrentDirectory();
			}
			DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
			while (folder != null && !File.Exists(Path.Combine(folder.FullName, DATA_FILE)))
			{
				folder = folder.Parent;
			}
			return folder != null ? folder.FullName : Directory.GetCurrentDirectory();
		}

		#endregion Private Methods
	}
}
