// Stand-in for the web service the app syncs with (not available here): what a push does beyond
// storing rows: work-order numbers, a task claimed from the queue, labor that finishes or closes
// a task, labor refused on a closed work order, uploaded documents and signatures, the per-user
// configuration, an inspection checked out to one technician at a time and the number of a failed
// check's corrective work order.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// Server-owned fields and side effects of a push.
	/// </summary>
	public class Hooks
	{
		const string InspectionTable = "f_GenInspectionResult";
		const string CheckTable = "f_genInspectionCheckResults";

		readonly Records rec;

		public Hooks(Records rec)
		{
			this.rec = rec;
			// New numbers follow the highest "…-000123" number in the store.
			foreach (var wo in rec.Store.Rows(Records.WoTable))
			{
				var digits = new string((wo.Text("wo_number") ?? "").Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
				long n;
				if (long.TryParse(digits, out n) && n >= rec.Store.NextWoNumber)
				{
					rec.Store.NextWoNumber = n + 1;
				}
			}
		}

		Store Store
		{
			get
			{
				return rec.Store;
			}
		}

		/// <summary>
		/// Fills what the server owns before a row is stored; false when the row is not stored as
		/// it is (a queue claim).
		/// </summary>
		public bool BeforeSave(Push.Item it, Row existing, Ctx ctx)
		{
			var data = it.Data;
			var id = it.NewId ?? it.Id;
			var table = it.Table.Name;
			if (it.Class.Path != null && it.Class.Path.EndsWith("/WorkOrderTaskQueue", StringComparison.OrdinalIgnoreCase))
			{
				ClaimTask(it, ctx);
				return false;
			}
			if (Records.Is(table, InspectionTable) && existing != null && it.State != "0" && it.State != null)
			{
				var holder = existing.Long("GIN_CheckedOutBy_fk");
				if (holder != null && holder != 0 && holder != ctx.User?.Value<long?>("userPk"))
				{
					throw new DataError("The inspection is checked out to " + existing.Text("CheckedOutBy"));
				}
			}
			if (Records.Is(table, Records.WoTable) && existing == null)
			{
				var number = data.Value<string>("wo_number");
				if (string.IsNullOrWhiteSpace(number) || number.StartsWith("*"))
				{
					data["wo_number"] = "WO-" + (Store.NextWoNumber++).ToString("D6");
				}
				SetIfBlank(data, "wo_createdDate", Values.Now());
				SetIfBlank(data, "wo_requestDate", Values.Now());
				SetIfBlank(data, "wo_status", "Open");
				data["woReadOnDevice"] = "1";
				Store.ReadMarks.Add(ctx.Wk + ":" + id);
			}
			if (Records.Is(table, "f_workorderLabor") && existing == null)
			{
				var wo = Store.Find(Records.WoTable, data.Value<long?>("woPKForMobile") ?? 0);
				if (wo != null && !Execute.IsOpen(wo))
				{
					throw new DataError("Work order " + wo.Text("wo_number") + " is closed: no labor can be posted to it");
				}
			}
			if (Records.Is(table, Records.DocTable) && data["lds_document"] != null)
			{
				var bytes = Convert.FromBase64String(data.Value<string>("lds_document") ?? "");
				Store.Files[id.ToString()] = new JObject
				{
					["secret"] = Guid.NewGuid().ToString("N"),
					["name"] = data.Value<string>("lds_fileName") ?? "document",
					["type"] = data.Value<string>("lds_contentType") ?? "application/octet-stream",
					["data"] = Convert.ToBase64String(bytes)
				};
				data["lds_size"] = bytes.Length;
				SetIfBlank(data, "lds_dateUploaded", Values.Now());
			}
			if (data["sig_image"] != null)
			{
				Store.Files["signature:" + id] = new JObject { ["type"] = "image/png", ["data"] = data["sig_image"] };
			}
			if (Records.Is(table, "f_mobileUserConfig"))
			{
				data["muc_wk_fk"] = ctx.Wk;
			}
			if (Records.Is(table, "f_email"))
			{
				SetIfBlank(data, "EMAIL_CreatedDate", Values.Now());
			}
			return true;
		}

		static void SetIfBlank(JObject data, string key, JToken value)
		{
			if (Values.IsBlank(data[key]))
			{
				data[key] = value;
			}
		}

		/// <summary>
		/// A task taken from the queue ("Myself" set) gets a schedule line of the technician.
		/// </summary>
		void ClaimTask(Push.Item it, Ctx ctx)
		{
			var task = Store.Find(Records.TaskTable, it.Id);
			if (task == null)
			{
				throw new DataError("Task " + it.Id + " not found", 404);
			}
			it.Saved = task;
			if (!Values.IsTrue(it.Data["Myself"]) || rec.MySchedule(task, ctx) != null)
			{
				return;
			}
			var kinds = rec.Reg.Tables[Records.ScheduleTable];
			var line = new Row();
			var id = Store.NewId();
			line["wos_pk"] = id;
			line["wos_woTask_fk"] = it.Id;
			line["wos_wk_fk"] = ctx.Wk;
			foreach (var key in new[] { "wos_startdate", "wos_ftr_fk", "wos_shft_fk", "wos_comment" })
			{
				line[key] = Values.Inbound(it.Data[key], kinds.KindOf(key), ctx.Culture);
			}
			line["wosDuration"] = Values.Inbound(it.Data["wos_duration"], 'n', ctx.Culture);
			Store.Put(Records.ScheduleTable, id, line);
		}

		/// <summary>
		/// After all rows are stored: new tasks take their work order's number, and labor that
		/// finishes or closes its task or schedule line does so on the server too.
		/// </summary>
		public void AfterPush(System.Collections.Generic.List<Push.Item> items, Ctx ctx)
		{
			foreach (var it in items.Where(i => i.Saved != null && i.State != "3"))
			{
				var row = it.Saved;
				if (Records.Is(it.Table.Name, Records.TaskTable))
				{
					var wo = rec.WorkOrderOf(row);
					var number = row.Text("wo_number");
					if (wo != null && (string.IsNullOrEmpty(number) || number.StartsWith("*")))
					{
						row["wo_number"] = wo.Get("wo_number");
					}
				}
				// A failed check shows the number of the corrective work order raised from it, in
				// place of the device's temporary one.
				var check = Records.Is(it.Table.Name, Records.WoTable) && row.Long("gcr_pk") != null ? Store.Find(CheckTable, row.Long("gcr_pk").Value)
					: Records.Is(it.Table.Name, CheckTable) && (row.Text("wo_number") ?? "").StartsWith("*") ? row : null;
				var corrective = check == null ? null : Store.Rows(Records.WoTable).FirstOrDefault(w => w.Long("gcr_pk") == check.Long("GCR_PK"));
				if (corrective != null)
				{
					check["wo_number"] = corrective.Get("wo_number");
				}
				if (Records.Is(it.Table.Name, "f_workorderLabor") && (it.State == "1" || it.State == "2"))
				{
					var taskId = row.Long("fwor_woTask_fk");
					var task = taskId == null ? null : Store.Find(Records.TaskTable, taskId.Value);
					if (task == null)
					{
						continue;
					}
					var when = row.Get("fwor_transDate") ?? new JValue(Values.Now());
					if (row.Flag("fwor_finishTask") && Values.IsBlank(task.Get("woTask_finishDate")))
					{
						task["woTask_finishDate"] = when;
					}
					if (row.Flag("fwor_closeTask") && Values.IsBlank(task.Get("woTask_completionDate")))
					{
						task["woTask_completionDate"] = when;
					}
					if (row.Flag("fwor_closeSchedule"))
					{
						var me = new Ctx { Wk = row.Long("fwor_wk_fk") ?? ctx.Wk };
						var line = rec.MySchedule(task, me);
						if (line != null)
						{
							line["wos_completionDate"] = when;
						}
					}
				}
			}
		}
	}
}
