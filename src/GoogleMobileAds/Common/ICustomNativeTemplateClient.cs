using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Wraps one loaded custom template ad; its text and image assets are read by string key, not
    /// typed fields.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        // Gets the id of the ad's template.
        string GetTemplateId();

        // Gets an image as an array of bytes that corresponds to the given key.
        byte[] GetImageByteArray(string key);

        // Gets a list of all available asset names.
        List<string> GetAvailableAssetNames();

        // Gets the text that corresponds to the given key.
        string GetText(string key);

        // Performs the click action for the asset with the given name.
        void PerformClick(string assetName);

        // Records an impression with Google.
        void RecordImpression();
    }
}
