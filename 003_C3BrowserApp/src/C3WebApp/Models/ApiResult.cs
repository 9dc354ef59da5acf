namespace C3WebApp.Models
{
    /// <summary>
    /// Body of a successful API reply: the requested data with Success set.
    /// </summary>
    public class ApiSuccessResult<T>
    {
        public bool Success = true;
        public T Data;
        public ApiSuccessResult(T data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Body of a failed API reply: the error and the data to show in its place, with Success cleared.
    /// </summary>
    public class ApiErrorResult<TError, T>
    {
        public bool Success = false;
        public TError Error;
        public T Data;
        public ApiErrorResult(TError error, T data)
        {
            Error = error;
            Data = data;
        }
    }
}
