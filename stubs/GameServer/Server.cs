/*
 * Stand-in for the game's server. A plain HTTP server on 127.0.0.1: every POST to /<url> is a call
 * of the game's API (JSON in, JSON out: {"error": code, "result": ...}, see Api), a GET of a web
 * page (news, help, tos/...) gets a plain page. Run it with `dotnet run --project stubs/GameServer`
 * (port: env GAME_SERVER_PORT, default 8080), or start it in-process with Server.Start(port) (port
 * 0 picks a free one) and dispose what it returns to stop it.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static partial class Server
	{
		public const int DefaultPort = 8080;

		public static int Main(string[] args)
		{
			int port = DefaultPort;
			string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
			{
				Console.Error.WriteLine("GAME_SERVER_PORT is not a port number: " + setting);
				return 1;
			}
			// the service's state (env GAME_SERVER_STATE: maintenance or update) and the accounts it starts
			// with (env GAME_SERVER_ACCOUNTS, "mail:password" or "mail:password:banned|resigned" a space
			// apart): players past the tutorial whose mail account a new device takes over at the title
			State state = new State();
			state.Maintenance = Environment.GetEnvironmentVariable("GAME_SERVER_STATE") == "maintenance";
			state.UpdateForce = Environment.GetEnvironmentVariable("GAME_SERVER_STATE") == "update";
			foreach (string account in (Environment.GetEnvironmentVariable("GAME_SERVER_ACCOUNTS") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = account.Split(':');
				Player player = state.CreatePlayer(State.NewToken());
				player.accountMail = player.info.advancedUserMail = fields[0];
				player.accountPassword = fields[1];
				player.banned = fields.Length > 2 && fields[2] == "banned";
				player.resigned = fields.Length > 2 && fields[2] == "resigned";
				player.info.advanced = player.info.modiedName = 1;
				player.info.isAdvancedUser = true;
			}
			// messages between seeded players (env GAME_SERVER_MESSAGES, "from-mail>to-mail:text" a '|'
			// apart), who follow each other
			foreach (string message in (Environment.GetEnvironmentVariable("GAME_SERVER_MESSAGES") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] mails = message.Substring(0, message.IndexOf(':')).Split('>');
				Player from = state.Players.Values.First(p => p.accountMail == mails[0]);
				Player to = state.Players.Values.First(p => p.accountMail == mails[1]);
				from.follows.Add(to.info.id);
				to.follows.Add(from.info.id);
				state.SendMessage(from, to, message.Substring(message.IndexOf(':') + 1));
			}
			using (RunningServer server = Start(port, state))
			{
				Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + server.Port + "/ (Ctrl+C to stop)");
				server.WaitForShutdown();
			}
			return 0;
		}

		/// <summary>
		/// Starts a server on 127.0.0.1:port (0: a free port) with a fresh state (or the one given).
		/// </summary>
		public static RunningServer Start(int port, State state = null)
		{
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
			WebApplication app = builder.Build();

			Api api = new Api(state ?? new State());
			Configure(app, api);
			app.MapPost("/{**url}", context => api.Handle(context));
			app.MapGet("/{**url}", context => Pages.Handle(context));
			app.Start();

			IServerAddressesFeature addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
			int boundPort = new Uri(addresses.Addresses.First()).Port;
			return new RunningServer(app, api, boundPort);
		}

		/// <summary>
		/// More endpoints of other parts (the coop relay's socket) are added here, before the API's.
		/// </summary>
		static partial void Configure(WebApplication app, Api api);
	}

	/// <summary>
	/// A started server: its port and state; Dispose stops it.
	/// </summary>
	public sealed class RunningServer : IDisposable
	{
		private readonly WebApplication app;

		public Api Api { get; private set; }
		public int Port { get; private set; }
		public State State { get { return Api.State; } }

		internal RunningServer(WebApplication app, Api api, int port)
		{
			this.app = app;
			Api = api;
			Port = port;
		}

		/// <summary>
		/// Waits until the server is told to stop (Ctrl+C, SIGTERM).
		/// </summary>
		public void WaitForShutdown()
		{
			app.Lifetime.ApplicationStopping.WaitHandle.WaitOne();
		}

		public void Dispose()
		{
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
		}
	}
}
