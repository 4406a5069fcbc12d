using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The JobLibrary class, synced with the web service
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("TaskLibrary")]
    [MIVATIXFeedName("f_jobLibrary")]
    [MIVATIXPrefix("Fo")]
    [MIVATIXPrimaryKeyFeedName("fo_pk")]
    [MIVATIXItemTypeId(25)]
    public class MIVATIXJobLibrary : MIVATIXBusinessObject
    {
        /// <summary>
        /// Backing field for RcLinks; every set also rebuilds RcLinksSpecial.
        /// </summary>
        private string rcLinks;
        #region Synced properties
        /// <summary>
        /// RcLinks is synced but not stored, since it is marked SQLite.Ignore. The stored value is
        /// RcLinksSpecial.
        /// </summary>
        [MIVATIXFeedName("rclinks")]
        [SQLite.Ignore]
        public string RcLinks
        {
            get
            {
                return rcLinks;
            }
            set
            {
                // The raw value is kept so it can be read back unchanged.
                rcLinks = value;
                if (value == null)
                {
                    // A null list becomes ",," so the stored column always starts and ends with a
                    // comma.
                    RcLinksSpecial = ",,";
                }
                else
                {
                    // Commas are added on both sides so every id, the first and last included, is
                    // enclosed. For example, "3,17" becomes ",3,17,", and ",3," then matches only
                    // id 3, never 13 or 31.
                    RcLinksSpecial = "," + value + ",";
                }
            }
        }
        /// <summary>
        /// This is the stored copy derived from RcLinks. It should be set only through RcLinks,
        /// otherwise the two values drift apart.
        /// </summary>
        public string RcLinksSpecial { get; set; }

        /// <summary>
        /// Gets or sets the fo average time.
        /// </summary>
        [MIVATIXFeedName("fo_averageTime")]
        public decimal FoAverageTime { get; set; }

        /// <summary>
        /// Gets or sets the fo labor standard time.
        /// </summary>
        [MIVATIXFeedName("fo_laborStandardTime")]
        public decimal FoLaborStandardTime { get; set; }

        /// <summary>
        /// Gets or sets the fo code.
        /// </summary>
        [MIVATIXFeedName("fo_code")]
        public string FoCode { get; set; }

        /// <summary>
        /// Gets or sets the fo description.
        /// </summary>
        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        /// <summary>
        /// Gets or sets the fo fj pk.
        /// </summary>
        [MIVATIXFeedName("fj_pk")]
        public long? FoFjId { get; set; }

        /// <summary>
        /// Gets or sets the fj description.
        /// </summary>
        [MIVATIXFeedName("fj_description")]
        public string FjDescription { get; set; }

        /// <summary>
        /// Gets or sets the fo shutdownnotification.
        /// </summary>
        [MIVATIXFeedName("fo_shutdownnotification")]
        public int FoShutdownNotification { get; set; }

        /// <summary>
        /// Gets or sets the fo ftr fk.
        /// </summary>
        [MIVATIXFeedName("ftr_fk")]
        public long? FoFtrID { get; set; }

        /// <summary>
        /// Gets or sets the ftr code.
        /// </summary>
        [MIVATIXFeedName("ftr_code")]
        public string FtrCode { get; set; }

        /// <summary>
        /// Gets or sets the fo pm task sheet.
        /// </summary>
        [MIVATIXFeedName("fo_pmTaskSheet")]
        public string FoPMTaskSheet { get; set; }

        /// <summary>
        /// Gets or sets the fo require action requested.
        /// </summary>
        [MIVATIXFeedName("fo_requireActionRequested")]
        public int FoRequireActionRequested { get; set; }

        /// <summary>
        /// Gets or sets the fo pri fk.
        /// </summary>
        [MIVATIXFeedName("fo_pri_fk")]
        public long? FoPriID { get; set; }

        /// <summary>
        /// Gets or sets the fo allow on request form.
        /// </summary>
        [MIVATIXFeedName("fo_allowOnRequestForm")]
        public int FoAllowOnRequestForm { get; set; }

        /// <summary>
        /// Gets or sets the fo requireresolution.
        /// </summary>
        [MIVATIXFeedName("fo_requireresolution")]
        public int FoRequireResolution { get; set; }

        /// <summary>
        /// Gets or sets the fo active flag.
        /// </summary>
        [MIVATIXFeedName("fo_active")]
        public bool FoActive { get; set; } = true;
        #endregion

        #region Linked lookups
        /// <summary>
        /// Gets the related check links.
        /// </summary>
        [SQLite.Ignore]
        public List<MIVATIXJobLibraryMasterCheckLink> Checks => HasManyLookup<MIVATIXJobLibraryMasterCheckLink>("FochkFoId", false, true);

        /// <summary>
        /// Gets the related resolution links.
        /// </summary>
        [SQLite.Ignore]
        public List<MIVATIXJobLibraryResolutionLink> Resolutions => HasManyLookup<MIVATIXJobLibraryResolutionLink>("FoId", false, true);

        /// <summary>
        /// Gets the related WorkOrderTask links.
        /// </summary>
        [SQLite.Ignore]
        public List<MIVATIXWorkOrderTask> WorkOrderTasks => HasManyLookup<MIVATIXWorkOrderTask>("WotaskFoId", false, true);

        /// <summary>
        /// Additional encapsulation methods this object supports.
        /// </summary>
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods => new Dictionary<string, Type> {
                { "Checks", typeof(MIVATIXJobLibraryMasterCheckLink) },
                { "Resolutions", typeof(MIVATIXJobLibraryResolutionLink)},
            };
        #endregion
    }
}
