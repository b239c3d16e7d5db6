/*
 * Callback delegates for interstitial ads: the internal forms carry the ad's uniqueId, the public
 * forms omit it, and the error variants add a message.
 */
using UnityEngine;

namespace AudienceNetwork
{
    internal delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);
    public delegate void FBInterstitialAdBridgeErrorCallback (string error);

    internal delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);
    public delegate void FBInterstitialAdBridgeCallback ();
}
