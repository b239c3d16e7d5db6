/*
 * Declares ad view sizes, callback delegates and the internal bridge interface for ad views.
 * Create returns an int id that every other bridge member takes as uniqueId; the internal
 * callbacks carry that id, the public ones omit it, and the error forms add a message string.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
	    BANNER_HEIGHT_50,
	    BANNER_HEIGHT_90,
	    RECTANGLE_HEIGHT_250,
    }

    internal delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);
    public delegate void FBAdViewBridgeErrorCallback (string error);

    internal delegate void FBAdViewBridgeExternalCallback (int uniqueId);
    public delegate void FBAdViewBridgeCallback ();

    internal interface IAdViewBridge
    {
        int Create (string placementId, AdView adView, AdSize size);
        int Load (int uniqueId);
        bool Show (int uniqueId, double x, double y, double width, double height);
        void DisableAutoRefresh (int uniqueId);
        void Release (int uniqueId);

        /// <summary>
        /// Each On method registers a callback for the ad view identified by uniqueId.
        /// </summary>
        void OnLoad (int uniqueId, FBAdViewBridgeCallback callback);
	    void	OnImpression(int uniqueId, FBAdViewBridgeCallback callback);
        void OnClick (int uniqueId, FBAdViewBridgeCallback callback);
        void OnError (int uniqueId, FBAdViewBridgeErrorCallback callback);
	    void	OnFinishedClick(int uniqueId, FBAdViewBridgeCallback callback);
    }
}
