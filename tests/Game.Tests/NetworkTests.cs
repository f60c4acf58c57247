// The network layer against the server stand-in (started here in-process): a request's send
// parameter reaches the server as JSON and its answer comes back read into the model class, with
// the session the server set; an error of the server comes back as its App.Network.Error value.
extern alias server;

using System;
using UnityEngine;
using Xunit;
using GameServerHost = server::GameServer.Server;
using RunningServer = server::GameServer.RunningServer;

[Collection("Engine")]
public class NetworkTests : IDisposable
{
	readonly RunningServer gameServer;
	readonly NetworkManager network;

	public NetworkTests()
	{
		Engine.Reset();
		gameServer = GameServerHost.Start(0);
		NetworkManager.APP_HOST = "http://127.0.0.1:" + gameServer.Port + "/";
		network = new GameObject("NetworkManager").AddComponent<NetworkManager>();
	}

	public void Dispose()
	{
		gameServer.Dispose();
	}

	TRecv Send<TSend, TRecv>(string url, TSend param) where TRecv : BaseModel, new()
	{
		TRecv answer = null;
		network.Request<TSend, TRecv>(url, param, ret => answer = ret);
		Assert.True(Engine.RunUntil(() => answer != null, 100));
		return answer;
	}

	[Fact]
	public void TheNameSentComesBackInTheAnswerOfTheRegisteredPlayer()
	{
		UserRegisterModel registered = Send<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam { d = "device-1" });
		Assert.Equal(App.Network.Error.None, registered.Error);
		Assert.False(string.IsNullOrEmpty(network.m_TokenTemp));

		UserUpdateNameModel renamed = Send<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, new UserUpdateNameSendParam { name = "Alice" });
		Assert.Equal(App.Network.Error.None, renamed.Error);
		Assert.Equal("Alice", renamed.result.userInfo.name);
		Assert.Equal(registered.result.userId, renamed.result.userInfo.id);
		Assert.True(renamed.result.userInfo.IsModiedName);
	}

	[Fact]
	public void AnEmptyNameComesBackAsTheServersErrorCode()
	{
		Send<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam());

		UserUpdateNameModel renamed = Send<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, new UserUpdateNameSendParam { name = "" });
		Assert.Equal(App.Network.Error.ERR_USER_CHANGE_NAME, renamed.Error);
		Assert.False(network.IsConnecting());
	}
}
