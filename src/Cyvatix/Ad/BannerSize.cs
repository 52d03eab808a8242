namespace Cyvatix.Ad
{
    public enum BannerSize
    {
        BANNER,
        IAB_BANNER,
        LEADERBOARD,
        MEDIUM_RECTANGLE,
        SMART_BANNER
    }
}
