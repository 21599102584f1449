/*
 * Extension helpers that turn an operation's result into a success flag and map project states
 * onto project statuses.
 */
using IPress.Models;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using System;

namespace IPress
{
    public static class ApiExtensions
    {
        /// <summary>
        /// A missing result counts as failure; only a present result of zero is success.
        /// </summary>
        public static bool IsOperationSuccessful(this ProjectOperation operation) =>
            operation.OperationResult.HasValue ? operation.OperationResult.Value == 0 : false;

        public static ProjectStatus ToProjectStatus(this ProjectState state)
        {
            switch (state)
            {
                case ProjectState.Open:
                    return ProjectStatus.Active;
                case ProjectState.Paused:
                    return ProjectStatus.Paused;
                case ProjectState.Closed:
                    return ProjectStatus.Closed;
                default:
                    // States other than Open, Paused and Closed throw rather than get a fallback
                    // status.
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }
    }
}
