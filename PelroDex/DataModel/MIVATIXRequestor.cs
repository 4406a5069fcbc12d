/*
 * Defines a requestor record read from the f_requestor feed as a dependent model. It holds contact
 * fields, the rq foreign keys for the location levels and dp, and display columns such as fb_name
 * and fd_code mapped alongside those keys. Unlike the request and risk-answer types, it declares
 * no lookup properties, so related records are reached only through the raw ids.
 */
namespace PelroDex.DataModel
{
    [EvriDor.DataModel.MIVATIXDependentModel]
    [EvriDor.DataModel.MIVATIXFeedCategory("AdministrationBusinessObjects")]
    [EvriDor.DataModel.MIVATIXFeedClass("Requestor")]
    [EvriDor.DataModel.MIVATIXPrefix("Rq")]
    [EvriDor.DataModel.MIVATIXFeedName("f_requestor")]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("rq_pk")]
    [EvriDor.DataModel.MIVATIXItemTypeId(151)]
    public class MIVATIXRequestor : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// Defaults to true, so a requestor created in code is active unless the value is set
        /// otherwise.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("rq_active")]
        public bool RqActive { get; set; } = true;

        [EvriDor.DataModel.MIVATIXFeedName("rq_email")]
        public string RqEmail { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_firstName")]
        public string RqFirstName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_lastName")]
        public string RqLastName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_phone")]
        public string RqPhone { get; set; }

        /// <summary>
        /// These columns use the same feed names as the same-named MIVATIXRequest properties, so
        /// each maps to the same column in both types.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fb_code")]
        public string FbCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fd_code")]
        public string FdCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_unitID")]
        public string FuUnitNumber { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_fb_fk")]
        public long? RqFbId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_fd_fk")]
        public long? RqFdId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_ff_fk")]
        public long? RqFfId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_fu_fk")]
        public long? RqFuId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("rq_dp_fk")]
        public long? RqDpId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        /// <summary>
        /// RqName is mapped as its own feed column, separate from RqFirstName and RqLastName, and
        /// nothing in this class derives it from them or keeps them in step.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("rq_NAME")]
        public string RqName { get; set; }


    }
}
