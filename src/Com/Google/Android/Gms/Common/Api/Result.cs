namespace Com.Google.Android.Gms.Common.Api
{
    using UnityEngine;

    /// <summary>
    /// Result.
    /// </summary>
    public interface Result
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <returns>The status.</returns>
        Status getStatus();
    }

    /// <summary>
    /// Result callback.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// Raises the result event.
        /// </summary>
        /// <param name="arg_Result_1">Argue result.</param>
        void onResult(R arg_Result_1);
    }
}
