// The town's rules as the server stand-in keeps them (city/*, read from the shipped town master):
// costs and times of building, carpenters, finishing early for crystals, cancelling, clearing an
// obstacle, gold production, the region that the Town Hall opens, and the errors of each.
extern alias server;

using System;
using System.Linq;
using System.Text.Json;
using Api = server::GameServer.Api;
using Reply = server::GameServer.Reply;
using ServerCard = server::GameServer.Card;
using ServerPlayer = server::GameServer.Player;
using State = server::GameServer.State;
using Xunit;

public class TownServerTests
{
	const string Token = "0123456789abcdef0123456789abcdef";

	readonly State state = new State();
	readonly Api api;
	DateTime now = new DateTime(2030, 1, 1, 12, 0, 0);

	public TownServerTests()
	{
		state.Now = () => now;
		api = new Api(state);
		Call("ajax/city/info", "{}");
	}

	ServerPlayer Player { get { return state.FindByToken(Token); } }

	// App.Network.Error is in both the game and the server stand-in (which links its file): by name
	static int Code(string name)
	{
		return (int)Enum.Parse(typeof(NetworkManager).Assembly.GetType("App.Network.Error"), name);
	}

	JsonElement Call(string url, string body, string expected = "None")
	{
		string session;
		Reply reply = api.Call(url, body, Token, out session);
		Assert.Equal(Code(expected), reply.error);
		return JsonSerializer.SerializeToElement(reply.result, Api.JsonOptions);
	}

	server::GameServer.Building Built(int bId)
	{
		return Player.town.userCityBuildingArr.Last(b => b.bId == bId);
	}

	[Fact]
	public void ANewTownHasItsHallAndRubble()
	{
		JsonElement info = Call("ajax/city/info", "{}");
		int[] bIds = info.GetProperty("userCityBuildingArr").EnumerateArray().Select(b => b.GetProperty("bId").GetInt32()).ToArray();
		Assert.Equal(new[] { 0, 23 }, bIds);
		Assert.Equal(1, info.GetProperty("carpenterNum").GetInt32());
		Assert.Equal(1, info.GetProperty("regionId").GetInt32());
	}

	[Fact]
	public void BuildingCostsGoldAndTimeAndTakesTheCarpenter()
	{
		JsonElement built = Call("ajax/city/build", "{\"bId\":18,\"posX\":16,\"posZ\":16}");
		Assert.Equal(0, built.GetProperty("status").GetInt32());
		Assert.Equal("00:00:10", built.GetProperty("buildRestTime").GetString());
		Assert.Equal(4500, built.GetProperty("userStatus").GetProperty("money").GetInt32());
		// the same place, and a second construction while the only carpenter works
		Call("ajax/city/build", "{\"bId\":18,\"posX\":17,\"posZ\":17}", "Unknown");
		Call("ajax/city/build", "{\"bId\":2,\"posX\":20,\"posZ\":16}", "Unknown");
		// a building of a higher player level
		Call("ajax/city/build", "{\"bId\":12,\"posX\":20,\"posZ\":16}", "Unknown");
	}

