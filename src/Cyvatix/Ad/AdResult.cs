namespace Cyvatix.Ad
{
    /// <summary>
    /// The result of a show for an alias.
    /// </summary>
    public class AdResult
    {
        public AdResult(string alias, ShowResult result)
        {
            Alias = alias;
            Result = result;
        }

        public string Alias { get; private set; }

        public ShowResult Result { get; private set; }
    }
}
