namespace PelroDex.DataModel
{
    /// <summary>
    /// A bucket of funds to use for expense tracking in MIVATIX
    /// </summary>
    [EvriDor.DataModel.MIVATIXFeedName("f_account", null)]
    [EvriDor.DataModel.MIVATIXItemTypeId(31)]
    [EvriDor.DataModel.MIVATIXPrefix("Cst")]
    [EvriDor.DataModel.MIVATIXFeedClass("Account")]
    [EvriDor.DataModel.MIVATIXFeedCategory("AccountBusinessObjects")]
    [EvriDor.DataModel.MIVATIXDependentModelAttribute()]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("cst_pk")]
    public class MIVATIXAccount : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// A short identifying code for the account
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("cst_code", null)]
        public string CstCode { get; set; }

        /// <summary>
        /// The account name
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("cst_name", null)]
        public string CstName { get; set; }

        /// <summary>
        /// Whether or not this account is active to be used in the creation of new transactions
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("cst_active", null)]
        public bool CstActive { get; set; } = true;
    }
}
