// Stand-in for the game's server: the reply envelope, in the shape of the game's RawResponse<T>.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// {"result":"ok","message":"","content":{...}} on success;
    /// {"result":"error","message":..,"error":"no_data","error_description":..} on a failure the
    /// game checks for (HTTP 200 as well, so the client reads the body either way).
    /// </summary>
    public class ServerReply
    {
        public int StatusCode = 200;
        public string Error;
        public string ErrorDescription;
        public JToken Content;

        public static ServerReply Ok(object content)
        {
            ServerReply reply = new ServerReply();
            reply.Content = content == null ? JValue.CreateNull() : JToken.FromObject(content);
            return reply;
        }

        public static ServerReply Data(object data)
        {
            return Ok(new { data = data });
        }

        public static ServerReply Fail(string error, string description, int statusCode = 200)
        {
            ServerReply reply = new ServerReply();
            reply.Error = error;
            reply.ErrorDescription = description;
            reply.StatusCode = statusCode;
            return reply;
        }

        public string ToJson()
        {
            JObject envelope = new JObject();
            if (string.IsNullOrEmpty(Error))
            {
                envelope["result"] = "ok";
                envelope["message"] = "";
                envelope["content"] = Content;
            }
            else
            {
                envelope["result"] = "error";
                envelope["message"] = ErrorDescription ?? Error;
                envelope["error"] = Error;
                envelope["error_description"] = ErrorDescription ?? Error;
            }

            return envelope.ToString(Formatting.None);
        }
    }
}
