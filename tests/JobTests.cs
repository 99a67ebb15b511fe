/*
 * Plays the idle game in the example scene through its text commands, one feature per test, and
 * checks both the printed screen and the live scene objects. Play sends each line to
 * Program.Launch or Program.Run and captures what they print. Saved writes a file under
 * persistentDataPath before a launch, so a test can start from a chosen save. The constructor
 * points persistentDataPath at a fresh temporary directory, so every test starts with an empty
 * save. Parallel runs are turned off for the assembly because Console output,
 * GameManager.instance, Engine.objects and Application.persistentDataPath are shared statics.
 */
using System;
using System.IO;
using System.Linq;
using BigNumber;
using CapitalistTools;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's jobs, typed into the scene of example/ as a player would, each under a save of its own.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each one gets its own empty temporary save
    /// folder.
    /// </summary>
    public JobTests() => Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;

    /// <summary>Plays the lines ("launch" starts the game) and returns what was printed.</summary>
    static string Play(params string[] lines)
    {
        // A new writer on each call means the returned text holds only what this call's lines
        // printed, not earlier output.
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var line in lines)
        {
            // Any line other than "launch" goes to Program.Run, which takes command forms such as
            // "Name: Method", "wait", "key", "focus" and "ad".
            if (line == "launch") Program.Launch();
            else Program.Run(line);
        }
        return output.ToString();
    }

    /// <summary>
    /// Each save key becomes a file named after the key. Keys with a folder, such as
    /// "UpgradeStates/...", need that folder to exist first.
    /// </summary>
    static void Saved(string key, object value) => File.WriteAllText(Path.Combine(Application.persistentDataPath, key), value.ToString());
    /// <summary>
    /// The save holds the current time minus secondsAgo, as DateTime ticks. For example, 10.5 makes
    /// the game read the player as away for 10.5 seconds.
    /// </summary>
    static void AwaySince(double secondsAgo) => Saved("Time", DateTime.Now.AddSeconds(-secondsAgo).Ticks);
    /// <summary>
    /// First throws if no object has that name, so a missing object fails the test instead of
    /// returning null.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// activeInHierarchy is false when a parent is inactive, so this means visible in the scene.
    /// </summary>
    static bool Shown(string name) => Find(name).activeInHierarchy;

    [Fact]
    public void LaunchShowsANewPlayersGame()
    {
        Play("launch");
        // The defaults for an empty save are $1 in money, none of the 32 businesses or managers,
        // multiplyer X1 and 0 coins.
        Assert.Equal(new[] { "$1", "0/32", "0/32", "X1", "0" }, new[] { "moneyText", "totalBusinesses", "totalManagers", "totalMultiplyer", "totalCoins" }.Select(Text));
        var forSale = GameManager.instance.storesContainer.children.Where(c => c.gameObject.activeSelf).Select(c => c.gameObject.name).ToList();
        Assert.Equal(32, forSale.Count);
        Assert.Equal(new[] { "Book Store For Sale", "Bakery For Sale" }, forSale.Take(2));
        Assert.Equal("Sports Centre For Sale", forSale.Last());
        Assert.Equal(32, GameManager.instance.ui.managersContainer.children.Count(c => c.gameObject.activeSelf));
        // Twenty upgrades are listed at the start, and the last one is "Upgrade 20".
        Assert.Equal("Upgrade 20", GameManager.instance.ui.upgradesContainer.children.Last().gameObject.name);
        Assert.Equal(20, GameManager.instance.ui.upgradesContainer.children.Count);
        Assert.False(Shown("newVersion"));
        Assert.True(FB.IsInitialized);
    }

    [Fact]
    public void NewVersionNoticeShowsForAReturningOwnerUntilClosed()
    {
        // Any saved business count shows the new-version notice on launch.
        Saved("Businesses", 2);
        Play("launch");
        Assert.True(Shown("newVersion"));
        // The notice stays hidden after the relaunch, so closing it is saved.
        Play("GameManager: NewVersionClose", "launch");
        Assert.False(Shown("newVersion"));
    }

    [Fact]
    public void BuyingNeedsThePrice()
    {
        string screen = Play("launch");
        Assert.Contains("Book Store For Sale: Buy Book Store for $1 [enabled]", screen);
        // A new game has $1 and the Bakery costs $13, so its Buy button starts disabled.
        Assert.Contains("Bakery For Sale: Buy Bakery for $13 [disabled]", screen);

        // Running Buy on a business the player can't afford changes nothing: money stays $1 and
        // nothing about the Bakery is printed.
        screen = Play("Bakery: Buy");
        Assert.Equal("$1", Text("moneyText"));
        Assert.DoesNotContain("Bakery", screen);

        screen = Play("Book Store: Buy");
        // In the printed screen, "+" marks an object that appeared and "-" marks one that went
        // away.
        Assert.Contains("+ Book Store: ", screen);
        Assert.Contains("- Book Store For Sale", screen);
        Assert.Equal("$0", Text("moneyText"));
        Assert.Equal("1/32", Text("totalBusinesses"));

        // Adding money updates the button's state at once, without running another command.
        GameManager.instance.AddMoney(13);
        Assert.True(Find("Bakery For Sale").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ACyclePaysRevenueTimesMultiplyerWhenItEnds()
    {
        Saved("Multiplyer", 3);
        // The Book Store pays 1 per cycle and Multiplyer is 3. Halfway through the cycle nothing
        // has been paid yet.
        Play("launch", "Book Store: Buy", "Book Store: Work", "wait 0.5");
        Assert.Equal("$0", Text("moneyText"));
        Play("wait 0.5");
        Assert.Equal("$3", Text("moneyText"));
        Assert.Equal("3", GameManager.instance.totalMoney.ToString());
        Assert.Equal("3", GameManager.instance.sessionMoney.ToString());
        // Without a manager the cycle runs only once per Work, so more waiting adds nothing.
        Play("wait 2");
        Assert.Equal("$3", Text("moneyText"));
    }

    [Fact]
    public void AHiredManagerRunsHisBusinessAfterARestartToo()
    {
        Saved("Money", 11);
        // $11 minus the $1 Book Store leaves $10. Hiring the Bakery Manager changes nothing, since
        // the Bakery isn't owned.
        Play("launch", "Book Store: Buy", "Bakery Manager: Hire");
        Assert.Equal("$10", Text("moneyText"));

        // The $10 manager takes the money to $0. Three one-second cycles then run on their own,
        // giving $3.
        Play("Book Store Manager: Hire", "wait 3");
        Assert.Equal("1/32", Text("totalManagers"));
        Assert.False(Shown("Book Store Manager"));
        Assert.Equal("$3", Text("moneyText"));

        // After saving with Escape and relaunching, the manager's business keeps cycling: $3 plus
        // one cycle is $4.
        Play("key Escape", "launch", "wait 1");
        Assert.Equal("$4", Text("moneyText"));
    }

    [Fact]
    public void AnUpgradeMultipliesItsBusinessAndShowsTheNextOne()
    {
        Saved("Money", 51);
        // Upgrade 02 is still shown after the buy attempt, so it wasn't bought yet.
        string screen = Play("launch", "Book Store: Buy", "Upgrade 02: Buy");
        Assert.True(Shown("Upgrade 02"));

        screen = Play("Upgrade 01: Buy");
        Assert.Contains("- Upgrade 01", screen);
        // Buying an upgrade brings in a later one, here Upgrade 21.
        Assert.Contains("+ Upgrade 21: Pizza Parlour x3", screen);
        Play("Book Store: Work", "wait 1");
        // One cycle now pays $3, the Book Store's $1 tripled by Upgrade 01.
        Assert.Equal("$3", Text("moneyText"));
    }

    [Fact]
    public void BuyingTheLastUpgradeShowsNoNext()
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "UpgradeStates"));
        // Each upgrade file with isUnlocked true counts as bought on launch.
        foreach (var bought in new[] { "01", "02", "03", "04" }) Saved("UpgradeStates/Upgrade " + bought + ".json", "{\"isUnlocked\":true}");
        Saved("Money", 10000000);
        Play("launch");
        // With four upgrades bought, the list runs four further and ends at Upgrade 24.
        Assert.Equal("Upgrade 24", GameManager.instance.ui.upgradesContainer.children.Last().gameObject.name);

        string screen = Play("Upgrade 05: Buy");
        Assert.Contains("- Upgrade 05", screen);
        Assert.DoesNotContain("Not done", screen);
    }

    [Fact]
    public void OfflineEarningsArePaidOnceOrTwiceAfterAnAd()
    {
        // The money covers the $169 Coffee Shop and its $1690 manager exactly, so the test starts
        // the away time at $0.
        Saved("Money", 169 + 1690);
        Play("launch", "Coffee Shop: Buy", "Coffee Shop Manager: Hire", "focus off");
        AwaySince(10.5);
        Play("focus on");
        Assert.Equal("While you were away you earned $126", Text("startUpText"));
        Play("GameManager: CloseStartUpScreen");
        Assert.False(Shown("startUpScreen"));
        // The $126 earned while away is paid once, when the start-up screen is closed.
        Assert.Equal("126", GameManager.money.ToString());

        Play("focus off");
        AwaySince(10.5);
        Play("focus on", "GameManager: ShowRewardedAd3", "ad Finished");
        Assert.False(Shown("startUpScreen"));
        // Finishing the ad pays the away earnings twice: 126 + 2 × 126 = 378.
        Assert.Equal("378", GameManager.money.ToString());

        Play("focus off");
        AwaySince(10.5);
        // After a skipped ad, closing the loading and start-up screens and then leaving and
        // returning must not show the start-up screen again.
        Play("focus on", "GameManager: ShowRewardedAd3", "ad Skipped", "GameManager: CloseLoading", "GameManager: CloseStartUpScreen", "focus off", "focus on");
        Assert.False(Shown("startUpScreen"));
    }

    [Fact]
    public void ACoinAdGivesACoinWhenFinished()
    {
        // Only a finished ad gives the coin. A skip or a failure only changes the loading text.
        Play("launch", "GameManager: Instant2X", "ad Skipped");
        Assert.Equal("Ad was skipped, we can give you a coin for skipping the video.", Text("loadingText"));
        Play("GameManager: CloseLoading", "GameManager: Instant2X", "ad Failed");
        Assert.StartsWith("Opps", Text("loadingText"));
        Play("GameManager: CloseLoading", "GameManager: Instant2X", "ad Finished");
        Assert.False(Shown("loadingScreen"));
        Assert.Equal("1", Text("totalCoins"));
    }

    [Fact]
    public void TheBoostAdDoublesEarningsUntilItEnds()
    {
        Play("launch", "GameManager: Watch");
        Assert.True(Shown("watchVidScreen"));
        // useCoins stays hidden here, with a new player's 0 coins.
        Assert.False(Shown("useCoins"));
        Play("GameManager: CloseWatch", "GameManager: NewWatch Open", "GameManager: NewWatch Close");
        Assert.False(Shown("watchVidScreen") || Shown("newWatchGO"));

        // With the boost active, one Book Store cycle pays $2 instead of $1.
        Play("Book Store: Buy", "GameManager: NewWatch Open", "GameManager: NewWatch Watch", "ad Finished", "Book Store: Work", "wait 1");
        Assert.StartsWith("04:59:", Text("watchTimerText"));
        Assert.Equal("$2", Text("moneyText"));

        Play("key Escape");
        // Time2 is written as one second ago, and after the relaunch the boost timer reads
        // 00:00:00.
        Saved("Time2", DateTime.Now.AddSeconds(-1).Ticks);
        Play("launch", "Book Store: Work", "wait 1");
        Assert.Equal("00:00:00", Text("watchTimerText"));
        // The boost has ended, so the next cycle adds $1: 2 + 1 = 3.
        Assert.Equal("$3", Text("moneyText"));
    }

    [Fact]
    public void BrowsingMovesOneBusinessAndStopsAtTheEnds()
    {
        // Previous at the first business leaves move at 0.
        Play("launch", "GameManager: NextBusiness Previous");
        Assert.Equal(0, GameManager.instance.move);
        Play("GameManager: NextBusiness Next");
        Assert.Equal(("Book Store", "Coffee Shop"), (Text("previous"), Text("next")));
        Assert.Equal(-1.2883f, Find("scrollTest").transform.position.x, 4);
        // Thirty-one more Nexts would take move to 32, but it stops at 31, the last of the 32
        // businesses, and the Next control is hidden.
        for (int i = 0; i < 31; i++) Play("GameManager: NextBusiness Next");
        Assert.Equal(31, GameManager.instance.move);
        Assert.False(Shown("nextParent"));
        Assert.Equal("Large Powerplant", Text("previous"));
    }

    [Fact]
    public void ADayAheadCostsFortyCoinsAndPaysManagedBusinesses()
    {
        Saved("Money", 24);
        Saved("Coins", 39);
        // 24 − 1 − 13 − 10 leaves $0. With 39 coins the day ahead is refused, so coins and money
        // don't change.
        Play("launch", "Book Store: Buy", "Bakery: Buy", "Book Store Manager: Hire", "GameManager: ADayAhead");
        Assert.Equal("39", Text("totalCoins"));
        Assert.Equal("0", GameManager.money.ToString());

        GameManager.coins = 40;
        Play("GameManager: ADayAhead");
        Assert.Equal("0", Text("totalCoins"));
        // Forty coins are spent, and money rises by 86400. That equals 86400 one-second $1 cycles
        // of the managed Book Store.
        Assert.Equal("86400", GameManager.money.ToString());
    }

    [Fact]
    public void FreeInvestorsBanksTheWaitingOnesForTwentyCoins()
    {
        Play("launch", "GameManager: FreeInvestors");
        Assert.True(Shown("noInvestorsFYI"));
        Play("GameManager: CloseNoInvestersFYI");
        Assert.False(Shown("noInvestorsFYI"));

        Saved("Money", 169);
        // These lifetime totals give 5 waiting investors, as checked below.
        Saved("TotalMoney", 1000000000000);
        Saved("SessionMoney", 1000000000000);
        Saved("Coins", 40);
        Play("launch", "Coffee Shop: Buy", "GameManager: MyStats");
        Assert.True(Shown("playerInfoWindow"));
        Assert.Equal("Waiting Investors 5", Text("waitingInvestment").Replace('\n', ' '));
        Assert.StartsWith("$42 ", Text("Coffee Shop"));

        Play("GameManager: FreeInvestors", "GameManager: FreeInvestors", "GameManager: MyStats");
        // The first call spends 20 of the 40 coins. The second spends nothing, since no investors
        // are waiting.
        Assert.Equal("20", Text("totalCoins"));
        Assert.Equal("5", GameManager.instance.currentInvestors.ToString());
        Assert.Equal("Waiting Investors 0", Text("waitingInvestment").Replace('\n', ' '));
        // Banking the 5 investors raises the Coffee Shop's shown revenue from $42 to $46.
        Assert.StartsWith("$46 ", Text("Coffee Shop"));
    }

    [Fact]
    public void ResetWipesTheGameAndKeepsTheInvestors()
    {
        Play("launch", "GameManager: Reset 1", "GameManager: Reset 2");
        // Reset 2 with no investors opens the investor window along with its no-investors note.
        Assert.True(Shown("investorWindow") && Shown("noInvestors"));
        Play("GameManager: Reset 4", "GameManager: Reset 3");
        Assert.False(Shown("investorWindow") || Shown("noInvestors"));

        Saved("Money", 1000);
        Saved("TotalMoney", 1000000000000);
        Saved("SessionMoney", 1000000000000);
        Play("launch", "Book Store: Buy", "Book Store Manager: Hire", "Upgrade 01: Buy", "GameManager: MyStats", "GameManager: Reset 2");
        // The reset brings money, businesses and managers back to a new game's values.
        Assert.Equal(new[] { "$1", "0/32", "0/32" }, new[] { "moneyText", "totalBusinesses", "totalManagers" }.Select(Text));
        Assert.True(Shown("Book Store For Sale") && Shown("Book Store Manager") && Shown("Upgrade 01"));
        Assert.Equal("5", GameManager.instance.currentInvestors.ToString());
        // The investors and the lifetime total money carry over through the reset.
        Assert.Equal("1000000000000", GameManager.instance.totalMoney.ToString());
    }

    [Fact]
    public void AllWebsitesMultipliesEveryOwnedBusiness()
    {
        Play("launch", "Book Store: Buy", "GameManager: AllWebsites 2", "Book Store: Work", "wait 1");
        Assert.Equal("$2", Text("moneyText"));
    }

    [Fact]
    public void SharingGivesOneMultiplyerOnceAndPausesTheGame()
    {
        // Sharing twice still gives only X2. The printed text shows the game paused, and the time
        // scale is back to 1 once the commands are done.
        string shared = Play("launch", "GameManager: Share", "GameManager: Share");
        Assert.Contains("game time scale 0", shared);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("X2", Text("totalMultiplyer"));
    }

    [Fact]
    public void LinksOpenTheirPages()
    {
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.idlegame", Play("launch", "GameManager: RateGame"));
        Assert.Contains("OpenURL https://www.facebook.com/", Play("GameManager: LikeUs"));
        // With an empty URL, RateGame opens no page.
        GameManager.instance.rateGameUrl = "";
        Assert.DoesNotContain("OpenURL", Play("GameManager: RateGame"));
    }

    [Fact]
    public void EscapeSavesAndALaunchRestoresTheGame()
    {
        Saved("Money", 61);
        Play("launch", "GameManager: Instant2X", "ad Finished", "GameManager: Share", "Book Store: Buy", "Book Store Manager: Hire", "Upgrade 01: Buy", "key Escape");
        // Escape saves the game and sets the engine's quit flag.
        Assert.True(Engine.quit);

        Play("launch");
        Assert.Equal(new[] { "$0", "1/32", "1/32", "X2", "1" }, new[] { "moneyText", "totalBusinesses", "totalManagers", "totalMultiplyer", "totalCoins" }.Select(Text));
        // After the relaunch the Book Store shows as managed, and the bought Upgrade 01 is not
        // recreated.
        Assert.Equal("$3 every 1s (managed)", Text("Book Store"));
        Assert.DoesNotContain(Engine.objects, o => o.name == "Upgrade 01");
    }

    [Theory]
    [InlineData("999999", "999999", "")]
    [InlineData("1234567", "1.23", " Million")]
    [InlineData("12345678901234", "12.34", " Trillion")]
    public void MoneyTextShowsTheScale(string money, string text, string scale)
    {
        MoneyTools.LoadScales();
        // The amount is cut to two decimals, not rounded: 12345678901234 is 12.345… trillion and
        // shows "12.34". Below a million it is shown in full with no scale name.
        Assert.Equal(text, MoneyTools.GetFormatedMoneyText(new StdBigNumber(money)));
        Assert.Equal(scale, MoneyTools.GetScaleName(new StdBigNumber(money)));
    }
}
