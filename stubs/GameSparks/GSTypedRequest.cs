// Stands in for GameSparks.Core.GSRequest/GSTypedRequest of the GameSparks Unity SDK: a request is JSON-shaped data
// ("@class" plus its fields) handed to the in-process server stand-in (GameSparksServer); the answer comes on a later frame.
using System;

namespace GameSparks.Core
{
    public class GSRequest : GSRequestData
    {
        public GSRequest(string className)
        {
            Add("@class", className);
        }
    }

    public class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        protected GSRequest request;

        protected GSTypedRequest(string className)
        {
            request = new GSRequest(className);
        }

        public System.Collections.Generic.IDictionary<string, object> JSONData
        {
            get { return request.BaseData; }
        }

        /// <summary>The stand-in server is always reached, so durable requests need no queue.</summary>
        public TRequest SetDurable(bool durable)
        {
            return (TRequest)this;
        }

        public TRequest SetScriptData(GSRequestData scriptData)
        {
            request.AddObject("scriptData", scriptData);
            return (TRequest)this;
        }

        /// <summary>Sends the request as it is now; the callback gets the answer on a later frame.</summary>
        public void Send(Action<TResponse> callback, int timeoutSeconds)
        {
            GameSparks.GameSparksServer.Send(request.JSON, answer =>
            {
                if (callback != null)
                {
                    callback((TResponse)Activator.CreateInstance(typeof(TResponse), answer));
                }
            });
        }
    }
}
