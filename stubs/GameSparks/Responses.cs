// Stands in for the response classes of the GameSparks Unity SDK (GameSparks.Api.Responses) that the game receives.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData response) : base(response)
        {
        }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData response) : base(response)
        {
        }
    }

    /// <summary>Answer to a request of the legacy GameSparksApi layer.</summary>
    public class CustomResponse : GSTypedResponse
    {
        public CustomResponse(GSData response) : base(response)
        {
        }

        public IDictionary<string, object> JSONData
        {
            get { return response.BaseData; }
        }
    }
}
