/*
 * The service's own state (set by whoever runs the stand-in, e.g. a test): maintenance and a
 * forced update close the API to every caller; a banned player gets ERR_BAN_USER, a resigned one
 * ERR_RESIGNED_USER where the client asks whether it may play (the asset version request at start-up).
 */
using System.Text.Json.Serialization;
using App.Network;

namespace GameServer
{
	public partial class State
	{
		/// <summary>
		/// The service is down for maintenance: every API call answers ERR_MAINTENANCE.
		/// </summary>
		public bool Maintenance;

		/// <summary>
		/// A new app version is out and required: every API call answers ERR_UPDATE_FORCE.
		/// </summary>
		public bool UpdateForce;

		/// <summary>
		/// The error every API call answers while the service is closed (None while it is open).
		/// </summary>
		public Error ServiceError()
		{
			if (Maintenance)
			{
				return Error.ERR_MAINTENANCE;
			}
			if (UpdateForce)
			{
				return Error.ERR_UPDATE_FORCE;
			}
			return Error.None;
		}
	}

	public partial class Player
	{
		/// <summary>
		/// The player is banned from the game.
		/// </summary>
		[JsonIgnore] public bool banned;

		/// <summary>
		/// The player has resigned from the game.
		/// </summary>
		[JsonIgnore] public bool resigned;
	}
}
