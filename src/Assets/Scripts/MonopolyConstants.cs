/// <summary>
/// Holds the board skin in use, Business unless changed, and the currency sign.
/// </summary>
public static class MonopolyConstants
{
    public enum Skins { Business, Monopoly }

    public static Skins Skin = Skins.Business;
    public const string Currency = "$";
}
