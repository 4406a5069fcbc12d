/*
 * Represents the header of a warehouse-to-warehouse part transfer from the f_transferHeader feed.
 * Its detail lines are MIVATIXPartTransferDetail rows, looked up by property name. Validation, run
 * after the base checks, keeps two transient errors. One is set when the source and destination
 * warehouses are equal. The other is set when any detail line has a zero quantity. The lookup
 * helpers give the two warehouses and the lines, and the remaining properties map ft columns one
 * to one.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("mobilePartTransfer")]
    [MIVATIXFeedName("f_transferHeader")]
    [MIVATIXPrefix("Ft")]
    [MIVATIXItemTypeId(70)]
    [MIVATIXPrimaryKeyFeedName("ft_pk")]
    public class MIVATIXPartTransferHeader : MIVATIXBusinessObject
    {
        #region Validation

        /// <summary>
        /// Each check sets or clears its own error key on every run, so fixing one problem clears
        /// only that problem's error.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();

            // Both ids are non-nullable ints that default to 0, so a new header with neither
            // warehouse chosen fails this check.
            if (FtToWhId == FtFromWhId)
            {
                SetTransientError("InternalWarehouseCompareError", "New warehouse cannot equal current warehouse");
            }
            else
            {
                ClearTransientError("InternalWarehouseCompareError");
            }

            // The flag starts true and turns false at the first line with TrQty exactly 0. For
            // example, lines with quantities 3 and 0 give false, and 3 and 2 give true. With no
            // lines at all, it stays true and no error is raised.
            var QtyNotAllCompleted = true;
            // Reading DetailLines runs a new lookup, so validation always sees the lines as they
            // are stored at that moment.
            foreach (var line in DetailLines)
            {
                if (line.TrQty == 0)
                {
                    QtyNotAllCompleted = false;
                }
            }

            if (!QtyNotAllCompleted)
            {
                SetTransientError("PartQtyError", "All part lines required a quantity");
            }
            else
            {
                ClearTransientError("PartQtyError");
            }
        }
        #endregion

        #region helpers

        [Ignore]
        public MIVATIXWarehouse FromWarehouse
        {
            get
            {
                return BelongsToLookup<MIVATIXWarehouse>(FtFromWhId);
            }
        }

        [Ignore]
        public MIVATIXWarehouse ToWarehouse
        {
            get
            {
                return BelongsToLookup<MIVATIXWarehouse>(FtToWhId);
            }
        }

        /// <summary>
        /// The lookup is by property name, and the matching foreign key lives on
        /// MIVATIXPartTransferDetail.
        /// </summary>
        [Ignore]
        public List<MIVATIXPartTransferDetail> DetailLines
        {
            get 
            {
                return HasManyLookup<MIVATIXPartTransferDetail>("TrFtId");
            }
        }

        #endregion

        #region ft columns

        [MIVATIXFeedName("ft_date")]
        public DateTime? FtDate
        {
            get;
            set;
        }

        [MIVATIXFeedName("ft_transferNumber")]
        public string FtTransferNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("ft_wk_fk")]
        public int FtWkId
        {
            get;
            set;
        }

        [MIVATIXFeedName("to_wh_fk")]
        public int FtToWhId
        {
            get;
            set;
        }

        [MIVATIXFeedName("from_wh_fk")]
        public int FtFromWhId
        {
            get;
            set;
        }

        /// <summary>
        /// Markup and charge are whole numbers here, while MIVATIXPart.PaMarkup is a decimal.
        /// </summary>
        [MIVATIXFeedName("ft_markup")]
        public int FtMarkup
        {
            get;
            set;
        }

        [MIVATIXFeedName("ft_charge")]
        public int FtCharge
        {
            get;
            set;
        }

        [MIVATIXFeedName("charge_code")]
        public string ChargeCode
        {
            get;
            set;
        }
        [MIVATIXFeedName("credit_code")]
        public string CreditCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("ft_rc_fk")]
        public int FtRcId
        {
            get;
            set;
        }

        [MIVATIXFeedName("rc_name")]
        public string RcName
        {
            get;
            set;
        }

        #endregion
    }
}
