/// <summary>
/// The game's own user data, uploaded with BaseUserData's fields. Keys must not repeat those.
/// </summary>
public class UserData
{
    public static readonly DataField FBShareCount = new DataField("fb_share_count", 0);

    public static readonly DataField[] DataFields =
    {
        FBShareCount
    };
}
