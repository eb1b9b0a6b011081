// Stand-in for the device maker's licence key and software admin window (plain stand-in): it
// always refuses. No key is ever found, no feature is enabled, CheckProductLicense() returns
// EmptyKey, and the key-changed event is never raised.
#pragma warning disable CS0067 // the key never changes
using System;
using System.Collections.Generic;
using System.Windows;

namespace EZMetrology.DRM
{
    public static class EzKey
    {
        // EmptyKey comes first, so an unset status is a refusing one too.
        public enum EzKeyStatus
        {
            EmptyKey, RecordKeyNotFound, WrongHdIndex, TooManyInstances, TimeExpired, UseExpired, TimeNearExpire,
            UseNearExpire, Ok, Demo, Account, SuiteExpired, error, announce_sunset, announce_maintenance
        }

        public enum InstancesNumberVerificationStatus { Undefined }
    }

    public class ProductChecker
    {
        public event EventHandler<LicenseChangedEventArgs> OnKeyChanged;

        public IReadOnlyList<int> EnabledFeatures { get; } = new int[0];
        public EzKey.InstancesNumberVerificationStatus InstancesNumberStatus => EzKey.InstancesNumberVerificationStatus.Undefined;

        public EzKey.EzKeyStatus CheckProductLicense() => EzKey.EzKeyStatus.EmptyKey;

        public void CheckKeyAtStart()
        {
        }

        public void StartContinuousCheck()
        {
        }

        public void StopContinuousCheck()
        {
        }

        public void RemoveRecordFromKey(string record)
        {
        }
    }

    public class LicenseChangedEventArgs : EventArgs
    {
        public IReadOnlyList<int> NewFeatures { get; } = new int[0];
    }
}

namespace EZMetrology.UI.Windows
{
    public class SoftwareAdminWindow : Window
    {
        public SoftwareAdminWindow(Action checkForUpdates, DRM.ProductChecker productChecker)
        {
            Title = "Software";
            Content = "No licence key found.";
        }
    }

    public class UpdaterFailedException : Exception
    {
    }
}
