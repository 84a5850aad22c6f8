/*
 * Integer codes for ad kinds, each value in a separate bit.
 */
using UnityEngine;

public static class AdManagerMode
{
    public const int Banner = 1;
    public const int Interstitial = 16;
    public const int Video = 256;
}
