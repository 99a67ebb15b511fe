using System;
using UnityEngine;

/// <summary>A business as its asset in Resources/Businesses gives it; the name is the asset's.</summary>
public class BusinessInfo : ScriptableObject
{
    public string price;
    public string revenue;
    public float cycleTime;
    public BusinessState state;

    /// <summary>A fresh state, as on a first play.</summary>
    public void Reset() => state = new BusinessState();
}

[Serializable]
public class BusinessState
{
    public bool owned;
    public float currentRevenueMultiplier = 1;
}
