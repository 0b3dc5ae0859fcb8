#if (UNITY_ANDROID || UNITY_IPHONE) && GADUADVANCED
using System;

namespace GoogleMobileAds.Api
{
    // Defines a custom event that is fired when an ad fails to load.
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs()
        {
        }
        // Gets or sets the error message from the ad request.
        public string Message { get; set; }
    }
}
#endif
