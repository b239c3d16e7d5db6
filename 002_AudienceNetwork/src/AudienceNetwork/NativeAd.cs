/*
 * Callback delegates for native ads: the internal forms carry uniqueId, the public ones omit it,
 * and a validation callback reports a success flag.
 */
using UnityEngine;

namespace AudienceNetwork
{
    internal delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);
    public delegate void FBNativeAdBridgeErrorCallback (string error);

    internal delegate void FBNativeAdBridgeExternalCallback (int uniqueId);
    public delegate void FBNativeAdBridgeCallback ();

    public delegate void FBNativeAdHandlerValidationCallback (bool success);
}
