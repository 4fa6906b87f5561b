namespace Pribelor.Event.WebRequest.Response
{
    public class RawResponse<T> where T : class
    {
        //result - will contain the result of the call
        public string result;

        //message - contains any info related to the call
        public string message;

        //content - contains the actual content of the request
        public T content;

        public string error;
        public string error_description;
    }
}
