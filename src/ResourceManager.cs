/*
 * Keeps a static list of metal amounts keyed by integer type, with one entry per type as long as
 * entries are added only through AddMetal. AddMetal increases a matching entry or appends a new
 * one. RemoveMetal subtracts only from an entry that holds enough. GetMetalCount reports 0 for
 * types that are absent. RandomMetal picks among the types that hold at least the requested
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager
{

    public class MetalCount
    {
        public double count;
        public int type;
    }


    public static List<MetalCount> metalCounts = new List<MetalCount>();

    public static void AddMetal(int metalType, double num)
    {
        for (int i = 0; i < metalCounts.Count; i++)
        {
            if (metalCounts[i].type == metalType)
            {
                metalCounts[i].count += num;
                return;
            }
        }

        MetalCount m = new MetalCount();
        m.type = metalType;
        m.count = num;
        metalCounts.Add(m);
    }

    public static bool RemoveMetal(int metalType, double num)
    {
        for (int i = 0; i < metalCounts.Count; i++)
        {
            // For example, with a count of 5, removing 7 returns false and changes nothing.
            // Removing 5 leaves 0, so the entry is dropped and GetMetalCount then returns 0.
            if (metalCounts[i].type == metalType && metalCounts[i].count >= num)
            {
                metalCounts[i].count -= num;
                if (metalCounts[i].count <= 0)
                    metalCounts.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static double GetMetalCount(int metalType)
    {
        for (int i = 0; i < metalCounts.Count; i++)
        {
            if (metalCounts[i].type == metalType)
            {
                return metalCounts[i].count;
            }
        }

        return 0;
    }

    public static Metal RandomMetal(double numNeeded)
    {
        List<MetalCount> probableMetals = metalCounts.Where(x => x.count >= numNeeded).ToList();
        if (probableMetals.Count() > 0)
        {
            // The integer Range excludes its upper bound, so the index runs from 0 to Count-1,
            // each with equal chance.
            return new Metal(probableMetals.ElementAt(UnityEngine.Random.Range(0, probableMetals.Count())).type, false);
        }
        // Returns null when no type holds enough, so callers must check for null.
        return null;
    }

}
