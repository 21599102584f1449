/*
 * Wraps the tool-project REST API for the app: each public method builds a request DTO or route
 * and hands it to the injected AuthenticationService, which performs the authenticated HTTP call.
 * Outgoing timestamps are stamped with DateTime.UtcNow, and date fields in successful project
 * responses are converted to local time before being returned. Device operation records are mapped
 * into operation DTOs, with nullable or non-finite doubles turned into nullable decimals by the
 * private helper. Methods keep no state beyond the shared authentication service, so they can be
 * called in any order.
 */
using System;
using System.Linq;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using System.Threading.Tasks;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using IPress.Models;
using Zenmebex.Logging;
using Newtonsoft.Json;

namespace IPress.Services
{
    public class ApiCommunicationService
    {
        /// <summary>
        /// Every request in this class goes through this single service; it is the class's only
        /// dependency.
        /// </summary>
        private readonly AuthenticationService _authenticationManager;

        public ApiCommunicationService(AuthenticationService authenticationManager)
        {
            _authenticationManager = authenticationManager;
        }

        public async Task<HttpResponse<UserInfoDto>> GetCurrentUserDataAsync()
        {
            return await _authenticationManager.HttpGetAuthenticatedAsync<UserInfoDto>("me");
        }

        public async Task<HttpResponse> UpdateCurrentUserDataAsync(string company, string firstName, string lastName)
        {
            // A company of "unknown" in any casing, e.g. "Unknown", is sent as null; any other
            // value passes through unchanged, and a null company would throw on Equals.
            var dto = new UpdateUserInfoDto()
            {
                Company = company.Equals("unknown", StringComparison.InvariantCultureIgnoreCase) ? null : company,
                FirstName = firstName,
                LastName = lastName
            };
            return await _authenticationManager.HttpPutAuthenticatedAsync("me", dto);
        }

        public async Task<HttpResponse<ProjectListItemDto[]>> GetProjectsAsync()
        {
            // ConfigureAwait(true) resumes on the captured context before the content is mutated.
            // Only successful results are touched; failed responses are returned as they are.
            var result = await _authenticationManager.HttpGetAuthenticatedAsync<ProjectListItemDto[]>("projects").ConfigureAwait(true);
            if (result.Result == HttpResult.Success)
            {
                foreach (var p in result.Content)
                {
                    // The null-conditional keeps missing dates null; ToLocalTime treats Utc and
                    // Unspecified values as UTC and leaves Local values unchanged.
                    p.CreationDate = p.CreationDate?.ToLocalTime();
                    p.ClosingDate = p.ClosingDate?.ToLocalTime();
                }
            }
            return result;
        }
        
        public async Task<HttpResponse<FullProjectDto>> GetProjectAsync(int projectId)
        {
            var result = await _authenticationManager.HttpGetAuthenticatedAsync<FullProjectDto>($"projects/{projectId}").ConfigureAwait(true);
            if (result.Result == HttpResult.Success)
            {
                var project = result.Content;

                project.CreationDate = project.CreationDate?.ToLocalTime();
                project.ClosingDate = project.ClosingDate?.ToLocalTime();
                // Walks every step and each step's operations so that all dates in the returned
                // project are local time; OperationDate is not nullable, so it is converted
                // directly.
                foreach (var s in project.ProjectSteps)
                {
                    s.StartDate = s.StartDate?.ToLocalTime();
                    s.EndDate = s.EndDate?.ToLocalTime();
                    s.LastServiceDate = s.LastServiceDate?.ToLocalTime();
                    foreach (var o in s.Operations)
                    {
                        o.OperationDate = o.OperationDate.ToLocalTime();
                    }
                }
            }
            return result;
        }

        public async Task<HttpResponse<CreatedProjectResultDto>> AddProjectAsync(string projectName, string comment)
        {
            // The creation time is taken on the client at the moment of the call, in UTC.
            var dto = new CreateProjectDto()
            {
                ProjectName = projectName,
                CreationDate = DateTime.UtcNow,
                Comment = comment
            };
            return await _authenticationManager.HttpPostAuthenticatedAsync<CreateProjectDto, CreatedProjectResultDto>("projects", dto);
        }

        public async Task<HttpResponse> UpdateProjectAsync(int projectId, string projectName, string comment)
        {
            var dto = new UpdateProjectInfoDto()
            {
                ProjectName = projectName,
                Comment = comment
            };
            return await _authenticationManager.HttpPutAuthenticatedAsync($"projects/{projectId}", dto);
        }

        public async Task<HttpResponse> CloseProjectAsync(int projectId, string projectName, string comment)
        {
            // Uses the same endpoint and DTO as UpdateProjectAsync; only the ClosingDate set to
            // the current UTC time makes this a close.
            var dto = new UpdateProjectInfoDto()
            {
                ClosingDate = DateTime.UtcNow,
                ProjectName = projectName,
                Comment = comment
            };
            return await _authenticationManager.HttpPutAuthenticatedAsync($"projects/{projectId}", dto);
        }

