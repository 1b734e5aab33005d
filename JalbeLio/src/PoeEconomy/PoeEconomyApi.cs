using System;
using System.Configuration;
using System.IO;

namespace PoeEconomy
{
    /// <summary>
    /// Where the economy data comes from: the configured game, its exchange-data address and the
    /// state file kept per game and league.
    /// </summary>
    public static class PoeEconomyApi
    {
        public const int Poe1ServerIndex = 0;
        public const int Poe2ServerIndex = 1;
        public const int Poe1TaiwanServerIndex = 2;

        /// <summary>
        /// The "PoeGame" setting of the program's configuration; Poe1 when it is missing.
        /// </summary>
        public static PoeGame GetConfiguredGame()
        {
            PoeGame game;
            return Enum.TryParse(ConfigurationManager.AppSettings["PoeGame"], true, out game) ? game : PoeGame.Poe1;
        }

        /// <summary>
        /// Settings/economy-{game}-{league}.json under the working folder.
        /// </summary>
        public static string GetStateFilePath(PoeGame game, string league)
        {
            string name = "economy-" + game + "-" + league;
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(invalid, '_');
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Settings", name + ".json");
        }

        /// <summary>
        /// The exchange data of one hour of a league, e.g.
        /// https://api.pathofexile.com/currency-exchange/pc/Standard/480000.
        /// </summary>
        public static string GetEconomyUrl(PoeGame game, string league, long hourId)
        {
            string realm = game == PoeGame.Poe2 ? "poe2" : game.IsTencent() ? "tencent" : "pc";
            return "https://api.pathofexile.com/currency-exchange/" + realm + "/" + Uri.EscapeDataString(league) + "/" + hourId;
        }
    }

    /// <summary>
    /// The base currency of each game.
    /// </summary>
    public static class PoeGameCatalog
    {
        public static PoeBaseCurrency GetBaseCurrency(PoeGame game)
        {
            return game == PoeGame.Poe2
                ? new PoeBaseCurrency { Id = "exalted", Name = "Exalted Orb" }
                : new PoeBaseCurrency { Id = "chaos", Name = "Chaos Orb" };
        }

        public static string GetBaseCurrencyShortName(PoeGame game)
        {
            return game == PoeGame.Poe2 ? "ex" : "c";
        }
    }
}
