// Stand-in for the toolkit's licensing (namespace Atalasoft.Licensing). It has no licence to give:
// its provider always refuses, with a licence whose ErrorString says so.
using System;
using System.ComponentModel;

namespace Atalasoft.Licensing
{
    public class AtalaLicense : License
    {
        private readonly string _errorString;

        public AtalaLicense(string errorString)
        {
            _errorString = errorString;
        }

        public string ErrorString
        {
            get { return _errorString; }
        }

        public DateTime Expiration
        {
            get { return DateTime.MinValue; }
        }

        public override string LicenseKey
        {
            get { return null; }
        }

        /// <summary>A refused licence carries no flags.</summary>
        public string GetFlag(string name)
        {
            return null;
        }

        public override void Dispose()
        {
        }
    }

    public class AtalaLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return new AtalaLicense("No licence is installed for " + type.FullName + ": this stand-in always refuses.");
        }
    }

    public class AtalaLicenseContext : LicenseContext
    {
    }

    public class AtalasoftLicenseException : LicenseException
    {
        public AtalasoftLicenseException(Type type, object instance, string message) : base(type, instance, message)
        {
        }
    }
}
