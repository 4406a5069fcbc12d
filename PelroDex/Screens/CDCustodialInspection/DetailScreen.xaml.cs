using EvriDor.DataModel;
using EvriDor.UI;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.CDCustodialInspection
{
	public partial class DetailScreen : MIVATIXTabbedPage
	{
		public DetailScreen()
		{
			InitializeComponent();

			custodialInspectionListings.CustomPostProcessFunction = (lst) =>
			{
				var code = custodialInspectionListings.AdvancedOptionsData?.GetGenericValue("$CDCompletionStatusCode");
				if (code is string codeString)
				{
					// The "as" cast yields null for any item that is not a
					// MIVATIXRoomInspectionAreaLink, so every item reaching this filter must be
					// one; no status chosen leaves the list unfiltered.
					lst = lst.Where(x => (x as DataModel.MIVATIXRoomInspectionAreaLink).CompletionStatusCode == codeString).ToList();
				}
				return lst;
			};

			custodialInspectionListings.CustomSignatureStatusFunction = SignatureStatusForObj;
		}
		
		/// <summary>
		/// Anything other than an area link with HasSignature set reports "unsigned".
		/// </summary>
		public string SignatureStatusForObj(MIVATIXBusinessObject obj)
		{
			if (obj is DataModel.MIVATIXRoomInspectionAreaLink p && p.HasSignature)
			{
				return "signed";
			}
			return "unsigned";
		}
	}
}