	[Fact]
	public void FinishingNeedsTheTimeOrCrystalsAndGivesExp()
	{
		Call("ajax/city/build", "{\"bId\":18,\"posX\":16,\"posZ\":16}");
		int ubId = Built(18).ubId;
		Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":0}", "Unknown");
		JsonElement done = Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":1,\"nowCrystal\":50}");
		Assert.Equal(49, done.GetProperty("crystal").GetInt32());
		Assert.Equal(50, done.GetProperty("userStatus").GetProperty("exp").GetInt32());
		Assert.Equal(1, Built(18).status);
		// finished once only
		Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":0}", "Unknown");
	}

	[Fact]
	public void CancellingGivesTheGoldBack()
	{
		Call("ajax/city/build", "{\"bId\":18,\"posX\":16,\"posZ\":16}");
		JsonElement cancel = Call("ajax/city/cancel", "{\"ubId\":" + Built(18).ubId + "}");
		Assert.Equal(500, cancel.GetProperty("addMoney").GetInt32());
		Assert.Equal(5000, Player.status.money);
		Assert.DoesNotContain(Player.town.userCityBuildingArr, b => b.bId == 18);
	}

	[Fact]
	public void RubbleIsClearedByACarpenterAndGoes()
	{
		int ubId = Built(23).ubId;
		JsonElement clearing = Call("ajax/city/destroy", "{\"ubId\":" + ubId + "}");
		Assert.Equal(3, clearing.GetProperty("status").GetInt32());
		Assert.Equal(4900, Player.status.money);
		now = now.AddSeconds(5);
		Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":0}");
		Assert.DoesNotContain(Player.town.userCityBuildingArr, b => b.bId == 23);
		// the Town Hall is no obstacle
		Call("ajax/city/destroy", "{\"ubId\":" + Built(0).ubId + "}", "Unknown");
	}

	[Fact]
	public void AMineDigsGoldEverySecondUpToItsMaximum()
	{
		Call("ajax/city/build", "{\"bId\":18,\"posX\":16,\"posZ\":16}");
		int ubId = Built(18).ubId;
		now = now.AddSeconds(10);
		Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":0}");
		now = now.AddSeconds(42);
		Assert.Equal("00:00:42", Call("ajax/city/info", "{}").GetProperty("userCityBuildingArr").EnumerateArray().First(b => b.GetProperty("ubId").GetInt32() == ubId).GetProperty("spendTime").GetString());
		Assert.Equal(42, Call("ajax/city/money", "{\"ubId\":" + ubId + "}").GetProperty("addMoney").GetInt32());
		now = now.AddHours(1);
		Assert.Equal(300, Call("ajax/city/money", "{\"ubId\":" + ubId + "}").GetProperty("addMoney").GetInt32());
		// the Town Hall digs nothing
		Call("ajax/city/money", "{\"ubId\":" + Built(0).ubId + "}", "Unknown");
	}

	[Fact]
	public void AnotherCarpenterCostsCrystals()
	{
		Player.status.crystal = 150;
		JsonElement hired = Call("ajax/city/carpenter", "{\"nowCarpenterNum\":1,\"nowCrystal\":150}");
		Assert.Equal(2, hired.GetProperty("carpenterNum").GetInt32());
		Assert.Equal(50, hired.GetProperty("crystal").GetInt32());
		Assert.Equal(200, hired.GetProperty("crystalForCarpenter").GetInt32());
		Call("ajax/city/carpenter", "{\"nowCarpenterNum\":2,\"nowCrystal\":50}", "ERR_CRYSTAL_NOT_ENOUGH");
	}

	[Fact]
	public void TheHallAtLevelTwoOpensTheSecondRegion()
	{
		Player.status.level = 2;
		Player.status.money = 10000;
		int ubId = Built(0).ubId;
		Call("ajax/city/levelup", "{\"ubId\":" + ubId + "}");
		now = now.AddSeconds(60);
		JsonElement done = Call("ajax/city/complete", "{\"ubId\":" + ubId + ",\"bUseCrystal\":0}");
		Assert.Equal(2, done.GetProperty("regionId").GetInt32());
		Assert.Equal(5, done.GetProperty("addParameter").GetProperty("costUp").GetInt32());
	}

	[Fact]
	public void APlayerLevelUpOpensBuildings()
	{
		Player.status.exp = 90;
		Call("ajax/city/destroy", "{\"ubId\":" + Built(23).ubId + "}");
		now = now.AddSeconds(5);
		JsonElement done = Call("ajax/city/complete", "{\"ubId\":" + Built(23).ubId + ",\"bUseCrystal\":0}");
		Assert.Equal(2, Player.status.level);
		int[] opened = done.GetProperty("openBuildList").EnumerateArray().Select(b => b.GetProperty("bId").GetInt32()).OrderBy(i => i).ToArray();
		Assert.Equal(new[] { 0, 12, 18 }, opened);
	}

	[Fact]
	public void TheTownsOfFollowedPlayersAreListed()
	{
		ServerPlayer friend = state.CreatePlayer("friendtoken000000000000000000000");
		Player.follows.Add(friend.info.id);
		JsonElement list = Call("ajax/city/friendlist", "{\"page\":0}");
		Assert.Equal(friend.info.id, list.GetProperty("friendInfoList")[0].GetProperty("userInfo").GetProperty("id").GetInt32());
		JsonElement town = Call("ajax/city/friendinfo", "{\"friendUserId\":" + friend.info.id + "}");
		Assert.Equal(2, town.GetProperty("userCityBuildingArr").GetArrayLength());
	}

	[Fact]
	public void GreetingsOpenTalksAndAwakeningWantsThemAllSeen()
	{
		ServerCard card = Player.cards[1];
		string ucId = "{\"ucId\":\"" + card.ucId + "\"}";
		Call("ajax/city/evolution", ucId, "Unknown");
		JsonElement greeted = Call("ajax/city/greet", ucId).GetProperty("card");
		Assert.Equal(20, greeted.GetProperty("love").GetInt32());
		Assert.Equal(1, greeted.GetProperty("talkEventName0Status").GetInt32());
		Assert.Equal(0, greeted.GetProperty("talkEventName1Status").GetInt32());
		// greeted once a visit
		Assert.Equal(20, Call("ajax/city/greet", ucId).GetProperty("card").GetProperty("love").GetInt32());
		Assert.Equal(2, Call("ajax/city/endtalkevent", ucId).GetProperty("card").GetProperty("talkEventName0Status").GetInt32());
		Call("ajax/city/endtalkevent", ucId, "Unknown");
		for (int i = 0; i < 4; i++)
		{
			Call("ajax/city/greet", ucId);
			Call("ajax/city/endtalkevent", ucId);
		}
		Assert.Equal(100, card.love);
		state.AddItem(Player, 3, 1);
		JsonElement awoken = Call("ajax/city/evolution", ucId);
		Assert.Equal(1, awoken.GetProperty("card").GetProperty("awakeFlag").GetInt32());
		Assert.DoesNotContain(Player.items, i => i.iId == 3);
	}
}
