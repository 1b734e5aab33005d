using System;
using System.Configuration;

namespace PoeEconomy
{
    /// <summary>
    /// Where the economy data comes from: the configured game, its exchange-data address and the
    /// state file kept per game and league.
    /// </summary>
    public static class PoeEconomyApi
    {
        /// <summary>
        /// The "PoeGame" setting of the program's configuration; Poe1 when it is missing.
        /// </summary>
        public static PoeGame GetConfiguredGame()
        {
            PoeGame game;
            return Enum.TryParse(ConfigurationManager.AppSettings["PoeGame"], true, out game) ? game : PoeGame.Poe1;
        }
    }
}