        public async Task<HttpResponse> AddProjectStepAsync(int projectId, string userName, string toolSerialNumber, int startCounter)
        {
            // The step start time is the current UTC time, and the tool counter at start is stored
            // so the step can later be closed with an end counter.
            var dto = new CreateProjectStepDto()
            {
                StartDate = DateTime.UtcNow,
                UserName = userName,
                ToolSerialNumber = toolSerialNumber,
                StartToolCounter = startCounter
            };
            return await _authenticationManager.HttpPostAuthenticatedAsync($"projects/{projectId}/steps", dto);
        }

        public async Task<HttpResponse> CloseProjectStepAsync(int projectId, string toolSerialNumber, int endCounter, DateTime lastServiceDate)
        {
            // lastServiceDate is sent as given, with no time zone conversion, unlike EndDate.
            var dto = new CloseProjectStepDto()
            {
                EndDate = DateTime.UtcNow,
                EndToolCounter = endCounter,
                LastServiceDate = lastServiceDate
            };
            return await _authenticationManager.HttpPutAuthenticatedAsync($"projects/{projectId}/steps", dto);
        }

        public async Task<HttpResponse> AddProjectStepOperationsAsync(int projectId, string toolSerialNumber, System.Collections.Generic.IEnumerable<ZenmebexToolOperation> operations)
        {
            // Select is lazy; ToArray below materializes the DTOs once before sending. A missing
            // operation date becomes 0; otherwise new DateTimeOffset uses the DateTime's Kind, so
            // Local or Unspecified values are offset by the local zone before conversion to Unix
            // seconds. A null Pressure becomes NaN and then null, while 1.5 becomes 1.5m.
            var dto = operations.Select(o => new Zenmebex.API.DataTransferObjects.Zenmebex.V1.CreateToolOperationForProjectStepDto
            {
                ToolTotalCounter = o.TotalCounter,

                OperationDate = o.OperationDate.HasValue ? new DateTimeOffset(o.OperationDate.Value).ToUnixTimeSeconds() : 0,
                Temperature = o.Temperature,
                Pressure = ToDecimalOrNull(o.Pressure ?? double.NaN),

                TotalOperatingTime = o.Samples,
                BatteryVoltageMain = o.BatteryVoltageMain,

                TotalCurrentConsumption = ToDecimalOrNull(o.CurrentConsumption ?? double.NaN),

                OperationStopId = o.OperationStopId,
                OperationInfoId = o.OperationInfoId
            });
            return await _authenticationManager.HttpPostAuthenticatedAsync($"projects/{projectId}/steps/operations", dto.ToArray());
        }

        /// <summary>
        /// Not async, so the argument checks throw at call time rather than inside the returned
        /// task. The serial number is escaped for the route, e.g. "AB 12" becomes "AB%2012".
        /// </summary>
        public Task<HttpResponse> EditProjectStepOperationAsync(int projectId, string toolSerialNumber, int toolOperationNumber, string comment)
        {
            if (toolSerialNumber == null)
                throw new ArgumentNullException(nameof(toolSerialNumber));
            if (toolSerialNumber.Contains('/'))
                throw new ArgumentException("Tool serial number contains illegal character '/'");
            var dto = new BaseToolOperationExtensionDto()
            {
                Comment = comment
            };
            return _authenticationManager.HttpPutAuthenticatedAsync($"projects/{projectId}/steps/toolseries/{Uri.EscapeDataString(toolSerialNumber)}/operations/{toolOperationNumber}", dto);
        }

        public async Task<HttpResponse> DeleteProjectAsync(int projectId)
        {
            // Deletes the project by id and returns the service's response without inspecting it.
            return await _authenticationManager.HttpDeleteAuthenticatedAsync($"projects/{projectId}");
        }

        /// <summary>
        /// Applies the same null and '/' checks as EditProjectStepOperationAsync before building
        /// the toolseries route.
        /// </summary>
        public Task<HttpResponse<ToolDefinitionBaseDto>> GetToolDefinitionForSerialNumberAsync(string toolSerialNumber)
        {
            if (toolSerialNumber == null)
                throw new ArgumentNullException(nameof(toolSerialNumber));
            if (toolSerialNumber.Contains('/'))
                throw new ArgumentException("Tool serial number contains illegal character '/'");
            return _authenticationManager.HttpGetAuthenticatedAsync<ToolDefinitionBaseDto>("toolseries/" + Uri.EscapeDataString(toolSerialNumber));
        }

        #region Helper Methods

        /// <summary>
        /// Maps a double to a decimal, or to null when there is no decimal equivalent. NaN and
        /// infinities return null directly; finite values beyond the decimal range, e.g. 1e30, make
        /// Convert.ToDecimal throw, and the catch turns that into null.
        /// </summary>
        private static decimal? ToDecimalOrNull(double d)
        {
            if (double.IsNaN(d)) return null;
            if (double.IsInfinity(d)) return null;
            try
            {
                return Convert.ToDecimal(d);
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
