// Stand-in for Microsoft.Identity.Client (MSAL) sign-in. The Microsoft sign-in service that the
// importer's confidential client asks for its Exchange token can't be reached from here, so this
// client issues the access token locally, with no network. Only the members that src/Program.cs
// and src/Program.MailService.cs call.
namespace Microsoft.Identity.Client
{
    public interface IConfidentialClientApplication
    {
        AcquireTokenForClientParameterBuilder AcquireTokenForClient(IEnumerable<string> scopes);
    }

    public class ConfidentialClientApplicationBuilder
    {
        private string _clientId;
        private string _tenantId;

        public static ConfidentialClientApplicationBuilder Create(string clientId)
        {
            return new ConfidentialClientApplicationBuilder { _clientId = clientId };
        }

        public ConfidentialClientApplicationBuilder WithClientSecret(string clientSecret)
        {
            return this;
        }

        public ConfidentialClientApplicationBuilder WithTenantId(string tenantId)
        {
            _tenantId = tenantId;
            return this;
        }

        public IConfidentialClientApplication Build()
        {
            return new ConfidentialClientApplication(_clientId, _tenantId);
        }
    }

    internal class ConfidentialClientApplication : IConfidentialClientApplication
    {
        private readonly string _clientId;
        private readonly string _tenantId;

        internal ConfidentialClientApplication(string clientId, string tenantId)
        {
            _clientId = clientId;
            _tenantId = tenantId;
        }

        public AcquireTokenForClientParameterBuilder AcquireTokenForClient(IEnumerable<string> scopes)
        {
            return new AcquireTokenForClientParameterBuilder($"{_tenantId}/{_clientId}/{string.Join(" ", scopes)}");
        }
    }

    public class AcquireTokenForClientParameterBuilder
    {
        private readonly string _subject;

        internal AcquireTokenForClientParameterBuilder(string subject)
        {
            _subject = subject;
        }

        /// <summary>
        /// The token is made here: the subject it was asked for and a fresh random part.
        /// </summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            string token = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{_subject}/{Guid.NewGuid():N}"));
            return Task.FromResult(new AuthenticationResult(token));
        }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }
}
