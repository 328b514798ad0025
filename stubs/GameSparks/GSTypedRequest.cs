// Stands in for the GameSparks SDK's request/response base (GameSparks.Core): a stand-in; Send records
// the request in GSStandIn and answers on a later frame with the reply set for it.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSTypedRequest<RequestType, ResponseType>
        where RequestType : GSTypedRequest<RequestType, ResponseType>
        where ResponseType : GSTypedResponse, new()
    {
        internal readonly GSStandIn.Request record;

        protected GSTypedRequest()
        {
            record = new GSStandIn.Request { Type = GetType().Name, Attributes = new Dictionary<string, object>() };
        }

        protected RequestType Set(string key, object value)
        {
            record.Attributes[key] = value;
            return (RequestType)this;
        }

        public void Send(Action<ResponseType> callback)
        {
            GSStandIn.Send(record, reply => callback?.Invoke(new ResponseType
            {
                request = record,
                ScriptData = reply.scriptData ?? new GSData(),
                Errors = reply.errors
            }));
        }
    }

    public class GSTypedResponse
    {
        internal GSStandIn.Request request;
        public GSData ScriptData { get; internal set; }
        public GSData Errors { get; internal set; }
        public bool HasErrors => Errors != null;
    }
}
