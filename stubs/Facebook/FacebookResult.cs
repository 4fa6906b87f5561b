// Stand-in for the Facebook SDK (Facebook.Unity): the one result type behind ILoginResult and IGraphResult.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    internal sealed class FacebookResult : ILoginResult, IGraphResult
    {
        public FacebookResult(IDictionary<string, object> resultDictionary, string error)
        {
            ResultDictionary = resultDictionary;
            Error = error;
            RawResult = resultDictionary == null ? null : JsonConvert.SerializeObject(resultDictionary);
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled
        {
            // Always false here; the Facebook SDK reports true when the user cancels.
            get { return false; }
        }

        public Texture2D Texture { get; set; }
    }
}
