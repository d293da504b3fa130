/*
 * Checks serial keys against one fixed regular expression and saves a key to the application
 * settings only when it matches, so that ValidateSavedSerialKey can later recheck whatever value
 * was stored.
 */
using System.Text.RegularExpressions;

namespace WmpCreator.Helpers
{
    public class ActivationHelper
    {
        #region Private fields
        string regexPattern = @"^[a-z]{3}[0-9]{2}[-][A-Z]{2}[0-9]{3}[-][xyz][abc][IJK][149][237][-][0-9]{2}[a-z]{2}[A-Z][-][fgh][A-Z][0-9][a-z][456]$";
        #endregion

        #region Public methods
        public bool ValidateSerialKey(string enteredSerialKey)
        {
            Regex regex = new Regex(regexPattern);
            // A key that does not match is not stored, and the saved key stays as it was; the
            // method just returns false.
            if (regex.IsMatch(enteredSerialKey))
            {
                Properties.Settings.Default.SerialKey = enteredSerialKey;
                Properties.Settings.Default.Save();
                return true;
            }
            return false;
        }
        public bool ValidateSavedSerialKey()
        {
            Regex regex = new Regex(regexPattern);
            return regex.IsMatch(Properties.Settings.Default.SerialKey);
        }
        #endregion
    }
}
