/*
 * Concrete typed registry value: TypedValue holds and serializes the data, and Value casts to and
 * from it for untyped callers.
 */
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    public class RegistryValue<T> : RegistryValue
    {
        [ProtoMember(2)]
        public T TypedValue
        {
            get;
            set;
        }

        public override object Value
        {
            get => TypedValue;
            set => TypedValue = (T)value;
        }
    }
}
