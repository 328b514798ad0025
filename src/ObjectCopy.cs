using System;
using System.Collections.Generic;
using System.Reflection;
public class ObjectCopy
{
    /// <summary>
    /// Deep copy by reflection. A map from original to copy, keyed by reference, keeps shared and
    /// circular references pointing at one copy. A null root throws.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        if (obj == null)
            throw new ArgumentNullException("Object cannot be null.");

        return (T)Process(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
    }

    static object Process(object obj, Dictionary<object, object> circular)
    {
        if (obj == null)
            return null;

        Type type = obj.GetType();

        // Value types and strings are returned as they are. A struct's reference fields are
        // therefore shared, not copied.
        if (type.IsValueType || type == typeof(string))
        {
            return obj;
        }
        else if (type.IsArray)
        {
            if (circular.ContainsKey(obj)) return circular[obj];
            // The element type is the array's own, so "Foo[][]" gives "Foo[]"; the copy has the
            // same rank and lengths.
            Type elementType = type.GetElementType();
            Array array = obj as Array;
            int[] lengths = new int[array.Rank];
            for (int d = 0; d < array.Rank; d++)
                lengths[d] = array.GetLength(d);
            Array arrayCopied = Array.CreateInstance(elementType, lengths);
            // The copy is registered before it is filled, so an element that refers back to the
            // array gets the copy.
            circular[obj] = arrayCopied; // Keep track of the references to avoid StackOverflowException
            for (int i = 0; i < array.Length; i++)
            {
                // The i-th element in row order, as one index per dimension.
                int[] index = new int[array.Rank];
                for (int d = array.Rank - 1, rest = i; d >= 0; rest /= lengths[d], d--)
                    index[d] = rest % lengths[d];
                object element = array.GetValue(index);
                object elementCopied = null;
                if (element != null && circular.ContainsKey(element))
                {
                    elementCopied = circular[element];
                }
                else
                {
                    elementCopied = Process(element, circular);
                }

                arrayCopied.SetValue(elementCopied, index);
            }
            return Convert.ChangeType(arrayCopied, obj.GetType());
        }
        else if (type.IsClass)
        {
            if (circular.ContainsKey(obj)) return circular[obj];
            // Needs a public parameterless constructor; Activator throws otherwise.
            object objectCopied = Activator.CreateInstance(obj.GetType());
            circular[obj] = objectCopied; // Keep track of the references to avoid StackOverflowException
            // Each class up the chain lists its own fields, so base classes' private fields are
            // copied too.
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
            foreach (FieldInfo field in fields)
            {
                object fieldValue = field.GetValue(obj);
                // Null fields are copied as null, over whatever the constructor set.
                if (fieldValue == null)
                {
                    field.SetValue(objectCopied, null);
                    continue;
                }

                object fieldValueCopied = circular.ContainsKey(fieldValue) ? circular[fieldValue] : Process(fieldValue, circular);
                field.SetValue(objectCopied, fieldValueCopied);
            }
            return objectCopied;
        }
        else
            throw new ArgumentException("Unknown type");
    }

    /// <summary>
    /// Every object in the graph must be marked Serializable, or Serialize throws.
    /// </summary>
    public static T SerializableDeepClone<T>(T obj)
    {
        using (var ms = new System.IO.MemoryStream())
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(ms, obj);
            ms.Position = 0;

            return (T)formatter.Deserialize(ms);
        }
    }
}
