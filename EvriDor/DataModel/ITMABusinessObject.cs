/*
 * Contract for business objects that carry a 64-bit Id, sync status and error details, an
 * on-device origin flag, a device load date and a read-only optional item type id.
 */
using System;

namespace EvriDor.DataModel
{
    public interface ITMABusinessObject
    {
        Int64 Id { get; set; } 
        String SyncStatus { get; set; } 
        String SyncErrorCode { get; set; } 
        String SyncErrorMessage { get; set; } 
        Boolean OriginatedOnDevice { get; set; }
        DateTime? DeviceLoadDate { get; set; }
        
        Int64? ItemTypeId { get; }
    }
}
