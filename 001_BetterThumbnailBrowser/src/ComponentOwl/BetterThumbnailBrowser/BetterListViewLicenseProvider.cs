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
            // Validate asks for an exception, IsValid for a plain null.
            if (allowExceptions)
            {
                throw new LicenseException(type, instance);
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
