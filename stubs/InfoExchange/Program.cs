// STAND-IN for Information Exchange, which this machine cannot reach: one mailbox store (Store.cs)
// served by a small FTP server (FtpServer.cs; the IE-FTP site, IEFTPFileTransfer) and by the
// InfoExchangeFileTransfer web service (SoapService.cs; the IE-INT site, IEPROXYWSFileTransfer),
// so that a file sent one way is received the other way.
//
// Start:    stubs/InfoExchange/run.sh [--store DIR]   (setup.sh, build, start in this folder, wait
//                                                      for both ports; "run.sh stop" ends it)
// FTP on 127.0.0.1:2121; the web service on https://localhost:8444 with cert/localhost.crt and
// .key (made by setup.sh). Mailboxes and EDI aliases: mailboxes.txt ("mailbox ACCOUNT.USERID
// PASSWORD", "alias NAME ACCOUNT.USERID"); messages: store/ or --store DIR.
using System;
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

		#endregion Constants

		#region Public Methods

		public static void Main(string[] args)
		{
			string home = Directory.GetCurrentDirectory();
			string storeDirectory = (args.Length == 2 && args[0] == "--store") ? args[1] : Path.Combine(home, "store");
			X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(Path.Combine(home, "cert", "localhost.crt"), Path.Combine(home, "cert", "localhost.key"));

			Store store = new Store(storeDirectory, Path.Combine(home, "mailboxes.txt"));
			new FtpServer(store).Start(IPAddress.Loopback, 2121);

			SoapService service = new SoapService(store);
			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = home });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.ConfigureKestrel(delegate(KestrelServerOptions kestrel)
			{
				kestrel.Limits.MaxRequestBodySize = null;
				kestrel.Listen(IPAddress.Loopback, 8444, delegate(ListenOptions listen)
				{
					listen.Protocols = HttpProtocols.Http1;
					listen.UseHttps(certificate);
				});
			});
			WebApplication app = builder.Build();
			app.MapPost(SERVICE_PATH, service.Handle);
			Console.WriteLine("Information Exchange stand-in: FTP on 127.0.0.1:2121, web service at https://localhost:8444" + SERVICE_PATH + ", store " + storeDirectory);
			app.Run();
		}

		#endregion Public Methods
	}
}
