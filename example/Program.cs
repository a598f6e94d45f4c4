/*
 * Loads a game module from the SubModule.xml beside the executable, fills the main hero's party
 * inventory from the command line, and simulates one day. The submodule is created by reflection
 * and its protected OnGameStart is called with a campaign game. The behaviors it adds then
 * register their events, and the roster is printed before and after the daily tick event fires
 * once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Example.exe NAME:TYPE:MEATCOUNT:AMOUNT ...");
            return 1;
        }
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Only the first SubModule element is used; a missing DLLName or SubModuleClassType
        // element throws.
        XElement sub = XDocument.Load(Path.Combine(dir, "SubModule.xml")).Descendants("SubModule").First();
        Assembly dll = Assembly.LoadFrom(Path.Combine(dir, sub.Element("DLLName").Attribute("value").Value));
        object module = Activator.CreateInstance(dll.GetType(sub.Element("SubModuleClassType").Attribute("value").Value));

        Hero.MainHero = new Hero();
        ItemRoster roster = Hero.MainHero.PartyBelongedTo.ItemRoster;
        // For example, "Sheep:Animal:2:5" adds 5 of a new item with meat count 2. Fewer than four
        // parts throws, and the type must name an enum member exactly.
        foreach (string[] p in args.Select(a => a.Split(':')))
            roster.AddToCounts(new ItemObject
            {
                Name = new TextObject(p[0]),
                ItemType = (ItemObject.ItemTypeEnum)Enum.Parse(typeof(ItemObject.ItemTypeEnum), p[1]),
                HorseComponent = new HorseComponent { MeatCount = int.Parse(p[2]) }
            }, int.Parse(p[3]));

        CampaignGameStarter starter = new CampaignGameStarter();
        // OnGameStart is protected internal, so it has to be found with NonPublic binding flags.
        typeof(MBSubModuleBase).GetMethod("OnGameStart", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(module, new object[] { new Game { GameType = new Campaign() }, starter });
        // Without this step no behavior listens, and the tick below changes nothing.
        foreach (CampaignBehaviorBase behavior in starter.CampaignBehaviors) behavior.RegisterEvents();

        Print("Before the day:", roster);
        CampaignEvents.DailyTickEvent.Invoke();
        Print("After the day:", roster);
        return 0;
    }

    static void Print(string title, ItemRoster roster)
    {
        Console.WriteLine(title);
        for (int i = 0; i < roster.Count; i++)
            Console.WriteLine(roster.GetItemAtIndex(i).Name + " x" + roster.GetItemNumber(roster.GetItemAtIndex(i)));
    }
}
