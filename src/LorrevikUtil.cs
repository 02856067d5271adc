using ServiceManager;

public class LorrevikUtil
{
    /// <summary>
    /// The book's public page, on BaseSettings.PublicDomain.
    /// </summary>
    public static string GetFBSharingUrl(string uuid)
    {
        return BaseSettings.PublicDomain.Value + "/book/" + uuid;
    }
}
