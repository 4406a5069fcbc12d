using System;
using EvriDor.DataModel;
using SQLite;
using System.Runtime.CompilerServices;
using EvriDor;

namespace PelroDex.DataModel
{    
    /// <summary>
    /// Budget Code.
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory ("LookupBusinessObjects")]
    [MIVATIXFeedClass ("BudgetCode")]
    [MIVATIXFeedName ("f_budgetCode")]
    [MIVATIXPrefix("Bc")]
    [MIVATIXPrimaryKeyFeedName("bc_pk")]
    public class MIVATIXBudgetCode: MIVATIXBusinessObject
    {

        #region Attributes

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The Bc_description.</value>
        [MIVATIXFeedName("bc_description")]
        public string BcDescription {get; set;}

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The Bc_code.</value>
        [MIVATIXFeedName("bc_code")]
        public string BcCode  {get; set;}

        /// <summary>
        /// <br>Defines if record is active or not</br>
        /// <br>Boolean</br>        
        /// </summary>
        /// <value>The bc_active value.</value>
        [MIVATIXFeedName ("bc_active")]
        public bool BcActive {get; set;} = true;

    #endregion

    }
    
}
