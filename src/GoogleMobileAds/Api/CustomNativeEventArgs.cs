#if (UNITY_ANDROID || UNITY_IPHONE) && GADUADVANCED
using System;

namespace GoogleMobileAds.Api
{
    // The event args for the OnCustomNativeTemplateClick event.
    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeEventArgs()
        {
        }

        // Gets or sets the custom native ad that properties are returned on.
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
#endif
