/*
 * Wraps a single TurboActivate instance behind static checks the rest of the add-in calls: whether
 * the machine is activated, whether the license is genuine, whether a date-valued feature still
 * lies in the future, starting a trial, and opening the activation wizard. Every method goes
 * through the shared _ta, which the static constructor points at the data file in the executing
 * assembly's folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using wyDay.TurboActivate;

namespace SELMEMEX.Core
{
    internal static class LicenseManager
    {
        private const string VersionGuid = "YOUR_TURBOACTIVATE_VERSION_GUID";
        private static readonly TurboActivate _ta;

        /// <summary>
        /// Runs once, before any member is first used; the data file is looked up beside the
        /// executing assembly, not in the current working directory.
        /// </summary>
        static LicenseManager()
        {
            string dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string datFile = Path.Combine(dllDir, "TurboActivate.dat");
            _ta = new TurboActivate(VersionGuid, datFile);
        }

        /// <summary>
        /// Name of the feature whose value HasActiveSubscription reads as an expiry date string.
        /// </summary>
        private const string SubField = "sub_expires";    // DATE_FUTURE feature


        /// <summary>
        /// true  → subscription je još aktivna;  
        /// daysLeft = broj dana do isteka (nula ako nije aktivna)
        /// </summary>
        public static bool HasActiveSubscription(out uint subDaysLeft)
        {
            // Set first so every early return reports zero days.
            subDaysLeft = 0;

            // 1. pročitaj datum
            string iso = _ta.GetFeatureValue(SubField);          // u Dashboard-u unosiš DATE_FUTURE
            if (string.IsNullOrWhiteSpace(iso)) return false;     // nema ga → nema subscription

            // 2. proveri validnost 
            if (!_ta.IsDateValid(iso,
                                 TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
                return false;                                  // istekla

            // 3. izračunaj dane
            DateTime exp = DateTime.Parse(iso);
            // DateTime.Parse reads the string with the current culture. For example, an expiry
            // 10.7 days from now gives TotalDays 10.7, which the cast truncates to 10, and a
            // negative span would be clamped to 0 by Math.Max before the cast.
            subDaysLeft = (uint)Math.Max(0, (exp - DateTime.Now).TotalDays);
            return true;
        }

        /// <summary>
        /// true = licenca validna (offline ili online)  
        /// false = nije aktivirano / istekla
        /// </summary>
        public static bool CheckLicense()
        {
            // The result is reduced to a bool below, so callers cannot tell which non-genuine case
            // occurred.
            IsGenuineResult res =
                _ta.IsGenuine(
                    0,               // daysBetweenChecks
                    3,               // graceDaysOnInetErr
                    true,            // skipOffline
                    false            // offlineShowInetErr
                );
            // InternetError counts as valid, so a machine that cannot reach the activation server
            // still passes this check.
            return res == IsGenuineResult.Genuine ||
                res == IsGenuineResult.GenuineFeaturesChanged ||
                res == IsGenuineResult.InternetError;

        }

        /// <summary>
        /// true ako je ovo računar sa Node-lockom
        /// </summary>
        public static bool Activated()
        {
            // Unlike CheckLicense, no genuineness result is examined here.
            bool TA_IsActivated = _ta.IsActivated();
            return TA_IsActivated;
        }

        /// <summary>
        /// pokreće trial i vraća broj preostalih dana (0 ako nije uspelo)
        /// </summary>
        public static uint Trial()
        {

            uint daysLeft = 0;
            // The same flag set goes to UseTrial and TrialDaysRemaining, so both calls address the
            // same per-user verified trial.
            TA_Flags Flags = TA_Flags.TA_USER | TA_Flags.TA_VERIFIED_TRIAL;

            try
            {
                _ta.UseTrial(Flags,
                             null);             // dobija se iz dashboard portala
                                                     //provera koliko još ostaje dana
                daysLeft = _ta.TrialDaysRemaining(Flags);
                // A returned 0 can mean an exhausted trial as well as a failure to start one.
                return daysLeft;
            }
            catch (TurboActivateException ex)
            {
                // Only TurboActivateException is caught; the user sees a message box and the
                // method returns the initial 0.
                MessageBox.Show("Failed to start the trial: " + ex.Message);
                return daysLeft;
            }
        }

        /// <summary>
        /// Otvara wizard ako korisnik hoće ručne akcije
        /// </summary>
        public static void ShowActivationWizard()
        {
            // The wizard executable is expected in the same folder the static constructor uses for
            // the data file.
            string exe = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "TurboActivate.exe");
            // Process.Start may return null, in which case ?. skips the wait; otherwise the
            // calling thread blocks until the wizard closes.
            System.Diagnostics.Process
                  .Start(exe)?.WaitForExit();
        }
    }

}
