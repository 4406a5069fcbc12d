/*
 * Models a syncable fuel and oil ticket. It records the date, the vehicle or equipment, the meter
 * and the mileage. It also holds the quantities and unit prices for gas, oil, transmission fluid
 * and coolant, and the accounts that are charged and credited. Most links to other records are
 * stored as plain int ids, next to display fields delivered by the same feed, such as names, tag
 * numbers and descriptions.
 */
using EvriDor;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace PelroDex.DataModel
{
	[MIVATIXSyncableModel]
	[MIVATIXFeedCategory("ItemBusinessObjects")]
	[MIVATIXFeedClass("FuelAndOil")]
	[MIVATIXFeedName("f_gasTicket")]
	[MIVATIXPrefix("Vt")]
	[MIVATIXItemTypeId(66)]
	[MIVATIXPrimaryKeyFeedName("vt_pk")]
	public class MIVATIXGasTicket : MIVATIXBusinessObject
	{
        // ---------------------------------------
        // Properties
        // ---------------------------------------
        [MIVATIXFeedName("chargeAccountCode")]
        public string BilledCstCode { get; set; }

        [MIVATIXFeedName("creditAccountCode")]
        public string CreditCstCode { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        /// <summary>
        /// These foreign key ids are non-nullable ints, so a ticket with no link set holds 0, not
        /// null.
        /// </summary>
        [MIVATIXFeedName("vt_bc_fk")]
        public int VtBcID { get; set; }

        [MIVATIXFeedName("vt_billed_cst_fk")]
        public int VtBiledCstID { get; set; }

        /// <summary>
        /// Quantities and prices are decimals kept per fluid: gallons for gas and coolant, quarts
        /// for oil and transmission fluid.
        /// </summary>
        [MIVATIXFeedName("vt_coolantGallons")]
        public decimal VtCoolantGallons { get; set; }

        [MIVATIXFeedName("vt_coolantPrice")]
        public decimal VtCoolantPrice { get; set; }

        [MIVATIXFeedName("vt_credited_cst_fk")]
        public int VtCreditedCstID { get; set; }

        [MIVATIXFeedName("vt_currentMileage")]
        public decimal VtCurrentMileage { get; set; }

        /// <summary>
        /// VtDate is nullable, unlike the other value fields, so a ticket can exist without a date.
        /// </summary>
        [MIVATIXFeedName("vt_date")]
        public DateTime? VtDate { get; set; }

        [MIVATIXFeedName("vt_dp_fk")]
        public int VtDpID { get; set; }

        [MIVATIXFeedName("vt_fm_fk")]
        public int VtFmID { get; set; }

        [MIVATIXFeedName("vt_fv_fk")]
        public int VtFvID { get; set; }

        [MIVATIXFeedName("vt_gasGallons")]
        public decimal VtGasGallons { get; set; }

        [MIVATIXFeedName("vt_gasPrice")]
        public decimal VtGasPrice { get; set; }

        [MIVATIXFeedName("vt_meter_fk")]
        public int VtMeterID { get; set; }

        [MIVATIXFeedName("vt_oilPrice")]
        public decimal VtOilPrice { get; set; }

        [MIVATIXFeedName("vt_oilQuarts")]
        public decimal VtOilQuarts { get; set; }

        [MIVATIXFeedName("vt_supplier")]
        public string VtSupplier { get; set; }

        [MIVATIXFeedName("vt_transmissionPrice")]
        public decimal VtTransmissionPrice { get; set; }

        [MIVATIXFeedName("vt_transmissionQuarts")]
        public decimal VtTransmissionQuarts { get; set; }

        [MIVATIXFeedName("vt_ven_fk")]
        public int VtVenID { get; set; }

        [MIVATIXFeedName("vt_wk_fk")]
        public int VtWkID { get; set; }

        [MIVATIXFeedName("meter_name")]
        public string MeterName { get; set; }

        [MIVATIXFeedName("vt_recipient")]
        public string VtRecipient { get; set; }

        /// <summary>
        /// VtBulkPrice is an int, unlike the decimal prices above, so it cannot hold a fractional
        /// part.
        /// </summary>
        [MIVATIXFeedName("vt_bulkPrice")]
        public int VtBulkPrice { get; set; }

        [MIVATIXFeedName("vt_itemType")]
        public int VtItemType { get; set; }

        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName { get; set; }

        /// <summary>
        /// The extended amounts and the ticket total are strings, so they are kept as delivered and
        /// must be parsed before any arithmetic.
        /// </summary>
        [MIVATIXFeedName("vt_fuelExtended")]
        public string VtFuelExtended { get; set; }

        [MIVATIXFeedName("vt_oilExtended")]
        public string VtOilExtended { get; set; }

        [MIVATIXFeedName("vt_transExtended")]
        public string VtTransExtended { get; set; }

        [MIVATIXFeedName("vt_coolantExtended")]
        public string VtCoolantExtended { get; set; }

        [MIVATIXFeedName("vt_ticketTotal")]
        public string VtTicketTotal { get; set; }

        [MIVATIXFeedName("fv_tagNumber")]
        public string FvTagNumber { get; set; }

        [MIVATIXFeedName("fv_description")]
        public string FvDescription { get; set; }

        [MIVATIXFeedName("fm_tagNumber")]
        public string FmTagNumber { get; set; }

        [MIVATIXFeedName("fm_description")]
        public string FmDescription { get; set; }

        /// <summary>
        /// TagNumber and TagDescription come from their own feed columns, separate from the vehicle
        /// (fv_) and equipment (fm_) tag fields.
        /// </summary>
        [MIVATIXFeedName("tagNumber")]
        public string TagNumber { get; set; }

        [MIVATIXFeedName("tagDescription")]
        public string TagDescription { get; set; }

        [MIVATIXFeedName("vt_charge")]
        public int VtCharge { get; set; }

        [MIVATIXFeedName("vt_rc_fk")]
        public int VtRcID { get; set; }
    }

}
