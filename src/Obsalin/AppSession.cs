/*
 * Holds per-run state that the constructor starts from empty strings, page and scroll counters at
 * 1, a limit of 6, empty lists and zero counts, while SetData later swaps in whole result and log
 * lists and refreshes LastUpdate.
 */
using System;
using System.Collections.Generic;

namespace Obsalin 
{
	public class AppSession
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public AppSettings Config { get; set; }

		public string LastProcess { get; set; }
		public string SearchKeyword { get; set; }
		public string Category { get; set; }

		public int TargetLimit { get; set; }

		public bool IsDebug { get; set; }
		public bool IsLoadImage { get; set; }

		public int Page { get; set; }
		public int ScrollKe { get; set; }

		public bool IsProcessing { get; set; }
		public bool IsStopScroll { get; set; }

		public List<LeadTarget> Targets { get; set; }

		public List<Lead> Results { get; set; }
		public List<Log> Logs { get; set; }

		public List<string> ListIds { get; set; }
		public List<string> ListIdsStr { get; set; }

		public int JmlInsert { get; set; }
		public int JmlUpdate { get; set; }
		public int JmlIgnored { get; set; }

		public DateTime LastUpdate { get; set; }

		// Konstruktor
		public AppSession(string code, string name, AppSettings cfg)
		{
			Code = code;
			Name = name;

			LastProcess = "";
			SearchKeyword = "";
			Category = "";
			
			// The limit stays at 6 until a caller sets another value.
			TargetLimit = 6;

			IsDebug = false;
			IsLoadImage = false;

			// Paging and scrolling both count from 1, not 0.
			Page = 1;
			ScrollKe = 1;
			
			IsProcessing = false;
			IsStopScroll = false;

			// Config keeps the caller's settings object itself, so both sides see the same
			// instance.
			Config = cfg;

			Targets = new List<LeadTarget>();

			Results = new List<Lead>();
			Logs = new List<Log>();
		
			ListIds = new List<string>();
			ListIdsStr = new List<string>();

			JmlInsert = 0;
			JmlUpdate = 0;
			JmlIgnored = 0;

			// LastUpdate is kept in UTC.
			LastUpdate = DateTime.UtcNow;
		}

		// Method untuk set data
		public void SetData(List<Lead> results, List<Log> logs)
		{
			// The passed lists are stored as references, not copied, so later edits by the caller
			// show here, and a null argument is stored unchanged.
			this.Results = results;
			this.Logs = logs;
			LastUpdate = DateTime.UtcNow;
		}
   }
}
