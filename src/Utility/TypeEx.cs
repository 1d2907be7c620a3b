namespace PrincessStudioDefinition.Utility;

public static class TypeEx
{
    /// <summary>
    /// TKey and TValue of the IDictionary&lt;TKey, TValue&gt; the type is or implements; null when it is none.
    /// </summary>
    public static KeyValuePair<Type, Type>? GetDictionaryKeyValueType(this Type type)
    {
        var dictionary = new[] { type }.Concat(type.GetInterfaces())
            .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>));
        return dictionary is null ? null : new(dictionary.GetGenericArguments()[0], dictionary.GetGenericArguments()[1]);
    }
}
