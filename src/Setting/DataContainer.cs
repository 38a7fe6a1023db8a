/*
 * Wraps one value so that Newtonsoft.Json writes it as an object with a single "value" property.
 */
using Newtonsoft.Json;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    internal class DataContainer<T>
    {
        [JsonProperty(PropertyName = "value")]
        public T Value { get; set; }

        public DataContainer(T value)
        {
            Value = value;
        }
    }
}
