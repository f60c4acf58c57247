/*
 * The player's stamina, as the client's models imply it: a quest takes its requiredStamina
 * (ajax/quest/generate answers ERR_QUEST_NOT_ENOUGH_STAMINA when it falls short), the stamina
 * comes back one point every StaminaRecoverySeconds up to the rank's maximum (PlayerRankModel's
 * stamina_max), and ajax/user/staminarecovery fills it for StaminaRecoveryCrystal crystals
 * (ERR_USER_STAMINA_MAX when it is full). The client is never sent the stamina itself.
 */
using System;
using System.Text.Json.Serialization;

namespace GameServer
{
	public static partial class Master
	{
		public const int StaminaRecoverySeconds = 300;
		public const int StaminaRecoveryCrystal = 1;

		/// <summary>
		/// The most stamina a player of that rank holds.
		/// </summary>
		public static int StaminaMax(int level)
		{
			return 20 + level;
		}
	}

	public partial class Player
	{
		/// <summary>
		/// The stamina at staminaAt (a new player's is full).
		/// </summary>
		[JsonIgnore] public int stamina = int.MaxValue;
		[JsonIgnore] public DateTime staminaAt = DateTime.MinValue;

		/// <summary>
		/// The stamina now, with what came back since staminaAt.
		/// </summary>
		public int Stamina(DateTime now)
		{
			int max = Master.StaminaMax(status.level);
			if (stamina >= max)
			{
				stamina = max;
				staminaAt = now;
				return stamina;
			}
			int periods = (int)Math.Floor((now - staminaAt).TotalSeconds / Master.StaminaRecoverySeconds);
			if (periods > 0)
			{
				stamina = Math.Min(max, stamina + periods);
				staminaAt = (stamina >= max) ? now : staminaAt.AddSeconds(periods * Master.StaminaRecoverySeconds);
			}
			return stamina;
		}

		/// <summary>
		/// Takes num stamina; false (nothing taken) when there is less.
		/// </summary>
		public bool SpendStamina(DateTime now, int num)
		{
			if (Stamina(now) < num)
			{
				return false;
			}
			stamina -= num;
			return true;
		}

		public void FillStamina(DateTime now)
		{
			stamina = Master.StaminaMax(status.level);
			staminaAt = now;
		}
	}
}
