/*
 * Combines the data-control and langstring contracts with zoom settings and an asynchronous zoom
 * action.
 */
using EvriDor.DataModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvriDor.UI
{
    public interface ITMAZoomableControl : ITMADataControl, ITMAUsesLangstring
    {
        IList<MIVATIXZoomField> ZoomFields { get; set; }
        string ZoomTypeName { get; set; }
        string ZoomScreen { get; set; }
        string ZoomMenuAccess { get; set; }
        /// <summary>
        /// Get-only, unlike the settable zoom settings above it.
        /// </summary>
        bool CanPerformZoom { get; }
        bool IsZoomableField { get; }

        Task PerformZoom();
    }
}
