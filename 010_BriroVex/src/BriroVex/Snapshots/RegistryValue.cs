/*
 * Abstract base for a captured registry value. It holds the registry kind and exposes the data
 * untyped through Value, and its ProtoInclude tags let protobuf store and restore the concrete
 * RegistryValue<T> subclass. Create picks that subclass from the runtime type of the data.
 */
using System;
using Microsoft.Win32;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    [ProtoInclude(2, typeof(RegistryValue<String>))]
    [ProtoInclude(3, typeof(RegistryValue<Int32>))]
    [ProtoInclude(4, typeof(RegistryValue<Int64>))]
    [ProtoInclude(5, typeof(RegistryValue<String[]>))]
    [ProtoInclude(6, typeof(RegistryValue<Byte[]>))]
    public abstract class RegistryValue
    {
        /// <summary>
        /// Value itself is not serialized; each subclass backs it with a typed, serialized
        /// property.
        /// </summary>
        public abstract Object Value
        {
            get;
            set;
        }

        [ProtoMember(1)]
        public RegistryValueKind Type
        {
            get;
            private set;
        }

        public static RegistryValue Create(RegistryValueKind registryType, Object value)
        {
            RegistryValue registryValue;

            // A null value is treated as a string, so a missing value becomes
            // RegistryValue<String> with a null TypedValue.
            if (value == null || value.GetType() == typeof(String))
            {
                registryValue = new RegistryValue<String>();
            }
            else if (value.GetType() == typeof(Int32))
            {
                registryValue = new RegistryValue<Int32>();
            }
            else if (value.GetType() == typeof(Int64))
            {
                registryValue = new RegistryValue<Int64>();
            }
            else if (value.GetType() == typeof(String[]))
            {
                registryValue = new RegistryValue<String[]>();
            }
            else if (value.GetType() == typeof(Byte[]))
            {
                registryValue = new RegistryValue<Byte[]>();
            }
            else
            {
                // Any other runtime type gets its closed generic type built by reflection. That
                // type has no ProtoInclude tag, unlike the five types above.
                registryValue = (RegistryValue)Activator.CreateInstance(typeof(RegistryValue<>).MakeGenericType(value.GetType()));
            }

            // Type can only be set here, through its private setter. Value's setter then casts the
            // data to T: an Int32 1 with kind DWord becomes RegistryValue<Int32> with TypedValue
            // 1.
            registryValue.Type  = registryType;
            registryValue.Value = value;

            return registryValue;
        }
    }
}
