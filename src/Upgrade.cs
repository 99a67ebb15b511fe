using System;
using UnityEngine;

/// <summary>An upgrade as its asset in Resources/Upgrades gives it: bought, it multiplies its business's revenue.</summary>
public class Upgrade : ScriptableObject
{
    public string price;
    public string businessName;
    public float revenueMultiplier;
    public UpgradeState state;
}

[Serializable]
public class UpgradeState
{
    public bool isUnlocked;
}
