namespace CyveTor.Client.ErrorCodeHandling
{
    public class ErrorCodeInfo
    {
        public ErrorCodeInfo(string errorCode)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
