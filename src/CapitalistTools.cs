/*
 * Keeps the game's saved values, each as a text file of its own under
 * Application.persistentDataPath, and formats money. SaveFile does the file work and returns a
 * given default when a file is missing. MoneyTools, MenuTools, TimeTools and States only fix the
 * file name and that default for each value. MoneyTools also writes large amounts as a few digits
 * and a scale name. LoadScales must run before any amount of a million or more is formatted, since
 * scales stays null until then.
 */
using System;
using System.IO;
using System.Text.Json;
using BigNumber;
using UnityEngine;

namespace CapitalistTools
{
    /// <summary>Each saved value is a file of its own under Application.persistentDataPath.</summary>
    static class SaveFile
    {
        /// <summary>
        /// The state classes keep their data in public fields, which System.Text.Json skips unless
        /// IncludeFields is set.
        /// </summary>
        static readonly JsonSerializerOptions fields = new JsonSerializerOptions { IncludeFields = true };

        static string PathOf(string key) => Path.Combine(Application.persistentDataPath, key);

        /// <summary>
        /// A file that exists is returned as it is, even when it is empty.
        /// </summary>
        public static string Read(string key, string unsaved) => File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : unsaved;

        public static void Write(string key, object value)
        {
            // A key joined with a folder, as the states use, sits in a subfolder, which is created
            // here before the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value.ToString());
        }

        public static StdBigNumber ReadNumber(string key, string unsaved = "0") => new StdBigNumber(Read(key, unsaved));

        /// <summary>
        /// With no saved time, the current ticks are parsed instead, so the time read is now.
        /// </summary>
        public static DateTime ReadTime(string key) => new DateTime(long.Parse(Read(key, DateTime.Now.Ticks.ToString())));

        public static T ReadState<T>(string folder, string name) where T : class
        {
            // Null stands for no file, so an unsaved state reads as null rather than as defaults.
            string json = Read(Path.Combine(folder, name + ".json"), null);
            return json == null ? null : JsonSerializer.Deserialize<T>(json, fields);
        }

        public static void WriteState(string folder, string name, object state) =>
            Write(Path.Combine(folder, name + ".json"), JsonSerializer.Serialize(state, state.GetType(), fields));
    }

    public static class MoneyTools
    {
        static string[] scales;

        /// <summary>The names of the scales from a million up, a line each in Resources/Scales.txt.</summary>
        public static void LoadScales() =>
            scales = Resources.Load<TextAsset>("Scales").text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>
        /// An unsaved balance starts at 1, not 0.
        /// </summary>
        public static StdBigNumber LoadMoney() => SaveFile.ReadNumber("Money", "1");
        public static void SaveMoney(StdBigNumber money) => SaveFile.Write("Money", money);

        /// <summary>Whole digits below a million, else the digits before the scale and two decimals: 1234567 is "1.23".</summary>
        public static string GetFormatedMoneyText(StdBigNumber money)
        {
            string digits = money.ToString();
            int scale = Scale(digits);
            if (scale < 0) return digits;
            // Gives the digits before the point. 1234567 has 7 digits and scale 0, so 7 - 6 = 1
            // and the text is "1.23". 12345678901 has 11 digits and scale 1, so 11 - 9 = 2 and the
            // text is "12.34". Past the last named scale, the scale stays capped and the part
            // before the point grows.
            int whole = digits.Length - 3 * (scale + 2);
            return digits.Substring(0, whole) + "." + digits.Substring(whole, 2);
        }

        /// <summary>"" below a million, else a space and the scale's name: " Million".</summary>
        public static string GetScaleName(StdBigNumber money)
        {
            int scale = Scale(money.ToString());
            // Uses the same capped scale as the digits, so the number and the name agree.
            return scale < 0 ? "" : " " + scales[scale];
        }

        // -1 below a million, 0 for millions, 1 for billions, ... up to the last scale named.
        static int Scale(string digits) => digits.Length < 7 ? -1 : Math.Min((digits.Length - 7) / 3, scales.Length - 1);
    }

    public static class MenuTools
    {
        public static StdBigNumber LoadMoney() => SaveFile.ReadNumber("TotalMoney");
        public static void SaveMoney(StdBigNumber money) => SaveFile.Write("TotalMoney", money);
        public static StdBigNumber LoadSessionMoney() => SaveFile.ReadNumber("SessionMoney");
        public static void SaveSessionMoney(StdBigNumber money) => SaveFile.Write("SessionMoney", money);
        /// <summary>
        /// The multiplyer defaults to 1; the other values here default to 0.
        /// </summary>
        public static StdBigNumber LoadMultiplyer() => SaveFile.ReadNumber("Multiplyer", "1");
        public static void SaveMultiplyer(StdBigNumber multiplyer) => SaveFile.Write("Multiplyer", multiplyer);
        public static StdBigNumber LoadBusinesses() => SaveFile.ReadNumber("Businesses");
        public static void SaveBusinesses(StdBigNumber businesses) => SaveFile.Write("Businesses", businesses);
        public static StdBigNumber LoadManagers() => SaveFile.ReadNumber("Managers");
        public static void SaveManagers(StdBigNumber managers) => SaveFile.Write("Managers", managers);
        public static StdBigNumber LoadCoins() => SaveFile.ReadNumber("Coins");
        public static void SaveCoins(StdBigNumber coins) => SaveFile.Write("Coins", coins);
        public static StdBigNumber LoadInvested() => SaveFile.ReadNumber("Invested");
        public static void SaveInvested(StdBigNumber investors) => SaveFile.Write("Invested", investors);
    }

    public static class TimeTools
    {
        /// <summary>
        /// Ticks are written as their digits, which ReadTime parses back.
        /// </summary>
        public static void SaveTime() => SaveFile.Write("Time", DateTime.Now.Ticks);

        /// <summary>Seconds since the last SaveTime; 0 when there is none.</summary>
        public static double TimeAway() => (DateTime.Now - SaveFile.ReadTime("Time")).TotalSeconds;

        /// <summary>When the 2x boost ends.</summary>
        public static void SaveTime2(DateTime end) => SaveFile.Write("Time2", end.Ticks);

        /// <summary>When the 2x boost ends; now, so already over, when unsaved.</summary>
        public static DateTime LoadTime2() => SaveFile.ReadTime("Time2");
    }

    /// <summary>The states of businesses, managers and upgrades, in the folders that GameManager.Reset deletes.</summary>
    public static class States
    {
        /// <summary>
        /// A business with no save gives null, while managers and upgrades get a fresh state.
        /// </summary>
        public static BusinessState LoadBusinessState(string name) => SaveFile.ReadState<BusinessState>("BusinessStates", name);
        public static void SaveBusinessState(string name, BusinessState state) => SaveFile.WriteState("BusinessStates", name, state);
        public static ManagerState LoadManagerState(string name) => SaveFile.ReadState<ManagerState>("ManagerStates", name) ?? new ManagerState();
        public static void SaveManagerState(string name, ManagerState state) => SaveFile.WriteState("ManagerStates", name, state);
        public static UpgradeState LoadUpgradeState(string name) => SaveFile.ReadState<UpgradeState>("UpgradeStates", name) ?? new UpgradeState();
        public static void SaveUpgradeState(string name, UpgradeState state) => SaveFile.WriteState("UpgradeStates", name, state);
    }
}
