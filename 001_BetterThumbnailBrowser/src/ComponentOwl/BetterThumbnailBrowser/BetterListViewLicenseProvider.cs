using System;
using System.ComponentModel;

namespace ComponentOwl.BetterThumbnailBrowser
{
    /// <summary>
    /// Grants a licence only after the control has been activated through Unlock; otherwise the
    /// control stays unlicensed.
    /// </summary>
    internal class BetterListViewLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (ControlInitializer.IsActivated)
            {
                return new ActivatedLicense();
            }
            // Validate asks for an exception, IsValid for a plain null. Validate by type alone
            // passes no instance, which LicenseException(type, instance) cannot name.
            if (allowExceptions)
            {
                throw (instance != null ? new LicenseException(type, instance) : new LicenseException(type));
            }
            return null;
        }

        private sealed class ActivatedLicense : License
        {
            public override string LicenseKey
            {
                get
                {
                    return string.Empty;
                }
            }

            public override void Dispose()
            {
            }
        }
    }
}
