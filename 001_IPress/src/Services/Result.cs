namespace IPress.Services
{
    /// <summary>
    /// Result of an operation: an error flag and a value
    /// </summary>
    public class Result<T>
    {
        /// <summary>
        /// A new instance counts as successful with a default value until SetError(true). The
        /// setters return this so calls can be chained.
        /// </summary>
        private bool _error;
        private T _result;

        public Result<T> SetError(bool error)
        {
            _error = error;
            return this;
        }

        public Result<T> SetResult(T result)
        {
            _result = result;
            return this;
        }

        public bool IsSuccessful() => !_error;

        public T GetResult() => _result;
    }
}
