using System.Collections.Generic;
using System.Reflection;
using AutoSlaughter;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

public class Tests
{
    static IReadOnlyList<CampaignBehaviorBase> Start(GameType type)
    {
        CampaignGameStarter starter = new CampaignGameStarter();
        typeof(MBSubModuleBase).GetMethod("OnGameStart", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(new SlaughterHouse(), new object[] { new Game { GameType = type }, starter });
        return starter.CampaignBehaviors;
    }

    [Fact]
    public void StartAddsOneWorkerOnlyToACampaign()
    {
        Assert.IsType<slaughterWorker>(Assert.Single(Start(new Campaign())));
        Assert.Empty(Start(new GameType()));
    }
}
