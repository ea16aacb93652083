/*
 * Imports a UTF-8 CSV file into the first I2 localization source, replacing its contents. It then
 * switches to the device's system language when the sources have it and refreshes all localized
 * content.
 */
using System.Text;
using I2.Loc;
using UnityEngine;

namespace Localization
{
    public static class LocalizationSource
    {
        public static void SetLocSource(string sourcePath)
        {
            string csv = LocalizationReader.ReadCSVfile(sourcePath, Encoding.UTF8);
            // Sources are refreshed before Sources[0] is read.
            LocalizationManager.UpdateSources();
            LocalizationManager.Sources[0].Import_CSV(string.Empty, csv, eSpreadsheetUpdateMode.Replace, ',');
            string systemLanguage = Application.systemLanguage.ToString();
            if (LocalizationManager.HasLanguage(systemLanguage, true, true, true))
            {
                LocalizationManager.CurrentLanguage = systemLanguage;
            }

            LocalizationManager.LocalizeAll(true);
        }
    }
}
