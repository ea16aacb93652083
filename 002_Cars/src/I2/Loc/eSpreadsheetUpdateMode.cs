namespace I2.Loc
{
    /// <summary>
    /// None is 0, so an unset mode downloads no translations.
    /// </summary>
    public enum eSpreadsheetUpdateMode
    {
        None,           // Translations won't be downloaded
        Replace,        // All translations will be replaced
        Merge,          // Current terms will be merged with the new ones, using "_" and "--" as subterms indicators
        AddNewTerms     // Only the terms which are not present in the current language will be added, preserving all current translations
    }
}
