using System;
using EvriDor.DataModel;

namespace EvriDor
{
	/// <summary>
	/// One piece of work of the background queue on one record: "RESYNC" (fetch it again from the
	/// server), or "PUSH" and "HYDRATE" for the work the queue finds by itself.
	/// </summary>
	public class MIVATIXBackgroundTask
	{
		public Type EntityType { get; set; }

		public long EntityId { get; set; }

		public string OperationName { get; set; }

		/// <summary>
		/// Set once the queue has run the task, whether it succeeded or not.
		/// </summary>
		public bool IsFinished { get; set; }

		/// <summary>
		/// The record as it now stands in the local database, or null when it is gone.
		/// </summary>
		public MIVATIXBusinessObject LoadBusinessObject()
		{
			return MIVATIXUtility.SharedDbConnection.FindById(EntityType, EntityId);
		}
	}
}
