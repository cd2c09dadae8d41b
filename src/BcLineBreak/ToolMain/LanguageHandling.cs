/*
 * Sets the UI culture of the current thread, and of two resource classes, to German or English.
 * The choice depends on the host product's registry key under the current user.
 */
using System;

using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;

using Microsoft.Win32;

using System.Threading;
using System.Reflection;
using System.Windows;
using System.Globalization;

namespace BcLineBreak.ToolMain
{
    class LanguageHandling
    {
        /// <summary>
        /// Diese Procedur setzt den aktuellen Spache
        /// für diese Anwendung
        /// </summary>
        internal static void SetCurrentLanguageRessources()
        {
            RegistryKey key = Registry.CurrentUser;
            string regKeyAddress = "";

            // Reflection reads RegistryProductRootKey when the host exposes it, otherwise
            // MachineRegistryProductRootKey, and uses the result as the subkey path.
            if (HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey") != null)
                regKeyAddress = HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();
            else
                regKeyAddress = HostApplicationServices.Current.GetType().GetProperty("MachineRegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();

            // OpenSubKey returns null when the key is missing, and that case is handled below as
            // English.
            RegistryKey rKey = key.OpenSubKey(regKeyAddress, true);

            // A using block accepts a null key and then skips disposal.
            using (rKey)
            {
                // A key ending in ":407" selects German; every other key, or none, falls back to English.
                if (rKey != null && rKey.Name.EndsWith(":407"))
                {
                    Resources.Res.Culture = CultureInfo.CreateSpecificCulture("de");
                    Lizenz.CommonRes.Culture = CultureInfo.CreateSpecificCulture("de");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                }
                else
                {
                    Resources.Res.Culture = CultureInfo.CreateSpecificCulture("en");
                    Lizenz.CommonRes.Culture = CultureInfo.CreateSpecificCulture("en");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }


            }


        }
    }
}
