/// <summary>
/// Settings shared by the whole game.
/// </summary>
public static class GlobalSettings
{
    /// <summary>
    /// The secret from which the save data's encryption key is derived.
    /// </summary>
    public const string SecretKey = "wisdom-tower-defence-save";
}
