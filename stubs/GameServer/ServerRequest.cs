// Stand-in for the game's server: one request's path and fields (query string and body merged).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// GET fields come from the query string as BaseRequest.GetUrlParameterString writes it
    /// (?LoginToken=..&data=.., data escaped). POST fields come from the body: JSON (as
    /// BaseRequest.GetDataString writes it) when it starts with '{', else a form/query string.
    /// The login token is the LoginToken field, or a LoginToken header, or "Authorization: Bearer ..".
    /// </summary>
    public class ServerRequest
    {
        public string Method;
        public string Path;
        public JObject Fields = new JObject();
        public string Token;

        public static ServerRequest Read(HttpListenerRequest http)
        {
            ServerRequest request = new ServerRequest();
            request.Method = http.HttpMethod.ToUpperInvariant();

            string rawUrl = http.RawUrl ?? "/";
            int queryStart = rawUrl.IndexOf('?');
            string path = queryStart >= 0 ? rawUrl.Substring(0, queryStart) : rawUrl;
            request.Path = NormalizePath(Uri.UnescapeDataString(path));

            if (queryStart >= 0)
            {
                AddPairs(request.Fields, rawUrl.Substring(queryStart + 1), false);
            }

            if (http.HasEntityBody)
            {
                string body;
                using (StreamReader reader = new StreamReader(http.InputStream, http.ContentEncoding ?? Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                string trimmed = body.Trim();
                if (trimmed.StartsWith("{"))
                {
                    JObject json = JObject.Parse(trimmed);
                    foreach (KeyValuePair<string, JToken> pair in json)
                    {
                        request.Fields[pair.Key] = pair.Value;
                    }
                }
                else if (trimmed.Length > 0)
                {
                    AddPairs(request.Fields, trimmed, true);
                }
            }

            request.Token = request.GetString("LoginToken");
            if (string.IsNullOrEmpty(request.Token))
            {
                request.Token = http.Headers["LoginToken"];
            }

            string authorization = http.Headers["Authorization"];
            if (string.IsNullOrEmpty(request.Token) && !string.IsNullOrEmpty(authorization))
            {
                request.Token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                    ? authorization.Substring(7).Trim()
                    : authorization.Trim();
            }

            if (request.Token == null)
            {
                request.Token = string.Empty;
            }

            return request;
        }

        private static string NormalizePath(string path)
        {
            string[] parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts);
        }

        private static void AddPairs(JObject fields, string text, bool isForm)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }

                int equals = pair.IndexOf('=');
                string key = equals >= 0 ? pair.Substring(0, equals) : pair;
                string value = equals >= 0 ? pair.Substring(equals + 1) : string.Empty;
                fields[Decode(key, isForm)] = Decode(value, isForm);
            }
        }

        private static string Decode(string text, bool isForm)
        {
            if (isForm)
            {
                return WebUtility.UrlDecode(text);
            }

            try
            {
                return Uri.UnescapeDataString(text);
            }
            catch (UriFormatException)
            {
                return text;
            }
        }

        private JToken Get(string name)
        {
            return Fields.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        public string GetString(string name)
        {
            JToken token = Get(name);
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }

            return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
        }

        public int GetInt(string name, int fallback = 0)
        {
            double value;
            return TryGetNumber(name, out value) ? (int)value : fallback;
        }

        public float GetFloat(string name, float fallback = 0f)
        {
            double value;
            return TryGetNumber(name, out value) ? (float)value : fallback;
        }

        public bool GetBool(string name)
        {
            string text = GetString(name);
            return text != null && (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1");
        }

        public List<string> GetStringList(string name)
        {
            List<string> list = new List<string>();
            JToken token = Get(name);
            if (token is JArray)
            {
                foreach (JToken item in (JArray)token)
                {
                    list.Add((string)item);
                }
            }
            else if (token != null && token.Type == JTokenType.String)
            {
                list.AddRange(((string)token).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }

            return list;
        }

        private bool TryGetNumber(string name, out double value)
        {
            value = 0;
            string text = GetString(name);
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                value = 1;
                return true;
            }

            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
