/*
 * Queries the game database for a title and turns the closest results into either a short list of
 * cover image links or one filled game-info object. Both public methods follow the same path. They
 * read the client credentials and get a bearer token from GetAccessTokenAsync, which caches it in
 * static fields guarded by a semaphore. They then post a text query from one of the query
 * builders, deserialize the JSON into the private DTOs and rank the results with GetTitleScore.
 * Any failure ends in an empty list or null rather than an exception, whether credentials are
 * missing, the status is bad or a call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models;

namespace LandaBex.Helpers
{
    public static class IGDBService
    {
		private const string TokenUrl = "https://id.twitch.tv/oauth2/token";
		private const string GamesUrl = "https://api.igdb.com/v4/games";
		private const string ImageBaseUrl = "https://images.igdb.com/igdb/image/upload";
		/// <summary>
		/// One shared client serves both token and game requests. With the 10 second timeout a slow
		/// call throws, and the callers' catch blocks turn that into an empty result.
		/// </summary>
		private static readonly HttpClient Http = new HttpClient
		{
			Timeout = TimeSpan.FromSeconds(10)
		};
		/// <summary>
		/// Token cache shared by every call. It is read without the lock on the fast path and
		/// written only inside TokenLock.
		/// </summary>
		private static string _accessToken;
		private static DateTimeOffset _accessTokenExpiresAt;
		/// <summary>
		/// Allows one token refresh at a time, so concurrent callers don't each request a new
		/// token.
		/// </summary>
		private static readonly SemaphoreSlim TokenLock = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Case-insensitive matching lets DTO properties such as Name and Cover bind to lowercase
		/// JSON names without attributes.
		/// </summary>
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true
		};

		/// <summary>
		/// Returns up to max cover links, best title match first. Example: with max 5 the server is
		/// asked for 5 results. Games without a cover image id are dropped and the rest are sorted
		/// by score. Duplicate links are removed ignoring case before 5 are taken. The query caps
		/// max at 10, so more than 10 links never come back.
		/// </summary>
		public static async Task<List<string>> GetCoverUrlsAsync(string title, int max = 5)
		{
			if (string.IsNullOrWhiteSpace(title))
				return new List<string>();

			string clientId = GetClientId();
			string clientSecret = GetClientSecret();
			if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
				return new List<string>();

			try
			{
				string token = await GetAccessTokenAsync(clientId, clientSecret);
				if (string.IsNullOrWhiteSpace(token))
					return new List<string>();

				string query = BuildGameCoverQuery(title, max);
				using var request = new HttpRequestMessage(HttpMethod.Post, GamesUrl)
				{
					Content = new StringContent(query, Encoding.UTF8, "text/plain")
				};
				request.Headers.TryAddWithoutValidation("Client-ID", clientId);
				request.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token}");
				request.Headers.TryAddWithoutValidation("Accept", "application/json");

				using var response = await Http.SendAsync(request);
				if (!response.IsSuccessStatusCode)
					return new List<string>();

				string json = await response.Content.ReadAsStringAsync();
				// A JSON body of null becomes an empty list, so the ranking below yields nothing
				// instead of throwing.
				var games = JsonSerializer.Deserialize<List<IgdbGameDto>>(json, JsonOptions) ?? new List<IgdbGameDto>();

				return games
					.Where(x => !string.IsNullOrEmpty(x.Cover?.ImageId))
					.OrderByDescending(x => GetTitleScore(title, x.Name))
					.Select(x => BuildCoverUrl(x.Cover!.ImageId!))
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.Take(max)
					.ToList();
			}
			catch
			{
				// Network errors, timeouts and malformed JSON all end here as an empty list.
				return new List<string>();
			}
		}

		/// <summary>
		/// Returns details for the single best match. It returns null when the title, credentials,
		/// token, request or parsing fail, or when nothing is found.
		/// </summary>
		public static async Task<TorrentV2GameInfo?> GetGameMetadataAsync(string title)
		{
			if (string.IsNullOrWhiteSpace(title))
				return null;

			string clientId = GetClientId();
			string clientSecret = GetClientSecret();
			if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
				return null;

			try
			{
				string token = await GetAccessTokenAsync(clientId, clientSecret);
				if (string.IsNullOrWhiteSpace(token))
					return null;

				string query = BuildGameMetadataQuery(title);
				using var request = new HttpRequestMessage(HttpMethod.Post, GamesUrl)
				{
					Content = new StringContent(query, Encoding.UTF8, "text/plain")
				};
				request.Headers.TryAddWithoutValidation("Client-ID", clientId);
				request.Headers.TryAddWithoutValidation("Authorization", $"Bearer {token}");
				request.Headers.TryAddWithoutValidation("Accept", "application/json");

				using var response = await Http.SendAsync(request);
				if (!response.IsSuccessStatusCode)
					return null;

				string json = await response.Content.ReadAsStringAsync();
				var games = JsonSerializer.Deserialize<List<IgdbGameDto>>(json, JsonOptions) ?? new List<IgdbGameDto>();
				// Ties in title score go to the higher rating: total rating first, then user, then
				// critic, and 0 when none is set. Example: two exact matches both score 100, so
				// one with a total rating of 85 beats one that has only a critic rating of 70.
				var best = games
					.OrderByDescending(x => GetTitleScore(title, x.Name))
					.ThenByDescending(x => x.TotalRating ?? x.Rating ?? x.AggregatedRating ?? 0)
					.FirstOrDefault();

				return best == null ? null : MapMetadata(best);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Double-checked cache. The first test skips the lock while a token has more than 5
		/// minutes left. The second test, inside the lock, stops a caller that waited from fetching
		/// again after another caller already refreshed. Any failure returns null and leaves the
		/// old cache values in place.
		/// </summary>
		private static async Task<string?> GetAccessTokenAsync(string clientId, string clientSecret)
		{
			if (!string.IsNullOrWhiteSpace(_accessToken) && _accessTokenExpiresAt > DateTimeOffset.UtcNow.AddMinutes(5))
			{
				return _accessToken;
			}

			await TokenLock.WaitAsync();
			try
			{
				if (!string.IsNullOrWhiteSpace(_accessToken) && _accessTokenExpiresAt > DateTimeOffset.UtcNow.AddMinutes(5))
				{
					return _accessToken;
				}

				// Credentials go in the query string, escaped so characters such as & or = can't
				// split the parameters.
				string url = $"{TokenUrl}?client_id={Uri.EscapeDataString(clientId)}&client_secret={Uri.EscapeDataString(clientSecret)}" +
							 "&grant_type=client_credentials";
				using var response = await Http.PostAsync(url, null);
				if (!response.IsSuccessStatusCode)
					return null;

				string json = await response.Content.ReadAsStringAsync();
				var token = JsonSerializer.Deserialize<IgdbTokenDto>(json, JsonOptions);
				if (string.IsNullOrWhiteSpace(token?.AccessToken))
					return null;

				_accessToken = token!.AccessToken;
				// Expiry is floored at 60 seconds. The cache check wants more than 5 minutes left,
				// so any lifetime of 300 seconds or less is never reused and every call refreshes.
				_accessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(Math.Max(60, token.ExpiresIn));
				return _accessToken;
			}
			catch
			{
				return null;
			}
			finally
			{
				// Runs on every path, including the early returns, so the semaphore is always
				// released.
				TokenLock.Release();
			}
		}

		/// <summary>
		/// The title is escaped so a quote in it can't end the search string, and the result count
		/// is kept between 1 and 10. Example: max 0 gives limit 1 and max 25 gives limit 10.
		/// </summary>
		private static string BuildGameCoverQuery(string title, int max)
		{
			string query = EscapeApicalypseString(title);
			int limit = Math.Clamp(max, 1, 10);
			return $"search \"{query}\"; fields name,cover.image_id; where cover != null & themes != (42); limit {limit};";
		}

		/// <summary>
		/// Requests every field MapMetadata reads, using dotted paths to expand nested objects. At
		/// most 5 results come back for ranking.
		/// </summary>
		private static string BuildGameMetadataQuery(string title)
		{
			string query = EscapeApicalypseString(title);

			// Filtro version_parent = null para excluir DLCs/ediciones derivadas
			return
				"search \"" + query + "\"; " +
				"fields id,name,summary,storyline,first_release_date, " +
				"cover.image_id,artworks.image_id,screenshots.image_id, " +
				"videos.name,videos.video_id, " +
				"genres.name,platforms.name,themes.name,game_modes.name,player_perspectives.name, " +
				"involved_companies.developer,involved_companies.publisher,involved_companies.company.name, " +
				"rating,rating_count,aggregated_rating,aggregated_rating_count,total_rating,total_rating_count; " +
				"where version_parent = null & cover != null; limit 5;";
		}

		/// <summary>
		/// Builds the same link form as BuildImageUrl with size cover_big_2x, but has no empty-id
		/// check, so callers must pass a non-empty id.
		/// </summary>
		private static string BuildCoverUrl(string imageId) =>
			$"https://images.igdb.com/igdb/image/upload/t_cover_big_2x/{imageId}.jpg";

		/// <summary>
		/// A missing id gives an empty string, which callers filter out with IsNullOrWhiteSpace.
		/// </summary>
		private static string BuildImageUrl(string? imageId, string size)
		{
			if (string.IsNullOrWhiteSpace(imageId))
				return string.Empty;
			return $"{ImageBaseUrl}/t_{size}/{imageId}.jpg";
		}

		/// <summary>
		/// Turns the chosen DTO into the app's model. Null strings become empty and null lists
		/// become empty lists. Screenshots are capped at 8 and platforms at 6. A company counts as
		/// developer or publisher by its own flag, so one company can appear in both lists. The
		/// release date converts Unix seconds and keeps the UTC clock time.
		/// </summary>
		private static TorrentV2GameInfo MapMetadata(IgdbGameDto game)
		{
			// Videos whose name matches the trailer pattern sort first, since true ranks above
			// false when descending. The first with a video id wins, otherwise the result is null.
			var featuredVideo = (game.Videos ?? new List<IgdbVideoDto>())
				.OrderByDescending(x => LooksLikePrimaryTrailer(x.Name))
				.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.VideoId));

			// Prefers the first artwork, then the first screenshot, then the cover. The ?? chain
			// works because FirstOrDefault returns null on an empty sequence. If the cover is also
			// missing the result is an empty string.
			var heroImage =
				(game.Artworks ?? new List<IgdbImageDto>())
					.Select(x => BuildImageUrl(x.ImageId, "1080p"))
					.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))
				?? (game.Screenshots ?? new List<IgdbImageDto>())
					.Select(x => BuildImageUrl(x.ImageId, "1080p"))
					.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))
				?? BuildImageUrl(game.Cover?.ImageId, "cover_big_2x");

			return new TorrentV2GameInfo
			{
				IgdbId = game.Id,
				Title = game.Name ?? "",
				Summary = game.Summary ?? "",
				Storyline = game.Storyline ?? "",
				CoverImage = BuildImageUrl(game.Cover?.ImageId, "cover_big_2x"),
				HeroImage = heroImage,
				Screenshots = (game.Screenshots ?? new List<IgdbImageDto>())
					.Select(x => BuildImageUrl(x.ImageId, "1080p"))
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Take(8)
					.ToList() ?? new List<string>(),
				YoutubeVideoId = featuredVideo?.VideoId ?? "",
				YoutubeTitle = featuredVideo?.Name ?? "",
				Genres = (game.Genres ?? new List<IgdbNamedDto>())
					.Select(x => x.Name)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Distinct()
					.Cast<string>()
					.ToList() ?? new List<string>(),
				Platforms = (game.Platforms ?? new List<IgdbNamedDto>())
					.Select(x => x.Name)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Distinct()
					.Cast<string>()
					.Take(6)
					.ToList() ?? new List<string>(),
				Developers = (game.InvolvedCompanies ?? new List<IgdbInvolvedCompanyDto>())
					.Where(x => x.Developer)
					.Select(x => x.Company?.Name)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Distinct()
					.Cast<string>()
					.ToList() ?? new List<string>(),
				Publishers = (game.InvolvedCompanies ?? new List<IgdbInvolvedCompanyDto>())
					.Where(x => x.Publisher)
					.Select(x => x.Company?.Name)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Distinct()
					.Cast<string>()
					.ToList() ?? new List<string>(),
				Rating = game.Rating ?? game.TotalRating,
				RatingCount = game.RatingCount ?? game.TotalRatingCount,
				CriticRating = game.AggregatedRating,
				CriticRatingCount = game.AggregatedRatingCount,
				ReleaseDate = game.FirstReleaseDate.HasValue
					? DateTimeOffset.FromUnixTimeSeconds(game.FirstReleaseDate.Value).DateTime
					: (DateTime?)null
			};
		}

		/// <summary>
		/// Matches whole words only, ignoring case, so "Official Trailer" matches while "Trailers"
		/// alone does not.
		/// </summary>
		private static bool LooksLikePrimaryTrailer(string? name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return false;
			return System.Text.RegularExpressions.Regex.IsMatch(name, @"\b(official|launch|release|trailer)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped. In the other order, the backslash
		/// added before each quote would itself be doubled. Example: a"b becomes a\"b.
		/// </summary>
		private static string EscapeApicalypseString(string value)
		{
			return (value ?? string.Empty)
				.Replace("\\", "\\\\", StringComparison.Ordinal)
				.Replace("\"", "\\\"", StringComparison.Ordinal);
		}

		/// <summary>
		/// Compares the normalized names: 100 when equal, 80 when the result starts with the query,
		/// 60 when it contains it. Otherwise the score is the number of query words found anywhere
		/// in the result. Example: normalized "dark souls 3" against "dark souls iii" is neither
		/// prefix nor substring, so it scores 2, for dark and souls. An empty normalized name
		/// scores 0.
		/// </summary>
		private static double GetTitleScore(string query, string? resultName)
		{
			string left = NormalizeForCompare(query);
			string right = NormalizeForCompare(resultName ?? string.Empty);

			if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
				return 0;
			if (string.Equals(left, right, StringComparison.OrdinalIgnoreCase))
				return 100;
			if (right.StartsWith(left, StringComparison.OrdinalIgnoreCase))
				return 80;
			if (right.Contains(left, StringComparison.OrdinalIgnoreCase))
				return 60;

			var tokens = left.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			return tokens.Count(token => right.Contains(token, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Lower-cases the cleaned title, turns every run of characters outside a-z and 0-9 into
		/// one space, and trims. Punctuation and non-ASCII letters therefore don't block a match.
		/// Example: after cleaning, "Half-Life: Alyx" becomes "half life alyx".
		/// </summary>
		private static string NormalizeForCompare(string text)
		{
			string value = Helpers.ImageInternetHelper.CleanGameTitle(text).ToLowerInvariant();
			value = System.Text.RegularExpressions.Regex.Replace(value, @"[^a-z0-9]+", " ");
			return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ").Trim();
		}

		/// <summary>
		/// Supplies the id used both for the token request and as the Client-ID header on game
		/// queries.
		/// </summary>
		private static string GetClientId()
		{
			return string.IsNullOrWhiteSpace("YOUR_IGDB_CLIENT_ID")
				? (Environment.GetEnvironmentVariable("IGDB_CLIENT_ID") ?? Environment.GetEnvironmentVariable("TWITCH_CLIENT_ID") ?? string.Empty)
				: "YOUR_IGDB_CLIENT_ID";
		}

		/// <summary>
		/// Supplies the secret, which is sent only in the token request.
		/// </summary>
		private static string GetClientSecret()
		{
			return string.IsNullOrWhiteSpace("YOUR_IGDB_CLIENT_SECRET")
				? (Environment.GetEnvironmentVariable("IGDB_CLIENT_SECRET") ?? Environment.GetEnvironmentVariable("TWITCH_CLIENT_SECRET") ?? string.Empty)
				: "YOUR_IGDB_CLIENT_SECRET";
		}

		/// <summary>
		/// ExpiresIn is in seconds and reads as 0 when absent, which the 60-second floor covers.
		/// </summary>
		private sealed class IgdbTokenDto
		{
			[System.Text.Json.Serialization.JsonPropertyName("access_token")]
			public string? AccessToken { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("expires_in")]
			public int ExpiresIn { get; set; }
		}

		/// <summary>
		/// Fields without JsonPropertyName bind by case-insensitive name, while snake_case fields
		/// need the attribute. Absent lists stay null, which is why MapMetadata guards every list.
		/// </summary>
		private sealed class IgdbGameDto
		{
			public int Id { get; set; }
			public string? Name { get; set; }
			public string? Summary { get; set; }
			public string? Storyline { get; set; }
			public IgdbCoverDto? Cover { get; set; }
			public List<IgdbImageDto> Artworks { get; set; }
			public List<IgdbImageDto> Screenshots { get; set; }
			public List<IgdbVideoDto> Videos { get; set; }
			public List<IgdbNamedDto> Genres { get; set; }
			public List<IgdbNamedDto> Platforms { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("involved_companies")]
			public List<IgdbInvolvedCompanyDto> InvolvedCompanies { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("first_release_date")]
			public long? FirstReleaseDate { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("rating")]
			public double? Rating { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("rating_count")]
			public int? RatingCount { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("aggregated_rating")]
			public double? AggregatedRating { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("aggregated_rating_count")]
			public int? AggregatedRatingCount { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("total_rating")]
			public double? TotalRating { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("total_rating_count")]
			public int? TotalRatingCount { get; set; }
		}

		private sealed class IgdbCoverDto
		{
			[System.Text.Json.Serialization.JsonPropertyName("image_id")]
			public string? ImageId { get; set; }
		}

		private sealed class IgdbImageDto
		{
			[System.Text.Json.Serialization.JsonPropertyName("image_id")]
			public string? ImageId { get; set; }
		}

		private sealed class IgdbVideoDto
		{
			public string? Name { get; set; }
			[System.Text.Json.Serialization.JsonPropertyName("video_id")]
			public string? VideoId { get; set; }
		}

		private sealed class IgdbNamedDto
		{
			public string? Name { get; set; }
		}

		/// <summary>
		/// Developer and Publisher default to false when the response omits them, so such a company
		/// appears in neither list.
		/// </summary>
		private sealed class IgdbInvolvedCompanyDto
		{
			public bool Developer { get; set; }
			public bool Publisher { get; set; }
			public IgdbNamedDto? Company { get; set; }
		}
    }
}
