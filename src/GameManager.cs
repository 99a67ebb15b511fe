/*
 * Runs the main game scene as a singleton MonoBehaviour: Awake loads saved money, counters,
 * business, manager and upgrade state from disk and builds the UI, and Save writes the same values
 * back when focus is lost or the app quits. Money moves through the static money field, with
 * AddMoney and LoseMoney updating it and raising onMoneyChanged. Offline earnings are gathered
 * into newEarnedOffline by BackFromPause and paid out by the start-up screen, either plain or
 * doubled after a rewarded ad. A timed 2x boost, coin purchases, Facebook sharing and a prestige
 * reset that converts lifetime earnings into investors complete the flow.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BigNumber;
using CapitalistTools;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;
using Facebook.Unity;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Index of the business page currently shown by NextBusiness, kept between 0 and 31.
    /// </summary>
    public int move;
    public GameObject nextParent;
    public GameObject previousParent;
    public GameObject swipe;
    public Text next;
    public Text previous;
    public GameObject scrollTest;
    public RectTransform storesContainer;
    /// <summary>
    /// Set in Awake, so other scripts can reach it only after this object has awoken; a second
    /// GameManager would overwrite it.
    /// </summary>
    public static GameManager instance;
    public string rateGameUrl;

    private void Awake()
    {
        // The Facebook SDK is initialised only once per process; on a later scene load, such as
        // after Reset, it is already up and only the app activation is logged.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
        //singleton
        GameManager.instance = this;

        //load scales from file
        MoneyTools.LoadScales();

        //load money from last save
        GameManager.money = MoneyTools.LoadMoney();

        //Load current total money
        this.totalMoney = MenuTools.LoadMoney();

        //Load current session money
        this.sessionMoney = MenuTools.LoadSessionMoney();

        //Load Multiplyer
        GameManager.multiplyer = MenuTools.LoadMultiplyer();

        //Load Total Businesses
        GameManager.businesses = MenuTools.LoadBusinesses();

        //Load total managers
        GameManager.managers = MenuTools.LoadManagers();

        //Load total Coin
        GameManager.coins = MenuTools.LoadCoins();

        //Load total investors
        this.currentInvestors = MenuTools.LoadInvested();

        //is not new player
        if (money > 1 && PlayerPrefs.GetInt("Updated") != 1)
        {
            sessionMoney = totalMoney;
            PlayerPrefs.SetInt("Updated", 1);
            print("Updated session money for new update old player");
        }
        //is new player
        else if (money == 1 && PlayerPrefs.GetInt("Updated") != 1)
        {
            PlayerPrefs.SetInt("Updated", 1);
            print("New Player");
        }


        //update money UI Text
        ui.UpdateMoneyText(MoneyTools.GetFormatedMoneyText(money), MoneyTools.GetScaleName(money));

        //load the StoreInfos and update the stores UI
        LoadBusinessInfoAndSetupUI();

        //load the WorkerInfos and update the worker UI
        LoadManagersAndSetupUI();

        // Upgrades are only collected into upgradesList here; their UI entries are created later
        // in Start through CreateUpgrade.
        LoadUpgradesAndSetupUI();

        //add zero money to update Shop Buy Prices and check if the player can get any businesses straight away
        //Helps get people into the game when they load it for the first time
        this.AddMoney(0);
    }
    /// <summary>
    /// Callback for FB.Init: activation is logged only if initialisation really succeeded.
    /// </summary>
    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed");
        }
    }

    /// <summary>
    /// Pauses the game clock while the Facebook overlay hides the game and resumes it when the game
    /// is shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Shows a rewarded video only if the zone has one ready; otherwise nothing happens and any
    /// loading screen set by the caller stays open.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideoZone"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideoZone", options);
        }
    }
    /// <summary>
    /// Result handler for ShowRewardedAd, used by Instant2X: a finished video grants one coin and
    /// closes the loading screen, while a skip or failure only changes the loading text and leaves
    /// the screen open for CloseLoading.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            #region Handle Result
            case ShowResult.Finished:
                {
                    coins += 1;
                    loadingScreen.SetActive(false);
                }
                break;
            case ShowResult.Skipped:
                {
                    loadingText.text = "Ad was skipped, we can give you a coin for skipping the video.";
                }
                break;
            case ShowResult.Failed:
                {
                    loadingText.text = "Opps, it seems that we have ran out of videos today, please try again tomorrow";
                }
                break;
                #endregion
        }
    }


    /// <summary>
    /// Same ad flow as ShowRewardedAd, but a finished video is routed to NewWatch("Watched") to
    /// start the five-hour boost.
    /// </summary>
    public void ShowRewardedAd2()
    {
        if (Advertisement.IsReady("rewardedVideoZone"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult2 };
            Advertisement.Show("rewardedVideoZone", options);
        }
    }
    void HandleShowResult2(ShowResult result)
    {
        switch (result)
        {
            #region Handle Result
            case ShowResult.Finished:
                {
                    NewWatch("Watched");
                    loadingScreen.SetActive(false);
                }
                break;
            case ShowResult.Skipped:
                {
                    loadingText.text = "Ad was skipped, we can give you a coin for skipping the video.";
                }
                break;
            case ShowResult.Failed:
                {
                    loadingText.text = "Opps, it seems that we have ran out of videos today, please try again tomorrow";
                }
                break;
                #endregion
        }
    }


    /// <summary>
    /// Used for doubling offline earnings; doubleIncomeCheck is raised before the ad so focus
    /// changes while it plays do not trigger BackFromPause or Save.
    /// </summary>
    public void ShowRewardedAd3()
    {
        if (Advertisement.IsReady("rewardedVideoZone"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult3 };
            Advertisement.Show("rewardedVideoZone", options);
            doubleIncomeCheck = true;
            loadingScreen.SetActive(true);
        }
    }
    /// <summary>
    /// On a finished video, pays the offline earnings at twice the multiplier: with
    /// newEarnedOffline 500 and multiplyer 3, money, totalMoney and sessionMoney each gain 3000,
    /// against 1500 via CloseStartUpScreen. Each branch clears doubleIncomeCheck.
    /// </summary>
    void HandleShowResult3(ShowResult result)
    {
        switch (result)
        {
            #region Handle Result
            case ShowResult.Finished:
                {
                    print(newEarnedOffline * multiplyer * 2);
                    money += (newEarnedOffline * multiplyer * 2);
                    totalMoney += (newEarnedOffline * multiplyer * 2);
                    sessionMoney += (newEarnedOffline * multiplyer *2);
                    ui.CloseStartUpScreen();
                    doubleIncomeCheck = false;
                    loadingScreen.SetActive(false);
                }
                break;
            case ShowResult.Skipped:
                {
                    loadingText.text = "Ad was skipped, we can give you a coin for skipping the video.";
                    doubleIncomeCheck = false;
                }
                break;
            case ShowResult.Failed:
                {
                    loadingText.text = "Opps, it seems that we have ran out of videos today, please try again tomorrow";
                    doubleIncomeCheck = false;
                }
                break;
                #endregion
        }
    }



    //instantiates all of the Store UI prefabs based on the StoresInfo found in resources folder
    void LoadBusinessInfoAndSetupUI()
    {
        // Every BusinessInfo asset under Resources/Businesses becomes one store entry; the order
        // comes from Resources.LoadAll, which is why both sorts follow the loop.
        object[] infos = Resources.LoadAll("Businesses", typeof(BusinessInfo));

        if (infos.Length > 0)
        {
            foreach (object o in infos)
            {
                // Each asset's saved state is loaded by its asset name, so renaming an asset
                // detaches it from its saved progress.
                BusinessInfo info = o as BusinessInfo;

                //Loads the StateInfo for this business
                info.state = States.LoadBusinessState(info.name);

                //first time playing, there will be no state file saved so will need to use the info data
                if (info.state == null)
                {
                    // No saved state means this business has never been played, so Reset rebuilds
                    // its state from the asset's default data.
                    info.Reset();
                }

                //adds this store to the ui so the player can see it
                this.ui.AddStoresToUI(info);
            }
        }

        //resort the store income and locked game objects
        this.ui.SortBusinessesByCost();
        // Both lists are re-sorted by cost once all stores are added, independent of load order.
        this.ui.SortUnlocksByCost();
    }

    void LoadUpgradesAndSetupUI()
    {
        // Upgrades whose saved state is already unlocked are dropped; only the remaining ones can
        // be offered through CreateUpgrade.
        object[] infos = Resources.LoadAll("Upgrades/", typeof(Upgrade));

        if (infos.Length > 0)
        {
            foreach (object o in infos)
            {
                Upgrade info = o as Upgrade;

                //Loads the StateInfo for this upgrade
                info.state = States.LoadUpgradeState(info.name);
                if (!info.state.isUnlocked)
                {
                    upgradesList.Add(info);
                }
            }
        }
    }
    /// <summary>
    /// Pending upgrades in load order; nextUpgrade indexes the next one to show.
    /// </summary>
    public List<Upgrade> upgradesList;
    /// <summary>
    /// Shows upgradesList[nextUpgrade] and advances the index; callers must keep nextUpgrade below
    /// upgradesList.Count or the list indexer throws.
    /// </summary>
    public void CreateUpgrade()
    {
        ui.AddUpgradeToUI(upgradesList[nextUpgrade]);
        nextUpgrade++;
    }


    //instantiates all of the Worker UI prefabs based on the WorkersInfo found in resources folder
    void LoadManagersAndSetupUI()
    {
        // Unlike businesses, every manager is added to the UI straight away, and there is no
        // null-state fallback here.
        object[] infos = Resources.LoadAll("Managers/", typeof(Manager));

        if (infos.Length > 0)
        {
            foreach (object o in infos)
            {
                Manager manager = o as Manager;
                //Loads the StateInfo for this Worker
                manager.state = States.LoadManagerState(manager.name);

                //adds this worker to the ui so the player can see it
                this.ui.AddManagerToUI(manager);
            }
        }

    }


    /// <summary>
    /// Runs after every Awake, so the business objects built in LoadBusinessInfoAndSetupUI already
    /// exist when they are gathered by tag.
    /// </summary>
    void Start()
    {
        // The new-version panel shows only to players who own at least one business and have not
        // dismissed it yet; everyone else gets the flag set so it never shows later.
        if (PlayerPrefs.GetInt("gdasjwd") == 0 && businesses > 0)
        {
            newVersion.SetActive(true);
        }
        else
        {
            newVersion.SetActive(false);
            PlayerPrefs.SetInt("gdasjwd",1);
        }
        // FindGameObjectsWithTag returns only active objects, so businessGOs holds the stores
        // active at start; the boost, fast-forward, investor and multiplier loops use only this
        // array.
        businessGOs = GameObject.FindGameObjectsWithTag("Business");
        // Loads the end time of the 2x boost that Update counts down.
        savedTime = TimeTools.LoadTime2();
        //create the first upgrades in the UI, at most 20
        if (upgradesList.Count < 20)
        {
            // Creates min(upgradesList.Count, 20) upgrade entries: with 7 pending upgrades all 7
            // are shown, with 35 only the first 20.
            for (int i = 0; i < upgradesList.Count; i++)
            {
                CreateUpgrade();
            }
        }
        else
        {
            for (int i = 0; i < 20; i++)
            {
                CreateUpgrade();
            }

        }
    }

    void Update()
    {
        // The counters and balance texts are rebuilt every frame, so values changed elsewhere show
        // up without extra refresh calls.
        totalBusinesses.text = "" + businesses.ToString() + "/32";
        totalManagers.text = "" + managers.ToString() + "/32";
        totalMultiplyer.text = "X" + multiplyer.ToString();
        totalCoins.text = "" + coins.ToString();
        currentBalance.text = "Current Balance\n$" + MoneyTools.GetFormatedMoneyText(money) + MoneyTools.GetScaleName(money);
        totalMoneyEarned.text = "Total Money Made\n$" + MoneyTools.GetFormatedMoneyText(totalMoney) + MoneyTools.GetScaleName(totalMoney);
        businessOwned.text = businesses.ToString() + " Businesses Owned";
        managersHired.text = managers + " Managers Employed";

        DateTime now = DateTime.Now;
        // Remaining boost time is savedTime minus now; the boost counts as over when its hour,
        // minute and second parts are all zero or negative.
        if (savedTime.Subtract(now).Hours <= 0 && savedTime.Subtract(now).Minutes <= 0 && savedTime.Subtract(now).Seconds <= 0)
        {
            watchTimerText.text = "00:00:00";
            // While the boost is over, every business has its 2x flag cleared again on each frame.
            foreach(GameObject bp in businessGOs)
            {
                bp.GetComponent<BusinessUIElement>().boost2x = false;
            }
            active = false;
        }
        else
        {
            watchTimerText.text = "" + savedTime.Subtract(now).Hours.ToString("00") + ":" + savedTime.Subtract(now).Minutes.ToString("00") + ":" + savedTime.Subtract(now).Seconds.ToString("00");
            // The active flag makes the boost switch on only on the frame it becomes active, not
            // on every frame it lasts.
            if (!active)
            {
                foreach (GameObject bp in businessGOs)
                {
                    bp.GetComponent<BusinessUIElement>().boost2x = true;
                }
            }
            active = true;
        }




        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = -2;
        }
        // On Android, Unity maps the back button to Escape; quitting still saves through
        // OnApplicationQuit.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            Application.Quit();
        }


    }
    /// <summary>
    /// True while a doubling ad is open; OnApplicationFocus skips both BackFromPause and Save while
    /// it is set.
    /// </summary>
    bool doubleIncomeCheck;
    /// <summary>
    /// Offline earnings before the multiplier; zeroed by BackFromPause and paid out by
    /// CloseStartUpScreen or HandleShowResult3.
    /// </summary>
    public static BigNumber.StdBigNumber newEarnedOffline;
    public delegate void MoneyChange();
    /// <summary>
    /// Raised by AddMoney, LoseMoney and CallOnMoneyChanged so listeners can refresh prices and
    /// affordability.
    /// </summary>
    public event MoneyChange onMoneyChanged;
    #region Manager Methods
    /// <summary>
    /// Static so callers can add to the pending offline sum without a GameManager reference.
    /// </summary>
    public static void NewEarntOffline(BigNumber.StdBigNumber offlineEarnings)
    {
        //add manager earnings to offline earnings
        newEarnedOffline += offlineEarnings;
    }
    #endregion

    /// <summary>
    /// Clears the pending sum first, then asks every business to recompute what it earned while
    /// away, so earnings from an earlier pause are not counted twice.
    /// </summary>
    public void BackFromPause()
    {
        newEarnedOffline = 0;

        //update all the business income
        foreach (GameObject bp in businessGOs)
        {
            bp.GetComponent<BusinessUIElement>().CheckEarningsOffline();
        }
    }
    public UIManager ui;
    /// <summary>
    /// Pays offline earnings once at the normal multiplier; it does not clear newEarnedOffline,
    /// which only BackFromPause does.
    /// </summary>
    public void CloseStartUpScreen()
    {
        money += (newEarnedOffline * multiplyer);
        totalMoney += (newEarnedOffline * multiplyer);
        sessionMoney += (newEarnedOffline * multiplyer);
        ui.CloseStartUpScreen();
    }

    /// <summary>
    /// Static, so the balance survives a scene reload; Reset relies on this when it sets it to 1
    /// before reloading.
    /// </summary>
    public static BigNumber.StdBigNumber money;

    public Text totalBusinesses;
    public static BigNumber.StdBigNumber businesses;
    public Text totalManagers;
    public static BigNumber.StdBigNumber managers;
    public Text totalMultiplyer;
    public static BigNumber.StdBigNumber multiplyer;
    public Text totalCoins;
    public static BigNumber.StdBigNumber coins;

    public BigNumber.StdBigNumber totalMoney;//store total Money earned (X)
    public BigNumber.StdBigNumber sessionMoney;
    public Text currentBalance;
    public Text totalMoneyEarned;

    public Text businessOwned;
    public Text managersHired;

    public GameObject watchVidScreen;

    public GameObject newVersion;
    public GameObject loadingScreen;
    public Text loadingText;
    public Button loadingClose;
    /// <summary>
    /// Each step moves the scroll content by 1.2883 world units and clamps move to 0..31; the
    /// labels then name the neighbouring businesses of the new page. The swipe hint reappears when
    /// moving back from page 1 to page 0.
    /// </summary>
    public void NextBusiness(string direction)
    {
        if (direction == "Next")
        {
            if (move < 31)
            {
                move++;
                scrollTest.GetComponent<RectTransform>().position -= new Vector3(1.2883f, 0, 0);
                swipe.SetActive(false);
            }

        }
        else if (direction == "Previous")
        {
            if (move == 1)
            {
                swipe.SetActive(true);
            }
            if (move > 0)
            {
                move--;
                scrollTest.GetComponent<RectTransform>().position += new Vector3(1.2883f, 0, 0);

            }

        }

        // At page 0 there is no previous business, so its button is hidden; page 1 turns it back
        // on.
        if (move == 0)
        {
            previousParent.SetActive(false);
            previous.text = "";
            next.text = "Bakery";
        }
        if (move == 1)
        {
            previousParent.SetActive(true);
            previous.text = "Book Store";
            next.text = "Coffee Shop";
        }
        if (move == 2)
        {
            previous.text = "Bakery";
            next.text = "Bag Store";
        }
        if (move == 3)
        {
            previous.text = "Coffee Shop";
            next.text = "Ice Cream Stand";
        }
        if (move == 4)
        {
            previous.text = "Bag Store";
            next.text = "Donut Shop";
        }
        if (move == 5)
        {
            previous.text = "Ice Cream Stand";
            next.text = "Blacksmith";
        }
        if (move == 6)
        {
            previous.text = "Donut Shop";
            next.text = "Game Shop";
        }
        if (move == 7)
        {
            previous.text = "Blacksmith";
            next.text = "Small Waterplant";
        }
        if (move == 8)
        {
            previous.text = "Game Shop";
            next.text = "Small Factory";
        }
        if (move == 9)
        {
            previous.text = "Small Waterplant";
            next.text = "Music Store";
        }
        if (move == 10)
        {
            previous.text = "Small Factory";
            next.text = "Ramen";
        }
        if (move == 11)
        {
            previous.text = "Music Store";
            next.text = "Small Powerplant";
        }
        if (move == 12)
        {
            previous.text = "Ramen";
            next.text = "Gym";
        }
        if (move == 13)
        {
            previous.text = "Small Powerplant";
            next.text = "Steak House";
        }
        if (move == 14)
        {
            previous.text = "Gym";
            next.text = "Medium Factory";
        }
        if (move == 15)
        {
            previous.text = "Steak House";
            next.text = "Burger Joint";
        }
        if (move == 16)
        {
            previous.text = "Medium Factory";
            next.text = "Supermarket";
        }
        if (move == 17)
        {
            previous.text = "Burger Joint";
            next.text = "Fire Station";
        }
        if (move == 18)
        {
            previous.text = "Supermarket";
            next.text = "Medium Waterplant";
        }
        if (move == 19)
        {
            previous.text = "Fire Station";
            next.text = "Pizza Parlour";
        }
        if (move == 20)
        {
            previous.text = "Medium Waterplant";
            next.text = "Medium Powerplant";
        }
        if (move == 21)
        {
            previous.text = "Pizza Parlour";
            next.text = "Hospital";
        }
        if (move == 22)
        {
            previous.text = "Medium Powerplant";
            next.text = "Boutique Store";
        }
        if (move == 23)
        {
            previous.text = "Hospital";
            next.text = "Casino";
        }
        if (move == 24)
        {
            previous.text = "Boutique Store";
            next.text = "Large Factory";
        }
        if (move == 25)
        {
            previous.text = "Casino";
            next.text = "Football Team";
        }
        if (move == 26)
        {
            previous.text = "Large Factory";
            next.text = "Large Waterplant";
        }
        if (move == 27)
        {
            previous.text = "Football Team";
            next.text = "Theater";
        }
        if (move == 28)
        {
            previous.text = "Large Waterplant";
            next.text = "Police Station";
        }
        if (move == 29)
        {
            previous.text = "Theater";
            next.text = "Large Powerplant";
        }
        // Page 30 re-enables the next button that page 31 hides, since 31 is the last page.
        if (move == 30)
        {
            nextParent.SetActive(true);
            previous.text = "Police Station";
            next.text = "Sports Centre";
        }
        if (move == 31)
        {
            nextParent.SetActive(false);
            previous.text = "Large Powerplant";
            next.text = "";
        }
    }

    /// <summary>
    /// The string is parsed into a StdBigNumber and compared with the current balance, so callers
    /// pass prices in the same string form the UI uses.
    /// </summary>
    public bool HasEnoughMoney(string _money)
    {
        BigNumber.StdBigNumber amount = new BigNumber.StdBigNumber(_money);

        // Equal amounts count as enough.
        if (GameManager.money.ISmaller(amount))
        {
            return false;
        }
        else
        {
            return true;
        }

    }

    /// <summary>
    /// Subtracts without checking the balance; HasEnoughMoney is the matching check for callers to
    /// make first.
    /// </summary>
    public void LoseMoney(string _amount)
    {
        BigNumber.StdBigNumber amount = new BigNumber.StdBigNumber(_amount);
        GameManager.money -= amount;

        ui.UpdateMoneyText(MoneyTools.GetFormatedMoneyText(GameManager.money), MoneyTools.GetScaleName(GameManager.money));

        if (onMoneyChanged != null)
        {
            this.onMoneyChanged();
        }


    }
    public GameObject[] businessGOs;
    /// <summary>
    /// Costs 40 coins and fast-forwards every business by 86400 seconds, one day; with fewer than
    /// 40 coins nothing happens and no message is shown.
    /// </summary>
    public void ADayAhead()
    {
        if (coins >= 40)
        {
            coins -= 40;
            foreach (GameObject bp in businessGOs)
            {
                bp.GetComponent<BusinessUIElement>().FastForward(86400);
            }
        }
    }
    public void FreeInvestors()
    {
        // totalNewWaiting is only filled by GetInvestors, so this reflects the value from the last
        // time the stats or investor window was refreshed.
        double newInv = Double.Parse(instance.totalNewWaiting.ToString());
        if (newInv >= 1)
        {
            // Costs 20 coins; with at least one waiting investor but fewer than 20 coins, nothing
            // happens.
            if (coins >= 20)
            {
                coins -= 20;
                currentInvestors += totalNewWaiting;
                foreach (GameObject bp in businessGOs)
                {
                    bp.GetComponent<BusinessUIElement>().FreeInvestment();
                }
                // Zeroed so the earnings just converted into investors are not counted again by
                // the next GetInvestors, nor the banked investors by the next press.
                sessionMoney = new BigNumber.StdBigNumber(0);
                totalNewWaiting = 0;
            }
        }
        else
        {
            noInvestorsFYI.SetActive(true);
        }
    }
    public void CloseNoInvestersFYI()
    {
        noInvestorsFYI.SetActive(false);
    }


    /// <summary>
    /// The amount is scaled by the multiplier before being added: 10 with multiplyer 2 adds 20 to
    /// money, totalMoney and sessionMoney. Listeners run before the two totals are updated, so
    /// during the event they still see the old totals.
    /// </summary>
    public void AddMoney(BigNumber.StdBigNumber _amount)
    {

        money += (_amount * multiplyer);
        ui.UpdateMoneyText(MoneyTools.GetFormatedMoneyText(money), MoneyTools.GetScaleName(money));

        if (onMoneyChanged != null)
        {
            this.onMoneyChanged();
        }

        totalMoney += (_amount * multiplyer);
        sessionMoney += (_amount * multiplyer);
    }

    public void CallOnMoneyChanged()
    {
        // Invoked without a null check, so at least one listener must be subscribed before this is
        // called.
        onMoneyChanged();//called new store bought to check if the player can buy any businesses
        MenuTools.SaveMoney(totalMoney);//save current total earnings when a business is bought
    }






    public void RateGame()
    {
        // With no URL configured the button does nothing.
        if (string.IsNullOrEmpty(rateGameUrl)) { return; }

        Application.OpenURL(rateGameUrl);
    }
    public void LikeUs()
    {
        Application.OpenURL("https://www.facebook.com/PelnetorGames/");
    }

    public void DotcomTycoon()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.PelnetorGames.DotcomTycoon");
    }

    public void Share()
    {
        FB.ShareLink(
            new Uri("https://play.google.com/store/apps/details?id=com.PelnetorGames.BusinessTycoon"),
            "Business Tycoon",
            "I'm playing Business Tycoon on my phone, its great! You can download it from the Play Store too!",
            new Uri("http://pelnetor.example/TempFeature.png"),
            ShareCallback);
    }

    /// <summary>
    /// The multiplier bonus is granted only when the share was neither cancelled nor failed and
    /// returned no post id, and only once per install thanks to the Shared flag; the new multiplier
    /// is saved straight away.
    /// </summary>
    void ShareCallback(IShareResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debug.Log(result.PostId);
        }
        else if (PlayerPrefs.GetInt("Shared") == 0)
        {
            multiplyer += 1;
            MenuTools.SaveMultiplyer(multiplyer);
            PlayerPrefs.SetInt("Shared", 1);
            // Share succeeded without postID
            Debug.Log("ShareLink success!");
        }
    }

    /// <summary>
    /// Opening the video screen hides the coin offer panel.
    /// </summary>
    public void Watch()
    {
        watchVidScreen.SetActive(true);
        useCoins.SetActive(false);
    }
    public void CloseWatch()
    {
        watchVidScreen.SetActive(false);
    }

    /// <summary>
    /// Sets the same flag Start checks, so the panel stays hidden on later launches.
    /// </summary>
    public void NewVersionClose()
    {
        PlayerPrefs.SetInt("gdasjwd", 1);
        newVersion.SetActive(false);
    }

    /// <summary>
    /// Shows the loading screen before asking for the ad; if no ad is ready it stays open until
    /// CloseLoading.
    /// </summary>
    public void Instant2X()
    {
        loadingScreen.SetActive(true);
        loadingText.text = "Loading...";
        ShowRewardedAd();
    }
    public void CloseLoading()
    {
        loadingScreen.SetActive(false);
    }

    public GameObject useCoins;

    bool back;
    /// <summary>
    /// Opening the stats window also recomputes the waiting investors shown in it.
    /// </summary>
    public void MyStats()
    {
        this.ui.ShowPlayerInfoWindow();
        GetInvestors();
    }

    #region Investors
    public BigNumber.StdBigNumber currentInvestors;
    /// <summary>
    /// Investors earned by this session's money but not yet claimed; set only by GetInvestors and
    /// cleared by FreeInvestors.
    /// </summary>
    public BigNumber.StdBigNumber totalNewWaiting;
    public Text currentInvested;
    public Text waitingInvestment;
    public GameObject investorWindow;
    public Text howManyInvestors;
    public GameObject noInvestors;
    public GameObject noInvestorsFYI;
    /// <summary>
    /// Stages drive the boost dialog: Open shows it, Watch plays the ad, Watched is called from the
    /// ad handler and Close hides it.
    /// </summary>
    public void NewWatch(string stage)
    {
        if (stage == "Open")
        {
            newWatchGO.SetActive(true);
        }
        if (stage == "Watch")
        {
            loadingScreen.SetActive(true);
            loadingText.text = "Loading...";
            ShowRewardedAd2();
        }
        if (stage == "Watched")
        {
            newWatchGO.SetActive(false);
            // The boost ends five hours from now; it is saved and read back so savedTime matches
            // the stored value that Update counts down.
            DateTime newtime = DateTime.Now;
            newtime = newtime.AddHours(5);
            TimeTools.SaveTime2(newtime);
            savedTime = TimeTools.LoadTime2();
        }
        if (stage == "Close")
        {
            newWatchGO.SetActive(false);
        }
    }
    public GameObject newWatchGO;
    public Text watchTimerText;
    /// <summary>
    /// End of the current 2x boost; Update compares it with the current time each frame.
    /// </summary>
    DateTime savedTime;
    /// <summary>
    /// Whether the 2x boost was running on the previous frame.
    /// </summary>
    bool active;

    /// <summary>
    /// Multiplies every business's current revenue multiplier, so repeated calls stack: 2 and then
    /// 1.5 give 3 times the starting value.
    /// </summary>
    public void AllWebsites(float multiplier)
    {
        foreach(GameObject bp in businessGOs)
        {
            bp.GetComponent<BusinessUIElement>().info.state.currentRevenueMultiplier *= multiplier;
        }
    }
    /// <summary>
    /// Writes time, balance, totals, counters, multiplier and invested investors; business, manager
    /// and upgrade states are not written here.
    /// </summary>
    void Save()
    {
        TimeTools.SaveTime();
        MoneyTools.SaveMoney(money);
        MenuTools.SaveMoney(totalMoney);
        MenuTools.SaveSessionMoney(sessionMoney);
        MenuTools.SaveBusinesses(businesses);
        MenuTools.SaveCoins(coins);
        MenuTools.SaveManagers(managers);
        MenuTools.SaveMultiplyer(multiplyer);
        MenuTools.SaveInvested(currentInvestors);
    }

    /// <summary>
    /// New investors are 150 times the gain in the square root of lifetime earnings over this
    /// session, divided by the fixed divisor. With totalMoney 1e16 and sessionMoney 1e16, that is
    /// 150 * (1e8 - 0) / 31622766.6, about 474.3.
    /// </summary>
    void GetInvestors()
    {
        double total = Double.Parse(totalMoney.ToString());
        double session = Double.Parse(sessionMoney.ToString());
        double totalsqrt = Math.Sqrt(total);
        double currentsqrt = Math.Sqrt(total - session);
        double divisor = 31622766.6;
        double newInvestors = 150 * (totalsqrt - currentsqrt) / divisor;

        // Below one investor the waiting count is set to zero; the all-# format would give an
        // empty string for such values, which the branch keeps from reaching the StdBigNumber
        // constructor.
        if (newInvestors < 1)
        {

            currentInvested.text = "Current Invested Investors\n" + MoneyTools.GetFormatedMoneyText(this.currentInvestors) + MoneyTools.GetScaleName(this.currentInvestors);
            waitingInvestment.text = "Waiting Investors\n0";
            howManyInvestors.text = "0";
            totalNewWaiting = 0;
        }
        else
        {
            // The digit-only custom format rounds to a whole number with no separators or
            // decimals, so 474.3 becomes "474" for the StdBigNumber constructor.
            string f = newInvestors.ToString(
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "##########################" +
            "####");
            totalNewWaiting = new StdBigNumber(f);
            currentInvested.text = "Current Invested Investors\n" + MoneyTools.GetFormatedMoneyText(this.currentInvestors) + MoneyTools.GetScaleName(this.currentInvestors);
            waitingInvestment.text = "Waiting Investors\n" + MoneyTools.GetFormatedMoneyText(totalNewWaiting) + MoneyTools.GetScaleName(totalNewWaiting);
            howManyInvestors.text = "" + MoneyTools.GetFormatedMoneyText(totalNewWaiting) + MoneyTools.GetScaleName(totalNewWaiting);
        }


    }
    /// <summary>
    /// Stages: 1 opens the investor window, 2 performs the reset, 3 closes the window and 4
    /// dismisses the no-investors notice, the last two both refreshing the investor figures.
    /// </summary>
    public void Reset(int stage)
    {
        if (stage == 1)
        {
            investorWindow.SetActive(true);
        }
        if(stage == 2)
        {
            // A reset is allowed only with at least one waiting investor, as computed by the last
            // GetInvestors.
            double numberleft = Double.Parse(totalNewWaiting.ToString());
            if(numberleft >= 1)
            {
                print("Reset");
                // Deleting the saved state folders makes every business, manager and upgrade start
                // from its default data when the scene reloads.
                string folderpath1 = Path.Combine(Application.persistentDataPath, "BusinessStates");
                if (Directory.Exists(folderpath1))
                    Directory.Delete(folderpath1, true);
                string folderpath2 = Path.Combine(Application.persistentDataPath, "ManagerStates");
                if (Directory.Exists(folderpath2))
                    Directory.Delete(folderpath2, true);
                string folderpath3 = Path.Combine(Application.persistentDataPath, "UpgradeStates");
                if (Directory.Exists(folderpath3))
                    Directory.Delete(folderpath3, true);
                // Waiting investors are banked, while coins, multiplier and totalMoney are kept
                // across the reset.
                currentInvestors += totalNewWaiting;
                GameManager.managers = 0;
                GameManager.businesses = 0;
                // A balance of 1 matches the new-player test in Awake; the Updated flag is already
                // set by then, so neither branch runs.
                GameManager.money = 1;
                sessionMoney = 0;
                // Saved before the reload so that Awake in the new scene reads the reset values.
                Save();
                SceneManager.LoadScene("MainScene");
            }
            else
            {
                print("Not Enough Investors");
                noInvestors.SetActive(true);
            }
            
        }
        if(stage == 3)
        {
            investorWindow.SetActive(false);
            GetInvestors();
        }
        if(stage == 4)
        {
            noInvestors.SetActive(false);
            GetInvestors();
        }
    }
    #endregion
    /// <summary>
    /// Regaining focus recomputes offline earnings and losing it saves; both are skipped while a
    /// doubling ad is running.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            if (!doubleIncomeCheck)
            {
                BackFromPause();
            }
        }
        else if(!focusStatus)
        {
            if (!doubleIncomeCheck)
            {
                Save();
            }
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Index into upgradesList of the next upgrade that CreateUpgrade will show.
    /// </summary>
    public int nextUpgrade;
}
