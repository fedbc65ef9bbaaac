namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// Implemented by the phone head: sends an error report with the database, and restores a
    /// database backup.
    /// </summary>
    public interface IReportSender
    {
        void SendReport(string message);

        void ImportDatabase();
    }
}
