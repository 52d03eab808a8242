namespace Cyvatix.AdvertisingCore
{
    public enum AdsType
    {
        Banner,
        Interstitial,
        Video
    }
}
