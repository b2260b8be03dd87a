// Stands in for GameSparks.Core.GSTypedResponse of the GameSparks Unity SDK: an answer of the server, read from its JSON.
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        protected GSData response;

        public GSTypedResponse(GSData response)
        {
            this.response = response;
        }

        public GSData BaseData
        {
            get { return response; }
        }

        public string JSONString
        {
            get { return response.JSON; }
        }

        public bool HasErrors
        {
            get { return response.ContainsKey("error"); }
        }

        /// <summary>The "error" object of the answer, or null.</summary>
        public GSData Errors
        {
            get
            {
                object error;
                if (!response.BaseData.TryGetValue("error", out error))
                {
                    return null;
                }
                var errorObject = error as IDictionary<string, object>;
                return errorObject != null ? new GSData(errorObject) : new GSData(new Dictionary<string, object> { { "error", error } });
            }
        }

        /// <summary>The "scriptData" object of the answer, or null when it has none.</summary>
        public GSData ScriptData
        {
            get { return response.GetObject("scriptData"); }
        }
    }
}
