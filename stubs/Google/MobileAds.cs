// Stand-in for the parts of the Google Mobile Ads plugin that the vendored fragments under
// src/GoogleMobileAds name. Nothing calls them, so they are empty declarations.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
