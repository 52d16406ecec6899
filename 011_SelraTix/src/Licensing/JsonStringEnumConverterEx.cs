/*
 * Serializes enums as JSON strings, using each member's EnumMemberAttribute value when it has one
 * and the member name otherwise. The factory accepts any enum type and builds a generic converter
 * for it by reflection. That converter fills two lookup tables once in its constructor, and Read
 * and Write only consult those tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

namespace SelraTix.Licensing
{
	public class JsonStringEnumConverterEx : JsonConverterFactory
	{
		public override bool CanConvert(Type typeToConvert)
		{
			return typeToConvert.IsEnum;
		}

		public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
		{
			// MakeGenericType closes the nested converter over the concrete enum, so each enum
			// type gets its own pair of tables.
			return
				(JsonConverter)
				Activator.CreateInstance(typeof(InternalJsonStringEnumConverterEx<>).MakeGenericType(typeToConvert));
		}

		private class InternalJsonStringEnumConverterEx<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
		{
			private readonly Dictionary<TEnum, string> _enumToString = new Dictionary<TEnum, string>();
			private readonly Dictionary<string, TEnum> _stringToEnum = new Dictionary<string, TEnum>();

			public InternalJsonStringEnumConverterEx()
			{
				Type enumType = typeof(TEnum);
				foreach (var enumValue in Enum.GetValues(typeof(TEnum)))
				{
					// Only the first EnumMemberAttribute found on the member is used, and an
					// attribute whose Value is null falls back to the member name. Two members
					// sharing a value, or two sharing a text, make Dictionary.Add throw while the
					// converter is being built.
					var attrib = enumType.GetMember(enumValue.ToString())
						.SelectMany(member => member.GetCustomAttributes(typeof(EnumMemberAttribute), false))
						.Cast<EnumMemberAttribute>()
						.FirstOrDefault();

					if (attrib?.Value != null)
					{
						_enumToString.Add((TEnum)enumValue, attrib.Value);
						_stringToEnum.Add(attrib.Value, (TEnum)enumValue);
					}
					else
					{
						_enumToString.Add((TEnum)enumValue, enumValue.ToString());
						_stringToEnum.Add(enumValue.ToString(), (TEnum)enumValue);

					}
				}
			}

			public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				if (reader.TokenType == JsonTokenType.String)
				{
					var enumString = reader.GetString();
					// Lookup is exact and case-sensitive. An unknown string, or a token that is
					// not a string such as a number, yields default(TEnum), the zero value, rather
					// than an error.
					if (_stringToEnum.TryGetValue(enumString, out TEnum val))
					{
						return val;
					}
				}
				return default;
			}

			public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
			{
				// A value with no entry in the table, such as an undefined numeric value, throws
				// KeyNotFoundException.
				writer.WriteStringValue(_enumToString[value]);
			}
		}
	}
}
