/*
 * The game's API: each URL is a method marked [Url("ajax/...")] of the partial class Api, spread
 * over files by area (Api.User.cs, Api.Quest.cs, ...). A method gets the Call (the request's JSON
 * body, the caller's player) and returns the answer's result (or a Reply of its own); Handle writes
 * {"error": 0, "result": ...}. An ApiException becomes {"error": code}; an unknown URL answers
 * InvalidURL, a body that is no JSON object NullRequest, a missing or ill-typed parameter Unknown;
 * while the service is closed (State.ServiceError: maintenance, forced update) every call answers that.
 * The session is the cookie "pt" (a player's token): the answer sets it whenever the call had a
 * player. Calls run one at a time (under the state's lock).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using App.Network;

namespace GameServer
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class UrlAttribute : Attribute
	{
		public string Url { get; private set; }

		public UrlAttribute(string url)
		{
			Url = url;
		}
	}

	/// <summary>
	/// An error answer: the error code, and a result when the client reads one with it.
	/// </summary>
	public sealed class ApiException : Exception
	{
		public Error Code { get; private set; }
		public object Result { get; private set; }

		public ApiException(Error code, object result = null) : base(code.ToString())
		{
			Code = code;
			Result = result;
		}
	}

	/// <summary>
	/// The answer as the client's BaseModel reads it.
	/// </summary>
	public sealed class Reply
	{
		public int error;
		public object result;
		public List<AssetVersionInfo> assetVersion;

		/// <summary>
		/// The caller's tutorial step (left out while the caller is out of the tutorial).
		/// </summary>
		public int? tutorial;

		/// <summary>
		/// Fields of a model beside result (AssetsModel.assetBundleList).
		/// </summary>
		[JsonExtensionData]
		public Dictionary<string, object> fields;
	}

	public sealed class AssetVersionInfo
	{
		public int version;
		public string name = string.Empty;
	}

	public sealed partial class Api
	{
		public const string CookieName = "pt";

		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		};

		private readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		public State State { get; private set; }

		public Api(State state)
		{
			State = state;
			foreach (MethodInfo method in typeof(Api).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				foreach (UrlAttribute url in method.GetCustomAttributes<UrlAttribute>())
				{
					handlers.Add(url.Url, method);
				}
			}
		}


		public async Task Handle(HttpContext context)
		{
			string url = context.Request.Path.Value.TrimStart('/');
			string body;
			using (StreamReader reader = new StreamReader(context.Request.Body))
			{
				body = await reader.ReadToEndAsync();
			}
			string token = context.Request.Cookies[CookieName];

			string sessionToken;
			Reply reply = Call(url, body, token, out sessionToken, context.Request.Host.Value);
			if (!string.IsNullOrEmpty(sessionToken))
			{
				context.Response.Headers.Append("Set-Cookie", CookieName + "=" + sessionToken + "; Path=/");
			}
			context.Response.ContentType = "application/json; charset=utf-8";
			await context.Response.WriteAsync(JsonSerializer.Serialize(reply, JsonOptions));
		}

		/// <summary>
		/// Runs one call: url, its JSON body and the session token (host: the host:port the call
		/// came to); gives the answer and the session token to set.
		/// </summary>
		public Reply Call(string url, string body, string token, out string sessionToken, string host = null)
		{
			sessionToken = null;
			MethodInfo handler;
			if (!handlers.TryGetValue(url, out handler))
			{
				return new Reply { error = (int)Error.InvalidURL };
			}

			JsonElement json;
			try
			{
				json = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body).RootElement.Clone();
			}
			catch (JsonException)
			{
				return new Reply { error = (int)Error.NullRequest };
			}
			if (json.ValueKind != JsonValueKind.Object)
			{
				return new Reply { error = (int)Error.NullRequest };
			}

			lock (State)
			{
				if (State.ServiceError() != Error.None)
				{
					return new Reply { error = (int)State.ServiceError() };
				}
				Call call = new Call(State, url, json, token);
				call.Host = host ?? "127.0.0.1";
				Reply reply;
				try
				{
					object result = handler.Invoke(this, new object[] { call });
					reply = result as Reply ?? new Reply { result = result };
				}
				catch (TargetInvocationException e) when (e.InnerException is ApiException)
				{
					ApiException error = (ApiException)e.InnerException;
					reply = new Reply { error = (int)error.Code, result = error.Result };
				}
				if (call.SessionPlayer != null)
				{
					sessionToken = call.SessionPlayer.token;
					if (call.SessionPlayer.tutorial != Player.TutorialNone)
					{
						reply.tutorial = call.SessionPlayer.tutorial;
					}
				}
				return reply;
			}
		}
	}

	/// <summary>
	/// One request: its parameters and the caller's player.
	/// </summary>
	public sealed class Call
	{
		private readonly State state;
		private readonly string token;
		private Player player;

		public string Url { get; private set; }
		public JsonElement Body { get; private set; }

		/// <summary>
		/// The host:port the call came to (for addresses handed to the client).
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// The player whose token the answer sets as the session (the caller's, or a new one).
		/// </summary>
		public Player SessionPlayer { get; set; }

		public Call(State state, string url, JsonElement body, string token)
		{
			this.state = state;
			this.token = token;
			Url = url;
			Body = body;
		}

		public bool HasToken
		{
			get { return !string.IsNullOrEmpty(token); }
		}

		/// <summary>
		/// The caller's player; ERR_AUTH_FAILED without a token. A token the state does not know
		/// (the state is lost when the server stops, the device keeps its token) gets a new player.
		/// </summary>
		public Player Player
		{
			get
			{
				if (player == null)
				{
					if (!HasToken)
					{
						throw new ApiException(Error.ERR_AUTH_FAILED);
					}
					player = state.FindByToken(token) ?? state.CreatePlayer(token);
					SessionPlayer = player;
				}
				return player;
			}
		}

		private JsonElement Get(string name)
		{
			JsonElement value;
			if (!Body.TryGetProperty(name, out value) || value.ValueKind == JsonValueKind.Null)
			{
				throw new ApiException(Error.Unknown);
			}
			return value;
		}

		public bool Has(string name)
		{
			JsonElement value;
			return Body.TryGetProperty(name, out value) && value.ValueKind != JsonValueKind.Null;
		}

		public int Int(string name)
		{
			JsonElement value = Get(name);
			int number;
			if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out number)) { return number; }
			if (value.ValueKind == JsonValueKind.String && int.TryParse(value.GetString(), out number)) { return number; }
			throw new ApiException(Error.Unknown);
		}

		public string Str(string name)
		{
			JsonElement value = Get(name);
			if (value.ValueKind == JsonValueKind.String) { return value.GetString(); }
			if (value.ValueKind == JsonValueKind.Number) { return value.GetRawText(); }
			throw new ApiException(Error.Unknown);
		}

		/// <summary>
		/// A string parameter, "" when it is missing or null.
		/// </summary>
		public string OptStr(string name)
		{
			return Has(name) ? Str(name) : string.Empty;
		}

		public List<string> StrList(string name)
		{
			JsonElement value = Get(name);
			if (value.ValueKind != JsonValueKind.Array) { throw new ApiException(Error.Unknown); }
			List<string> list = new List<string>();
			foreach (JsonElement item in value.EnumerateArray())
			{
				list.Add(item.ValueKind == JsonValueKind.String ? item.GetString() : item.GetRawText());
			}
			return list;
		}

		/// <summary>
		/// An object parameter as a Call of its own (nested send parameters).
		/// </summary>
		public Call Object(string name)
		{
			JsonElement value = Get(name);
			if (value.ValueKind != JsonValueKind.Object) { throw new ApiException(Error.Unknown); }
			return new Call(state, Url, value, token) { Host = Host };
		}

		public List<int> IntList(string name)
		{
			JsonElement value = Get(name);
			if (value.ValueKind != JsonValueKind.Array) { throw new ApiException(Error.Unknown); }
			List<int> list = new List<int>();
			foreach (JsonElement item in value.EnumerateArray())
			{
				int number;
				if (!item.TryGetInt32(out number)) { throw new ApiException(Error.Unknown); }
				list.Add(number);
			}
			return list;
		}
	}
}
