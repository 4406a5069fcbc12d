/*
 * Describes a department with a name, a code and an active flag. It is tagged as a dependent model
 * with item type id 44, unlike the static lookup models beside it.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedCategory("OrganizationBusinessObjects")]
    [MIVATIXFeedClass("Department")]
    [MIVATIXFeedName("f_department")]
    [MIVATIXPrefix("Dp")]
    [MIVATIXItemTypeId(44)]
    [MIVATIXPrimaryKeyFeedName("dp_pk")]
    public class MIVATIXDepartment : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("dp_code")]
        public string DpCode { get; set; }

        /// <summary>
        /// New instances count as active by default.
        /// </summary>
        [MIVATIXFeedName("dp_active")]
        public bool DpActive { get; set; } = true;
        #endregion
    }
}
