/*
 * Buying an upgrade takes its price, multiplies its business's revenue and saves both states at
 * once. It then hides the offer and, while any upgrades are left in upgradesList, has GameManager
 * create the next.
 */
using CapitalistTools;
using UnityEngine;

/// <summary>An upgrade's offer on screen, until bought.</summary>
public class UpgradeUIElement : MonoBehaviour
{
    public Upgrade upgrade;
    public BusinessUIElement business;

    public void Buy()
    {
        if (upgrade.state.isUnlocked || !GameManager.instance.HasEnoughMoney(upgrade.price)) return;
        GameManager.instance.LoseMoney(upgrade.price);
        upgrade.state.isUnlocked = true;
        States.SaveUpgradeState(upgrade.name, upgrade.state);
        // Multipliers compound: a x2 upgrade on a multiplier of 1.5 makes it 3.
        business.info.state.currentRevenueMultiplier *= upgrade.revenueMultiplier;
        States.SaveBusinessState(business.info.name, business.info.state);
        gameObject.SetActive(false);
        if (GameManager.instance.nextUpgrade < GameManager.instance.upgradesList.Count) GameManager.instance.CreateUpgrade();
    }
}
