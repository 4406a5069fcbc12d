/*
 * Signature record tied to an item. Its image bytes travel to the server as Base64 under
 * sig_image, and it is queued for resync only when it is ready to push.
 */
using System;
using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvriDor.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_signature")]
    [MIVATIXFeedCategory("AdministrationBusinessObjects")]
    [MIVATIXFeedClass("Signature")]
    [MIVATIXPrimaryKeyFeedName("uniquePk")]
    public class MIVATIXSignature : MIVATIXBusinessObject
    {
        public override Dictionary<string, object> AsJSON {
            get {
                var result = base.AsJSON;
                if (SigImage != null)
                    result.Add("sig_image", System.Convert.ToBase64String(SigImage));
                return result;
            }
        }

        public override bool IsReadyForPushing
        {
            get
            {
                bool retval = base.IsReadyForPushing;
                if (retval) {
                    // Only a negative SigItemId holds it back; zero and null both pass, since null
                    // < 0 is false.
                    if (SigItemId < 0)
                        return false;
                }
				return retval;
            }
        }

        /// <summary>
        /// Resync follows readiness exactly, so a signature with a negative item id is not queued.
        /// </summary>
        public override bool ShouldEnqueueResync
        {
			get {
				return IsReadyForPushing;
            }
        }

        [MIVATIXFeedName("sig_itemType_fk")]
        public long? SigItemTypeId { get; set; }

        [MIVATIXFeedName("sig_item_fk")]
        public long? SigItemId { get; set; }

        [MIVATIXFeedName("sig_contentType")]
        public string SigContentType { get; set; }

        [MIVATIXFeedName("sig_wk_fk")]
        public long? SigWkId { get; set; }

        /// <summary>
        /// Has no feed name and reaches the server only through AsJSON.
        /// </summary>
        public byte[] SigImage { get; set; }
    }
}
