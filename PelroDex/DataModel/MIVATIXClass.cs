/*
 * Holds a class lookup record, marked as a static model, whose three properties are bound to feed
 * fields by attributes; the active flag starts true on new instances.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for MIVATIXClass.
    /// </summary>
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("Class")]
    [MIVATIXFeedName("f_class")]
    [MIVATIXStaticModel]
    [MIVATIXPrimaryKeyFeedName("class_pk")]
    [MIVATIXPrefix("Class")]
    public class MIVATIXClass : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("class_ID")]
        public string ClassNumber { get; set; }

        [MIVATIXFeedName("class_desc")]
        public string ClassDesc { get; set; }

        [MIVATIXFeedName("class_active")]
        public bool ClassActive { get; set; } = true;
    }
}
