using System;
using UnityEngine;

/// <summary>A manager as its asset in Resources/Managers gives it: hired, it runs its business by itself.</summary>
public class Manager : ScriptableObject
{
    public string price;
    public string businessName;
    public ManagerState state;
}

[Serializable]
public class ManagerState
{
    public bool isHired;
}
