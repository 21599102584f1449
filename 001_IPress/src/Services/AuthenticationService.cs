/*
 * Keeps the signed-in user's token and name for a client of a remote API, and sends that API's
 * login, registration, password-reset, privacy-policy and bearer-authenticated requests. The token
 * and user name live in two fields and are mirrored into the settings object through
 * RefreshCurrentUserData, so a saved session comes back when the service is built. The
 * authenticated GET, POST, PUT and DELETE helpers all map a response the same way: 2xx becomes a
 * success, 401 triggers RefreshTokenAsync, and anything else becomes Failed. Login, logout and
 * token-refresh failures are announced through the events.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IPress.Models;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.ViewModels;
using Zenmebex.Logging;
using Newtonsoft.Json;

#pragma warning disable CC0021 // Use nameof
#pragma warning disable CC0022 // Use nameof

namespace IPress.Services
{
	public class AuthenticationService
	{
		private readonly SettingsService _settings;
		/// <summary>
		/// Both values are read from IpConfig once, when the instance is created, and every request
		/// and request body uses them from then on.
		/// </summary>
		private readonly string _apiAddress = IpConfig.ApiAddress;
		private readonly string _apiKey = IpConfig.ApiKey;

		/// <summary>
		/// The bearer token in memory; IsLoggedIn is true only while it is non-empty, and
		/// RefreshCurrentUserData keeps it in step with the saved settings' Auth value.
		/// </summary>
		private string _currentToken;
		private string _currentUserName;

		#region Events

		public event EventHandler UserLoggedIn;
		public event EventHandler UserLoggedOut;
		public event EventHandler LogInRequested;
		public event EventHandler LogOutRequested;

		#endregion Events

		#region Constructor

		/// <summary>
		/// Restores the saved token and user name, so a session saved by an earlier run counts as
		/// logged in with no new login call.
		/// </summary>
		public AuthenticationService(SettingsService settings)
		{
			_settings = settings;

			var settingsData = _settings.GetSettings();
			RefreshCurrentUserData(settingsData.Auth, settingsData.UserName);

			// Adds a process-wide handler that accepts a server certificate only when validation
			// reported no SSL policy errors.
			System.Net.ServicePointManager.ServerCertificateValidationCallback += (o, c, ch, er) => er == System.Net.Security.SslPolicyErrors.None;
		}

		#endregion Constructor

		#region Request authentication

		public bool IsLoggedIn => !string.IsNullOrEmpty(GetCurrentToken());

		public string CurrentUserName => _currentUserName;

		public void RequestLogIn()
		{
			LogInRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// LogOutRequested fires before the token is cleared, so its handlers still see IsLoggedIn
		/// as true; UserLoggedOut fires after clearing and after the empty values are saved.
		/// </summary>
		public void RequestLogOut()
		{
			LogOutRequested?.Invoke(this, EventArgs.Empty);
			RefreshCurrentUserData(null, null);
			UserLoggedOut?.Invoke(this, EventArgs.Empty);
		}

		#endregion Request authentication

		#region Login

		/// <summary>
		/// Returns false for a non-success status without logging anything; a network failure or an
		/// empty token in the reply is logged and also gives false.
		/// </summary>
		public async Task<bool> TryLoginAsync(string userName, string password)
		{
			try
			{
				using (var client = new HttpClient())
				{
					var content = new LoginRequestModel
					{
						Name = userName,
						Password = password,
						ClientId = _apiKey,
					};

					var body = new StringContent(
						JsonConvert.SerializeObject(content),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}/authentication/login", body))
					{
						if (response.IsSuccessStatusCode)
						{
							var result = JsonConvert.DeserializeObject<LoginResponseModel>(await response.Content.ReadAsStringAsync());
							// A reply with a 2xx status but no token throws here, so the catch
							// below logs it and the method returns false instead of storing an
							// empty session.
							if (string.IsNullOrEmpty(result.Token))
								throw new Exception("Invalid repsonse.");

							RefreshCurrentUserData(result.Token, userName);
							UserLoggedIn?.Invoke(this, EventArgs.Empty);
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return false;
		}

		/// <summary>
		/// Registration does not log the user in; it only reports whether the server accepted the
		/// new customer with a 2xx status.
		/// </summary>
		public async Task<bool> TryRegisterAsync(string email, string password, string firstName, string lastName, string companyName, string language, bool registerNewsletter)
		{
			try
			{
				using (var client = new HttpClient())
				{
					var content = new RegisterViewModel()
					{
						Email = email,
						Password = password,
						FirstName = firstName,
						LastName = lastName,
						CompanyName = companyName,
						ClientId = _apiKey,
						Language = language,
						RegisterNewsletter = registerNewsletter,
					};

					var body = new StringContent(
						JsonConvert.SerializeObject(content),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}/customer", body))
					{
						if (response.IsSuccessStatusCode)
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return false;
		}

		#endregion Login

		#region Register

		/// <summary>
		/// Cached result; it stays null until a request succeeds, so each call after a failure asks
		/// the server again.
		/// </summary>
		private string _privacyPolicyUrl = null;
		/// <summary>
		/// Unlike the other calls here, a failure is not logged: any error or non-success status
		/// surfaces as a wrapped exception the caller must handle.
		/// </summary>
		public async Task<string> GetPrivacyPolicyUrlAsync()
		{
			var url = $"{_apiAddress}/system/privacy-policy-url";
			if (_privacyPolicyUrl == null)
			{
				try
				{
					using (var client = new HttpClient())
					{
						using (var response = await client.GetAsync(url))
						{
							if (response.IsSuccessStatusCode)
							{
								// The raw response body is stored unchanged, without JSON
								// deserialization.
								_privacyPolicyUrl = await response.Content.ReadAsStringAsync();
							}
							else
							{
								throw new Exception();
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Could not retrieve privacy policy url", ex);
				}
			}
			return _privacyPolicyUrl;
		}

		#endregion Register

		#region Profile

		/// <summary>
		/// A null or empty email returns false without contacting the server; otherwise true means
		/// only that the server answered with a 2xx status.
		/// </summary>
		public async Task<bool> TryBeginResetPasswortAsync(string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;

			try
			{
				using (var client = new HttpClient())
				{
					var content = new
					{
						Email = email,
						ClientId = _apiKey,
					};

					var body = new StringContent(
						JsonConvert.SerializeObject(content),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}/customer/reset", body))
					{
						if (response.IsSuccessStatusCode)
							return true;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return false;
		}

		#endregion Profile

		#region Token

		/// <summary>
		/// Throws when no token is held; each authenticated helper calls this inside its try block,
		/// so that case ends as a logged unsuccessful response and no login is requested.
		/// </summary>
		private AuthenticationHeaderValue GetTokenHeader()
		{
			if (!IsLoggedIn)
			{
				throw new Exception("Not logged in.");
			}

			return new AuthenticationHeaderValue("Bearer", GetCurrentToken());
		}

		/// <summary>
		/// Sends the current token both as the bearer header and in the body, and keeps the current
		/// user name when a new token arrives.
		/// </summary>
		private async Task<bool> RefreshTokenAsync()
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					var content = new RefreshTokenModel
					{
						Token = GetCurrentToken(),
						ClientId = _apiKey,
					};

					var body = new StringContent(
						JsonConvert.SerializeObject(content),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}/authentication/refreshtoken", body))
					{
						if (response.IsSuccessStatusCode)
						{
							var result = JsonConvert.DeserializeObject<RefreshTokenResponseModel>(await response.Content.ReadAsStringAsync());
							if (string.IsNullOrEmpty(result.Token))
								throw new Exception("Invalid repsonse.");

							RefreshCurrentUserData(result.Token, _currentUserName);
							return true;
						}
						else
						{
							// Any non-success answer ends the session: token and name are cleared
							// and saved, then UserLoggedOut is raised.
							RefreshCurrentUserData(null, null);
							UserLoggedOut?.Invoke(this, EventArgs.Empty);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A thrown exception, such as a network error or an empty token, leaves the stored
				// session as it was and only returns false.
				Logger.WriteToLog(ex);
			}
			return false;
		}

		#endregion Token

		#region Authenticated HTTP requests

		/// <summary>
		/// The path is appended directly to the API address, so it must carry its own leading
		/// slash, as in "/customer".
		/// </summary>
		public async Task<HttpResponse<TResponse>> HttpGetAuthenticatedAsync<TResponse>(string path)
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					using (var response = await client.GetAsync($"{_apiAddress}{path}"))
					{
						if (response.IsSuccessStatusCode)
						{
							// A body that fails to deserialize throws, and the catch turns it into
							// UnsuccessfulResponse rather than Failed.
							return new HttpResponse<TResponse>(
								JsonConvert.DeserializeObject<TResponse>(
									await response.Content.ReadAsStringAsync()));
						}
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							// After a successful refresh the request is not repeated; the caller
							// gets Unauthorized and must call again to use the new token.
							if (await RefreshTokenAsync())
							{
								return new HttpResponse<TResponse>
								{
									Result = HttpResult.Unauthorized,
									StatusCode = response.StatusCode,
								};
							}
							else
							{
								// Refresh failed, so listeners are asked to show a login, and the
								// caller is told so through LoginRequested.
								RequestLogIn();
								return new HttpResponse<TResponse>
								{
									Result = HttpResult.LoginRequested,
									StatusCode = response.StatusCode,
								};
							}
						}
						// Any other non-success status, such as 404 or 500, comes back as Failed
						// with the real status code.
						return new HttpResponse<TResponse>
						{
							Result = HttpResult.Failed,
							StatusCode = response.StatusCode,
						};
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return HttpResponse<TResponse>.UnsuccessfulResponse;
		}

		/// <summary>
		/// Same status handling as the GET helper, with requestContent serialized to a JSON body
		/// and the reply deserialized into TResponse.
		/// </summary>
		public async Task<HttpResponse<TResponse>> HttpPostAuthenticatedAsync<TRequest, TResponse>(string path, TRequest requestContent)
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					var body = new StringContent(
						JsonConvert.SerializeObject(requestContent),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}{path}", body))
					{
						if (response.IsSuccessStatusCode)
						{
							return new HttpResponse<TResponse>(
								JsonConvert.DeserializeObject<TResponse>(
									await response.Content.ReadAsStringAsync()));
						}
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							if (await RefreshTokenAsync())
							{
								return new HttpResponse<TResponse>
								{
									Result = HttpResult.Unauthorized,
									StatusCode = response.StatusCode,
								};
							}
							else
							{
								RequestLogIn();
								return new HttpResponse<TResponse>
								{
									Result = HttpResult.LoginRequested,
									StatusCode = response.StatusCode,
								};
							}
						}
						return new HttpResponse<TResponse>
						{
							Result = HttpResult.Failed,
							StatusCode = response.StatusCode,
						};
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return HttpResponse<TResponse>.UnsuccessfulResponse;
		}

		/// <summary>
		/// Same as the generic POST helper, but a 2xx reply gives the shared Successful value and
		/// its body is not read.
		/// </summary>
		public async Task<HttpResponse> HttpPostAuthenticatedAsync<TRequest>(string path, TRequest requestContent)
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					var body = new StringContent(
						JsonConvert.SerializeObject(requestContent),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PostAsync($"{_apiAddress}{path}", body))
					{
						if (response.IsSuccessStatusCode)
						{
							return HttpResponse.Successful;
						}
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							if (await RefreshTokenAsync())
							{
								return new HttpResponse
								{
									Result = HttpResult.Unauthorized,
									StatusCode = response.StatusCode,
								};
							}
							else
							{
								RequestLogIn();
								return new HttpResponse
								{
									Result = HttpResult.LoginRequested,
									StatusCode = response.StatusCode,
								};
							}
						}
						return new HttpResponse
						{
							Result = HttpResult.Failed,
							StatusCode = response.StatusCode,
						};
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return HttpResponse.Unsuccessful;
		}

		/// <summary>
		/// Same handling as the body-less POST helper, using PUT.
		/// </summary>
		public async Task<HttpResponse> HttpPutAuthenticatedAsync<TRequest>(string path, TRequest requestContent)
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					var body = new StringContent(
						JsonConvert.SerializeObject(requestContent),
						Encoding.UTF8,
						"application/json");

					using (var response = await client.PutAsync($"{_apiAddress}{path}", body))
					{
						if (response.IsSuccessStatusCode)
						{
							return HttpResponse.Successful;
						}
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							if (await RefreshTokenAsync())
							{
								return new HttpResponse
								{
									Result = HttpResult.Unauthorized,
									StatusCode = response.StatusCode,
								};
							}
							else
							{
								RequestLogIn();
								return new HttpResponse
								{
									Result = HttpResult.LoginRequested,
									StatusCode = response.StatusCode,
								};
							}
						}
						return new HttpResponse
						{
							Result = HttpResult.Failed,
							StatusCode = response.StatusCode,
						};
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return HttpResponse.Unsuccessful;
		}

		/// <summary>
		/// Same handling as the body-less POST helper, using DELETE and sending no body.
		/// </summary>
		public async Task<HttpResponse> HttpDeleteAuthenticatedAsync(string path)
		{
			try
			{
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Authorization = GetTokenHeader();

					using (var response = await client.DeleteAsync($"{_apiAddress}{path}"))
					{
						if (response.IsSuccessStatusCode)
						{
							return HttpResponse.Successful;
						}
						if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							if (await RefreshTokenAsync())
							{
								return new HttpResponse
								{
									Result = HttpResult.Unauthorized,
									StatusCode = response.StatusCode,
								};
							}
							else
							{
								RequestLogIn();
								return new HttpResponse
								{
									Result = HttpResult.LoginRequested,
									StatusCode = response.StatusCode,
								};
							}
						}
						return new HttpResponse
						{
							Result = HttpResult.Failed,
							StatusCode = response.StatusCode,
						};
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex);
			}
			return HttpResponse.Unsuccessful;
		}

		#endregion Authenticated HTTP requests

		#region User Data Helpers

		/// <summary>
		/// Updates the in-memory token and name first, then persists them; passing nulls is how
		/// logout and a failed refresh clear the session.
		/// </summary>
		private void RefreshCurrentUserData(string token, string userName)
		{
			SetCurrentToken(token);
			SetCurrentUserName(userName);
			SetSettings(token, userName);
		}

		/// <summary>
		/// Loads the current settings and changes only Auth and UserName before saving, so other
		/// saved values are kept.
		/// </summary>
		private void SetSettings(string auth, string userName)
		{
			var currentSettings =_settings.GetSettings();
			currentSettings.Auth = auth;
			currentSettings.UserName = userName;
			_settings.SaveSettings(currentSettings);
		}

		private string GetCurrentToken()
		{
			return _currentToken;
		}

		private void SetCurrentToken(string value)
		{
			_currentToken = value;
		}

		private void SetCurrentUserName(string value)
		{
			_currentUserName = value;
		}

		#endregion User Data Helpers
	}
}
