/*
 * Declares the read-only record ids that place an item in a location hierarchy, each one optional.
 */
namespace PelroDex.DataModel
{
    public interface ITMALocatableRecord
    {
        long? MWIFbId { get; }
        long? MWIFdId { get; }
        long? MWIFfId { get; }
        long? MWIFuId { get; }
        long? MWIFuUnitNumber { get; }
    }
}
