namespace QuariNex.Components.Util
{
    /// <summary>
    /// One entry of a <see cref="DblKeyDictionary{TKey1, TKey2, TValue}"/>: both keys and the value.
    /// </summary>
    public class DblKeyValue<TKey1, TKey2, TValue>
    {
        internal DblKeyValue(TKey1 key1, TKey2 key2, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Value = value;
        }

        /// <summary>Outer key.</summary>
        public TKey1 Key1 { get; private set; }

        /// <summary>Inner key.</summary>
        public TKey2 Key2 { get; private set; }

        /// <summary>Stored value.</summary>
        public TValue Value { get; private set; }
    }
}
