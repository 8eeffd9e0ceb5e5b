/*
 * Exposes three appSettings values by key, reading the configuration on every access; a key that
 * is absent yields null.
 */
namespace Fenlalio.CommonLibrary.Common
{
    using System.Configuration;

    /// <summary>
    /// Settings common to the applications, read from appSettings
    /// </summary>
    public static class CommonSettings
    {
        public static string ApplicationName { get { return ConfigurationManager.AppSettings["ApplicationName"]; } }

        public static string SystemCompanyCode { get { return ConfigurationManager.AppSettings["SystemCompanyCode"]; } }

        public static string SystemUserCode { get { return ConfigurationManager.AppSettings["SystemUserCode"]; } }
    }
}
