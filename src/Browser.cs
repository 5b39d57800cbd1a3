using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace ZalraDex.com.albetix.timeclock
{
    /// <summary>
    /// Client of the server's SOAP web service, which lives on the host named by the Domain setting.
    /// </summary>
    [WebServiceBinding(Name = "BrowserSoap", Namespace = ServiceNamespace)]
    internal class Browser : SoapHttpClientProtocol
    {
        private const string ServiceNamespace = "http://tempuri.org/";

        /* Read before the first client is made: under Mono, System.Web's set-up then changes where settings come from */
        private static readonly string ServiceUrl = ConfigurationManager.AppSettings["Domain"] + "/Browser.asmx";

        public Browser()
        {
            Url = ServiceUrl;
        }

        /// <summary>
        /// Sends an error report.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "Function0", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void Function0(string report)
        {
            Invoke("Function0", new object[] { report });
        }

        /// <summary>
        /// The version info: a bare version or JSON with MinVersion, CurrentVersion, UpdatePath and UpdateHash.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "Function1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Function1()
        {
            return (string)Invoke("Function1", new object[0])[0];
        }

        /// <summary>
        /// Checks a hashed and salted password of a company login.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "Function4", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Function4(string companyLogin, string hashedPassword, string logEntry, out string outValue)
        {
            object[] results = Invoke("Function4", new object[] { companyLogin, hashedPassword, logEntry });
            outValue = (string)results[1];
            return (bool)results[0];
        }
    }
}
