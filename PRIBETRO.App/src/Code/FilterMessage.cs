namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Flags that keep each page's MessagingCenter subscriptions to one per app run.
    /// </summary>
    public static class FilterMessage
    {
        public static bool BillsToPayFilterAssigned { get; set; }
        public static bool ExtractAssigned { get; set; }
        public static bool MenuAssigned { get; set; }
        public static bool BillsToReceiveAssigned { get; set; }
        public static bool FavoredAssigned { get; set; }
        public static bool FavoredCreatedAssigned { get; set; }
        public static bool BankFilterAssigned { get; set; }
    }
}
