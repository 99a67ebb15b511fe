/*
 * Builds screen objects for businesses, managers and upgrades as their assets are added, each a
 * GameObject with a Text under a container. It keeps the business elements so that managers and
 * upgrades can be tied to theirs by name. A business must be added before any manager or upgrade
 * naming it, or the lookup gives null and AddManagerToUI throws. It also turns amounts into "$"
 * text and shows or hides the start-up and player-info windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BigNumber;
using CapitalistTools;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Text moneyText;
    public GameObject startUpScreen;
    public Text startUpText;
    public GameObject playerInfoWindow;
    public RectTransform managersContainer;
    public RectTransform upgradesContainer;
    /// <summary>
    /// Business elements in the order they were added; SortByCost and Store read them.
    /// </summary>
    readonly List<BusinessUIElement> stores = new List<BusinessUIElement>();

    public static string Money(StdBigNumber amount) => "$" + MoneyTools.GetFormatedMoneyText(amount) + MoneyTools.GetScaleName(amount);

    public void UpdateMoneyText(string money, string scale) => moneyText.text = "$" + money + scale;

    /// <summary>The business, shown while owned, and its for-sale object, shown while not.</summary>
    public void AddStoresToUI(BusinessInfo info)
    {
        var business = Add(info.name, "", GameManager.instance.storesContainer);
        // The tag lets BusinessUIElement.Buy find the owned businesses that are shown.
        business.tag = "Business";
        var forSale = Add(info.name + " For Sale", "Buy " + info.name + " for " + Money(new StdBigNumber(info.price)), GameManager.instance.storesContainer);
        forSale.AddComponent<Button>();
        var store = business.AddComponent<BusinessUIElement>();
        store.info = info;
        store.forSale = forSale;
        business.SetActive(info.state.owned);
        forSale.SetActive(!info.state.owned);
        GameManager.instance.onMoneyChanged += store.CheckPrice;
        // Takes the number of investors invested at the moment the business is added.
        store.FreeInvestment();
        stores.Add(store);
    }

    public void SortBusinessesByCost() => SortByCost(store => store.transform);
    public void SortUnlocksByCost() => SortByCost(store => store.forSale.transform);

    void SortByCost(Func<BusinessUIElement, Transform> part)
    {
        // SetParent moves each object to the end of the container, so moving all of them in rising
        // price order leaves them sorted. Equal prices keep their order.
        foreach (var store in stores.OrderBy(store => new StdBigNumber(store.info.price)))
            part(store).SetParent(GameManager.instance.storesContainer);
    }

    public void AddManagerToUI(Manager manager)
    {
        var offer = Add(manager.name, "Hire for " + manager.businessName + ": " + Money(new StdBigNumber(manager.price)), managersContainer);
        var element = offer.AddComponent<ManagerUIElement>();
        element.manager = manager;
        element.business = Store(manager.businessName);
        // A manager hired in an earlier session makes its business run by itself from the start.
        element.business.managed = manager.state.isHired;
        offer.SetActive(!manager.state.isHired);
    }

    public void AddUpgradeToUI(Upgrade upgrade)
    {
        var offer = Add(upgrade.name, upgrade.businessName + " x" + upgrade.revenueMultiplier + " for " + Money(new StdBigNumber(upgrade.price)), upgradesContainer);
        var element = offer.AddComponent<UpgradeUIElement>();
        element.upgrade = upgrade;
        element.business = Store(upgrade.businessName);
    }

    BusinessUIElement Store(string name) => stores.Find(store => store.info.name == name);

    GameObject Add(string name, string text, Transform parent)
    {
        var added = new GameObject(name);
        added.AddComponent<Text>().text = text;
        added.transform.SetParent(parent);
        return added;
    }

    public void CloseStartUpScreen() => startUpScreen.SetActive(false);

    /// <summary>
    /// Each call flips the window between shown and hidden.
    /// </summary>
    public void ShowPlayerInfoWindow() => playerInfoWindow.SetActive(!playerInfoWindow.activeSelf);

    /// <summary>Coming back with offline earnings counted, the start-up window shows them x multiplyer.</summary>
    void OnApplicationFocus(bool focus)
    {
        // Nothing is shown when no offline earnings were counted, or when focus is lost.
        if (focus && GameManager.newEarnedOffline > 0)
        {
            startUpScreen.SetActive(true);
            startUpText.text = "While you were away you earned " + Money(GameManager.newEarnedOffline * GameManager.multiplyer);
        }
    }
}
