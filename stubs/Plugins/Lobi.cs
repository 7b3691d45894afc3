// Stand-in for the Lobi SDK (a sign-in and ranking service): one account for this device and ranking
// boards, kept in memory (LobiServer). Each call answers on a later frame with
// GameObject.Find(objectName).SendMessage(callback, json), as the SDK's bridge does.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	/// <summary>The service's state, which a host may seed with other players' scores.</summary>
	public static class LobiServer
	{
		public const string Self = "self";
		public static readonly Dictionary<string, string> names = new Dictionary<string, string>();
		/// <summary>Board id to player id to best (lowest) score.</summary>
		public static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		public static int presented;

		public static void Reset() { names.Clear(); boards.Clear(); presented = 0; }

		public static void Seed(string rankingId, string name, long score)
		{
			names[name] = name;
			Board(rankingId)[name] = score;
		}

		internal static Dictionary<string, long> Board(string id) => boards.TryGetValue(id, out var b) ? b : boards[id] = new Dictionary<string, long>();

		internal static void Answer(string objectName, string callback, object body)
		{
			string json = JsonSerializer.Serialize(body);
			Host.Later(() => GameObject.Find(objectName).SendMessage(callback, json));
		}
	}

	public static class LobiCoreBridge
	{
		public static bool IsReady() => LobiServer.names.ContainsKey(LobiServer.Self);
	}

	public static class LobiCoreAPIBridge
	{
		public static void SignupWithBaseName(string objectName, string callbackMethodName, string baseName)
		{
			LobiServer.names[LobiServer.Self] = baseName;
			LobiServer.Answer(objectName, callbackMethodName, new { result = new { user = new { name = baseName } } });
		}

		public static void UpdateUserName(string objectName, string callbackMethodName, string userName)
		{
			if (!LobiCoreBridge.IsReady()) { LobiServer.Answer(objectName, callbackMethodName, new { error = "no account" }); return; }
			LobiServer.names[LobiServer.Self] = userName;
			LobiServer.Answer(objectName, callbackMethodName, new { result = new { user = new { name = userName } } });
		}
	}

	public static class LobiRankingAPIBridge
	{
		public enum RankingRange { Today, ThisWeek, LastWeek, All }
		public enum RankingCursorOrigin { Top, Self }

		/// <summary>Answers result.orders (lowest score first, from the 1-based cursor) and result.self_order.</summary>
		public static void GetRanking(string objectName, string callbackMethodName, string rankingId, RankingRange range, RankingCursorOrigin origin, int cursor, int limit)
		{
			var ranked = LobiServer.Board(rankingId).OrderBy(e => e.Value).Select((e, i) => (id: e.Key, entry: new Dictionary<string, string>
				{ ["name"] = LobiServer.names[e.Key], ["rank"] = (i + 1).ToString(), ["score"] = e.Value.ToString() })).ToList();
			int start = origin == RankingCursorOrigin.Self ? ranked.FindIndex(e => e.id == LobiServer.Self) + cursor - 1 : cursor - 1;
			var orders = ranked.Skip(System.Math.Max(0, start)).Take(limit).Select(e => e.entry);
			var self = ranked.Where(e => e.id == LobiServer.Self).Select(e => e.entry).FirstOrDefault() ?? new Dictionary<string, string>();
			LobiServer.Answer(objectName, callbackMethodName, new { result = new { orders, self_order = self } });
		}

		/// <summary>Keeps the player's best (lowest) score on the board.</summary>
		public static void SendRanking(string objectName, string callbackMethodName, string rankingId, long score)
		{
			if (!LobiCoreBridge.IsReady()) { LobiServer.Answer(objectName, callbackMethodName, new { error = "no account" }); return; }
			var board = LobiServer.Board(rankingId);
			board[LobiServer.Self] = board.TryGetValue(LobiServer.Self, out var best) ? System.Math.Min(best, score) : score;
			LobiServer.Answer(objectName, callbackMethodName, new { result = new { score } });
		}
	}

	public static class LobiRankingBridge
	{
		/// <summary>The SDK's ranking screen: nothing is shown here; the request is counted.</summary>
		public static void PresentRanking() { LobiServer.presented++; }
	}
}
