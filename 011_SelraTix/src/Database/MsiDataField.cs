using System;
using System.Globalization;
using System.IO;

namespace SelraTix.Database
{
    /// <summary>
    /// The value of one field of a row.
    /// </summary>
    public class MsiDataField
    {
        private readonly object value;

        internal MsiDataField(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// A string, an int, a new Stream for a binary field, or null when the field is empty.
        /// </summary>
        public object Value => value is byte[] data ? new MemoryStream(data, false) : value;

        /// <summary>
        /// The value as text; "" when the field is empty.
        /// </summary>
        public string ValueAsString()
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
