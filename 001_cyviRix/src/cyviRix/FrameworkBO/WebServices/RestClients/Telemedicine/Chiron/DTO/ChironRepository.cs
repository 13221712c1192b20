/*
 * Calls the Chiron telemedicine API through a relay. Each operation packs the real Chiron call
 * (path with query string, verb, JSON body and Chiron headers) into a NorsaviaResource envelope
 * and sends that envelope as JSON to the one norsaviaUrl endpoint. Every request method first
 * calls RenewAccessToken, which fetches a token from ChironAuthService and caches it in the
 * accessToken field shared by all calls of the instance. Without a token, the method returns an
 * error response and sends nothing. The reply body becomes a ChironResponse carrying data or
 * errorDetails, and caught exceptions become a single error entry through SetErrorDetails. Create
 * and Update entry points share private CreateUpdate helpers, so both issue the same PUT.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{

	using global::RestClients.ActX.JsonObjects;
	using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Net.Http;
	using System.Text;


	/// <summary>
	/// Implements the user, patient, practice, provider and payment interfaces over one HttpClient
	/// created in Init. That client, the cached token and the environment name are reused by every
	/// request made through an instance. HTTP and JSON failures inside the try blocks are reported
	/// through the returned ChironResponse. Any dto field read before those blocks must not be
	/// null.
	/// </summary>
	public class ChironRepository : IChironUser, IChironPatient, IChironPractice, IChironProvider, IChironPayment
	{
		/// <summary>
		/// Created once in Init and used for every envelope posted to norsaviaUrl. The Chiron
		/// headers are never set on this client; they travel inside each envelope instead.
		/// </summary>
		private HttpClient client;

		/// <summary>
		/// Kept from the constructor. In the shown code the credentials reach the network only
		/// through the ChironAuthService built in Init.
		/// </summary>
		private string username;

		private string password;
		/// <summary>
		/// Token cached by RenewAccessToken. It stays null until a fetch succeeds, and every
		/// request method checks it for null before reading access_token for the Authorization
		/// header.
		/// </summary>
		private AccessToken accessToken;
		private string norsaviaUrl; // norsavia URL
		private string ssoUrl;

		/// <summary>
		/// Copied into the Environment field of every envelope. It is "TEST" unless the caller
		/// passes another value to the constructor.
		/// </summary>
		private string environment;
		/// <summary>
		/// True until RenewAccessToken gets a token without error. Once false, RenewAccessToken
		/// returns at once and the cached token is reused for the rest of the instance's life,
		/// because nothing in this class sets the flag back to true.
		/// </summary>
		private bool accessTokenNeedsRenewal;
		/// <summary>
		/// Performs the actual token request. Init builds it from the same credentials, URLs and
		/// environment this repository receives.
		/// </summary>
		private ChironAuthService authService;

		//Constructor
		public ChironRepository(string username, string password, string ssoUrl, string norsaviaUrl, string environment = "TEST")
		{
			// Init must run before any request method, since it creates the HttpClient and the
			// auth service that every call depends on.
			Init(username, password, ssoUrl, norsaviaUrl, environment);
		}


		#region APPOINTMENTS

		/// <summary>
		/// Delegates to CreateUpdateAppointment, so it sends exactly the same PUT envelope as
		/// UpdateAppointment; nothing in the request marks it as a create.
		/// </summary>
		public ChironResponse<ChironAppointmentDto_In> CreateAppointment(ChironAppointmentDto_Out dto)
		{
			return CreateUpdateAppointment(dto);
		}

		/// <summary>
		/// Sends the serialized dto as the envelope Body, with inner method PUT on /v1/appointments
		/// and no query string. A null dto is serialized by Json.NET as the text null rather than
		/// throwing.
		/// </summary>
		private ChironResponse<ChironAppointmentDto_In> CreateUpdateAppointment(ChironAppointmentDto_Out dto)
		{
			ChironResponse<ChironAppointmentDto_In> statusMsg = new ChironResponse<ChironAppointmentDto_In>();
			string resource = "/v1/appointments";

			// The token must be in place before the headers are built, because the Authorization
			// value is read from accessToken just below.
			RenewAccessToken();
			// A null token means no fetch has ever succeeded. The error is returned without
			// contacting norsaviaUrl.
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			// These headers are meant for Chiron and ride inside the envelope. The outer request
			// to norsaviaUrl carries only the content type that StringContent sets.
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			// Bearer scheme plus the cached token. If RenewAccessToken had returned without a
			// token, the null check above has already left the method.
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			// The dto is serialized here and serialized again as part of the envelope. Chiron's
			// body therefore arrives as a JSON string field inside the outer JSON document.
			var body = JsonConvert.SerializeObject(dto);

			// Resource holds the Chiron path plus query, and Method holds the verb Chiron should
			// see. Action, Async and Service are the same literals in every envelope this class
			// builds.
			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers

			};

			try
			{
				// The outer verb matches the inner one for create and update envelopes (PUT). For
				// GET and DELETE envelopes, the outer request to the relay is a POST.
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				// .Result blocks the calling thread until the relay answers. Exceptions from the
				// send surface here and land in the catch below.
				var response = this.client.SendAsync(requestMsg).Result;
				// hasError mirrors the relay's status code. The body is read once before
				// branching, so the same text feeds either data or errorDetails.
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironAppointmentDto_In>(strResponse);
				}
				else
				{
					// On a failure status the body is read in ChironErrorDetails shape. An empty
					// body makes Json.NET return null, leaving errorDetails null while hasError
					// stays true.
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}

			}
			catch (Exception ex)
			{

				// Covers transport and JSON parse failures; both are reported as errors.
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}


			return statusMsg;
		}

		/// <summary>
		/// Requires a non-empty appointment_Id. An empty or null id yields an error response
		/// without any request, but only after the token has been fetched.
		/// </summary>
		public ChironResponse<ChironAppointmentDto_In> DeleteAppointment(string appointment_Id)
		{
			ChironResponse<ChironAppointmentDto_In> statusMsg = new ChironResponse<ChironAppointmentDto_In>();
			RenewAccessToken();
			// Same token guard as the other calls; it runs before the id check, so a missing token
			// is reported even when the id is also missing.
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			string resource = "/v1/appointments";
			if (string.IsNullOrEmpty(appointment_Id))
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				if (string.IsNullOrEmpty(appointment_Id))
				{
					errDetail.message = "Appointment Identifier must not be null!";
				}
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;

			}
			else
			{
				// Only spaces are trimmed; tabs or other whitespace stay in the id. Example: " A12
				// " gives /v1/appointments?appointment_identifier=A12.
				resource = resource + "?appointment_identifier=" + appointment_Id.Trim(' ');
				var headers = new List<HeaderInfo>();
				headers.Add(new HeaderInfo
				{
					Key = "Content-Type",
					Value = "application/json"
				});
				headers.Add(new HeaderInfo
				{
					Key = "Authorization",
					Value = "Bearer " + accessToken.access_token
				});
				headers.Add(new HeaderInfo
				{
					Key = "Accept",
					Value = "application/json"
				});

				// Body is empty because the appointment is identified only through the query
				// string.
				var request = new NorsaviaResource
				{
					Body = "",
					Resource = resource,
					Method = "DELETE",
					Action = "ORGANIZATION",
					Async = "true",
					Environment = this.environment,
					Service = "Chiron",
					Headers = headers
				};

				try
				{
					// The relay receives a POST even though the envelope's Method is DELETE.
					var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
					var strContent = JsonConvert.SerializeObject(request);
					var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
					requestMsg.Content = stringContent;
					var response = this.client.SendAsync(requestMsg).Result;
					statusMsg.hasError = !response.IsSuccessStatusCode;
					var strResponse = response.Content.ReadAsStringAsync().Result;
					if (response.IsSuccessStatusCode)
					{
						statusMsg.data = JsonConvert.DeserializeObject<ChironAppointmentDto_In>(strResponse);
					}
					else
					{
						statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
					}
				}
				catch (Exception ex)
				{
					statusMsg.hasError = true;
					statusMsg.errorDetails = SetErrorDetails(ex.Message);
				}
			}
			return statusMsg;
		}

		/// <summary>
		/// /v1/appointments
		/// </summary>
		public ChironResponse<ChironAppointmentsDto_In> GetAppointments(string practice_Id, string user_Id, string appointment_Id, int page = 1)
		{
			// Builds the query from whichever of the three identifiers are non-empty, then always
			// appends page. Unlike the other list calls, it clamps page and builds the path before
			// fetching the token.
			ChironResponse<ChironAppointmentsDto_In> statusMsg = new ChironResponse<ChironAppointmentsDto_In>();
			var resource = new StringBuilder(); ;
			resource.Append("/v1/appointments");
			var queryString = new StringBuilder();

			// Zero or negative pages become 1, so a caller passing 0 still gets the first page.
			if (page <= 0)
			{
				page = 1;
			}

			//loop to see if queryParams
			var queryParams = new Dictionary<string, string>();
			// Empty or null identifiers are left out of the query instead of being sent blank.
			// Values are appended as given, without trimming.
			if (!string.IsNullOrEmpty(practice_Id))
				queryParams.Add("practice_identifier", practice_Id);
			if (!string.IsNullOrEmpty(user_Id))
				queryParams.Add("user_identifier", user_Id);
			if (!string.IsNullOrEmpty(appointment_Id))
				queryParams.Add("appointment_identifier", appointment_Id);

			// isFirst makes the first pair start with ? and every later pair with &.
			bool isFirst = true;
			foreach (var item in queryParams)
			{
				if (isFirst)
				{
					queryString.Append("?" + item.Key.ToString() + "=" + item.Value);
				}
				else
				{
					queryString.Append("&" + item.Key.ToString() + "=" + item.Value);
				}
				isFirst = false;
			}
			// Example: only practice_Id "P1" and page 0 gives
			// /v1/appointments?practice_identifier=P1&page=1. No identifiers and page 3 gives
			// /v1/appointments?page=3.
			if (queryString.Length > 0)
			{
				resource.Append(queryString);
				resource.Append("&page=" + page.ToString());
			}
			else
			{
				resource = resource.Append("?page=" + page.ToString());
			}
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource.ToString(),
				Method = "GET",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				// The raw HttpResponseMessage is kept in responseMessage, so callers can inspect
				// the status and headers themselves.
				statusMsg.responseMessage = response;
				// The body is deserialized into both errorDetails and data whatever the status, so
				// hasError is what tells the caller which one to read. The second
				// ReadAsStringAsync works because SendAsync buffers the whole body by default.
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironAppointmentsDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails =SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// Identical to CreateAppointment; both go through CreateUpdateAppointment.
		/// </summary>
		public ChironResponse<ChironAppointmentDto_In> UpdateAppointment(ChironAppointmentDto_Out dto)
		{
			return CreateUpdateAppointment(dto);
		}
		#endregion

		#region PATIENTS/USERS

		/// <summary>
		/// Creates a new Patient from Chiron object
		/// </summary>
		/// <param name="dto"></param>
		public ChironResponse<ChironPatientDto_In> CreatePatient(ChironPatientDto_Out dto)
		{
			// Delegates to CreateUpdatePatient, the same PUT that UpdatePatient sends.
			return CreateUpdatePatient(dto);
		}

		/// <summary>
		/// PUT of the whole dto to /v1/patients. Identifiers travel only inside the serialized
		/// body, never in the query string.
		/// </summary>
		private ChironResponse<ChironPatientDto_In> CreateUpdatePatient(ChironPatientDto_Out dto)
		{
			ChironResponse<ChironPatientDto_In> statusMsg = new ChironResponse<ChironPatientDto_In>();
			string resource = "/v1/patients";
			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				// Blocks on the relay. The reply is then split into data or errorDetails by
				// status, as in CreateUpdateAppointment.
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironPatientDto_In>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}
		/// <summary>
		/// Deletes a Patient identified by the Chiron object
		/// </summary>
		/// <param name="dto"></param>
		public ChironResponse<ChironPatientDto_In> DeletePatient(ChironPatientDto_Out dto)
		{
			// dto must not be null, because its identifiers are read before any try block. Both
			// practice and user identifiers are required, and unlike in DeleteAppointment they are
			// checked before the token is fetched.
			ChironResponse<ChironPatientDto_In> statusMsg = new ChironResponse<ChironPatientDto_In>();
			string resource = "/v1/patients";
			if (!string.IsNullOrEmpty(dto.practice_identifier) && !string.IsNullOrEmpty(dto.user_identifier))
			{
				// Example: user identifier " U5" and practice identifier "P2 " give
				// /v1/patients?user_identifier=U5&practice_identifier=P2.
				resource = resource + "?user_identifier=" + dto.user_identifier.Trim(' ');
				resource = resource + "&practice_identifier=" + dto.practice_identifier.Trim(' ');
			}
			else
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				// The two messages are joined into one error entry with no separator. Missing both
				// yields "Practice Identifier must not be null!Patient Identifier must not be
				// null!".
				if (string.IsNullOrEmpty(dto.practice_identifier))
				{
					errDetail.message = "Practice Identifier must not be null!";
				}
				if (string.IsNullOrEmpty(dto.user_identifier))
				{
					errDetail.message = errDetail.message + "Patient Identifier must not be null!";
				}
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			// Besides the query string, this delete also sends the serialized dto as the envelope
			// body.
			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "DELETE",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				// POST to the relay; the DELETE lives only in the envelope's Method field.
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironPatientDto_In>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}


			return statusMsg;
		}

		/// <summary>
		/// OPTIONAL query parameters: practice_identifier & user_identifier
		/// </summary>
		/// <param name="practice_id"></param>
		/// <param name="user_id"></param>
		public ChironResponse<ChironPatientsDto_In> GetPatients(string practice_id = null, string user_id = null, int page = 1)
		{
			// page is sent as given, with no clamping, so 0 or negative values reach Chiron
			// unchanged.
			ChironResponse<ChironPatientsDto_In> statusMsg = new ChironResponse<ChironPatientsDto_In>();
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			// Example: practice_id "P1", user_id null and page 2 give
			// /v1/patients?page=2&practice_identifier=P1. Identifiers here are not trimmed.
			var resource = "/v1/patients?page=" + page.ToString();

			if (!string.IsNullOrEmpty(practice_id))
			{
				resource = resource + "&practice_identifier=" + practice_id;
			}
			if (!string.IsNullOrEmpty(user_id))
			{
				resource = resource + "&user_identifier=" + user_id;
			}

			//Get Authentication token
			RenewAccessToken();
			// The first check above returns early whenever no token exists. By this point the
			// token is cached, and RenewAccessToken returns at once without a network call.
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "GET",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				// As in GetAppointments, the raw response is kept and the body feeds both
				// errorDetails and data regardless of status.
				statusMsg.responseMessage = response;
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironPatientsDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// Same request as CreatePatient through CreateUpdatePatient.
		/// </summary>
		public ChironResponse<ChironPatientDto_In> UpdatePatient(ChironPatientDto_Out dto)
		{
			return CreateUpdatePatient(dto);
		}
		#endregion

		#region PAYMENTS
		/// <summary>
		/// Returns a single ChironPaymentDto_In for the requested page. With an empty norsaviaUrl,
		/// the whole request is skipped and the response keeps its initial hasError value and no
		/// data.
		/// </summary>
		public ChironResponse<ChironPaymentDto_In> GetPayments(string appointment_Id = null, int page = 1)
		{
			ChironResponse<ChironPaymentDto_In> response = new ChironResponse<ChironPaymentDto_In>();
			RenewAccessToken();
			if (accessToken == null)
			{
				response.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				response.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				response.errorDetails.errors = errors;
				return response;
			}
			if (!string.IsNullOrEmpty(norsaviaUrl))
			{
				var headers = new List<HeaderInfo>();
				headers.Add(new HeaderInfo
				{
					Key = "Content-Type",
					Value = "application/json"
				});
				headers.Add(new HeaderInfo
				{
					Key = "Authorization",
					Value = "Bearer " + accessToken.access_token
				});
				headers.Add(new HeaderInfo
				{
					Key = "Accept",
					Value = "application/json"
				});

				// Example: appointment_Id " A3" and page 1 give
				// /v1/payments?page=1&appointment_identifier=A3. page is not clamped.
				var resource = "/v1/payments?page=" + page.ToString();
				if (!string.IsNullOrEmpty(appointment_Id))
				{
					resource = resource + "&appointment_identifier=" + appointment_Id.Trim(' ');
				}

				var postData = new NorsaviaResource()
				{
					Body = "",
					Resource = resource,
					Method = "GET",
					Action = "ORGANIZATION",
					Async = "true",
					Environment = this.environment,
					Service = "Chiron",
					Headers = headers
				};

				try
				{
					var request = new HttpRequestMessage(HttpMethod.Post, this.norsaviaUrl);
					var strContent = JsonConvert.SerializeObject(postData);

					var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");

					request.Content = stringContent;
					var data = this.client.SendAsync(request).Result;
					// The body is read before hasError is set. The branch below then fills data or
					// errorDetails by status, like the create calls.
					string result = data.Content.ReadAsStringAsync().Result;

					response.hasError = !data.IsSuccessStatusCode;
					if (data.IsSuccessStatusCode)
					{
						response.data = JsonConvert.DeserializeObject<ChironPaymentDto_In>(result);
					}
					else
					{
						response.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(result);
					}
				}
				catch (Exception ex)
				{
					response.hasError = true;
					response.errorDetails = SetErrorDetails(ex.Message);
				}
			}
			return response;
		}
		#endregion

		#region PRACTICES
		/// <summary>
		/// dto must not be null. A non-empty practice_identifier is also placed in the query
		/// string, alongside the serialized dto in the body.
		/// </summary>
		private ChironResponse<ChironPracticeDto_In> CreateUpdatePractice(ChironPracticeDto_Out dto)
		{
			ChironResponse<ChironPracticeDto_In> statusMsg = new ChironResponse<ChironPracticeDto_In>();
			string resource = "/v1/practices";
			if (!string.IsNullOrEmpty(dto.practice_identifier))
			{
				// Example: practice_identifier "P1 " gives /v1/practices?practice_identifier=P1.
				resource = resource + "?practice_identifier=" + dto.practice_identifier.Trim(' ');
			}

			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironPracticeDto_In>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// Goes through CreateUpdatePractice. UpdatePractice has its own body that sends the same
		/// envelope but handles the reply differently.
		/// </summary>
		public ChironResponse<ChironPracticeDto_In> CreatePractice(ChironPracticeDto_Out dto)
		{
			return CreateUpdatePractice(dto);
		}

		/// <summary>
		/// OPTIONAL query Parameters: practice_identifier 
		/// </summary>
		/// <param name="practice_id"></param>
		public ChironResponse<ChironPracticesDto_In> GetPractices(string practice_id = null, int page = 1)
		{
			// The identifier is trimmed of spaces and page is sent unclamped. Example: practice_id
			// "P1 " and page 1 give /v1/practices?page=1&practice_identifier=P1.
			ChironResponse<ChironPracticesDto_In> statusMsg = new ChironResponse<ChironPracticesDto_In>();
			var resource = "/v1/practices?page=" + page.ToString();
			if (!string.IsNullOrEmpty(practice_id))
			{
				resource = resource + "&practice_identifier=" + practice_id.Trim(' ');
			}

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				errDetail.message = "Access token was not obtained from Chiron!";
				statusMsg.errorDetails = new ChironErrorDetails();
				var errors = new List<ChironErrorDetail>();
				errors.Add(errDetail);
				statusMsg.errorDetails.errors = errors;
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "GET",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{

				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				statusMsg.responseMessage = response;
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironPracticesDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// Sends the same PUT envelope as CreateUpdatePractice and reads dto the same way before
		/// any try block. Like the list calls, it keeps responseMessage and fills both errorDetails
		/// and data from the body whatever the status.
		/// </summary>
		public ChironResponse<ChironPracticeDto_In> UpdatePractice(ChironPracticeDto_Out dto)
		{
			ChironResponse<ChironPracticeDto_In> statusMsg = new ChironResponse<ChironPracticeDto_In>();
			string resource = "/v1/practices";

			if (!string.IsNullOrEmpty(dto.practice_identifier))
			{
				resource = resource + "?practice_identifier=" + dto.practice_identifier.Trim(' ');
			}

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				// SetErrorDetails builds the same one-entry error list that the inline blocks in
				// the earlier methods build by hand.
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				//HTTP to the base Norsavia URL 
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				statusMsg.responseMessage = response;
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironPracticeDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}

			return statusMsg;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="practice_Id"></param>
		public ChironResponse<ChironPracticeDto_In> DeletePractice(string practice_Id)
		{
			// An empty practice_Id is not rejected: the bare /v1/practices path is sent with
			// DELETE and no body.
			ChironResponse<ChironPracticeDto_In> statusMsg = new ChironResponse<ChironPracticeDto_In>();
			string resource = "/v1/practices";
			if (!string.IsNullOrEmpty(practice_Id))
			{
				resource = resource + "?practice_identifier=" + practice_Id.Trim(' ');
			}

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "DELETE",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				// POST to the relay carrying a DELETE envelope. The reply is then split by status
				// into data or errorDetails.
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironPracticeDto_In>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		#endregion

		#region PROVIDERS

		/// <summary>
		/// Identifiers are appended untrimmed and page unclamped. Example: practice_id "P1",
		/// user_id "U2" and page 1 give
		/// /v1/providers?page=1&amp;practice_identifier=P1&amp;user_identifier=U2.
		/// </summary>
		public ChironResponse<ChironProvidersDto_In> GetProviders(string practice_id = null, string user_id = null, int page = 1)
		{
			ChironResponse<ChironProvidersDto_In> statusMsg = new ChironResponse<ChironProvidersDto_In>();
			string resource = "/v1/providers?page=" + page.ToString();
			if (!string.IsNullOrEmpty(practice_id))
			{
				resource = resource + "&practice_identifier=" + practice_id;
			}
			if (!string.IsNullOrEmpty(user_id))
			{
				resource = resource + "&user_identifier=" + user_id;
			}

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "GET",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				statusMsg.responseMessage = response;
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironProvidersDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// PUT of the whole dto to /v1/providers with no query string. CreateProvider and
		/// UpdateProvider both call it unchanged.
		/// </summary>
		private ChironResponse<ChironProviderDto_In> CreateUpdateProvider(ChironProviderDto_Out dto)
		{
			ChironResponse<ChironProviderDto_In> statusMsg = new ChironResponse<ChironProviderDto_In>();
			string resource = "/v1/providers";

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					statusMsg.data = JsonConvert.DeserializeObject<ChironProviderDto_In>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		/// <summary>
		/// Same request as UpdateProvider; both delegate to CreateUpdateProvider.
		/// </summary>
		public ChironResponse<ChironProviderDto_In> CreateProvider(ChironProviderDto_Out dto)
		{
			return CreateUpdateProvider(dto);
		}

		public ChironResponse<ChironProviderDto_In> UpdateProvider(ChironProviderDto_Out dto)
		{
			return CreateUpdateProvider(dto);
		}

		/// <summary>
		/// Targets /v1/users with both a user and a practice identifier. It returns
		/// ChironProviderDto rather than the _In type the other provider calls use. The token is
		/// fetched before the identifiers are validated.
		/// </summary>
		public ChironResponse<ChironProviderDto> DeleteProvider(string practice_Id, string user_Id)
		{
			ChironResponse<ChironProviderDto> statusMsg = new ChironResponse<ChironProviderDto>();
			string resource = "/v1/users";

			//Get Authentication token
			RenewAccessToken();
			if (string.IsNullOrEmpty(practice_Id) || string.IsNullOrEmpty(user_Id))
			{
				statusMsg.hasError = true;
				ChironErrorDetail errDetail = new ChironErrorDetail();
				if (string.IsNullOrEmpty(practice_Id))
				{
					errDetail.message = "Practice Identifier must not be null!";
				}
				if (string.IsNullOrEmpty(user_Id))
				{
					// Messages are concatenated without a separator. Missing both yields "Practice
					// Identifier must not be null!User Identifier must not be null!".
					errDetail.message = errDetail.message + "User Identifier must not be null!";
				}
				// Only the combined message string is kept; SetErrorDetails wraps it in a
				// one-entry list.
				statusMsg.errorDetails = SetErrorDetails(errDetail.message);
				return statusMsg;
			}
			else
			{
				// Example: user_Id "U4" and practice_Id " P1" give
				// /v1/users?user_identifier=U4&practice_identifier=P1.
				resource = resource + "?user_identifier=" + user_Id.Trim(' ');
				resource = resource + "&practice_identifier=" + practice_Id.Trim(' ');
			}
			// This token check comes after validation, so missing identifiers are reported even
			// when no token could be fetched.
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}

			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "DELETE",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				var strResponse = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					// On success the body is read as a ChironProviderDto, the type this method's
					// response is declared with.
					statusMsg.data = JsonConvert.DeserializeObject<ChironProviderDto>(strResponse);
				}
				else
				{
					statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(strResponse);
				}
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message); ;
			}
			return statusMsg;
		}

		/// <summary>
		/// Delegates to CreateUpdateUser, so it sends the same PUT as UpdateUser.
		/// </summary>
		public ChironResponse<ChironUserDto_In> CreateUser(ChironUserDto_Out dto)
		{
			return CreateUpdateUser(dto);
		}

		/// <summary>
		/// The resource gets its query string only when the envelope is built below. page is sent
		/// unclamped, and user_id is not trimmed.
		/// </summary>
		public ChironResponse<ChironUsersDto_In> GetUsers(string user_id = null, int page = 1)
		{
			ChironResponse<ChironUsersDto_In> statusMsg = new ChironResponse<ChironUsersDto_In>();
			string resource = "/v1/users";

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return statusMsg;
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			// Concatenating a null string adds nothing in C#, so without user_id the resource is
			// just /v1/users?page=N. With "U7" and page 2 it is
			// /v1/users?page=2&user_identifier=U7.
			string user = !string.IsNullOrEmpty(user_id) ? "&user_identifier=" + user_id : null;

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource + "?page=" + page.ToString() + user,
				Method = "GET",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var response = this.client.SendAsync(requestMsg).Result;
				statusMsg.hasError = !response.IsSuccessStatusCode;
				// Like the other list calls, it keeps the raw response and deserializes the body
				// into both errorDetails and data.
				statusMsg.responseMessage = response;
				var ChironErrorDetail = response.Content.ReadAsStringAsync().Result;
				statusMsg.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(ChironErrorDetail);
				var strResponse = response.Content.ReadAsStringAsync().Result;
				statusMsg.data = JsonConvert.DeserializeObject<ChironUsersDto_In>(strResponse);
			}
			catch (Exception ex)
			{
				statusMsg.hasError = true;
				statusMsg.errorDetails = SetErrorDetails(ex.Message);
			}
			return statusMsg;
		}

		public ChironResponse<ChironUserDto_In> UpdateUser(ChironUserDto_Out dto)
		{
			return CreateUpdateUser(dto);
		}

		/// <summary>
		/// PUT of the whole dto to /v1/users. The token is fetched before the resource and headers
		/// are set up.
		/// </summary>
		private ChironResponse<ChironUserDto_In> CreateUpdateUser(ChironUserDto_Out dto)
		{
			ChironResponse<ChironUserDto_In> response = new ChironResponse<ChironUserDto_In>();

			//Get Authentication token
			RenewAccessToken();
			if (accessToken == null)
			{
				response.hasError = true;
				response.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return response;
			}
			string resource = "/v1/users";
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "accept",
				Value = "application/json"
			});

			var body = JsonConvert.SerializeObject(dto);

			var request = new NorsaviaResource
			{
				Body = body,
				Resource = resource,
				Method = "PUT",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};

			try
			{
				var requestMsg = new HttpRequestMessage(HttpMethod.Put, this.norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				// Blocks on the relay. hasError then follows the status code, and the body goes to
				// data or errorDetails accordingly.
				var data = this.client.SendAsync(requestMsg).Result;
				response.hasError = !data.IsSuccessStatusCode;
				string result = data.Content.ReadAsStringAsync().Result;
				if (data.IsSuccessStatusCode)
				{
					response.data = JsonConvert.DeserializeObject<ChironUserDto_In>(result);
				}
				else
				{
					response.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(result);
				}
			}
			catch (Exception ex)
			{
				response.hasError = true;
				response.errorDetails = SetErrorDetails(ex.Message);
			}
			return response;
		}

		/// <summary>
		/// /v1/users
		/// query Parameters: user_id
		/// </summary>
		/// <param name="user_Id"></param>
		public ChironResponse<ChironUserDto_In> DeleteUser(string user_Id)
		{
			// Fetches the token before looking at user_Id. An empty id is not rejected, so DELETE
			// is sent on the bare /v1/users path.
			ChironResponse<ChironUserDto_In> response = new ChironResponse<ChironUserDto_In>();
			RenewAccessToken();
			if (accessToken == null)
			{
				response.hasError = true;
				response.errorDetails = SetErrorDetails("Access token was not obtained from Chiron!");
				return response;
			}
			string resource = "/v1/users";
			if (!string.IsNullOrEmpty(user_Id))
			{
				// Example: " U9 " gives /v1/users?user_identifier=U9; only spaces are removed.
				resource = resource + "?user_identifier=" + user_Id.Trim(' ');
			}
			var headers = new List<HeaderInfo>();
			headers.Add(new HeaderInfo
			{
				Key = "Content-Type",
				Value = "application/json"
			});
			headers.Add(new HeaderInfo
			{
				Key = "Authorization",
				Value = "Bearer " + accessToken.access_token
			});
			headers.Add(new HeaderInfo
			{
				Key = "Accept",
				Value = "application/json"
			});

			var request = new NorsaviaResource
			{
				Body = "",
				Resource = resource,
				Method = "DELETE",
				Action = "ORGANIZATION",
				Async = "true",
				Environment = this.environment,
				Service = "Chiron",
				Headers = headers
			};
			try
			{
				// POST to the relay carrying the DELETE envelope, as in the other delete calls.
				var requestMsg = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);
				var strContent = JsonConvert.SerializeObject(request);
				var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
				requestMsg.Content = stringContent;
				var data = this.client.SendAsync(requestMsg).Result;
				response.hasError = !data.IsSuccessStatusCode;
				string result = data.Content.ReadAsStringAsync().Result;
				if (data.IsSuccessStatusCode)
				{
					response.data = JsonConvert.DeserializeObject<ChironUserDto_In>(result);
				}
				else
				{
					response.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(result);
				}
			}
			catch (Exception ex)
			{
				response.hasError = true;
				response.errorDetails = SetErrorDetails(ex.Message);
			}
			return response;
		}
		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Creates a new HttpClient over a WebRequestHandler for this instance, stores the relay
		/// settings and resets the token state. The first request then triggers a token fetch.
		/// </summary>
		private void Init(string username, string password, string ssoUrl, string norsaviaUrl, string environment)
		{
			var handler = new System.Net.Http.WebRequestHandler();
			this.client = new System.Net.Http.HttpClient(handler);

			this.username = username;
			this.password = password;
			this.norsaviaUrl = norsaviaUrl;
			this.environment = environment;
			this.accessToken = null;  //token
			// Starting at true forces the first RenewAccessToken call to contact the auth service.
			this.accessTokenNeedsRenewal = true;
			this.ssoUrl = ssoUrl;
			// The auth service is built last, so it receives the same credentials, URLs and
			// environment just stored on this instance.
			authService = new ChironAuthService(username, password, ssoUrl, norsaviaUrl, environment);
		}

		/// <summary>
		/// Returns true without any network call while a token is cached. Otherwise it asks the
		/// auth service once and stores the token only on success. The request methods ignore the
		/// return value and test accessToken for null instead.
		/// </summary>
		public bool RenewAccessToken()
		{
			bool success = false;

			if (!this.accessTokenNeedsRenewal)
			{
				return true;
			}

			ChironResponse<AccessToken> statusMsg = new ChironResponse<AccessToken>();
			// The auth service's result replaces the freshly created response object; its hasError
			// and data drive everything below.
			statusMsg = this.authService.GetAccessToken();

			success = !statusMsg.hasError;

			// A failed fetch keeps the flag true, so the next request tries again, and leaves
			// accessToken untouched. accessToken is still null, since no earlier fetch could have
			// succeeded.
			this.accessTokenNeedsRenewal = statusMsg.hasError;
			if (!statusMsg.hasError)
			{
				this.accessToken = statusMsg.data;
			}
			return success;
		}


		/// <summary>
		/// SetErrorDetails
		/// </summary>
		/// <param name="errMsg"></param>
		private ChironErrorDetails SetErrorDetails(string errMsg)
		{
			// Wraps one message in a ChironErrorDetails whose errors list has exactly one entry.
			// It is used for exception messages, the missing-token case and DeleteProvider's
			// validation message.
			ChironErrorDetail ChironErrorDetail = new ChironErrorDetail();
			ChironErrorDetails errorDetails = new ChironErrorDetails();
			errorDetails.errors = new List<ChironErrorDetail>();
			ChironErrorDetail.message = errMsg;
			errorDetails.errors.Add(ChironErrorDetail);

			return errorDetails;
		}
		#endregion

	}
}
