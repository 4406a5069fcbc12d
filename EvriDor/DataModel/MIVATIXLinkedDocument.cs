/*
 * Describes a document attached to an item and synced with the server. The feed category depends
 * on MIVATIXUtility.IsRefresh. The outgoing JSON carries the file bytes as Base64 when
 * FileDataToPush is set. Pushing is held back for items without a positive id when IsMGo or IsRPGo
 * is set.
 */
using System;
using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvriDor.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedClass("LinkedDocument")]
    [MIVATIXFeedName("f_linkeddocs")]
    [MIVATIXPrimaryKeyFeedName("lds_pk")]
    public class MIVATIXLinkedDocument : MIVATIXBusinessObject
    {
        /// <summary>
        /// The category is chosen on every read, so a change to IsRefresh takes effect the next
        /// time it is read.
        /// </summary>
        protected override string FeedObjectCategory {
            get {
                if (MIVATIXUtility.IsRefresh)
                    return "AdministrationBusinessObjects";
                else
                    return "Web.UI";
            }
        }

        [MIVATIXFeedName("lds_window_fk")]
        public long? LdsWindowId { get; set; }

        [MIVATIXFeedName("lds_item_fk")]
        public long? LdsItemId { get; set; }

        public long? LdsItemTypeId { get; set; }

        [MIVATIXFeedName("lds_fileName")]
        public string LdsFileName { get; set; }

        [MIVATIXFeedName("lds_size")]
        public int? LdsSize { get; set; }

        [MIVATIXFeedName("lds_remarks")]
        public string LdsRemarks { get; set; }

        [MIVATIXFeedName("lds_dateUploaded")]
        public DateTime? LdsDateUploaded { get; set; }

        [MIVATIXFeedName("lds_URL")]
        public string LdsUrl { get; set; }

        [MIVATIXFeedName("lds_documentType")]
        public string LdsDocumentType { get; set; }

        [MIVATIXFeedName("lds_contentType")]
        public string LdsContentType { get; set; }

        [MIVATIXFeedName("lds_document_url")]
        public string LdsDocumentUrl { get; set; }

        [MIVATIXFeedName("related_item_fk")]
        public long? RelatedItemId { get; set; }

        [MIVATIXFeedName("related_window_fk")]
        public long? RelatedWindowId { get; set; }

        [MIVATIXFeedName("lds_clnt_fk")]
        public long? LdsCltnId { get; set; }

        [MIVATIXFeedName("lds_user_fk")]
        public long? LdsUserId { get; set; }

        /// <summary>
        /// Has no feed name attribute and reaches the server only through AsJSON, under
        /// lds_document.
        /// </summary>
        public byte[] FileDataToPush { get; set; }

        public override Dictionary<string, object> AsJSON {
            get {
                var result = base.AsJSON;
                // lds_document is only sent when FileDataToPush is set; Convert.ToBase64String throws
                // on null.
                if (FileDataToPush != null)
                    result.Add("lds_document", System.Convert.ToBase64String(FileDataToPush));
                return result;
            }
        }

        public override bool IsReadyForPushing
        {
            get {
				bool retval = base.IsReadyForPushing;
				if (retval) {
					// Blocks pushing when LdsItemId is zero or negative and IsMGo or IsRPGo is
					// true. A null LdsItemId compares false and does not block: LdsItemId 0 with
					// IsMGo returns false, while null keeps the base result.
					if (LdsItemId <= 0) {
						if (MIVATIXUtility.IsMGo)
							return false;
						if (MIVATIXUtility.IsRPGo && LdsItemId <= 0) {
							return false;
						}
                    }
				}
				return retval;
            }
        }
    }
}
