/*
 * Login, Logout and SaveLogin have empty bodies. IsOneYearLicense always returns false, and
 * IsValidEmail returns true for every input, including null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GALMENIX
{
    public class ClsAccount
    {
        internal static void SaveLogin()
        {
            
        }

        internal static void Login()
        {
            
        }

        internal static void Logout()
        {
            
        }

        internal static bool IsOneYearLicense()
        {
            return false;
        }

        internal static bool IsValidEmail(string eml)
        {
            return true;
        }
    }
}
