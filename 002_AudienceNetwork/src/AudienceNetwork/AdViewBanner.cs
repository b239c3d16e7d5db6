namespace AudienceNetwork
{
    /// <summary>
    /// A banner view; the bridge (IAdViewBridge) makes and shows the native banner for it. The game shows no
    /// banners, so nothing more is kept here.
    /// </summary>
    public class AdView
    {
    }
}
