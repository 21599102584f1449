// Stand-in for the Zenmebex web API (a server): its state and the work of each call
// (accounts and passwords, bearer tokens, user data, projects, steps, operations, comments, tool series).
// The state is kept in memory and, when a file is given, saved to it (Save) and read from it at the start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.ViewModels;

namespace ZenmebexApi
{
    /// <summary>A registered user.</summary>
    internal sealed class Account
    {
        public string Email, FirstName, LastName, Company, Phone, Language;
        public byte[] Salt, PasswordHash;
        public bool Newsletter;
        public DateTime RegistrationDate;
        public DateTime? ResetRequested;
        public string DisplayName => $"{FirstName} {LastName}";
    }

    /// <summary>The state of the server and the handlers of its routes.</summary>
    internal sealed class Store
    {
        // The app's own request/response models (001 IPress.Models), mirrored by name.
        private sealed class LoginRequestModel { public string Name { get; set; } public string Password { get; set; } public string ClientId { get; set; } }
        private sealed class TokenResponseModel { public string Token { get; set; } public DateTime Expires { get; set; } }
        private sealed class RefreshTokenModel { public string Token { get; set; } public string ClientId { get; set; } }
        private sealed class ResetRequestModel { public string Email { get; set; } public string ClientId { get; set; } }
        private sealed class Token { public Account Account; public DateTime Expires; }
        private sealed class Project { public Account Owner; public FullProjectDto Data; }
        private sealed class Saved { public Dictionary<string, Account> Accounts; public Dictionary<string, Token> Tokens; public Dictionary<int, Project> Projects; public int NextProjectId, NextOperationId; }

        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        // Tool series by the leading letters of a serial number; "" is the default.
        private static readonly Dictionary<string, ToolDefinitionBaseDto> ToolSeries = new Dictionary<string, ToolDefinitionBaseDto>(StringComparer.OrdinalIgnoreCase)
        {
            [""] = Series("ZENMEBEX iPress crimping tool", ToolType.Crimper, "100100", "2.5.0"),
            ["ZC"] = Series("ZENMEBEX iPress crimping tool", ToolType.Crimper, "100100", "2.5.0"),
            ["ZK"] = Series("ZENMEBEX iPress cutting tool", ToolType.Cutter, "100200", "1.8.2"),
            ["ZP"] = Series("ZENMEBEX iPress punching tool", ToolType.Puncher, "100300", "1.5.0"),
        };

        private readonly object _gate = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>(StringComparer.Ordinal);
        private readonly Dictionary<int, Project> _projects = new Dictionary<int, Project>();
        private int _nextProjectId = 1, _nextOperationId = 1;
        private readonly string _file;
        private static readonly JsonSerializerSettings Saving = new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects };

        /// <summary>A store kept in memory only (file null), or saved to the file and continued from it when it exists.</summary>
        public Store(string file = null)
        {
            _file = file;
            if (file == null || !File.Exists(file))
                return;
            var saved = JsonConvert.DeserializeObject<Saved>(File.ReadAllText(file), Saving);
            foreach (var account in saved.Accounts)
                _accounts.Add(account.Key, account.Value);
            foreach (var token in saved.Tokens)
                _tokens.Add(token.Key, token.Value);
            foreach (var project in saved.Projects)
                _projects.Add(project.Key, project.Value);
            _nextProjectId = saved.NextProjectId;
            _nextOperationId = saved.NextOperationId;
        }

        /// <summary>Writes the accounts, tokens, projects and next numbers to the file (if any).</summary>
        public void Save()
        {
            if (_file == null)
                return;
            lock (_gate)
                File.WriteAllText(_file, JsonConvert.SerializeObject(new Saved
                {
                    Accounts = _accounts,
                    Tokens = _tokens,
                    Projects = _projects,
                    NextProjectId = _nextProjectId,
                    NextOperationId = _nextOperationId,
                }, Saving));
        }

