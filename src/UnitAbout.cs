/*
 * Binds an id to a Unit. IsIDVaild fails once the pooled unit is spawned again, because each spawn
 * gets a new id.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class UnitAbout
{
    /// <summary>
    /// id:unity端的id/
    /// </summary>
    public int id;

    public Unit unit;
    public UnitAbout(int _id, Unit _unit)
    {
        id = _id;
        unit = _unit;
    }

    public bool IsIDVaild()
    {
        return id == unit.UnitID;
    }

    public bool IsVaild()
    {
        return unit.isVaild;
    }
}
