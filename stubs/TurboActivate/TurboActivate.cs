// Stand-in for the TurboActivate licensing library and its server, with only the members the add-in calls.
// It always refuses: not genuine, not activated, no feature values, no trial days. No key, setting or date changes that.
using System;

namespace wyDay.TurboActivate
{
    public enum IsGenuineResult
    {
        Genuine,
        GenuineFeaturesChanged,
        InternetError,
        NotActivated
    }

    [Flags]
    public enum TA_Flags : uint
    {
        TA_USER = 1,
        TA_VERIFIED_TRIAL = 16
    }

    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 1
    }

    public class TurboActivateException : Exception
    {
    }

    public class TurboActivate
    {
        public TurboActivate(string versionGuid, string pdetsFilename)
        {
        }

        public IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr, bool skipOffline, bool offlineShowInetErr) =>
            IsGenuineResult.NotActivated;

        public bool IsActivated() => false;

        public string GetFeatureValue(string featureName) => null;

        public bool IsDateValid(string dateTime, TA_DateCheckFlags flags) => false;

        public void UseTrial(TA_Flags flags, string extraData)
        {
        }

        public uint TrialDaysRemaining(TA_Flags useTrialFlags) => 0;
    }
}
