using System;
using System.Collections.Generic;
using System.Reflection;
public class ObjectCopy
{
    /// <summary>
    /// Deep copy by reflection. A map from original to copy keeps shared and circular references
    /// pointing at one copy. A null root throws.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        if (obj == null)
            throw new ArgumentNullException("Object cannot be null.");

        return (T)Process(obj, new Dictionary<object, object>());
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
            // The element type is found by stripping "[]" from the name, so "Foo[]" becomes "Foo",
            // looked up in the array's own assembly.
            string typeNoArray = type.FullName.Replace("[]", string.Empty);
            Type elementType = Type.GetType(typeNoArray + ", " + type.Assembly.FullName);
            Array array = obj as Array;
            Array arrayCopied = Array.CreateInstance(elementType, array.Length);
            // The copy is registered before it is filled, so an element that refers back to the
            // array gets the copy.
            circular[obj] = arrayCopied; // Keep track of the references to avoid StackOverflowException
            for (int i = 0; i < array.Length; i++)
            {
                object element = array.GetValue(i);
                object elementCopied = null;
                if (element != null && circular.ContainsKey(element))
                {
                    elementCopied = circular[element];
                }
                else
                {
                    elementCopied = Process(element, circular);
                }

                arrayCopied.SetValue(elementCopied, i);
            }
            return Convert.ChangeType(arrayCopied, obj.GetType());
        }
        else if (type.IsClass)
        {
            if (circular.ContainsKey(obj)) return circular[obj];
            // Needs a public parameterless constructor; Activator throws otherwise.
            object toret = Activator.CreateInstance(obj.GetType());
            circular[obj] = toret; // Keep track of the references to avoid StackOverflowException
            // Private fields declared in base classes are not listed, so in the copy they keep
            // whatever the constructor set.
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                object fieldValue = field.GetValue(obj);
                // Null fields are skipped, leaving the constructor's value in the copy.
                if (fieldValue == null)
                    continue;

                object fieldValueCopied = circular.ContainsKey(fieldValue) ? circular[fieldValue] : Process(fieldValue, circular);
                field.SetValue(toret, fieldValueCopied);
            }
            return toret;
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
