// Stand-in for the web service the app syncs with (not available here): the /Execute/… calls the
// screens make (scheduled work orders, task queue, cancel, read mark, required parts, inspection
// lists) and the work-order history list.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// The remote procedures of the service, each read as a query over the store.
	/// </summary>
	public class Execute
	{
		const string WoPath = "/TransactionBusinessObjects/WorkOrder";
		const string HistoryPath = "/TransactionBusinessObjects/WorkOrderHistory";
		const int HistoryPage = 25;

		readonly Records rec;

		public Execute(Records rec)
		{
			this.rec = rec;
		}

		Store Store
		{
			get
			{
				return rec.Store;
			}
		}

		ClassInfo Cls(string path, string table, string name = null)
		{
			var list = rec.Reg.AtPath(path).Where(c => Records.Is(c.Table, table)).ToList();
			var ci = list.FirstOrDefault(c => c.Name == name) ?? list.FirstOrDefault();
			if (ci == null)
			{
				throw new DataError("Not available at this server version: " + path + " " + table, 404);
			}
			return ci;
		}

		static string Param(List<KeyValuePair<string, string>> prms, string key)
		{
			return prms.LastOrDefault(kv => kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value;
		}

		static long Id(List<KeyValuePair<string, string>> prms, string key)
		{
			long id;
			if (!long.TryParse(Param(prms, key), out id))
			{
				throw new DataError("Parameter " + key + " is missing or not a number");
			}
			return id;
		}

		static List<KeyValuePair<string, string>> Only(List<KeyValuePair<string, string>> prms, string key)
		{
			return prms.Where(kv => kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).ToList();
		}

		JObject Success()
		{
			Store.Save();
			return new JObject { ["status"] = "success" };
		}

		public JObject Run(string name, List<KeyValuePair<string, string>> prms, Ctx ctx)
		{
			var hydration = Only(prms, "unhydrated");
			switch (name.ToLowerInvariant())
			{
				case "workorderlistpullschedwos":
					return Query.List(rec, new[] { Cls(WoPath, Records.WoTable) }, hydration, ctx, (c, wo) => IsOpen(wo)
						&& OpenTasks(wo).Any(t => rec.MySchedule(t, ctx) != null || t.Flag("woTask_AssignedToMyself")));
				case "setworeadondevice":
					Store.ReadMarks.Add(ctx.Wk + ":" + Id(prms, "woPk"));
					return Success();
				case "cancelwo":
					return Cancel(Id(prms, "woPk"));
				case "pullrequiredpartsforwo":
					var woId = Id(prms, "pk");
					var tasks = TasksOf(woId).Select(t => t.Long("woTask_pk")).ToList();
					return Query.List(rec, new[] { Cls(WoPath, "f_workorderrequiredPart") }, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("unhydrated", "1") }, ctx,
						(c, r) => r.Long("woreqpa_wo_fk") == woId || tasks.Contains(r.Long("woreqpa_wotask_fk")));
				case "workorderlistpulltaskqueue":
					return Query.List(rec, new[] { Cls("/TransactionBusinessObjects/WorkOrderTaskQueue", Records.TaskTable) }, hydration, ctx,
						(c, t) => InQueue(t, ctx));
				case "roominspectionlistpull":
					return Inspections(ctx, hydration, false);
				case "cdcustodialinspectionlistpull":
					return Inspections(ctx, hydration, true);
				case "roominspectionwolistpull":
					return InspectionWorkOrders(prms, ctx);
			}
			throw new DataError("Unknown call " + name, 404);
		}

		internal static bool IsOpen(Row wo)
		{
			return Values.IsBlank(wo.Get("wo_completionDate")) && !string.Equals(wo.Text("wo_status"), "Cancelled", StringComparison.OrdinalIgnoreCase);
		}

		IEnumerable<Row> TasksOf(long woId)
		{
			return Store.Rows(Records.TaskTable).Where(t => t.Long("woTask_wo_fk") == woId);
		}

		IEnumerable<Row> OpenTasks(Row wo)
		{
			return TasksOf(wo.Long("wo_pk") ?? 0).Where(t => Values.IsBlank(t.Get("woTask_completionDate")));
		}

		/// <summary>
		/// An open task of an open work order with no open schedule line, of one of the
		/// technician's trades when it has trades.
		/// </summary>
		bool InQueue(Row task, Ctx ctx)
		{
			var wo = rec.WorkOrderOf(task);
			if (wo == null || !IsOpen(wo) || !Values.IsBlank(task.Get("woTask_completionDate")))
			{
				return false;
			}
			if (rec.Children(Records.ScheduleTable, "wos_woTask_fk", task).Any(s => Values.IsBlank(s.Get("wos_completionDate"))))
			{
				return false;
			}
			var myTrades = Store.Rows("f_personneltradelink").Where(l => l.Long("WKFTR_WK_FK") == ctx.Wk).Select(l => l.Long("WKFTR_FTR_FK")).ToList();
			var taskTrades = rec.Children(Records.TradeTable, "woTrade_woTask_fk", task).Select(t => t.Long("woTrade_ftr_fk")).ToList();
			taskTrades.Add(task.Long("wotask_ftr_fk"));
			taskTrades.RemoveAll(t => t == null);
			return myTrades.Count == 0 || taskTrades.Count == 0 || taskTrades.Any(myTrades.Contains);
		}

		JObject Cancel(long woId)
		{
			var wo = Store.Find(Records.WoTable, woId);
			if (wo == null)
			{
				throw new DataError("Work order " + woId + " not found", 404);
			}
			if (!IsOpen(wo))
			{
				throw new DataError("Work order " + wo.Text("wo_number") + " is already closed");
			}
			var now = new JValue(Values.Now());
			var status = Store.Rows("f_status").FirstOrDefault(s => string.Equals(s.Text("SS_DESCRIPTION"), "Cancelled", StringComparison.OrdinalIgnoreCase));
			wo["wo_status"] = "Cancelled";
			wo["wo_completionDate"] = now;
			if (status != null)
			{
				wo["wo_ss_fk"] = status.Get("SS_PK");
			}
			foreach (var t in OpenTasks(wo).ToList())
			{
				t["woTask_completionDate"] = now;
				t["wotask_status"] = "Cancelled";
			}
			return Success();
		}

		/// <summary>
		/// The technician's open room inspections, or custodial ones (from 7.0.0 the refresh
		/// tables).
		/// </summary>
		JObject Inspections(Ctx ctx, List<KeyValuePair<string, string>> hydration, bool custodial)
		{
			ClassInfo ci;
			string people;
			if (custodial && rec.Reg.IsRefresh)
			{
				ci = Cls("/CDCustodialBusinessObjects/CDInspection", "f_CDInspection");
				people = "f_CDInspectionPersonnelLink";
			}
			else
			{
				ci = Cls("/RoomInspectionBusinessObjects/RoomInspection", "f_riInspection", custodial ? "TMACDCustodialInspection" : "MIVATIXRoomInspection");
				people = "f_riInspectionPersonnelLink";
			}
			var mine = new HashSet<long?>(Store.Rows(people).Where(l => l.Long("rinpwk_wk_fk") == ctx.Wk).Select(l => l.Long("rinpwk_rinp_fk")));
			return Query.List(rec, new[] { ci }, hydration, ctx, (c, r) => Values.IsBlank(r.Get("rinp_closeDate"))
				&& mine.Contains(r.Long("rinp_pk")) && (rec.Reg.IsRefresh && custodial || r.Flag("rinp_custodial") == custodial));
		}

		/// <summary>
		/// Work orders raised from an inspection, or for the area of one of its area links.
		/// </summary>
		JObject InspectionWorkOrders(List<KeyValuePair<string, string>> prms, Ctx ctx)
		{
			var ci = Cls(HistoryPath, Records.WoTable, "MIVATIXRoomInspectionWorkOrderHistory");
			Func<ClassInfo, Row, bool> filter;
			if (Param(prms, "areaLinkPk") != null)
			{
				var link = Store.FindAny(Id(prms, "areaLinkPk"));
				if (link == null)
				{
					throw new DataError("Area link not found", 404);
				}
				var area = link.Get("iph_fu_fk");
				filter = (c, wo) => Values.Same(wo.Get("iph_rinp_fk"), link.Get("iph_rinp_fk"))
					&& (Values.Same(wo.Get("iph_fu_fk"), area) || Values.Same(wo.Get("wo_fu_fk"), area));
			}
			else
			{
				var inspection = Id(prms, "inspectionPk");
				filter = (c, wo) => wo.Long("iph_rinp_fk") == inspection;
			}
			return Query.List(rec, new[] { ci }, new List<KeyValuePair<string, string>>(), ctx, filter);
		}

		/// <summary>
		/// GET of the work-order history: the history of one item after a cursor (newest first,
		/// a page at a time), or a search over completed work orders.
		/// </summary>
		public JObject History(List<KeyValuePair<string, string>> prms, Ctx ctx)
		{
			var classes = rec.Reg.AtPath(HistoryPath).OrderByDescending(c => c.Children.Count).ToList();
			var reserved = new[] { "wo_sibling_fk", "wo_item_type_fk", "wo_item_fk", "current_fk" };
			if (Param(prms, "wo_sibling_fk") == null)
			{
				return Query.List(rec, classes, prms, ctx, (c, wo) => !Values.IsBlank(wo.Get("wo_completionDate")), reserved);
			}
			var ci = classes.First(c => Records.Is(c.Table, Records.WoTable));
			var sibling = Store.Find(Records.WoTable, Id(prms, "wo_sibling_fk")) ?? new Row();
			long cursor;
			long.TryParse(Param(prms, "current_fk"), out cursor);
			long type;
			if (!long.TryParse(Param(prms, "wo_item_type_fk"), out type))
			{
				type = sibling.Long("wo_itemType_fk") ?? -1;
			}
			var itemColumn = type == 7 ? "wo_fu_fk" : type == 8 ? "wo_ff_fk" : type == 9 ? "wo_fb_fk" : type == 10 ? "wo_fd_fk" : "wo_tag_fk";
			var item = Param(prms, "wo_item_fk") != null && itemColumn == "wo_tag_fk" ? new JValue(Param(prms, "wo_item_fk")) : sibling.Get(itemColumn);
			var rows = Store.Rows(Records.WoTable).Where(wo => !Values.IsBlank(wo.Get("wo_completionDate"))
				&& wo.Long("wo_pk") != sibling.Long("wo_pk") && (cursor <= 0 || wo.Long("wo_pk") < cursor)
				&& (type < 0 || wo.Long("wo_itemType_fk") == type) && Values.Same(wo.Get(itemColumn), item))
				.OrderByDescending(wo => wo.Long("wo_pk")).Take(HistoryPage);
			var ds = new JObject { [ci.Table] = new JArray() };
			foreach (var wo in rows)
			{
				rec.AddRecord(ds, ci, wo, ctx, true);
			}
			return Records.Envelope(ds);
		}
	}
}