        private static ToolDefinitionBaseDto Series(string name, ToolType type, string material, string latestFirmware) => new ToolDefinitionBaseDto
        {
            FfeName = name,
            VfeName = name,
            MaterialNumber = material,
            ToolType = type,
            SalesUnit = "PCE",
            Quantity = 1,
            LatestFirmwareVersionForHardwareRevision = new Dictionary<int, string> { [1] = latestFirmware },
        };

        #region Helpers

        private static IResult Json(object value, int status = StatusCodes.Status200OK) =>
            Results.Text(JsonConvert.SerializeObject(value), "application/json", null, status);

        private static async Task<T> ReadAsync<T>(HttpRequest request) where T : class
        {
            try
            {
                using (var reader = new StreamReader(request.Body))
                    return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static byte[] Hash(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);

        private static DateTime Utc(DateTime? value) => value.HasValue ? value.Value.ToUniversalTime() : DateTime.UtcNow;

        private TokenResponseModel Issue(Account account)
        {
            var token = new Token { Account = account, Expires = DateTime.UtcNow + TokenLifetime };
            var text = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            _tokens[text] = token;
            return new TokenResponseModel { Token = text, Expires = token.Expires };
        }

        private static string Bearer(string header) =>
            header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;

        /// <summary>The account of a valid (known, unexpired) bearer token, else null.</summary>
        public Account Authenticate(string authorizationHeader)
        {
            var bearer = Bearer(authorizationHeader);
            lock (_gate)
                return bearer != null && _tokens.TryGetValue(bearer, out var token) && token.Expires > DateTime.UtcNow ? token.Account : null;
        }

        public void ExpireTokens()
        {
            lock (_gate)
                foreach (var token in _tokens.Values)
                    token.Expires = DateTime.UtcNow.AddSeconds(-1);
            Save();
        }

        private static Account Me(HttpRequest request) => (Account)request.HttpContext.Items[typeof(Account)];

        /// <summary>The caller's project, or null (unknown, or someone else's).</summary>
        private Project Find(HttpRequest request, int id) =>
            _projects.TryGetValue(id, out var p) && p.Owner == Me(request) ? p : null;

        private static FullProjectStepDto OpenStep(Project p) => p.Data.ProjectSteps.FirstOrDefault(s => !s.EndDate.HasValue);

        private static ProjectState State(Project p) =>
            p.Data.ClosingDate.HasValue ? ProjectState.Closed : OpenStep(p) != null ? ProjectState.Open : ProjectState.Paused;

        private static ToolDefinitionBaseDto SeriesOf(string serial)
        {
            var letters = new string((serial ?? string.Empty).TakeWhile(char.IsLetter).ToArray());
            return ToolSeries.TryGetValue(letters, out var series) ? series : ToolSeries[""];
        }

        #endregion

        #region Accounts and tokens

        public async Task<IResult> Login(HttpRequest request)
        {
            var body = await ReadAsync<LoginRequestModel>(request);
            if (body == null || string.IsNullOrEmpty(body.Name) || string.IsNullOrEmpty(body.Password))
                return Results.BadRequest();
            lock (_gate)
            {
                if (!_accounts.TryGetValue(body.Name.Trim(), out var account)
                    || !CryptographicOperations.FixedTimeEquals(Hash(body.Password, account.Salt), account.PasswordHash))
                    return Results.Unauthorized();
                return Json(Issue(account));
            }
        }

        /// <summary>A known token, even expired, is exchanged for a new one; the old one is then forgotten.</summary>
        public async Task<IResult> RefreshToken(HttpRequest request)
        {
            var body = await ReadAsync<RefreshTokenModel>(request);
            var old = body?.Token ?? Bearer(request.Headers.Authorization.ToString());
            lock (_gate)
            {
                if (old == null || !_tokens.TryGetValue(old, out var token))
                    return Results.Unauthorized();
                _tokens.Remove(old);
                return Json(Issue(token.Account));
            }
        }

        public async Task<IResult> Register(HttpRequest request)
        {
            var body = await ReadAsync<RegisterViewModel>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.Email) || !body.Email.Contains('@') || body.Password == null || body.Password.Length < 8
                || string.IsNullOrWhiteSpace(body.FirstName) || string.IsNullOrWhiteSpace(body.LastName) || string.IsNullOrWhiteSpace(body.CompanyName))
                return Results.BadRequest();
            lock (_gate)
            {
                var email = body.Email.Trim();
                if (_accounts.ContainsKey(email))
                    return Results.Conflict();
                var salt = RandomNumberGenerator.GetBytes(16);
                _accounts[email] = new Account
                {
                    Email = email,
                    Salt = salt,
                    PasswordHash = Hash(body.Password, salt),
                    FirstName = body.FirstName.Trim(),
                    LastName = body.LastName.Trim(),
                    Company = body.CompanyName.Trim(),
                    Phone = body.Phone,
                    Language = body.Language,
                    Newsletter = body.RegisterNewsletter,
                    RegistrationDate = DateTime.UtcNow,
                };
                return Results.StatusCode(StatusCodes.Status201Created);
            }
        }

