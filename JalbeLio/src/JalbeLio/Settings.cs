using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace JalbeLio
{
    /// <summary>
    /// User settings kept as JSON in Settings/settings.json under the working folder. Every Set
    /// writes the file at once; a failed write is handed to the callback given to the constructor.
    /// </summary>
    public class Settings
    {
        private readonly string filePath;
        private readonly Action<Exception> saveFailed;
        private SettingsData data;

        public Settings(Action<Exception> saveFailed = null)
            : this(Path.Combine(Directory.GetCurrentDirectory(), "Settings", "settings.json"), saveFailed)
        {
        }

        public Settings(string filePath, Action<Exception> saveFailed = null)
        {
            this.filePath = filePath;
            this.saveFailed = saveFailed;
        }

        /// <summary>
        /// Values are read from the file the first time they are needed after construction or
        /// Clear.
        /// </summary>
        private SettingsData Data
        {
            get
            {
                if (data == null)
                {
                    data = File.Exists(filePath)
                        ? JsonConvert.DeserializeObject<SettingsData>(File.ReadAllText(filePath)) ?? new SettingsData()
                        : new SettingsData();
                }
                return data;
            }
        }

        /// <summary>
        /// Drops the values held in memory; the next read loads them from the file again. Every
        /// Set has already written the file, so nothing saved is lost.
        /// </summary>
        public void Clear()
        {
            data = null;
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                saveFailed?.Invoke(ex);
            }
        }

        private void Set(Action<SettingsData> change)
        {
            change(Data);
            Save();
        }

        public string GetLineToken() => Data.LineToken;
        public void SetLineToken(string token) => Set(d => d.LineToken = token);

        // Each tier flag is true when that tier is left out of the notifications.
        public bool GetCrucibleTierUnknown() => Data.CrucibleTierUnknown;
        public void SetCrucibleTierUnknown(bool value) => Set(d => d.CrucibleTierUnknown = value);
        public bool GetCrucibleTierMap() => Data.CrucibleTierMap;
        public void SetCrucibleTierMap(bool value) => Set(d => d.CrucibleTierMap = value);
        public bool GetCrucibleTierOrib() => Data.CrucibleTierOrib;
        public void SetCrucibleTierOrib(bool value) => Set(d => d.CrucibleTierOrib = value);
        public bool GetCrucibleTierNova() => Data.CrucibleTierNova;
        public void SetCrucibleTierNova(bool value) => Set(d => d.CrucibleTierNova = value);
        public bool GetCrucibleTierStar() => Data.CrucibleTierStar;
        public void SetCrucibleTierStar(bool value) => Set(d => d.CrucibleTierStar = value);
        public bool GetCrucibleTierSovereign() => Data.CrucibleTierSovereign;
        public void SetCrucibleTierSovereign(bool value) => Set(d => d.CrucibleTierSovereign = value);
        public bool GetCrucibleTierAscended() => Data.CrucibleTierAscended;
        public void SetCrucibleTierAscended(bool value) => Set(d => d.CrucibleTierAscended = value);

        public GemSettings GetGemSettings() => Data.Gem;
        public void SetGemSettings(GemSettings gem) => Set(d => d.Gem = gem);

        public List<TradeSearchConfig> GetTradeSearches() => Data.TradeSearches;
        public void SetTradeSearches(List<TradeSearchConfig> searches) => Set(d => d.TradeSearches = searches);

        public PoeTradeCredentials GetTradeCredentials() => Data.TradeCredentials;
        public void SetTradeCredentials(PoeTradeCredentials credentials) => Set(d => d.TradeCredentials = credentials);

        private class SettingsData
        {
            public string LineToken = "";
            public bool CrucibleTierUnknown;
            public bool CrucibleTierMap;
            public bool CrucibleTierOrib;
            public bool CrucibleTierNova;
            public bool CrucibleTierStar;
            public bool CrucibleTierSovereign;
            public bool CrucibleTierAscended;
            public GemSettings Gem = new GemSettings();
            public List<TradeSearchConfig> TradeSearches = new List<TradeSearchConfig>();
            public PoeTradeCredentials TradeCredentials = new PoeTradeCredentials();
        }

        /// <summary>
        /// The choices of ChangeGemSettings: combo box indexes (0 is "no change"), the delay in
        /// milliseconds, the five Active boxes, manual mouse mode and the wheel click key.
        /// </summary>
        public class GemSettings
        {
            public int AltQ;
            public int AltA;
            public int AltZ;
            public int Modifier1;
            public int Modifier2;
            public int Modifier3;
            public int Delay;
            public bool[] Active = { true, true, true, true, true };
            public bool ManualMouse = true;
            public string WheelClick = "";
        }
    }
}
