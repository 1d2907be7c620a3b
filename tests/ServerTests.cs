/*
 * Drives the RPC layer through the one shared ApiController.Session: saving and loading both
 * configs, loading session data, and building the auto union-burst list from the configured
 * timeline.
 */
using PrincessStudioDefinition;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Controllers;
using PrincessStudioDefinition.Models;
using Xunit;

namespace Tests;

[Collection("Host")]
public class ServerTests
{
    [Fact]
    public void ServerCalls()
    {
        var session = ApiController.Session;
        // A fresh session id means no saved files exist yet, so both loads below must fail.
        session.SessionId = Guid.NewGuid().ToString("N");
        Assert.Equal(Host.Version, RpcManager.GetVersion());
        Assert.Throws<AggregateException>(RpcManager.LoadConfig);
        Assert.Throws<AggregateException>(RpcManager.LoadSessionData);

        session.Config = new ClanBattleConfig { Lap = 17 };
        session.Config.Decks[2] = new Deck(2, 100201, 100101, 0, 0, 0);
        session.Config.Characters[0].level = 120;
        session.OpponentConfig = new ClanBattleConfig { Lap = 3 };
        RpcManager.SaveConfig();
        RpcManager.SaveConfigOpp();
        // Clearing both configs forces the loads to restore them from what was saved.
        session.Config = session.OpponentConfig = null;
        RpcManager.LoadConfig();
        RpcManager.LoadConfigOpp();
        Assert.Equal(17, session.Config.Lap);
        Assert.Equal((100201, 100101), (session.Config.Decks[2].unit_id_1, session.Config.Decks[2].unit_id_2));
        // Only the first character was edited, so its 120 survives and the others keep 157.
        Assert.Equal(new long[] { 120, 157, 157 }, session.Config.Characters.Select(c => c.level));
        Assert.Equal(3, session.OpponentConfig.Lap);

        var (id, own, opp) = (session.SessionId, session.Config, session.OpponentConfig);
        RpcManager.LoadSessionData();
        Assert.Equal((17, Host.OrderNum), (session.Lap, session.OrderNum));
        // LoadSessionData copies lap and order number but keeps the same session id and config
        // objects.
        Assert.Equal((id, own, opp), (session.SessionId, session.Config, session.OpponentConfig));
        RpcManager.SetNextTimeSendAll();
    }

    [Fact]
    public void AutoUbListFromTheSelectedTimeline()
    {
        const string timeline = "TimeLineData = [{\"PlayerGroupData\":{\"UBExecTimeData\":[[12.3],[],[12.1],[],[],[]]}}]";
        Host.Configure(autoUb: timeline + "\nSelectedIndex = 0");
        // The first six lines give each unit slot its indices into the trailing entry lines, and
        // times lose their fraction, so 12.3 and 12.1 both appear as 12.
        Assert.Equal("0\n\n1\n\n\n\n1,12\n-1,12", RpcManager.GetUbList());
        Host.Configure(autoUb: timeline + "\nSelectedIndex = 1");
        // An index with no matching timeline yields six empty lines.
        Assert.Equal("\n\n\n\n\n", RpcManager.GetUbList());
        // Without a SelectedIndex line, the first timeline is used.
        Host.Configure(autoUb: "TimeLineData = [{\"PlayerGroupData\":{\"UBExecTimeData\":[[30.5,12.5],[12.5],[],[],[],[]]}}]");
        Assert.Equal("0,1\n2\n\n\n\n\n-1,12\n-1,30\n-1,12", RpcManager.GetUbList());
        Host.Configure();
    }
}
