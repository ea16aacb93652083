/*
 * Rebuilds an object graph from WelvaFen bytes using reflection. Each object is framed as
 * StartOfObject, id, TypeInfoStart, type name, then member or key/value entries, then EndOfObject.
 * DeserializeObject creates the instance by type name, registers its id in the shared context, and
 * fills it through PopulateObject. Members are dispatched by the next peeked token to inline
 * primitives, enums, references, arrays or nested objects, recursing back into DeserializeObject.
 * References resolve only ids already registered earlier in the same byte array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace WelvaFen.Internal
{
    static class BinaryReader
    {
        /// <summary>
        /// Public and non-public instance members are both considered, so private fields round-trip
        /// too.
        /// </summary>
        const BindingFlags BindingFlags = BindingFlags.Public |
                                                BindingFlags.NonPublic |
                                                BindingFlags.Instance;

        public static T Read<T>(byte[] bytes) where T : new()
        {
            var obj = Read(bytes);
            // A type mismatch shows up here as an InvalidCastException rather than a serialization
            // exception.
            return (T) obj;
        }

        public static object Read(byte[] bytes)
        {
            var reader = new TokenReader(bytes);
            // A fresh context per call means ids are scoped to one byte array.
            var binaryReaderContext = new BinaryReaderContext();

            return DeserializeObject(reader, binaryReaderContext);
        }

        private static object DeserializeObject(TokenReader reader, BinaryReaderContext context)
        {
            ExpectControlSequence(ControlSequence.StartOfObject, reader);

            // The id bytes are kept raw here and converted to an Int16 only by the context.
            var idBytes = reader.ReadUpToNextControlSequence();

            ExpectControlSequence(ControlSequence.TypeInfoStart, reader);

            var typeNameBytes = reader.ReadUpToNextControlSequence();
            var typeName = Encoding.UTF8.GetString(typeNameBytes);
            // Type.GetType needs a name it can resolve, usually assembly-qualified; otherwise it
            // returns null and the next check throws.
            var type = Type.GetType(typeName);

            if(type == null)
                throw new SytavanBinarySerializationException("Cannot find type to instantiate: " + typeName);

            // Any generic type implementing IDictionary<K,V> is rebuilt as a plain Dictionary<K,V>
            // with the same arguments.
            if(IsGenericDictioary(type))
                type = typeof(Dictionary<,>).MakeGenericType(type.GetGenericArguments());
            
            // Requires a parameterless constructor on the resolved type.
            var targetObject = Activator.CreateInstance(type);

            // Registering before populating lets members nested inside this object refer back to
            // it by id.
            context.RegisterIdentifier(idBytes, targetObject);

            PopulateObject(targetObject, reader, context);

            // PopulateObject stops on EndOfObject without consuming it, so it is consumed here.
            ExpectControlSequence(ControlSequence.EndOfObject, reader);

            return targetObject;
        }

        /// <summary>
        /// A property is looked up first, with a field as fallback, so a property shadows a
        /// same-named field. Enum members receive their value as a name string and are parsed here.
        /// Any parse failure, including a null value, becomes a
        /// SytavanBinarySerializationException.
        /// </summary>
        private static void AssignMember(object obj, String memberName, object value)
        {
            var type = obj.GetType();
            var prop = type.GetProperty(memberName, BindingFlags);
            if(prop != null)
            {
                if (!prop.CanWrite)
                    throw new SytavanBinarySerializationException("Cannot write to property: {0} on type: {1}",
                                                                 prop.Name,
                                                                 type);

                if (prop.PropertyType.IsEnum)
                    try
                    {
                        var enumValue = Enum.Parse(prop.PropertyType, (string)value);
                        prop.SetValue(obj, enumValue, null);
                    }
                    catch (Exception e)
                    {
                        throw new SytavanBinarySerializationException("Cannot parse Enum value from property: {0} on type: {1}", prop.Name, type);
                    }
                else
                    prop.SetValue(obj, value, null);
               
            }
            else
            {
                var field = type.GetField(memberName, BindingFlags);
                if(field != null)
                {
                    if (field.FieldType.IsEnum)
                        try
                        {
                            var enumValue = Enum.Parse(field.FieldType, (string)value);
                            field.SetValue(obj, enumValue);
                        }
                        catch (Exception e)
                        {
                            throw new SytavanBinarySerializationException("Cannot parse Enum value from field: {0} on type: {1}", field.Name, type);
                        }
                    else
                     field.SetValue(obj, value);
                }
                else
                    throw new SytavanBinarySerializationException("Cannot find member {0} on type {1}", memberName, type);
            }
        }

        /// <summary>
        /// Decodes one raw value by its target type. Empty input means null. Strings and enums are
        /// UTF-8 text, and the four-byte text "null" means null. Numbers use BitConverter in the
        /// machine's byte order, so on little-endian {1,0,0,0} as Int32 gives 1.
        /// </summary>
        private static object CreateTypedValue(Type t, byte[] value)
        {
            if (value == null || value.Length == 0)
                return null;

            if (!UnityTypeCompatibility.IsPrimitive(t))
            {
                // Because this check runs first, a stored string whose text is "null" comes back
                // as null.
                if (value.Length == 4 && Encoding.UTF8.GetString(value) == "null")
                    return null;

                if(t == typeof(String))
                {
                    var valueString = Encoding.UTF8.GetString(value);
                    return valueString == "null" ? null : (object)valueString;
			    }

                // Enums are returned as their name string; callers run Enum.Parse on it.
                if (t.IsEnum)
			        return Encoding.UTF8.GetString(value);

                throw new SytavanBinarySerializationException("Cannot deserialize non-primitive type: " + t);
            }

            if (t == typeof(System.Boolean))
            {
                var boolValue = BitConverter.ToBoolean(value, 0);
                return boolValue;
            }
            if (t == typeof(byte))
            {
                // A byte uses only the first stored byte; any extra bytes are ignored.
                return value[0];
            }
            if (t == typeof(Int16))
            {
                return BitConverter.ToInt16(value, 0);
            }
            if (t == typeof(Int32))
            {
                return BitConverter.ToInt32(value, 0);
            }
            if (t == typeof(Single))
            {
                return BitConverter.ToSingle(value, 0);
            }
            if (t == typeof(Double))
            {
                return BitConverter.ToDouble(value, 0);
            }
            if (t == typeof(Int64))
            {
                return BitConverter.ToInt64(value, 0);
            }
            if (t == typeof(char))
            {
                return BitConverter.ToChar(value, 0);
            }
            if (t == typeof(ushort))
            {
                return BitConverter.ToUInt16(value, 0);
            }

            throw new SytavanBinarySerializationException("Cannot serialize primitive of type (?): " + t);
        }

        /// <summary>
        /// Consumes exactly one control token, so each call advances the reader even when it throws
        /// on a mismatch.
        /// </summary>
        private static void ExpectControlSequence(ControlSequence cs, TokenReader reader)
        {
            var actual = reader.ReadNextControlSequence();
            if (cs != actual)
                throw new SytavanBinarySerializationException("Control sequence is not the expected one. Expected:{0}, Actual:{1}", cs, actual);
        }

        /// <summary>
        /// A property wins over a field of the same name, matching the lookup order in
        /// AssignMember.
        /// </summary>
        private static Type GetMemberType(Type t, String memberName)
        {
            var prop = t.GetProperty(memberName, BindingFlags);
            if(prop != null)
            {
                return prop.PropertyType;
            }

            var field = t.GetField(memberName, BindingFlags);
            if (field != null)
            {
                return field.FieldType;
            }

            throw new SytavanBinarySerializationException("Cannot get type of member named: {0} on type: {1}", memberName, t);
        }

        /// <summary>
        /// Same lookup as the Type overload, but both the property and the field are looked up
        /// before choosing, and the error message omits the type.
        /// </summary>
        private static Type GetMemberType(object obj, String memberName)
        {
            var type = obj.GetType();

            var prop = type.GetProperty(memberName, BindingFlags);
            var field = type.GetField(memberName, BindingFlags);

            Type memberType;
            if (prop != null)
                memberType = prop.PropertyType;
            else if (field != null)
                memberType = field.FieldType;
            else
                throw new SytavanBinarySerializationException("Cannot get type from member named: " + memberName);

            return memberType;
        }

        /// <summary>
        /// Builds elementType[] of the exact count and decodes each raw entry into it.
        /// </summary>
        private static IList GeneratePrimitiveArray(Type elementType, IList<byte[]> values)
        {
            var theArray = (IList)Activator.CreateInstance(elementType.MakeArrayType(), values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                theArray[i] = CreateTypedValue(elementType, values[i]);
            }

            return theArray;
        }

        /// <summary>
        /// The objects are copied into a typed array; each one must be assignable to elementType.
        /// </summary>
        private static IList GenerateObjectArray(Type elementType, IList<object> values)
        {
            var theArray = (IList)Activator.CreateInstance(elementType.MakeArrayType(), values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                theArray[i] = values[i];
            }

            return theArray;
        }

        /// <summary>
        /// Used for List&lt;T&gt; members, where T comes from the declared generic argument rather
        /// than an array element type.
        /// </summary>
        private static object GeneratePrimitiveList(Type elementType, IList<byte[]> values)
        {
            var listType = typeof(List<>).MakeGenericType(elementType);
            var primitiveList = (IList)Activator.CreateInstance(listType);
            foreach (var value in values)
            {
                primitiveList.Add(CreateTypedValue(elementType, value));
            }

            return primitiveList;
        }

        private static object GenerateObjectList(Type elementType, IList<object> values)
        {
            var listType = typeof(List<>).MakeGenericType(elementType);
            var primitiveList = (IList)Activator.CreateInstance(listType);
            foreach (var value in values)
            {
                primitiveList.Add(value);
            }

            return primitiveList;
        }

        /// <summary>
        /// Reads entries until EndOfObject, leaving that token for the caller to consume. Any other
        /// leading token is rejected.
        /// </summary>
        private static void PopulateObject(object obj, TokenReader reader, BinaryReaderContext context)
        {
            while (true)
            {
                var nextToken = reader.Peek();
				if (nextToken == (byte)ControlSequence.Key)
                {
                    // Objects that are generic dictionaries read key/value pairs; every other
                    // object reads named members.
                    if (IsGenericDictioary(obj.GetType()))
                    {
                        ReadKvp(obj, reader, context);
                    }
                    else
                    {
                        ReadMember(obj, reader, context);
                    }
				}
				else if(nextToken == (byte)ControlSequence.EndOfObject)
                {
                    break;
                }
                else
                    throw new SytavanBinarySerializationException("Control sequence is invalid in populate object phase: " + reader.Peek());
            }
        }

        /// <summary>
        /// The key and the value are each read by their declared generic argument type. Primitives,
        /// strings and enums are stored inline, with an optional IsEnum marker. Other types appear
        /// as a reference, an array or a nested object. The entry must end with ValueComplete.
        /// </summary>
        private static void ReadKvp(object obj, TokenReader reader, BinaryReaderContext context)
        {
            var dict = (IDictionary)obj;

            ExpectControlSequence(ControlSequence.Key, reader);
            var typeArgs = obj.GetType().GetGenericArguments();
            var keyType = typeArgs[0];


            object key;
            if(UnityTypeCompatibility.IsPrimitive(keyType) || keyType == typeof(String) || keyType.IsEnum)
            {
                if (keyType.IsEnum && reader.Peek() == (byte)ControlSequence.IsEnum)
                    ExpectControlSequence(ControlSequence.IsEnum, reader);
                var keyBytes = reader.ReadUpToNextControlSequence();
                key = CreateTypedValue(keyType, keyBytes);
                // Enum keys arrive as name strings from CreateTypedValue and are converted to the
                // enum here.
                if (keyType.IsEnum)
                    key = Enum.Parse(keyType, (string)key);
            }
            else
            {
                var peek = reader.Peek();
                if (peek == (byte)ControlSequence.Reference)
                {
                    ExpectControlSequence(ControlSequence.Reference, reader);
                    key = context.GetObjectFromIdentifier(reader.ReadUpToNextControlSequence());
			    }
                else if (peek == (byte)ControlSequence.ArrayStart)
                {
                    key = ReadArray(keyType, reader, context);
                }
                else
                {
                    key = DeserializeObject(reader, context);
                }
            }

            ExpectControlSequence(ControlSequence.Value, reader);

            var valueType = typeArgs[1];
            object value;
            if (UnityTypeCompatibility.IsPrimitive(valueType) || valueType == typeof(String) || valueType.IsEnum)
            {
                if (valueType.IsEnum && reader.Peek() == (byte)ControlSequence.IsEnum)
                    ExpectControlSequence(ControlSequence.IsEnum, reader);
                var valueBytes = reader.ReadUpToNextControlSequence();
                value = CreateTypedValue(valueType, valueBytes);
                // The null guard lets an empty or "null" enum value stay null instead of reaching
                // Enum.Parse.
                if (valueType.IsEnum && value != null)
                    value = Enum.Parse(valueType, (string)value);
            }
            else
            {
                var peek = reader.Peek();
                if(peek == (byte)ControlSequence.Reference)
                {
                    ExpectControlSequence(ControlSequence.Reference, reader);
                    value = context.GetObjectFromIdentifier(reader.ReadUpToNextControlSequence());
			    }
                else if(peek == (byte)ControlSequence.ArrayStart)
                {
                    value = ReadArray(valueType, reader, context);
                }
                else
                {
                    value = DeserializeObject(reader, context);
                }
            }

            ExpectControlSequence(ControlSequence.ValueComplete, reader);

            // The indexer is used, so a repeated key overwrites the earlier value instead of
            // throwing.
            dict[key] = value;
        }

        /// <summary>
        /// An entry is Key, UTF-8 member name, Value, the payload, then ValueComplete. The payload
        /// kind is chosen by peeking, and each case consumes its own leading token.
        /// </summary>
        private static void ReadMember(object obj, TokenReader reader, BinaryReaderContext context)
        {
            ExpectControlSequence(ControlSequence.Key, reader);
            var bytes = reader.ReadUpToNextControlSequence();
            var memberName = Encoding.UTF8.GetString(bytes);

            ExpectControlSequence(ControlSequence.Value, reader);

            switch (reader.Peek()) 
            {
                case (byte)ControlSequence.Reference:
                    ReadReference(obj, memberName, reader, context);
                    break;
                case (byte)ControlSequence.ArrayStart: 
                    // The declared member type is passed, so ReadArray can tell a T[] member from
                    // a List<T> member.
                    var array = ReadArray(GetMemberType(obj.GetType(), memberName), reader, context);
                    AssignMember(obj, memberName, array);
                    break;
                case (byte)ControlSequence.StartOfObject:
                    ReadInnerObject(obj, memberName, reader, context);
                    break;
                // The IsEnum marker is consumed here; the name string that follows is parsed into
                // the enum by AssignMember.
                case (byte)ControlSequence.IsEnum:
                    ExpectControlSequence(ControlSequence.IsEnum, reader);
                    var t = GetMemberType(obj.GetType(), memberName);
                    var enumBytes = reader.ReadUpToNextControlSequence();
                    var enumValue = CreateTypedValue(t, enumBytes);
                    AssignMember(obj, memberName, enumValue);
                    break;
                // Any other token means raw value bytes, decoded using the member's declared type.
                default:
                    var memberType = GetMemberType(obj.GetType(), memberName);
                    var bytes2 = reader.ReadUpToNextControlSequence();
                    var value = CreateTypedValue(memberType, bytes2);
                    AssignMember(obj, memberName, value);
                    break;
            }

            ExpectControlSequence(ControlSequence.ValueComplete, reader);
        }

        /// <summary>
        /// Reads ArrayStart, then entries each followed by ArrayValueEnd, then ArrayEnd. A T[] type
        /// yields an array. A generic type with no element type must be an IList&lt;T&gt; and
        /// yields a List&lt;T&gt;, for example List&lt;int&gt; from IList&lt;int&gt;. Primitive and
        /// string entries are raw bytes; other entries are references or nested objects.
        /// </summary>
        private static object ReadArray(Type arrayType, TokenReader reader, BinaryReaderContext context)
        {
            ExpectControlSequence(ControlSequence.ArrayStart, reader);

            Type elementType = arrayType.GetElementType();
            bool elementTypeNotFound = false;

            if(elementType == null)
            {
                var genericArgs = arrayType.GetGenericArguments();
                if(genericArgs.Length == 0)
                    throw new SytavanBinarySerializationException("Did not receive array type for member");

                elementType = genericArgs[0];
                elementTypeNotFound = true;
            }


            // Strings take the raw-bytes path together with primitives.
            bool isPrimitive = (UnityTypeCompatibility.IsPrimitive(elementType) || typeof(String) == elementType);
            if(isPrimitive)
            {
                var values = new List<byte[]>();

                // Each entry's bytes end at its ArrayValueEnd token, which is checked straight
                // after it is read.
                while (reader.Peek() != (byte)ControlSequence.ArrayEnd)
                {
                    values.Add(reader.ReadUpToNextControlSequence());
                    ExpectControlSequence(ControlSequence.ArrayValueEnd, reader);
                }
                if(elementTypeNotFound)
                {
                    if(!IsGenericList(arrayType))
                        throw new SytavanBinarySerializationException("Cannot deserialize member with generic type: " + arrayType);

                    var list = GeneratePrimitiveList(elementType, values);
                    ExpectControlSequence(ControlSequence.ArrayEnd, reader);
                    return list;
                }
                else
                {
                    var theArray = GeneratePrimitiveArray(elementType, values);
                    ExpectControlSequence(ControlSequence.ArrayEnd, reader);
                    return theArray;  
                }              
            }

            var nonPrimitive = new List<object>();
            while (reader.Peek() != (byte)ControlSequence.ArrayEnd)
            {
                if (reader.Peek() == (byte)ControlSequence.Reference)
                {
                    ExpectControlSequence(ControlSequence.Reference, reader);
                    var idBytes = reader.ReadUpToNextControlSequence();
                    nonPrimitive.Add(context.GetObjectFromIdentifier(idBytes));
                }
                else
                 nonPrimitive.Add(DeserializeObject(reader, context));

                ExpectControlSequence(ControlSequence.ArrayValueEnd, reader);
            }

            // Mirrors the primitive branch: generic declared types become List<T> and everything
            // else becomes T[].
            if (elementTypeNotFound)
            {
                if (!IsGenericList(arrayType))
                    throw new SytavanBinarySerializationException("Cannot deserialize member with generic type: " + arrayType);
                
                var list = GenerateObjectList(elementType, nonPrimitive);
                ExpectControlSequence(ControlSequence.ArrayEnd, reader);
                return list;
            }

            var theNonPrimitiveArray = GenerateObjectArray(elementType, nonPrimitive);
            ExpectControlSequence(ControlSequence.ArrayEnd, reader);
            return theNonPrimitiveArray;
        }

        /// <summary>
        /// Fills a member whose value is a nested object. A field is used only when no property has
        /// the name.
        /// </summary>
        private static void ReadInnerObject(object obj, String memberName, TokenReader reader, BinaryReaderContext context)
        {
            var type = obj.GetType();

            var prop = type.GetProperty(memberName, BindingFlags);
            if(prop == null)
            {
                var field = type.GetField(memberName, BindingFlags);
                if (field == null)
                    throw new SytavanBinarySerializationException("Cannot find field or property of name: {0} on type: {1}",
                                                         memberName,
                                                         type);

                field.SetValue(obj, DeserializeObject(reader, context));
                return;
            }
            
            
                // Writability is checked before the nested object is read, so a read-only property
                // fails without consuming it.
                if (!prop.CanWrite)
                    throw new SytavanBinarySerializationException("Cannot write to property: {0} on type: {1}",
                                                                 prop.Name,
                                                                 type);

                var deserializedObject = DeserializeObject(reader, context);
                prop.SetValue(obj, deserializedObject, null);
        }

        /// <summary>
        /// Resolves the reference from ids registered earlier in the stream; an id that appears
        /// only later fails the lookup.
        /// </summary>
        private static void ReadReference(object obj, String memberName, TokenReader reader, BinaryReaderContext context)
        {
            ExpectControlSequence(ControlSequence.Reference, reader);
            var idBytes = reader.ReadUpToNextControlSequence();
            var obj2 = context.GetObjectFromIdentifier(idBytes);
            AssignMember(obj, memberName, obj2);
        }

        /// <summary>
        /// True only for generic types with exactly one argument that are assignable to
        /// IList&lt;T&gt;. For example, List&lt;int&gt; qualifies and Dictionary&lt;int,int&gt;
        /// does not.
        /// </summary>
        private static bool IsGenericList(Type type)
        {
            if (!UnityTypeCompatibility.IsGenericType(type))
                return false;

            var genericArgs = type.GetGenericArguments();
            if (genericArgs.Length != 1)
                return false;

            var listt = typeof(IList<>).MakeGenericType(genericArgs);
            return listt.IsAssignableFrom(type);
        }

        /// <summary>
        /// True only for generic types with exactly two arguments that are assignable to
        /// IDictionary&lt;K,V&gt;.
        /// </summary>
        private static bool IsGenericDictioary(Type type)
        {
            if (!UnityTypeCompatibility.IsGenericType(type))
                return false;

            var genericArgs = type.GetGenericArguments();
            if (genericArgs.Length != 2)
                return false;

            var dictType = typeof(IDictionary<,>).MakeGenericType(genericArgs);
            return dictType.IsAssignableFrom(type);
        }
    }
}
