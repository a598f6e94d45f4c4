/*
 * xUnit tests drive the AutoSlaughter module through the TaleWorlds classes of this program. A
 * static constructor starts one campaign and registers its behaviors once. Each test builds a
 * fresh main-hero party, edits the module's .config file, fires the daily tick and checks roster
 * counts or console output. Dispose writes back the config text read at type load after every
 * test. Parallel runs are off because the hero, the event and Console output are shared by the
 * whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AutoSlaughter;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests : IDisposable
{
    static readonly string Config = typeof(slaughterWorker).Assembly.Location + ".config";
    /// <summary>
    /// Dispose writes this snapshot back, which also recreates the file after the test that deletes
    /// it.
    /// </summary>
    static readonly string Shipped = File.ReadAllText(Config);
    /// <summary>
    /// Meat per head: Sheep 2, Cow 4, Goat 1; only Horse has the Horse type.
    /// </summary>
    static readonly ItemObject Sheep = Item("Sheep", 2), Cow = Item("Cow", 4), Goat = Item("Goat", 1), Horse = Item("Horse", 2, ItemObject.ItemTypeEnum.Horse);

    // One worker listens for the whole run: the daily tick event is static.
    static Tests() { foreach (CampaignBehaviorBase behavior in Start(new Campaign())) behavior.RegisterEvents(); }

    public void Dispose() => File.WriteAllText(Config, Shipped);

    static ItemObject Item(string name, int meat, ItemObject.ItemTypeEnum type = ItemObject.ItemTypeEnum.Animal) =>
        new ItemObject { Name = new TextObject(name), ItemType = type, HorseComponent = new HorseComponent { MeatCount = meat } };

    /// <summary>
    /// The behaviors returned here are never registered, so only the worker from the static
    /// constructor reacts to the tick.
    /// </summary>
    static IReadOnlyList<CampaignBehaviorBase> Start(GameType type)
    {
        CampaignGameStarter starter = new CampaignGameStarter();
        typeof(MBSubModuleBase).GetMethod("OnGameStart", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(new SlaughterHouse(), new object[] { new Game { GameType = type }, starter });
        return starter.CampaignBehaviors;
    }

    /// <summary>
    /// Single throws if the key is absent or repeated, and loading throws once the file is deleted.
    /// </summary>
    static void Set(string key, string value)
    {
        XDocument doc = XDocument.Load(Config);
        doc.Descendants("add").Single(e => (string)e.Attribute("key") == key).SetAttributeValue("value", value);
        doc.Save(Config);
    }

    /// <summary>
    /// A new Hero gives an empty roster, then 5 of each item.
    /// </summary>
    static ItemRoster Party(params ItemObject[] items)
    {
        Hero.MainHero = new Hero();
        foreach (ItemObject item in items) Hero.MainHero.PartyBelongedTo.ItemRoster.AddToCounts(item, 5);
        return Hero.MainHero.PartyBelongedTo.ItemRoster;
    }

    /// <summary>
    /// Console stays redirected afterwards; each call captures only its own output.
    /// </summary>
    static string Day()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        CampaignEvents.DailyTickEvent.Invoke();
        return log.ToString().Trim();
    }

    [Fact]
    public void StartAddsOneWorkerOnlyToACampaign()
    {
        Assert.IsType<slaughterWorker>(Assert.Single(Start(new Campaign())));
        Assert.Empty(Start(new GameType()));
    }

    [Fact]
    public void AllAnimalsSideBySideBecomeMeatAndMountsStay()
    {
        ItemRoster r = Party(DefaultItems.Meat, Sheep, Cow, Horse);
        Day();
        // 5 sheep × 2 = 10 meat and 5 cows × 4 = 20, added to the 5 meat already held: 35. The
        // horse keeps all 5.
        Assert.Equal(new[] { 0, 0, 5, 5 + 10 + 20 }, new[] { Sheep, Cow, Horse, DefaultItems.Meat }.Select(r.GetItemNumber));
        // A tick for a hero with no party must pass without throwing.
        Hero.MainHero.PartyBelongedTo = null;
        Day();
    }

    [Fact]
    public void OnlyListedAnimalsBecomeMeat()
    {
        Set("AutoSlaughterAllAnimals", "False");
        Set("SlaughterOnlyTheseAnimals", "cow, hog");
        ItemRoster r = Party(Sheep, Cow);
        Day();
        // Only "cow" matches a roster item, so 5 cows × 4 = 20 meat and the sheep stay.
        Assert.Equal(new[] { 5, 0, 20 }, new[] { Sheep, Cow, DefaultItems.Meat }.Select(r.GetItemNumber));
    }

    [Fact]
    public void MessageIsShownFilledInUnlessSwitchedOff()
    {
        Party(Sheep);
        // Default text: 5 sheep × 2 meat.
        Assert.Equal("5xSheep slaughtered for 10", Day());
        Set("TextMessageToShowOnSlaughter", "{ITEMNAME}: {MEATCOUNT} meat from {ITEMCOUNT}");
        Party(Sheep);
        Assert.Equal("Sheep: 10 meat from 5", Day());
        Set("ShowTextMessageOnSlaughter", "False");
        Party(Sheep);
        Assert.Equal("", Day());
    }

    [Fact]
    public void SettingsAreReadEveryDayAndBlankOrMissingMeansDefault()
    {
        Set("AutoSlaughterAllAnimals", "False");
        ItemRoster r = Party(Goat);
        Day();
        Assert.Equal(5, r.GetItemNumber(Goat));
        // A blank value counts as the default, so the goat is slaughtered on this second day.
        Set("AutoSlaughterAllAnimals", " ");
        Day();
        Assert.Equal(0, r.GetItemNumber(Goat));
        // With no config file at all, the defaults apply too.
        File.Delete(Config);
        r = Party(Goat);
        Day();
        Assert.Equal(0, r.GetItemNumber(Goat));
    }
}
