/*
 * Exposes read-only equipment details (warranty expiry, tag, model, description, serial) together
 * with a downtime id and the ids of the location the equipment sits in, each of which may be
 * absent.
 */
using System;

namespace PelroDex.DataModel
{
    public interface ITMAMWI
    {
        DateTime? MWIWarrantyExpires { get; }
        string MWITagNumber { get; }
        string MWIModelNumber { get; }
        string MWIDescription { get; }
        string MWISerialNumber { get; }
        long? MWIDowntimeId { get; }
        long? MWIFdId { get; }
        long? MWIFbId { get; }
        long? MWIFuId { get; }
        long? MWIFfId { get; }
        string MWIFuUnitNumber { get; }
        string MWIFuDescription { get; }
    }
}
