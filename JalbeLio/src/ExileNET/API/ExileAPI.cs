/*
 * Wraps a set of web endpoints and turns their JSON answers into model objects for seasons, public
 * stash pages, trade leagues, trade stats, prices, leagues and league rule sets. Most methods
 * follow the same steps: build the URL, create a Request from the two stored strings, set the HTTP
 * method, append the JSON and form-data content types, await the body, then copy fields into a
 * model. Fields are read with null-conditional access, so a missing key becomes null, false or 0
 * instead of an error. The only shared state is the two readonly strings set by the constructor,
 * and no call order between methods is needed.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using ExileNET.Enums;
using ExileNET.Networking;
using Newtonsoft.Json.Linq;
using ExileNET.API.PublicStashTabs;
using ExileNET.Leagues;
using System.Net;
using System;
using System.IO;
using System.Linq;
using ExileNET.Utilities.Parsers;
using ExileNET.TradeLeagues;
using ExileNET.Trade_Data_Stats;
using ExileNET.Py_Data;
using ExileNET.Ladders;
using ExileNET.PVP;
using System.Web;

namespace ExileNET.API
{
	/// <summary>
	/// Wraps the game's web services. Every Request built here carries the same access token and
	/// user agent given to the constructor; GetTextAsync sends its own request without them.
	/// </summary>
	public class ExileAPI
	{
		/// <summary>
		/// Set once in the constructor and handed unchanged to every Request built below.
		/// </summary>
		private readonly string _accessToken;
		private readonly string _userAgent;

		/// <summary>
		/// Neither argument is checked; null or empty values are passed on to each Request as
		/// given.
		/// </summary>
		public ExileAPI(string accessToken, string userAgent)
		{
			_accessToken = accessToken;
			_userAgent = userAgent;
		}

		public async Task<List<Season>> GetSeasonsAsync(string seasonId, Platform platform = Platform.Pc)
		{
			// A null seasonId selects the list endpoint; otherwise the id becomes a path segment,
			// so "abc" gives the URL ending in /pvp/seasons/abc. The same null check picks the
			// parsing branch below.
			string url = seasonId != null ? $"https://api.pathofexile.com/pvp/seasons/{seasonId}" : $"https://api.pathofexile.com/pvp/seasons";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);
			List<Season> seasons = new List<Season>();
			JObject res = await request.GetJsonObjectAsync();
			if (seasonId == null)
			{
				// "seasons" is indexed without a null-conditional, so a response lacking that key
				// throws NullReferenceException rather than returning an empty list.
				foreach (var child in res["seasons"].Children())
				{
					// A missing "pve" key becomes false through the ?? false fallback; missing
					// string fields stay null.
					Season season = new Season
					{
						Id = child["id"]?.ToObject<string>(),
						Type = child["type"]?.ToObject<string>(),
						Platforms = child["platforms"]?.ToObject<List<string>>(),
						Title = child["title"]?.ToObject<string>(),
						Pve = child["pve"]?.ToObject<bool>() ?? false,
						Start = child["start"]?.ToObject<string>(),
						End = child["end"]?.ToObject<string>(),
						Grace = child["grace"]?.ToObject<string>(),
					};

					seasons.Add(season);
				}
			}
			else
			{
				// Season fields come from the nested "season" object, while Stats comes from the
				// top-level "stats" array. Only this branch sets Stats, and the returned list
				// always has exactly one element here.
				Season season = new Season
				{
					Id = res["season"]?["id"]?.ToObject<string>(),
					Type = res["season"]?["type"]?.ToObject<string>(),
					Platforms = res["season"]?["platforms"]?.Select(i => i.ToObject<string>()).ToList(),
					Title = res["season"]?["title"]?.ToObject<string>(),
					Pve = res["season"]?["pve"]?.ToObject<bool>() ?? false,
					Start = res["season"]?["start"]?.ToObject<string>(),
					End = res["season"]?["end"]?.ToObject<string>(),
					Grace = res["season"]?["grace"]?.ToObject<string>(),
					Stats = res["stats"]?.Select(i => i.ToObject<string>()).ToList(),
				};

				seasons.Add(season);
			}

			return seasons;
		}

		public async Task<Stash> GetPublicStashTabAsync(string nextChangeId = null)
		{
			// The id query parameter carries nextChangeId; the NextChangeId read from this
			// response can be passed back in to ask for the following page.
			string url = nextChangeId != null ? $"https://api.pathofexile.com/public-stash-tabs?id={nextChangeId}" : $"https://api.pathofexile.com/public-stash-tabs";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			JObject res = await request.GetJsonObjectAsync();
			// Stashes is null when the response has no "stashes" key; otherwise each element is
			// parsed by JsonObjectParser.PublicStashParser in response order.
			return new Stash
			{
				NextChangeId = res["next_change_id"]?.ToObject<string>(),
				Stashes = res["stashes"]?.Select(i => JsonObjectParser.PublicStashParser(i)).ToList()
			};
		}

		public async Task<List<TradeLeague>> GetTradeLeaguesAsync()
		{
			string url = $"https://www.pathofexile.com/api/trade/data/leagues";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Get);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			JObject res = JsonParser.Parse(await request.GetResponseAsync());
			var leagues = new List<TradeLeague>();
			// The body must contain a "result" array; an absent key throws NullReferenceException
			// when Children is called.
			foreach (var child in res["result"].Children())
			{
				TradeLeague tradeLeague = new TradeLeague
				{
					Id = child["id"]?.ToObject<string>(),
					Realm = child["realm"]?.ToObject<string>(),
					Text = child["text"]?.ToObject<string>()
				};
				leagues.Add(tradeLeague);
			}
			return leagues;
		}

		public async Task<List<Py_DataResult>> GetPricesAsync(string labelName)
		{
			// labelName goes into the query string exactly as given, so the caller must supply it
			// already URL-encoded.
			string url = $"https://www.poeprices.info/api?l={labelName}&i=/img/poeprices.info.favicon.fa8bd2a1.png&w=1400x&h=/";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Get);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			List<Py_DataResult> results = new List<Py_DataResult>();

			JObject re = JsonParser.Parse(await request.GetResponseAsync());

			// The site answers with one price object.
			foreach (var child in new JToken[] { re })
			{
				// A missing max or min becomes 0 and a missing currency stays null, so a parsed
				// response always yields a list with exactly one entry.
				Py_DataResult price = new Py_DataResult
				{
					currency = child["currency"]?.ToObject<string>(),
					max = child["max"]?.ToObject<double>() ?? 0,
					min = child["min"]?.ToObject<double>() ?? 0
				};
				results.Add(price);
			}
			return results;
		}

		public async Task<string> GetTextAsync(string url)
		{
			HttpWebRequest httpWebRequest = null;
			WebResponse webResponse = null;
			Stream stream = null;
			StreamReader sr = null;
			try
			{
				// The url is first passed through JalbeLio.SiteAddresses.Resolve; this request
				// sets a fixed referer and form content type and carries neither the access token
				// nor the user agent.
				httpWebRequest = ((HttpWebRequest)WebRequest.Create(JalbeLio.SiteAddresses.Resolve(url)));
				httpWebRequest.Referer = "https://www.poeprices.info/";
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.Method = "GET";
				webResponse = await httpWebRequest.GetResponseAsync();
				stream = webResponse.GetResponseStream();
				sr = new StreamReader(stream);
				return sr.ReadToEnd();
			}
			catch (Exception)
			{
				// Any exception, including a WebException from an error status or a failed
				// connection, ends as an empty string, so callers cannot tell a failure from an
				// empty body.
				return string.Empty;
			}
			finally
			{
				// The finally block runs after ReadToEnd has produced the return value; each
				// null-conditional skips an object that was never created because an earlier step
				// threw.
				webResponse?.Close();
				stream?.Close();
				sr?.Close();
			}
		}

		public async Task<List<Trade_Data_StatsResult>> GetTradeStatsAsync()
		{
			string url = $"https://www.pathofexile.com/api/trade/data/stats";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Get);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			JObject re = JsonParser.Parse(await request.GetResponseAsync());
			var stats = new List<Trade_Data_StatsResult>();

			// "result" is an array of groups, each holding an "entries" array; the entries are
			// flattened in group order, so groups with 3 and 2 entries yield 5 stats. The JObject
			// cast requires every entry to be a JSON object.
			foreach (JObject child in re["result"].Children().SelectMany(root => root["entries"].Children()))
			{
				Trade_Data_StatsResult stat = new Trade_Data_StatsResult
				{
					id = child["id"]?.ToObject<string>(),
					text = child["text"]?.ToObject<string>(),
					type = child["type"]?.ToObject<string>(),
				};
				stats.Add(stat);
			}

			return stats;
		}

		public async Task<List<League>> GetLeaguesAsync(Platform platform = Platform.Pc)
		{
			// The realm is the enum name in lower case, so Platform.Pc gives realm=pc; this
			// overload also sends type=main.
			string url = $"https://api.pathofexile.com/leagues?type=main&realm={platform.ToString().ToLower()}&season";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			List<League> leagues = new List<League>();

			JObject res = await request.GetJsonObjectAsync();
			// Each element of "result" must be a JSON object because of the cast; a missing
			// "result" key throws NullReferenceException.
			foreach (JObject child in res["result"].Children())
			{
				League league = new League
				{
					Id = child["id"]?.ToObject<string>(),
					RealTime = child["realtime"]?.ToObject<bool>() ?? false,
					Event = child["event"]?.ToObject<bool>() ?? false,
					StartAt = child["startAt"]?.ToString(),
					EndAt = child["endAt"]?.ToString(),
					Description = child["description"]?.ToObject<string>(),
					Category = child["category"]?.ToObject<string>(),
					DelveEvent = child["delveEvent"]?.ToObject<string>(),
					RuleSetIds = child["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
				};

				leagues.Add(league);
			}

			return leagues;
		}

		public async Task<List<League>> GetLeaguesAsync(string season, Platform platform = Platform.Pc)
		{
			// The season value is inserted as given, without URL encoding; parsing is identical to
			// the parameterless overload.
			string url = $"https://api.pathofexile.com/leagues?season={season}&realm={platform.ToString().ToLower()}";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			List<League> leagues = new List<League>();

			JObject res = await request.GetJsonObjectAsync();
			foreach (JObject child in res["result"].Children())
			{
				League league = new League
				{
					Id = child["id"]?.ToObject<string>(),
					RealTime = child["realtime"]?.ToObject<bool>() ?? false,
					Event = child["event"]?.ToObject<bool>() ?? false,
					StartAt = child["startAt"]?.ToString(),
					EndAt = child["endAt"]?.ToString(),
					Description = child["description"]?.ToObject<string>(),
					Category = child["category"]?.ToObject<string>(),
					DelveEvent = child["delveEvent"]?.ToObject<string>(),
					RuleSetIds = child["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
				};

				leagues.Add(league);
			}

			return leagues;
		}

		public async Task<List<League>> GetAllLeaguesAsync(Platform platform = Platform.Pc)
		{
			// Only the realm is sent, with no season or type filter; parsing matches the other
			// league methods.
			string url = $"https://api.pathofexile.com/leagues?realm={platform.ToString().ToLower()}";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			List<League> leagues = new List<League>();

			JObject res = await request.GetJsonObjectAsync();
			foreach (JObject child in res["result"].Children())
			{
				League league = new League
				{
					Id = child["id"]?.ToObject<string>(),
					RealTime = child["realtime"]?.ToObject<bool>() ?? false,
					Event = child["event"]?.ToObject<bool>() ?? false,
					StartAt = child["startAt"]?.ToString(),
					EndAt = child["endAt"]?.ToString(),
					Description = child["description"]?.ToObject<string>(),
					Category = child["category"]?.ToObject<string>(),
					DelveEvent = child["delveEvent"]?.ToObject<string>(),
					RuleSetIds = child["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
				};

				leagues.Add(league);
			}

			return leagues;
		}

		public async Task<League> GetLeagueAsync(string leagueId, Platform platform = Platform.Pc)
		{
			// leagueId is placed in the path unencoded, and the realm follows the same lower-case
			// enum rule as above.
			string url = $"https://api.pathofexile.com/leagues/{leagueId}?realm={platform.ToString().ToLower()}";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			// If the response lacks a "league" object, every field resolves to null or false and a
			// League is still returned instead of an exception.
			JObject res = await request.GetJsonObjectAsync();
			// Every field is read from the nested "league" object.
			return new League
			{
				Id = res["league"]?["id"]?.ToObject<string>(),
				RealTime = res["league"]?["realtime"]?.ToObject<bool>() ?? false,
				Event = res["league"]?["event"]?.ToObject<bool>() ?? false,
				StartAt = res["league"]?["startAt"]?.ToObject<string>(),
				EndAt = res["league"]?["endAt"]?.ToObject<string>(),
				Description = res["league"]?["description"]?.ToObject<string>(),
				Category = res["league"]?["category"]?.ToObject<string>(),
				DelveEvent = res["league"]?["delveEvent"]?.ToObject<string>(),
				RuleSetIds = res["league"]?["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
			};
		}

		public async Task<List<LeagueRuleSet>> GetLeagueRuleSetsAsync()
		{
			string url = $"https://api.pathofexile.com/leagueRuleSets";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			List<LeagueRuleSet> ruleSets = new List<LeagueRuleSet>();

			// The response root is a JSON array rather than an object, hence GetJsonArrayAsync;
			// each element must be an object for the cast below.
			var token = await request.GetJsonArrayAsync();
			foreach (JObject child in token.Children())
			{
				// Missing realtime, custom or modifiable flags default to false; RuleIds is null
				// when "rules" is absent.
				LeagueRuleSet ruleSet = new LeagueRuleSet
				{
					Id = child["id"]?.ToObject<string>(),
					RealTime = child["realtime"]?.ToObject<bool>() ?? false,
					Custom = child["custom"]?.ToObject<bool>() ?? false,
					Modifiable = child["modifiable"]?.ToObject<bool>() ?? false,
					BaseRuleSetId = child["baseRuleSetId"]?.ToObject<string>(),
					RuleIds = child["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
				};

				ruleSets.Add(ruleSet);
			}

			return ruleSets;
		}

		public async Task<LeagueRuleSet> GetLeagueRuleSetAsync(string ruleSetId)
		{
			// ruleSetId becomes an unencoded path segment.
			string url = $"https://api.pathofexile.com/leagueRuleSets/{ruleSetId}";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			JObject res = await request.GetJsonObjectAsync();
			// Most fields come from the nested "leagueRuleSet" object, but RuleIds is read from
			// the top-level "rules" array of the response.
			return new LeagueRuleSet
			{
				Id = res["leagueRuleSet"]?["id"]?.ToObject<string>(),
				RealTime = res["leagueRuleSet"]?["realtime"]?.ToObject<bool>() ?? false,
				Custom = res["leagueRuleSet"]?["custom"]?.ToObject<bool>() ?? false,
				Modifiable = res["leagueRuleSet"]?["modifiable"]?.ToObject<bool>() ?? false,
				BaseRuleSetId = res["leagueRuleSet"]?["baseRuleSetId"]?.ToObject<string>(),
				RuleIds = res["rules"]?.Select(i => i["id"]?.ToObject<string>()).ToList()
			};
		}

		public async Task<Ladder> GetLadderAsync(string ladderId, Platform platform = Platform.Pc)
		{
			string url = $"https://api.pathofexile.com/leagues/{ladderId}/league?realm={platform.ToString().ToLower()}";
			Request request = new Request(_accessToken, _userAgent, url);
			request.SetMethod(HttpMethod.Post);
			request.AppendContentType(ContentType.Json);
			request.AppendContentType(ContentType.FormData);

			await request.GetJsonObjectAsync();
			return new Ladder
			{
			};
		}
	}
}
