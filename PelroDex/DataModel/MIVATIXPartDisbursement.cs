/*
 * Records a part disbursement from the f_partDisbursement feed. It is a syncable model, edited
 * through the DetailScreen named in its attributes. The part is carried three ways: by code, by
 * description and by the oh_pa_fk key. The worker, work order, task and oh_cst_fk values each come
 * as key fields with text copies beside them. Only RecordNumberForDisplay and LocalPaSerialized go
 * beyond plain mapping to feed fields.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using SQLite;
using System;
using PelroDex.Screens.PartDisbursement;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("PartDisbursement")]
    [MIVATIXFeedName("f_partDisbursement")]
    [MIVATIXPrefix("Oh")]
    [MIVATIXPrimaryKeyFeedName("oh_pk")]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    public class MIVATIXPartDisbursement : MIVATIXBusinessObject
    {
        /// <summary>
        /// Displays the part code as the record number, so a disbursement with no part code has no
        /// number to show.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return OhPartCode;
            }
        }

        /// <summary>
        /// Has no feed name, unlike the feed-backed pa_serialized fields on the part classes, so
        /// this value stays with the local object.
        /// </summary>
        public bool LocalPaSerialized { get; set; }

        [MIVATIXFeedName("oh_acct_number")]
        public string OhAcctNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_job_code")]
        public string OhJobCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_move_date")]
        public DateTime? OhMoveDate
        {
            get;
            set;
        }

        /// <summary>
        /// The move type comes as a number, and this class does not interpret it.
        /// </summary>
        [MIVATIXFeedName("oh_move_type")]
        public long? OhMoveType
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_pa_code")]
        public string OhPartCode
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a disbursement can exist without a quantity.
        /// </summary>
        [MIVATIXFeedName("oh_qty")]
        public long? OhQty
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_serial_number")]
        public string OhSerialNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_wk_fk")]
        public long? OhWkId
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_wo_number")]
        public string OhWoNo
        {
            get;
            set;
        }

        [MIVATIXFeedName("fo_description")]
       public string FoDescription
        {
            get;set;
        }

        [MIVATIXFeedName("oh_wk_lastName")]
        public string OhWkName
        {
            get;
            set;
        }
        
        /// <summary>
        /// Holds the part key alongside OhPartCode. The two are set separately and nothing here
        /// keeps them in step.
        /// </summary>
        [MIVATIXFeedName("oh_pa_fk")]
        public long? OhPaId
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_part_desc")]
        public string OhPartDesc
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_woTask_fk")]
        public long? OhWoTaskId
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_wo_fk")]
        public long? OhWoId
        {
            get;
            set;
        }

        [MIVATIXFeedName("oh_cst_fk")]
        public long? OhCstId
        {
            get;
            set;
        }

    }
}
