/*
 * URLs of the gachas: the card and weapon gachas on offer (Master.CardGachas, WeaponGachas) and a
 * draw, which spends the gacha's crystals and gives num cards (with their units) or a weapon drawn
 * from its lineup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		/// <summary>
		/// GachaInfoModel: the card gachas (GachaMaster) with the cards they may give (cardAds).
		/// </summary>
		[Url("ajax/gacha/info")]
		object GachaInfo(Call call)
		{
			Player player = call.Player;
			return new Dictionary<string, object>
			{
				{ "gachaMasterList", Master.CardGachas.Select(g => new Dictionary<string, object>
					{
						{ "id", g.id },
						{ "crystalNum", g.crystalNum },
						{ "num", g.num },
						{ "level", 1 },
						{ "name", g.name },
						{ "description", "Summons " + g.num + " companion(s)." },
						{ "bannerImg", "gacha_banner_" + g.id },
						{ "buttonImg", "gacha_button_" + g.id },
						{ "cardAds", g.lineup.Select(c => Master.GetCard(c)).Select(c => new Dictionary<string, object>
							{
								{ "cId", c.cId }, { "motionType", c.motionType }, { "rar", c.rar }, { "preName", c.preName }, { "name", c.name },
								{ "maxHp", c.hp }, { "maxSp", c.sp }, { "maxAtk", c.atk }, { "maxDef", c.def }, { "maxHit", c.hit }, { "maxAgi", c.agi },
								{ "as1Name", c.asName1 }, { "as2Name", c.asName2 }, { "lsName", c.lsName },
							}).ToList()
						},
					}).ToList()
				},
			};
		}

		/// <summary>
		/// GachaExeSendParam (id, nowCrystal) -> GachaExeModel.Param: the cards drawn, their units
		/// (as the first deck has them), the order of the draw, crystals left.
		/// </summary>
		[Url("ajax/gacha/exe")]
		object GachaExe(Call call)
		{
			Player player = call.Player;
			int id = call.Int("id");
			Master.Gacha gacha = Master.CardGachas.FirstOrDefault(g => g.id == id);
			if (gacha == null) { throw new ApiException(Error.Unknown); }
			Error code = SpendCrystal(call, player, gacha.crystalNum);
			List<Card> cards = new List<Card>();
			for (int i = 0; i < gacha.num; i++)
			{
				cards.Add(State.AddCard(player, gacha.lineup[State.Random.Next(gacha.lineup.Count)]));
			}
			return Answer(code, new Dictionary<string, object>
			{
				{ "crystal", player.status.crystal },
				{ "presentNum", player.status.presentNum },
				{ "units", player.decks[0].units.Where(u => cards.Any(c => c.ucId == u.ucId)).ToList() },
				{ "userCards", cards },
				{ "userWeapons", new List<Weapon>() },
				{ "presentItems", new List<object>() },
				{ "order", cards.Select(c => new Dictionary<string, object> { { "cId", c.cId }, { "iId", 0 } }).ToList() },
			});
		}

		/// <summary>
		/// GachaWeaponInfoModel: the weapon gachas with the weapons they may give (weaponAds).
		/// </summary>
		[Url("ajax/gacha/weaponinfo")]
		object GachaWeaponInfo(Call call)
		{
			Player player = call.Player;
			return new Dictionary<string, object>
			{
				{ "gachaMasterList", Master.WeaponGachas.Select(g => new Dictionary<string, object>
					{
						{ "id", g.id },
						{ "crystalNum", g.crystalNum },
						{ "num", g.num },
						{ "name", g.name },
						{ "description", "Summons a weapon." },
						{ "bannerImg", "gacha_weapon_banner_" + g.id },
						{ "buttonImg", "gacha_weapon_button_" + g.id },
						{ "weaponAds", g.lineup.Select(w => Master.GetWeapon(w)).Select(w => new Dictionary<string, object>
							{
								{ "wId", w.wId }, { "rar", w.rar }, { "name", w.name },
								{ "maxAtk", w.atk + ComposeAtk * (w.levelMax - 1) }, { "maxDef", w.def + ComposeDef * (w.levelMax - 1) },
								{ "maxHit", w.hit + ComposeHit * (w.levelMax - 1) }, { "maxAgi", w.agi + ComposeAgi * (w.levelMax - 1) },
								{ "elem", w.elem }, { "elemAtk", w.elemAtk }, { "stat", w.stat },
							}).ToList()
						},
					}).ToList()
				},
			};
		}

		/// <summary>
		/// GachaWeaponExeSendParam (gId, nowCrystal) -> the weapon drawn, crystals left.
		/// </summary>
		[Url("ajax/gacha/weaponexe")]
		object GachaWeaponExe(Call call)
		{
			Player player = call.Player;
			int id = call.Int("gId");
			Master.Gacha gacha = Master.WeaponGachas.FirstOrDefault(g => g.id == id);
			if (gacha == null) { throw new ApiException(Error.Unknown); }
			Error code = SpendCrystal(call, player, gacha.crystalNum);
			Weapon weapon = State.AddWeapon(player, gacha.lineup[State.Random.Next(gacha.lineup.Count)]);
			return Answer(code, new Dictionary<string, object>
			{
				{ "crystal", player.status.crystal },
				{ "presentNum", player.status.presentNum },
				{ "weapon", weapon },
				{ "presentFlag", false },
			});
		}
	}
}
