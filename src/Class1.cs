using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using System.Configuration;
using Game = TaleWorlds.Core.Game;

namespace AutoSlaughter
{
    public class SlaughterHouse : MBSubModuleBase
    {
        protected override void OnGameStart(Game game, IGameStarter gameStarter)
        {
            if (game.GameType is Campaign)
            {
                CampaignGameStarter campaignStarter = (CampaignGameStarter)gameStarter;
                // The behaviour is only added for campaign games, so the daily tick never runs in
                // other game types.
                campaignStarter.AddBehavior(new slaughterWorker());
            }
            base.BeginGameStart(game);
        }
    }

    public class slaughterWorker : CampaignBehaviorBase
    {
        //-----------------
        //Data Storage
        //-----------------
        public override void SyncData(IDataStore dataStore)
        {
        }

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, () =>
            {
                //0: get current player inventory
                if (Hero.MainHero.PartyBelongedTo == null) return;
                ItemRoster roster = Hero.MainHero.PartyBelongedTo.ItemRoster;

                //1: read config EVERY DAY
                string slaughterAll = ReadConfigValue("AutoSlaughterAllAnimals", "True");
                // The list is matched by substring on the upper-cased item name, so separators and
                // spacing don't matter, but any name contained in the text counts as a match.
                string slaughterOnly = ReadConfigValue("SlaughterOnlyTheseAnimals", "Cow, Sheep, Hog");

                //2: look through player inventory item by item
                for (int z = 0; z < roster.Count; z++)
                {
                    ItemObject o = roster.GetItemAtIndex(z);

                    //3a: is addressed item an animal (horse component)?
                    if (o.HorseComponent != null) {

                        //3b: addressed item is an animal - are we slaughtering all animals or just a list of animals?
                        if (slaughterAll.ToUpper() == "TRUE")
                        {
                            //3c: Auto slaughter all animals - is the item an animal (itemtypenum.animal)?
                            if (o.ItemType == ItemObject.ItemTypeEnum.Animal)
                            {
                                slaughterItem(o, roster);
                                // slaughterItem removes the animal's row through RemoveZeroCounts,
                                // so the next item shifts down into index z; stepping back makes
                                // the loop visit it instead of skipping it.
                                z--;
                            }
                        }
                        else
                        {
                            //3c: Auto slaughter only a list of animals - is the addressed animal's name in my list?
                            if (slaughterOnly.ToUpper().Contains(o.Name.ToString().ToUpper()))
                            {
                                slaughterItem(o, roster);
                                // Same index step-back as above: the removed row lets the
                                // following item slide into slot z.
                                z--;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Converts every unit of obj in the roster at once: 5 animals with MeatCount 3 become 15
        /// meat, and the animal row is dropped.
        /// </summary>
        public void slaughterItem(ItemObject obj, ItemRoster r) 
        {
            //5: check to see whether we should show a message to the player
            string showMessage = ReadConfigValue("ShowTextMessageOnSlaughter", "True");
            // The placeholders are replaced literally; a custom message without them is shown
            // unchanged.
            string message = ReadConfigValue("TextMessageToShowOnSlaughter", "{ITEMCOUNT}x{ITEMNAME} slaughtered for {MEATCOUNT}");

            //6: get the amount of meat an 'obj' gives
            int meat = obj.HorseComponent.MeatCount;

            //7: how many of obj are we going to slaughter?
            int itemcount = r.GetItemNumber(obj);

            //remove item
            r.AddToCounts(obj, -1 * itemcount);

            //add meat
            r.AddToCounts(DefaultItems.Meat, meat * itemcount);

            //remove all zero counts
            r.RemoveZeroCounts();

            //format chat message
            message = message.Replace("{ITEMCOUNT}", itemcount.ToString()).Replace("{ITEMNAME}", obj.Name.ToString()).Replace("{MEATCOUNT}", (meat * itemcount).ToString());

            //8: should the mod show the user that an animal is being slaughtered?
            if (showMessage.ToUpper() == "TRUE") InformationManager.DisplayMessage(new InformationMessage(message));

        }

        /// <summary>
        /// Returns an empty string when the key is absent or has no value; the caller treats that
        /// as "use the default".
        /// </summary>
        private string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (element != null)
            {
                string value = element.Value;
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens the config file beside the add-on's own assembly on every call, so edits take
        /// effect on the next daily tick without restarting.
        /// </summary>
        private string ReadConfigValue(string key, string defaultvalue)
        {

            Configuration configDLL = null;

            //start with defaults
            string finalAnswer = defaultvalue;

            //find out file path of config file
            string dllpath = this.GetType().Assembly.Location;

            // Failure to open the config is swallowed, leaving configDLL null and the default in
            // place.
            try
            {
                configDLL = ConfigurationManager.OpenExeConfiguration(dllpath);

            }
            catch (System.Exception) { }

            //make sure config file exists
            if (configDLL != null)
            {

                //try to read config value -> use it if it is set, otherwise keep the default
                string temp = GetAppSetting(configDLL, key);

                // A missing key, an empty value or a whitespace-only value all fall back to the
                // default.
                if (!string.IsNullOrWhiteSpace(temp)) { 
                    finalAnswer = temp;
                } else
                {
                    finalAnswer = defaultvalue;
                }

            }

            return finalAnswer;

        }
    }

}
