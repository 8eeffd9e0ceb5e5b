namespace Fenlalio.CommonLibrary.SOA
{
    /// <summary>
    /// Who sends a service request
    /// </summary>
    public class RequestMessageInfo
    {
        public string ApplicationName { get; set; }

        public string CompanyCode { get; set; }

        public string UserCode { get; set; }
    }
}
