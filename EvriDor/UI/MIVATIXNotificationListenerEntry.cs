/*
 * Describes one notification listener: its target, the field names it reads, extra data and
 * behavior flags.
 */
namespace EvriDor.UI
{
	public class MIVATIXNotificationListenerEntry
	{
		public ITMANotificationListener Target { get; set; }
		public string ValueFieldName { get; set; }
		public string LabelFieldName { get; set; }
		public object AdditionalData { get; set; }
		public bool NotifyOnBlankValues { get; set; }
		public bool DisableIfValuePresent { get; set; }
		public bool ShouldOverwriteValue { get; set; }

		/// <summary>
		/// True only when value field, label field and extra data are all null.
		/// </summary>
		public bool IsReloadOnly { get { return ValueFieldName == null && LabelFieldName == null && AdditionalData == null; } }
		public bool TreatAsManipulation { get; set; }

	}
}
