// Stand-in for the game's assemblies (TaleWorlds.*), which can't be had here: only the members that
// the module, its example and its tests call.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        readonly string text;
        public TextObject(string text) { this.text = text; }
        public override string ToString() => text;
    }
}

namespace TaleWorlds.Core
{
    public class GameType { }
    public interface IGameStarter { }
    public class Game { public GameType GameType; }
    public class HorseComponent { public int MeatCount; }

    public class ItemObject
    {
        public enum ItemTypeEnum { Horse, Animal }
        public TextObject Name;
        public ItemTypeEnum ItemType;
        public HorseComponent HorseComponent;
    }

    public static class DefaultItems
    {
        public static readonly ItemObject Meat = new ItemObject { Name = new TextObject("Meat") };
    }

    public class InformationMessage
    {
        public readonly string Information;
        public InformationMessage(string information) { Information = information; }
    }

    public static class InformationManager
    {
        /// <summary>
        /// This stub writes to the console, unlike the game, which shows the message in its
        /// on-screen log.
        /// </summary>
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }

    public class ItemRoster
    {
        readonly List<ItemObject> items = new List<ItemObject>();
        readonly List<int> counts = new List<int>();
        public int Count => items.Count;
        public ItemObject GetItemAtIndex(int index) => items[index];

        public int GetItemNumber(ItemObject item)
        {
            int i = items.IndexOf(item);
            return i < 0 ? 0 : counts[i];
        }

        public void AddToCounts(ItemObject item, int number)
        {
            int i = items.IndexOf(item);
            if (i < 0) { items.Add(item); counts.Add(number); }
            else counts[i] += number;
        }

        public void RemoveZeroCounts()
        {
            for (int i = Count - 1; i >= 0; i--)
                if (counts[i] == 0) { items.RemoveAt(i); counts.RemoveAt(i); }
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject) { }
        public virtual void BeginGameStart(Game game) { }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType { }
    public interface IDataStore { }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();
        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignGameStarter : IGameStarter
    {
        readonly List<CampaignBehaviorBase> behaviors = new List<CampaignBehaviorBase>();
        public IReadOnlyList<CampaignBehaviorBase> CampaignBehaviors => behaviors;
        public void AddBehavior(CampaignBehaviorBase behavior) => behaviors.Add(behavior);
    }

    public class MbEvent
    {
        readonly List<Action> listeners = new List<Action>();
        /// <summary>
        /// This stub ignores the owner, unlike the game, which keeps it so listeners can be cleared
        /// per owner.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action action) => listeners.Add(action);
        public void Invoke() { foreach (Action listener in listeners) listener(); }
    }

    public static class CampaignEvents
    {
        public static readonly MbEvent DailyTickEvent = new MbEvent();
    }

    public class MobileParty { public readonly ItemRoster ItemRoster = new ItemRoster(); }

    public class Hero
    {
        public static Hero MainHero;
        public MobileParty PartyBelongedTo = new MobileParty();
    }
}
