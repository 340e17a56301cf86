namespace QuadeVio.Catalyst.Shared
{
    /// <summary>Messages shown to the user in more than one place.</summary>
    public static class Labels
    {
        public static string INTERNET_CONNECTION_REQUIRED(string feature) =>
            $"An internet connection is required for {feature}. Please connect to the internet and try again.";
    }
}
