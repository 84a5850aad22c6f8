/*
 * Small seedable pseudo-random generator: each draw advances a 64-bit linear recurrence on Seed
 * and returns bits 16 to 30, a value from 0 to 32767.
 */
using System;
using System.Text;

namespace Alpha {
    
public class MSRandom
{
    public long Seed { get; set; }

    public MSRandom()
    {
        var now = DateTime.Now.ToLocalTime();
        var origin = new DateTime(1970, 1, 1).ToLocalTime();
        // The default seed is the whole seconds from a fixed origin to now, so instances made
        // within the same second repeat the same sequence.
        Seed = (long)(now - origin).TotalSeconds;
    }

    public MSRandom(long seed)
    {
        Seed = seed;
    }

    public int Next()
    {
        return (int)(RandomTable() % int.MaxValue);
    }

    public int Next(int max)
    {
        return (int)(RandomTable() % max);
    }
    
    public int GetUniqueIndex(int max) {
        string  adid = PriveLio.Profile.ADID;

        byte[] adidBytes = Encoding.ASCII.GetBytes(adid);

        int sum = 0;
        foreach (byte letter in adidBytes)
        {
            sum = sum + letter;
        }

        // Ignores Seed and sums the ASCII bytes of ADID: "AB" gives 131, so max 10 yields 1.
        return sum % max;
    }

    public int Next(int min, int max)
    {
        //return min ~ max -1;
        return (int)(RandomTable() % (max - min)) + min;
    }

    private long RandomTable()
    {
        // Example: Seed 0 becomes 2531011, and 2531011 >> 16 is 38.
        Seed = Seed * 214013 + 2531011;
        return (Seed >> 16) & 0x7FFF;
    }
}
}
