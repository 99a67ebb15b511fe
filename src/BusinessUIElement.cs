using System;
using BigNumber;
using CapitalistTools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A business on screen, shown while owned; its for-sale object shows while it is not.</summary>
public class BusinessUIElement : MonoBehaviour
{
    public BusinessInfo info;
    public GameObject forSale;
    public bool boost2x;
    public bool managed;
    double investors;
    float progress;
    bool working;

    /// <summary>The for-sale Button is enabled only while the balance covers the price.</summary>
    public void CheckPrice() => forSale.GetComponent<Button>().interactable = GameManager.instance.HasEnoughMoney(info.price);

    public void Buy()
    {
        if (info.state.owned || !GameManager.instance.HasEnoughMoney(info.price)) return;
        GameManager.instance.LoseMoney(info.price);
        GameManager.businesses += 1;
        info.state.owned = true;
        gameObject.SetActive(true);
        forSale.SetActive(false);
        GameManager.instance.businessGOs = GameObject.FindGameObjectsWithTag("Business");
        GameManager.instance.CallOnMoneyChanged();
    }

    /// <summary>Runs one cycle; a managed business runs cycle after cycle by itself.</summary>
    public void Work() => working = true;

    void Update()
    {
        if (working || managed) progress += Time.deltaTime;
        if (progress >= info.cycleTime)
        {
            progress -= info.cycleTime;
            working = false;
            GameManager.instance.AddMoney(Revenue(1));
        }
        GetComponent<Text>().text = UIManager.Money(Revenue(1)) + " every " + info.cycleTime + "s" + (managed ? " (managed)" : working ? " (working)" : "");
    }

    /// <summary>What the cycles pay: revenue x currentRevenueMultiplier, x2 under the boost, 2% more per investor.</summary>
    StdBigNumber Revenue(double cycles) =>
        new StdBigNumber(info.revenue).Times(cycles * info.state.currentRevenueMultiplier * (boost2x ? 2 : 1) * (1 + 0.02 * investors));

    public void CheckEarningsOffline()
    {
        if (managed) GameManager.NewEarntOffline(Revenue(Math.Floor(TimeTools.TimeAway() / info.cycleTime)));
    }

    public void FastForward(double seconds)
    {
        if (managed) GameManager.instance.AddMoney(Revenue(Math.Floor(seconds / info.cycleTime)));
    }

    /// <summary>Takes the invested investors' count, for their bonus.</summary>
    public void FreeInvestment() => investors = double.Parse(GameManager.instance.currentInvestors.ToString());

    void OnApplicationFocus(bool focus)
    {
        if (!focus) OnApplicationQuit();
    }

    void OnApplicationQuit() => States.SaveBusinessState(info.name, info.state);
}
