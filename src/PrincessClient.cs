/*
 * Talks to a session server over HTTP and turns the selected clan battle timeline into a compact
 * UB schedule string. Every request blocks on .Result and builds its URL from the server root, the
 * assembly version string and ApiController.Session.SessionId, so the session id must be set
 * before any call. Config loads and saves replace or send the whole ClanBattleConfig, while
 * LoadSessionData copies only lap and order number into the existing Session.
 */
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Models.Battle;
using static PrincessStudioDefinition.Models.Battle.UnitCtrl;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System;

using Action = System.Action;
using System.Numerics;

using PrincessStudioDefinition.Models.Overlay.Enum;
using PrincessStudioDefinition.Utility;

namespace PrincessStudioDefinition
{
    public static class RpcManager
    {
        private static readonly HttpClient _client = new();
        private static readonly JsonSerializerOptions serializerOptions = new()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        static RpcManager()
        {
            // Sends the executing assembly version with every request made through the shared
            // client.
            _client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", $"PrincessStudio {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
        }

        /// <summary>
        /// One scheduled UB press. Depending points to an earlier press in the same integer frame,
        /// Frame holds the truncated time and Origin holds the exact time.
        /// </summary>
        class UbStatus
        {
            public UbStatus Depending { get; set; }
            public bool Pressed { get; set; }
            public int Frame { get; set; }
            public float Origin { get; set; }
        }

        /// <summary>
        /// Returns up to six per-slot lists of UB times from the selected timeline, or six empty
        /// lists when the selected index is out of range.
        /// </summary>
        private static List<List<float>> GetUbTimes()
        {
            int selected = BattleConfigurations.AutoUB_GUISelectedIndexValue.Get();
            List<GuildTimelineData> timeline = BattleConfigurations.TimeLineDataValues.Get();

            if (selected < 0 || selected >= timeline.Count)
            {
                return new List<List<float>>
                {
                    new(),
                    new(),
                    new(),
                    new(),
                    new(),
                    new(),
                };
            }

            return timeline[selected]
                .PlayerGroupData
                .UBExecTimeData
                .Take(6)
                .Select(t => t.ToList())
                .ToList();
        }

        /// <summary>
        /// Encodes the schedule as six lines of comma-separated ids, one per slot, followed by one
        /// "dependency,frame" line per id, with -1 when there is no dependency. Times with the same
        /// integer part share a frame, and within that frame each time depends on the largest
        /// earlier time strictly below it. Example: slot 0 has [10.2] and slot 1 has [10.5, 20.0].
        /// The output is 0, then 1,2, then four empty lines, then -1,10, 0,10 and -1,20.
        /// </summary>
        public static string GetUbList()
        {
            var slotQueues = GetUbTimes()
                .SelectMany((l, i) => l.Select(t => (t, i)))
                .GroupBy(g => (int)g.t)
                .OrderBy(g => g.Key)
                .SelectMany(g => g.OrderBy(t => t.t)
                .Aggregate(
                    new List<(UbStatus, int)>(),
                    (result, tuple) =>
                    {
                        // The group is sorted ascending, so the last entry with a smaller Origin
                        // is the nearest earlier one. The default tuple gives null when there is
                        // none, and equal times do not depend on each other.
                        var depending = result.LastOrDefault(r => r.Item1.Origin < tuple.t).Item1;
                        result.Add((new UbStatus
                        {
                            Depending = depending,
                            Frame = g.Key,
                            Origin = tuple.t,
                        }, tuple.i));
                        return result;
                    }))
                .GroupBy(t => t.Item2)
                .OrderBy(g => g.Key)
                .Select(g => (g.Key, new Queue<UbStatus>(g.Select(t => t.Item1).OrderBy(t => t.Frame))))
                .Aggregate(
                    new Queue<UbStatus>[6] {
                        new(),
                        new(),
                        new(),
                        new(),
                        new(),
                        new()
                    },
                    (arr, tuple) =>
                    {
                        // Slots with no times keep their empty queue, so the output always has six
                        // slot lines.
                        arr[tuple.Key] = tuple.Item2;
                        return arr;
                    }
                );

            var id = new List<UbStatus>();
            // Ids are assigned while the slot lines are enumerated, and Concat reads id only after
            // those six lines, so the dependency lines see the full list. IndexOf(null) yields -1.
            return string.Join('\n', slotQueues
                .Select(q => string.Join(',', q.Select(u => { id.Add(u); return id.Count - 1; })))
                .Concat(id.Select(s => $"{id.IndexOf(s.Depending)},{s.Frame}")));
        }

        public static void LoadConfig()
        {
            ApiController.Session.Config = ClanBattleConfig.Load(_client.GetStringAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/battlecfg").Result);
        }

        public static void LoadConfigOpp()
        {
            ApiController.Session.OpponentConfig = ClanBattleConfig.Load(_client.GetStringAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/battlecfg/opp").Result);
        }

        public static void SaveConfig()
        {
            // EnsureSuccessStatusCode throws on a non-2xx reply, and .Result surfaces that
            // exception wrapped in an AggregateException.
            _client.PostAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/battlecfg", new StringContent(JsonSerializer.Serialize(ApiController.Session.Config, serializerOptions))).Result.EnsureSuccessStatusCode();
        }

        public static void SaveConfigOpp()
        {
            _client.PostAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/battlecfg/opp", new StringContent(JsonSerializer.Serialize(ApiController.Session.OpponentConfig, serializerOptions))).Result.EnsureSuccessStatusCode();
        }

        public static void SetNextTimeSendAll()
        {
            _client.GetAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/session/sendall").Result.EnsureSuccessStatusCode();
        }

        public static void LoadSessionData()
        {
            // The default serializer options match property names case-sensitively.
            var sessionData = JsonSerializer.Deserialize<Session>(_client.GetStringAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/rpc/{ApiController.Session.SessionId}/session").Result);
            ApiController.Session.Lap = sessionData.Lap;
            ApiController.Session.OrderNum = sessionData.OrderNum;
        }

        public static string GetVersion()
        {
            return _client.GetStringAsync($"http://{BattleConfigurations._serverRoot}/{BattleConfigurations._asmVerString}/manifest/ver").Result;
        }
    }

    public class Session
    {
        public int Lap { get; set; }
        public int OrderNum { get; set; }
        public string SessionId { get; set; }
        public ClanBattleConfig Config { get; set; }
        public ClanBattleConfig OpponentConfig { get; set; }
    }
}
