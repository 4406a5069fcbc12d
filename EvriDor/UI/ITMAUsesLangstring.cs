/*
 * Controls expose screen and control names alongside a langstring object.
 */
namespace EvriDor.UI
{
    public interface ITMAUsesLangstring
    {
        string ScreenName { get; set; }
        string ControlName { get; set; }
        DataModel.MIVATIXLangstring Langstring { get; set; }
    }
}
