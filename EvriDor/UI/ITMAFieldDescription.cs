/*
 * Exposes the read-only name of a field.
 */
using System;

namespace EvriDor.UI
{
    public interface ITMAFieldDescription
    {
        String FieldName { get; }
    }
}
