/*
 * Holds a web call's outcome as a status code plus either typed content and a message, or error
 * text. Each constructor fills one case and leaves the other fields at their defaults.
 */
namespace Pribelor.Event.WebRequest.Response
{
    public class WebResponse<T>
    {
        public WebResponse(long responseCode, T content, string message) {
            this.responseCode = responseCode;
            this.content = content;
            this.message = message;
        }
        public WebResponse(long responseCode, string error, string error_desc = null) {
            this.responseCode = responseCode;
            this.error = error;
            this.error_desc = error_desc;
        }
        public long responseCode;
        public string error;
        public string message;
        public string error_desc; //second line of info when necessary
        public T content;
        /// <summary>
        /// Falls back to error_desc when error is null or empty; for example, error "" with
        /// error_desc "timeout" yields "timeout".
        /// </summary>
        public string Error { get { return string.IsNullOrEmpty(error) ? error_desc : error; } }
    }
}