        /// <summary>A known address gets a reset request (there is no mail here); an unknown one gets 404, which the app shows as its error.</summary>
        public async Task<IResult> ResetPassword(HttpRequest request)
        {
            var body = await ReadAsync<ResetRequestModel>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.Email))
                return Results.BadRequest();
            lock (_gate)
            {
                if (!_accounts.TryGetValue(body.Email.Trim(), out var account))
                    return Results.NotFound();
                account.ResetRequested = DateTime.UtcNow;
                return Results.NoContent();
            }
        }

        public IResult GetMe(HttpRequest request)
        {
            lock (_gate)
            {
                var me = Me(request);
                return Json(new UserInfoDto
                {
                    Email = me.Email,
                    FirstName = me.FirstName,
                    LastName = me.LastName,
                    Phone = me.Phone,
                    Company = me.Company,
                    RegistrationDate = me.RegistrationDate,
                    Roles = new[] { "Customer" },
                });
            }
        }

        public async Task<IResult> PutMe(HttpRequest request)
        {
            var body = await ReadAsync<UpdateUserInfoDto>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.FirstName) || string.IsNullOrWhiteSpace(body.LastName))
                return Results.BadRequest();
            lock (_gate)
            {
                var me = Me(request);
                me.FirstName = body.FirstName.Trim();
                me.LastName = body.LastName.Trim();
                me.Company = body.Company?.Trim();
                me.Phone = body.Phone;
                return Results.NoContent();
            }
        }

        #endregion

        #region Projects

        public IResult GetProjects(HttpRequest request)
        {
            lock (_gate)
            {
                var me = Me(request);
                return Json(_projects.Values.Where(p => p.Owner == me).OrderBy(p => p.Data.ProjectId).Select(p =>
                {
                    var open = OpenStep(p);
                    return new ProjectListItemDto
                    {
                        ProjectId = p.Data.ProjectId,
                        ProjectName = p.Data.ProjectName,
                        CreationDate = p.Data.CreationDate,
                        ClosingDate = p.Data.ClosingDate,
                        Comment = p.Data.Comment,
                        UserName = p.Data.UserName,
                        ProjectState = State(p),
                        OpenProjectStep = open == null ? null : new ProjectStepDto
                        {
                            UserName = open.UserName,
                            ToolCategory = open.ToolCategory,
                            ToolSerialNumber = open.ToolSerialNumber,
                            StartDate = open.StartDate,
                            EndDate = open.EndDate,
                        },
                    };
                }).ToArray());
            }
        }

        public IResult GetProject(HttpRequest request, int id)
        {
            lock (_gate)
            {
                var p = Find(request, id);
                if (p == null)
                    return Results.NotFound();
                p.Data.ProjectState = State(p);
                p.Data.CompanyName = p.Owner.Company;
                return Json(p.Data);
            }
        }

        public async Task<IResult> CreateProject(HttpRequest request)
        {
            var body = await ReadAsync<CreateProjectDto>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.ProjectName))
                return Results.BadRequest();
            lock (_gate)
            {
                var me = Me(request);
                var data = new FullProjectDto
                {
                    ProjectId = _nextProjectId++,
                    ProjectName = body.ProjectName.Trim(),
                    Comment = body.Comment,
                    CreationDate = Utc(body.CreationDate),
                    UserName = me.DisplayName,
                    ProjectState = ProjectState.Paused,
                    ProjectSteps = new List<FullProjectStepDto>(),
                };
                _projects[data.ProjectId] = new Project { Owner = me, Data = data };
                return Json(new CreatedProjectResultDto
                {
                    ProjectId = data.ProjectId,
                    ProjectName = data.ProjectName,
                    CreationDate = data.CreationDate.Value,
                    Comment = data.Comment,
                }, StatusCodes.Status201Created);
            }
        }

        /// <summary>Name and comment; a ClosingDate closes the project (refused while a tool is checked in).</summary>
        public async Task<IResult> UpdateProject(HttpRequest request, int id)
        {
            var body = await ReadAsync<UpdateProjectInfoDto>(request);
            if (body == null)
                return Results.BadRequest();
            lock (_gate)
            {
                var p = Find(request, id);
                if (p == null)
                    return Results.NotFound();
                if (State(p) == ProjectState.Closed || (body.ClosingDate.HasValue && OpenStep(p) != null))
                    return Results.Conflict();
                if (!string.IsNullOrWhiteSpace(body.ProjectName))
                    p.Data.ProjectName = body.ProjectName.Trim();
                p.Data.Comment = body.Comment;
                if (body.ClosingDate.HasValue)
                    p.Data.ClosingDate = Utc(body.ClosingDate);
                return Results.NoContent();
            }
        }

        public IResult DeleteProject(HttpRequest request, int id)
        {
            lock (_gate)
            {
                if (Find(request, id) == null)
                    return Results.NotFound();
                _projects.Remove(id);
                return Results.NoContent();
            }
        }

        #endregion

        #region Steps and operations

        /// <summary>Checks a tool in: 409 when that tool is in an open step of another open project (or this project is closed or has a tool in).</summary>
        public async Task<IResult> CheckIn(HttpRequest request, int id)
        {
            var body = await ReadAsync<CreateProjectStepDto>(request);
            if (body == null || string.IsNullOrWhiteSpace(body.ToolSerialNumber) || !body.StartToolCounter.HasValue)
                return Results.BadRequest();
            lock (_gate)
            {
                var p = Find(request, id);
                if (p == null)
                    return Results.NotFound();
                var serial = body.ToolSerialNumber.Trim();
                if (State(p) != ProjectState.Paused
                    || _projects.Values.Any(o => State(o) == ProjectState.Open && string.Equals(OpenStep(o).ToolSerialNumber, serial, StringComparison.OrdinalIgnoreCase)))
                    return Results.Conflict();
                p.Data.ProjectSteps.Add(new FullProjectStepDto
                {
                    UserName = string.IsNullOrWhiteSpace(body.UserName) ? p.Owner.DisplayName : body.UserName,
                    ToolCategory = SeriesOf(serial).FfeName,
                    ToolSerialNumber = serial,
                    StartDate = Utc(body.StartDate),
                    StartToolCounter = body.StartToolCounter.Value,
                    Operations = new List<ToolOperationDataDto>(),
                });
                return Results.NoContent();
            }
        }

        /// <summary>Checks the tool out: closes the open step.</summary>
        public async Task<IResult> CheckOut(HttpRequest request, int id)
        {
            var body = await ReadAsync<CloseProjectStepDto>(request);
            if (body == null || !body.EndToolCounter.HasValue)
                return Results.BadRequest();
            return OnOpenStep(request, id, step =>
            {
                step.EndDate = Utc(body.EndDate);
                step.EndToolCounter = body.EndToolCounter;
                step.LastServiceDate = body.LastServiceDate?.ToUniversalTime();
                return Results.NoContent();
            });
        }

        /// <summary>Adds operations to the open step (OperationDate: Unix seconds, or milliseconds when larger than 1e11; OperationResult = OperationStopId, 0 = regular end); a counter already there is skipped.</summary>
        public async Task<IResult> AddOperations(HttpRequest request, int id)
        {
            var body = await ReadAsync<CreateToolOperationForProjectStepDto[]>(request);
            if (body == null || body.Any(o => o == null))
                return Results.BadRequest();
            return OnOpenStep(request, id, step =>
            {
                foreach (var o in body.Where(o => step.Operations.All(e => e.ToolTotalCounter != o.ToolTotalCounter)))
                {
                    step.Operations.Add(new ToolOperationDataDto
                    {
                        ToolOperationId = _nextOperationId++,
                        ToolTotalCounter = o.ToolTotalCounter,
                        OperationDate = (o.OperationDate > 100000000000L ? DateTimeOffset.FromUnixTimeMilliseconds(o.OperationDate) : DateTimeOffset.FromUnixTimeSeconds(o.OperationDate)).UtcDateTime,
                        Temperature = o.Temperature,
                        Pressure = (double?)o.Pressure,
                        TotalOperatingTime = o.TotalOperatingTime,
                        BatteryVoltageMain = o.BatteryVoltageMain,
                        Latitude = o.Latitude,
                        Longitude = o.Longitude,
                        Precision = o.Precision,
                        OperationResult = o.OperationStopId,
                        TotalCurrentConsumption = o.TotalCurrentConsumption,
                        ErrorRunningMotorCount = o.ErrorRunningMotorCount,
                        ErrorNotRunningMotorCount = o.ErrorNotRunningMotorCount,
                        ErrorBurstPressureCount = o.ErrorBurstPressureCount,
                    });
                }
                step.Operations.Sort((a, b) => a.ToolTotalCounter.CompareTo(b.ToolTotalCounter));
                return Results.NoContent();
            });
        }

        /// <summary>Runs the change on the project's open step, under the lock: 404 for no such project, 409 when it has no open step or is closed.</summary>
        private IResult OnOpenStep(HttpRequest request, int id, Func<FullProjectStepDto, IResult> change)
        {
            lock (_gate)
            {
                var p = Find(request, id);
                if (p == null)
                    return Results.NotFound();
                var step = OpenStep(p);
                if (step == null || State(p) == ProjectState.Closed)
                    return Results.Conflict();
                return change(step);
            }
        }

        /// <summary>Sets the comment of operation n (the tool's total counter) of the tool with that serial in this project.</summary>
        public async Task<IResult> CommentOperation(HttpRequest request, int id, string serial, int n)
        {
            var body = await ReadAsync<BaseToolOperationExtensionDto>(request);
            if (body == null)
                return Results.BadRequest();
            lock (_gate)
            {
                var p = Find(request, id);
                if (p == null)
                    return Results.NotFound();
                var operation = p.Data.ProjectSteps
                    .Where(s => string.Equals(s.ToolSerialNumber, serial, StringComparison.OrdinalIgnoreCase))
                    .SelectMany(s => s.Operations).FirstOrDefault(o => o.ToolTotalCounter == n);
                if (operation == null)
                    return Results.NotFound();
                if (State(p) == ProjectState.Closed)
                    return Results.Conflict();
                operation.ToolOperationComment = string.IsNullOrEmpty(body.Comment) ? null : body.Comment;
                return Results.NoContent();
            }
        }

        /// <summary>The tool series of a serial number (by its leading letters, else the default series).</summary>
        public IResult GetToolSeries(HttpRequest request, string serial) =>
            string.IsNullOrWhiteSpace(serial) ? Results.BadRequest() : Json(SeriesOf(serial.Trim()));

        #endregion
    }
}
