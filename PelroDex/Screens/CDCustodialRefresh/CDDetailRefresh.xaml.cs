/*
 * Sets up a tabbed page whose inspection listing keeps only rows matching an optional
 * completion-status filter and labels each row "signed" or "unsigned".
 */
using EvriDor.UI;
using EvriDor.DataModel;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using EvriDor;

using PelroDex.DataModel;


namespace PelroDex.Screens.CDCustodialRefresh
{
	public partial class CDDetailRefresh : MIVATIXTabbedPage
	{
		public CDDetailRefresh()
		{

			InitializeComponent();
			// When the advanced option is missing or not a string, the list is returned
			// unfiltered.
			custodialInspectionListings.CustomPostProcessFunction = (lst) => {
				var d = custodialInspectionListings.AdvancedOptionsData?.GetGenericValue("$CDCompletionStatusCode");
				string code = null;
				if (d != null) { 
					code = d as string;
				}
				if (code != null) {
					lst = lst.Where(x => (x as TMACDAreaLinkRefresh).CompletionStatusCode == code).ToList();
				}
				return lst;
			};
			custodialInspectionListings.CustomSignatureStatusFunction = SignatureStatusForObj;
		}




		/// <summary>
		/// Objects that are not area links count as "unsigned", like areas without a signature.
		/// </summary>
		public string SignatureStatusForObj(MIVATIXBusinessObject obj) {
			var area = obj as TMACDAreaLinkRefresh;
			if (area != null) {
				if (area.HasSignature) {
					return "signed";
				} else {
					return "unsigned";
				}
			}
			return "unsigned";
		}
	}
}  
