namespace Cyvatix.Ad
{
    public enum BannerLayout
    {
        BOTTOM,
        TOP
    }
}
