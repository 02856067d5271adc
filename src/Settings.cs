/// <summary>
/// The game's own settings, stored from the Settings row beside BaseSettings.GameSettingFields.
/// </summary>
public class Settings
{
    /// <summary>
    /// The promoted games as JSON text: [{"name":..,"image_url":..,"android_url":..,"ios_url":..,"rate":..}].
    /// </summary>
    public static DataField PromoList = new DataField("promo_list", "[]");

    public static DataField[] GameSettingFields =
    {
        PromoList
    };
}
