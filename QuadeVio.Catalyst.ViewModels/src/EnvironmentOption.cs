namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// A server environment the app can work against: its name, the key kept in secure storage
    /// for it, and the address of its API.
    /// </summary>
    public class EnvironmentOption
    {
        public EnvironmentOption(string name, string key, string apiAddress)
        {
            Name = name;
            Key = key;
            ApiAddress = apiAddress;
        }

        public string Name { get; }

        public string Key { get; }

        public string ApiAddress { get; }
    }
}
