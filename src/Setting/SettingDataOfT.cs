using Newtonsoft.Json;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    /// <summary>
    /// The shadow copy of the encrypted settings field.
    /// </summary>
    internal class SettingData<T>
    {
        [JsonProperty(PropertyName = SettingResource.EncryptedDataClass)]
        public T Value { get; set; }

        public SettingData(T value)
        {
            Value = value;
        }
    }
}
