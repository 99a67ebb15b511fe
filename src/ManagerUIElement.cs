/*
 * Hiring takes the price from the balance, counts and saves the hire at once, sets its business to
 * run cycles by itself and hides the offer. It does nothing once the manager is hired or while the
 * price is not covered.
 */
using CapitalistTools;
using UnityEngine;

/// <summary>A manager's offer on screen, shown until hired.</summary>
public class ManagerUIElement : MonoBehaviour
{
    public Manager manager;
    public BusinessUIElement business;

    public void Hire()
    {
        if (manager.state.isHired || !GameManager.instance.HasEnoughMoney(manager.price)) return;
        GameManager.instance.LoseMoney(manager.price);
        GameManager.managers += 1;
        manager.state.isHired = true;
        States.SaveManagerState(manager.name, manager.state);
        business.managed = true;
        gameObject.SetActive(false);
    }
}
