/*
 * The web pages the game opens in its web view (GlobalDataManager.NotificationUrl_*): news, help
 * and the terms (tos/terms, tos/currency, tos/commercial, tos/found), as plain minimal HTML pages.
 * Any other GET is 404.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Pages
	{
		private static readonly Dictionary<string, string[]> pages = new Dictionary<string, string[]>
		{
			{ "news", new[] { "News", "There is no news." } },
			{ "help", new[] { "Help", "Tap a location on the map to choose a quest, then a helper and a party." } },
			{ "tos/terms", new[] { "Terms of use", "Terms of use of the game." } },
			{ "tos/currency", new[] { "Crystals", "Terms of the paid crystals." } },
			{ "tos/commercial", new[] { "Commercial transactions", "Notice of commercial transactions." } },
			{ "tos/found", new[] { "Payment services", "Notice of the payment services." } },
		};

		public static Task Handle(HttpContext context)
		{
			string url = context.Request.Path.Value.Trim('/');
			string[] page;
			if (!pages.TryGetValue(url, out page))
			{
				context.Response.StatusCode = 404;
				return Task.CompletedTask;
			}
			context.Response.ContentType = "text/html; charset=utf-8";
			return context.Response.WriteAsync("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(page[0])
				+ "</title></head><body><h1>" + WebUtility.HtmlEncode(page[0]) + "</h1><p>" + WebUtility.HtmlEncode(page[1]) + "</p></body></html>\n");
		}
	}
}
