/*
 * Six plural categories from Zero to Plural; Zero is the default.
 */
namespace I2.Loc
{
    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural
    }
}
