namespace Cyvatix.Ad
{
    public enum ShowResult
    {
        Success,
        Fail,
        Skip
    }
}
