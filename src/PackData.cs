/*
 * Holds a level list, created empty so callers can append immediately.
 */
using System;
using System.Collections.Generic;

namespace Data
{
[Serializable]
public class PackData
{
    public List<LevelData> levels;
    public PackData()
    {
        levels = new List<LevelData>();
    }
}
}
